/*
 * Tool window that lists the non-visual performers of the page currently being designed and keeps
 * the list in step with that page's form designer. Selecting an item tells the designer which
 * child is selected. Items can be deleted with the Delete key or from the context menu, and a
 * toolbox type that is not a Control can be dropped on the window to create a new performer.
 * Closing only hides the window unless bClosing is set. Window bounds are handed to the
 * OnSetFormBounds hook with tag "SNonUI" at construction and "ENonUI" when the window really
 * closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EPControl;
using System.Runtime.InteropServices;

namespace EP
{
	/// <summary>
	/// Summary description for frmNonUI.
	/// </summary>
	[ComVisible(false)]	
public class frmNonUI : System.Windows.Forms.Form
	{
		protected clsPerformerList lstObjs;

		protected System.ComponentModel.Container components = null;

		protected clsEPFormDesigner formDesigner=null;
		/// <summary>
		/// Must be true for the Closing handler to let the window close; otherwise closing just
		/// hides it.
		/// </summary>
		public bool bClosing=false;
		/// <summary>
		/// Set while the designer is being updated from a list selection, so a nested
		/// SelectedIndexChanged does nothing.
		/// </summary>
		bool bChanging=false;

		public frmNonUI()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if(clsAppGlobals.OnSetFormBounds!=null)
			{
				object o="SNonUI";
				clsAppGlobals.OnSetFormBounds(this,ref o);
			}

			// Called directly so the list fills the client area before any Resize event.
			frmNonUI_Resize(null,null);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstObjs = new EPControl.clsPerformerList();
			this.SuspendLayout();
			// 
			// lstObjs
			// 
			this.lstObjs.BackColor = System.Drawing.SystemColors.Control;
			this.lstObjs.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstObjs.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lstObjs.ItemHeight = 18;
			this.lstObjs.Location = new System.Drawing.Point(16, 24);
			this.lstObjs.Name = "lstObjs";
			this.lstObjs.Size = new System.Drawing.Size(96, 144);
			this.lstObjs.TabIndex = 0;
			this.lstObjs.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstObjs_MouseDown);
			this.lstObjs.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstObjs_KeyUp);
			this.lstObjs.SelectedIndexChanged += new System.EventHandler(this.lstObjs_SelectedIndexChanged);
			// 
			// frmNonUI
			// 
			this.AllowDrop = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(216, 266);
			this.Controls.Add(this.lstObjs);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmNonUI";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Extra performers";
			this.Resize += new System.EventHandler(this.frmNonUI_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmNonUI_Closing);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.frmNonUI_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.frmNonUI_DragEnter);
			this.ResumeLayout(false);

		}
		#endregion

		public void ReSetPage()
		{
			// Clearing formDesigner first makes CheckSetPage see a change and reload the list even
			// for the same designer.
			clsEPFormDesigner tmp=formDesigner;
			formDesigner=null;
			CheckSetPage(tmp);
		}
		public void ClearSelection()
		{
			lstObjs.SelectedIndex=-1;
		}
		public void CheckSetPage(clsEPFormDesigner pageDesiner)
		{
			// The title, owner and list contents are reloaded only when the designer changes;
			// frmOwner must implement IPerformer or the cast throws.
			if(pageDesiner!=formDesigner)
			{
				formDesigner=pageDesiner;
				EPControl.IPerformer page=(IPerformer)formDesigner.frmOwner;
				Text=page.InstanceName+" - "+clsAppGlobals.objUIText.GetText(EPControl.ep.objMsg,30);
				Owner=formDesigner.frmOwner;
				lstObjs.AddTypes(formDesigner.frmOwner);
			}
		}

		public void OnPerformerChange(object sender,System.EventArgs e)
		{
			EPControl.IPerformer o=sender as EPControl.IPerformer;
			if(o!=null)
			{
				for(int i=0;i<lstObjs.Items.Count;i++)
				{
					EPControl.IPerformer tmpO=lstObjs.Items[i] as EPControl.IPerformer;
					// Items are matched by both ID and ParentID; the matching item is replaced by
					// the new object and selected, and nothing happens if none matches.
					if(tmpO!=null && tmpO.ID==o.ID && tmpO.ParentID==o.ParentID)
					{
						lstObjs.Items.RemoveAt(i);
						lstObjs.Items.Insert(i,o);
						lstObjs.SelectedIndex=i;
						return;
					}
				}
			}
		}
		public void SetSelection(EPControl.IPerformer p)
		{
			for(int i=0;i<lstObjs.Items.Count;i++)
			{
				// Compares references, so only the same object instance is selected.
				if(p== lstObjs.Items[i])
				{
					lstObjs.SelectedIndex=i;
					return;
				}
			}
		}

		private void frmNonUI_Resize(object sender, System.EventArgs e)
		{
			lstObjs.Left=0;
			lstObjs.Top=0;
			lstObjs.Width=ClientSize.Width;
			lstObjs.Height=ClientSize.Height;
		}

		private void lstObjs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(formDesigner!=null && !bChanging && lstObjs.SelectedIndex>=0)
			{
				bChanging=true;

				// Clears the designer's control selection before recording the chosen non-UI child
				// ID, so only the non-UI child is reported by OnSelectionChange.
				formDesigner.clearControlSelection();
				formDesigner.nSelectedNonUIChildID=((EPControl.Iepid)lstObjs.Items[lstObjs.SelectedIndex]).ID;
					
				formDesigner.OnSelectionChange();

				bChanging=false;
			}
		}

		private void frmNonUI_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(formDesigner!=null)
			{
				formDesigner.bNonUIvisible=false;
			}

			if(!bClosing)
			{
				// Cancelling keeps the form alive so it can be shown again for the next page.
				e.Cancel=true;
				Hide();
			}
			else
			{
				if(clsAppGlobals.OnSetFormBounds!=null)
				{
					object o="ENonUI";
					clsAppGlobals.OnSetFormBounds(this,ref o);
				}
			}
		}

		private void lstObjs_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(lstObjs.SelectedIndex >= 0 && e.KeyCode==Keys.Delete)
			{
				if(clsEPDesignTools.PropertyOnShow)
				{
					// The performer is first removed from the property window if it is showing,
					// then from the designer, and finally from the list.
					clsEPDesignTools.frmProperty.removePerformer(((IPerformer)lstObjs.Items[lstObjs.SelectedIndex]));
				}
				formDesigner.DeleteNonUIComponent(((IPerformer)lstObjs.Items[lstObjs.SelectedIndex]));

				lstObjs.Items.RemoveAt(lstObjs.SelectedIndex);
				lstObjs.SelectedIndex=-1;
			}
		}

		public void Delete(object sender,System.EventArgs e)
		{
			int nIndex=lstObjs.SelectedIndex;
			if(nIndex<0)return;

			// Items that are not IPerformer are dropped from the list without calling the
			// designer.
			EPControl.IPerformer o=lstObjs.Items[nIndex] as EPControl.IPerformer;
			if(o!=null)
			{
				formDesigner.DeleteNonUIComponent(o);
			}

			lstObjs.Items.RemoveAt(nIndex);
		}


		public void ShowProperties(object sender,System.EventArgs e)
		{
		}
		private void lstObjs_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int nIndex=lstObjs.SelectedIndex;
			// With nothing selected, the item under the mouse is selected if nIndexMouseOn falls
			// inside the item count.
			if(nIndex<0)
			{
				nIndex=lstObjs.nIndexMouseOn;
				if(nIndex < lstObjs.Items.Count)
				{
					lstObjs.SelectedIndex=nIndex;
				}
				else
					return;
			}
			// Catches a negative nIndexMouseOn, which passes the count check above.
			if(nIndex<0)return;

			if(e.Button==MouseButtons.Right)
			{
				IUIText[] txts=null;
                
				IPerformer o=lstObjs.Items[nIndex] as IPerformer;
				if(o!=null)
				{
					EPControl.IUIResource objUI=o as EPControl.IUIResource;
					if(objUI!=null)
					{
						txts=objUI.GetUITexts();
					}
				}
				
                // txts stays null when the item provides no UI texts; Delete is wired as the
                // menu's delete handler.
                ContextMenu menu=clsAppGlobals.CreateComponentMenu(new EventHandler(Delete),txts,o,this,0);

				menu.Show(this,new Point(e.X,e.Y));
			}
		}

		private void frmNonUI_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			bool bOK=false;
			EPControl.clsControlType t=null;

			// Accepted data is either a clsControlType or a toolbox item whose type is not derived
			// from Control.
			if(e.Data.GetDataPresent(EPControl.clsControlType.CONTROLTYPE))
			{
				object o=e.Data.GetData(EPControl.clsControlType.CONTROLTYPE);

				t=o as EPControl.clsControlType;
				if(t==null)
				{
					EPToolBox.ToolBoxItem item=o as EPToolBox.ToolBoxItem;
					if(item!=null)
					{
						Type type=item.GetObjType();
						if(type!=null && !type.IsSubclassOf(typeof(System.Windows.Forms.Control)))
						{
							bOK=true;
						}
					}
				}
				else
					bOK=true;

			}
			if(bOK)
			{
				// Only accepted data gets the Copy effect.
				e.Effect=DragDropEffects.Copy;
			}
		}

		private void frmNonUI_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			EPControl.clsControlType t=null;

			if(e.Data.GetDataPresent(EPControl.clsControlType.CONTROLTYPE))
			{
				object o=e.Data.GetData(EPControl.clsControlType.CONTROLTYPE);

				t=o as EPControl.clsControlType;
				if(t==null)
				{
					EPToolBox.ToolBoxItem item=o as EPToolBox.ToolBoxItem;
					if(item!=null)
					{
						Type type=item.GetObjType();
						if(type!=null && !type.IsSubclassOf(typeof(System.Windows.Forms.Control)))
						{
							// A toolbox item is wrapped in a clsControlType with its small image
							// so the designer gets the same type as a direct drop.
							t=new clsControlType(type,item.GetSmallImage());
						}
					}
				}
			}

			if(t!=null)
			{
				// The drop point is passed in screen coordinates, as DragEventArgs gives them.
				formDesigner.CreateNewPerformer(e.X,e.Y,t);
			}
		}

	}
}
