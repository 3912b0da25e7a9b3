/*
 * Checks whether a database connection, identified by its ID, is used by any data-bound performer,
 * and closes with OK only when none is found. LoadData stores the ID, and optionally a library
 * item, then starts a timer. The first tick does the whole scan: either every project page plus
 * the application's children, or the library item's application and performers. Each IDataBinder
 * whose connection ID matches adds a "page - table" line. With matches, a red warning stays on
 * screen above the list. The class also implements IUIText so its texts can be edited.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgDelConnect : System.Windows.Forms.Form, EPControl.IUIText
	{
		/// <summary>
		/// Feeds SubsetID and therefore every TextID.
		/// </summary>
		private const ushort nSubsetID=4990;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btCancel;

		/// <summary>
		/// Set by Cancel; read before each page in the scan and when the tick picks how to close.
		/// </summary>
		private bool bCancel=false;
		/// <summary>
		/// Connection ID that every binder's ConnectionID is compared with.
		/// </summary>
		private int ID=0;
		private string[] txtUI=null;
		/// <summary>
		/// Holds the warning shown when matches are found, read through objUIText at index 0 so
		/// edited text replaces the default set below.
		/// </summary>
		private EPControl.clsUIMessages objMsg=new clsUIMessages(1,0,"System",4995,"Check database connection");
		private EPControl.LibItemData objLib=null;
		public dlgDelConnect()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			objMsg.SetDefault(0,"The following data tables are using this database connection. This database connection cannot be deleted.");
			// Fills txtUI, which SubsetName, Count and DefaultText index into.
			clsAppGlobals.objUIText.SetupMultiUI(this,ref txtUI);
			frmMain.objMainForm.Save();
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
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.btCancel = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label1.Location = new System.Drawing.Point(24, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(296, 56);
            this.label1.TabIndex = 0;
            this.label1.Tag = "1";
            this.label1.Text = "Searching database connections, please wait...";
            this.label1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label1_MouseDown);
            // 
            // listBox1
            // 
            this.listBox1.Location = new System.Drawing.Point(24, 80);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(296, 121);
            this.listBox1.TabIndex = 1;
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(128, 224);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 2;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btClose_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // dlgDelConnect
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(354, 256);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgDelConnect";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Delete database connection";
            this.ResumeLayout(false);
        }
		#endregion

		public void LoadData(int nID)
		{
			ID=nID;
			listBox1.Items.Clear();
            // The scan runs on the timer's tick instead of inside LoadData; the tick disables the
            // timer first, so it runs only once.
            timer1.Enabled = true;
		}

		public void LoadData(int nID,LibItemData lib)
		{
			objLib=lib;
			LoadData(nID);
		}

		/// <summary>
		/// A binder with no connection is skipped; a matching one is listed as its page's
		/// InstanceName, " - ", then its own InstanceName.
		/// </summary>
		private void AddTable(IPerformer page,IDataBinder tbl)
		{
			EPConnectionString obj=tbl.DatabaseConnection;
			if(obj!=null && obj.ConnectionID==ID)
			{
				listBox1.Items.Add(page.InstanceName+" - " +((Iepid)tbl).InstanceName);
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Enabled=false;
			if(objLib==null)
			{
				clsRec objRec=frmMain.objMainForm.objPrj.GetAllPageIDs();
                // Cancel is checked before each page row is read; column 0 of the row is the page
                // ID.
                while (!bCancel && objRec.dr.Read())
				{
					int nPageID=(int)objRec.dr[0];
					EPForm f=frmMain.objMainForm.objPrj.LoadPageTemplateObject(nPageID);
					// Top-level controls are checked directly, and nested containers are walked
					// through addControl.
					for(int i=0;i<f.Controls.Count;i++)
					{
						IDataBinder tbl=f.Controls[i] as IDataBinder;
						if(tbl!=null)
						{
							AddTable(f,tbl);
						}
						if(f.Controls[i].Controls.Count>0)
						{
							this.addControl(f,f.Controls[i]);
						}
					}
					IPerformer[] objs=f.Children;
					if(objs!=null)
					{
						for(int i=0;i<objs.Length;i++)
						{
							IDataBinder tbl=objs[i] as IDataBinder;
							if(tbl!=null)
							{
								AddTable(f,tbl);
							}
						}
					}
				}
				// The reader is closed after the loop, also when it stopped on cancel.
				objRec.Close();
				// Application-level children are reported under the application itself.
				IPerformer[] objChildren=frmMain.objApp.GetChildren();
				if(objChildren!=null)
				{
					for(int i=0;i<objChildren.Length;i++)
					{
						IDataBinder tbl=objChildren[i] as IDataBinder;
						if(tbl!=null)
						{
							AddTable(frmMain.objApp,tbl);
						}
					}
				}
			}
			else
			{
				// The library branch uses objLib.objApp only when it is a clsApp.
				clsApp app=objLib.objApp as clsApp;
				if(app!=null)
				{
					IPerformer[] objChildren=app.GetChildren();
					if(objChildren!=null)
					{
						for(int i=0;i<objChildren.Length;i++)
						{
							IDataBinder tbl=objChildren[i] as IDataBinder;
							if(tbl!=null)
							{
								AddTable(app,tbl);
							}
						}
					}
				}
				if(objLib.Performers!=null)
				{
					for(int i=0;i<objLib.Performers.Length;i++)
					{
						IDataBinder tbl=objLib.Performers[i] as IDataBinder;
						if(tbl!=null)
						{
							// Library performers are listed under their own name as the page.
							AddTable(objLib.Performers[i],tbl);
						}
						Control c=objLib.Performers[i] as Control;
						if(c!=null && c.Controls.Count>0)
						{
							this.addControl(objLib.Performers[i],c);
						}
					}
				}
			}
			// Not cancelled and nothing found means OK; matches leave the dialog open with the
			// warning; cancel closes without setting DialogResult here.
			if(!bCancel)
			{
				if(listBox1.Items.Count>0)
				{
					label1.Text=clsAppGlobals.objUIText.GetText(this.objMsg,0);
					label1.ForeColor=Color.Red;
				}
				else
				{
					this.DialogResult=DialogResult.OK;
					this.Close();
				}
			}
			else
			{
				this.Close();
			}
		}

		/// <summary>
		/// Depth-first walk of nested controls, reporting every binder found under the same page.
		/// </summary>
		private void addControl(IPerformer page,Control c)
		{
			for(int i=0;i<c.Controls.Count;i++)
			{
				IDataBinder tbl=c.Controls[i] as IDataBinder;
				if(tbl!=null)
				{
					AddTable(page,tbl);
				}
				if(c.Controls[i].Controls.Count>0)
				{
					this.addControl(page,c.Controls[i]);
				}
			}
		}

		private void btClose_Click(object sender, System.EventArgs e)
		{
			bCancel=true;
		}

		/// <summary>
		/// Outside run mode, a right-click on the label opens the text-editing menu for this
		/// dialog, unless UI text is read-only.
		/// </summary>
		private void label1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(!clsAppGlobals.RunMode)
			{
				if(e.Button == System.Windows.Forms.MouseButtons.Right && !clsAppGlobals.objUIText.ReadOnly)
				{
					IUIText[] objs=new IUIText[1];
					objs[0]=this;
					ContextMenu obj=clsAppGlobals.objUIText.CreateUIMenu(objs,this);
					obj.Show(this,new Point(e.X,e.Y));
				}
			}
		}



		#region IUIText Members

		/// <summary>
		/// Returns both the dialog and objMsg, so the warning text can be edited along with the
		/// form's texts.
		/// </summary>
		public IUIText[] GetAllUI()
		{
			IUIText[] objs=new IUIText[2];
			objs[0]=this;
			objs[1]=objMsg;
			return objs;
		}

		public void SetUIText(object sender,EventArgs e)
		{
			if(!IsDisposed)
			{
				// The title comes from this dialog's index 0, the Cancel caption from index 3 of
				// the shared form texts.
				this.Text=clsAppGlobals.objUIText.GetText(this,0);
				btCancel.Text=clsAppGlobals.objUIText.GetText(ep.objUIForms,3);
				clsAppGlobals.objUIText.SetUIText(this);
			}
		}

		public string SubsetName
		{
			get
			{
				return this.txtUI[0];
			}
		}

		public string CategoryName
		{
			get
			{
				return "System";
			}
		}

		public ushort Count
		{
			get
			{
				return (ushort) this.txtUI.Length;
			}
		}

		public ushort CategoryID
		{
			get
			{
				return 0;
			}
		}

		public ushort SubsetID
		{
			get
			{
				return nSubsetID;
			}
		}

		public string DefaultText(ushort index)
		{
			return this.txtUI[(int)index];
		}

		/// <summary>
		/// CategoryID is 0, so index 2 gives 0 + 2 + 4990 = 4992.
		/// </summary>
		public ushort TextID(ushort index)
		{
			return (ushort)(this.CategoryID +index+this.SubsetID);
		}

		#endregion
	}
}
