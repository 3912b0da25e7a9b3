/*
 * Shows a dialog for choosing performer types and, for each one, which of its properties take
 * stored default values, editing a PerformerDefaults object handed in through LoadData. Type
 * entries move between the full list (lstTypes) and the chosen list (lstTypesUsed). Selecting a
 * chosen type fills the property grid, a parallel checked list and the sample box. The checks
 * write straight into that type's UseDefaults array. LoadData must run before the dialog is used,
 * since most handlers read objRet. OK and the application checkbox both save through saveCurrent.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgDefaultValues : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private EPControl.clsToolList lstTypes;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btUseType;
		private System.Windows.Forms.Button btDelType;
		private EPControl.clsToolList lstTypesUsed;
		private EPControl.clsPropertyWnd lstProps;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.CheckedListBox lstPropsUsed;
		private System.Windows.Forms.GroupBox grpSample;
		private System.Windows.Forms.CheckBox chkApp;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Defaults being edited; null until LoadData sets it.
		/// </summary>
		private PerformerDefaults objRet=null;
		/// <summary>
		/// Entry for the type selected in lstTypesUsed; ItemCheck writes into its UseDefaults by
		/// item index, so lstPropsUsed must keep the property index order of the selected
		/// IProperties.
		/// </summary>
		private EPControl.PropertyDesignValue curValue=null;

		public dlgDefaultValues()
		{
			InitializeComponent();
			this.lstTypes.LoadTypes("");
			this.lstTypes.bCanDrop=false;
			this.lstTypesUsed.bCanDrop=false;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgDefaultValues));
            this.lstTypes = new EPControl.clsToolList();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btUseType = new System.Windows.Forms.Button();
            this.btDelType = new System.Windows.Forms.Button();
            this.lstTypesUsed = new EPControl.clsToolList();
            this.lstProps = new EPControl.clsPropertyWnd();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.lstPropsUsed = new System.Windows.Forms.CheckedListBox();
            this.grpSample = new System.Windows.Forms.GroupBox();
            this.chkApp = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lstTypes
            // 
            this.lstTypes.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(212)), ((System.Byte)(208)), ((System.Byte)(200)));
            this.lstTypes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstTypes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lstTypes.IntegralHeight = false;
            this.lstTypes.ItemHeight = 18;
            this.lstTypes.Location = new System.Drawing.Point(16, 40);
            this.lstTypes.Name = "lstTypes";
            this.lstTypes.Size = new System.Drawing.Size(160, 304);
            this.lstTypes.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "All Performer Types";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(232, 152);
            this.label2.Name = "label2";
            this.label2.TabIndex = 2;
            this.label2.Text = "All Properties";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(184, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(176, 23);
            this.label3.TabIndex = 3;
            this.label3.Text = "Performer Types to Set Defaults";
            // 
            // btUseType
            // 
            this.btUseType.Image = ((System.Drawing.Image)(resources.GetObject("btUseType.Image")));
            this.btUseType.Location = new System.Drawing.Point(184, 80);
            this.btUseType.Name = "btUseType";
            this.btUseType.Size = new System.Drawing.Size(40, 24);
            this.btUseType.TabIndex = 4;
            this.btUseType.Click += new System.EventHandler(this.btUseType_Click);
            // 
            // btDelType
            // 
            this.btDelType.Image = ((System.Drawing.Image)(resources.GetObject("btDelType.Image")));
            this.btDelType.Location = new System.Drawing.Point(184, 112);
            this.btDelType.Name = "btDelType";
            this.btDelType.Size = new System.Drawing.Size(40, 24);
            this.btDelType.TabIndex = 5;
            this.btDelType.Click += new System.EventHandler(this.btDelType_Click);
            // 
            // lstTypesUsed
            // 
            this.lstTypesUsed.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(212)), ((System.Byte)(208)), ((System.Byte)(200)));
            this.lstTypesUsed.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstTypesUsed.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lstTypesUsed.IntegralHeight = false;
            this.lstTypesUsed.ItemHeight = 18;
            this.lstTypesUsed.Location = new System.Drawing.Point(232, 40);
            this.lstTypesUsed.Name = "lstTypesUsed";
            this.lstTypesUsed.Size = new System.Drawing.Size(160, 104);
            this.lstTypesUsed.TabIndex = 6;
            this.lstTypesUsed.SelectedIndexChanged += new System.EventHandler(this.lstTypesUsed_SelectedIndexChanged);
            // 
            // lstProps
            // 
            this.lstProps.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lstProps.IntegralHeight = false;
            this.lstProps.ItemHeight = 18;
            this.lstProps.Location = new System.Drawing.Point(184, 176);
            this.lstProps.Name = "lstProps";
            this.lstProps.Size = new System.Drawing.Size(280, 168);
            this.lstProps.TabIndex = 7;
            this.lstProps.SelectedIndexChanged += new System.EventHandler(this.lstProps_SelectedIndexChanged);
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(472, 352);
            this.btOK.Name = "btOK";
            this.btOK.TabIndex = 11;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(560, 352);
            this.btCancel.Name = "btCancel";
            this.btCancel.TabIndex = 12;
            this.btCancel.Text = "Cancel";
            // 
            // lstPropsUsed
            // 
            this.lstPropsUsed.IntegralHeight = false;
            this.lstPropsUsed.Location = new System.Drawing.Point(464, 176);
            this.lstPropsUsed.Name = "lstPropsUsed";
            this.lstPropsUsed.Size = new System.Drawing.Size(168, 168);
            this.lstPropsUsed.TabIndex = 13;
            this.lstPropsUsed.SelectedIndexChanged += new System.EventHandler(this.lstPropsUsed_SelectedIndexChanged);
            this.lstPropsUsed.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstPropsUsed_ItemCheck);
            // 
            // grpSample
            // 
            this.grpSample.Location = new System.Drawing.Point(408, 8);
            this.grpSample.Name = "grpSample";
            this.grpSample.Size = new System.Drawing.Size(224, 160);
            this.grpSample.TabIndex = 14;
            this.grpSample.TabStop = false;
            this.grpSample.Text = "Sample";
            // 
            // chkApp
            // 
            this.chkApp.Location = new System.Drawing.Point(200, 352);
            this.chkApp.Name = "chkApp";
            this.chkApp.Size = new System.Drawing.Size(240, 24);
            this.chkApp.TabIndex = 15;
            this.chkApp.Text = "For this application only";
            this.chkApp.CheckedChanged += new System.EventHandler(this.chkApp_CheckedChanged);
            // 
            // dlgDefaultValues
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(642, 384);
            this.Controls.Add(this.chkApp);
            this.Controls.Add(this.grpSample);
            this.Controls.Add(this.lstPropsUsed);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.lstProps);
            this.Controls.Add(this.lstTypesUsed);
            this.Controls.Add(this.btDelType);
            this.Controls.Add(this.btUseType);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lstTypes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgDefaultValues";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Set Default Values";
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Finds the first lstTypes entry whose obj has the same runtime type as v.Properties. It
		/// removes that entry from lstTypes and returns it, or returns null when none matches.
		/// Because of the removal, a type that already has stored defaults appears only in the
		/// chosen list.
		/// </summary>
		private clsControlType getObj(PropertyDesignValue v)
		{
			Type t=v.Properties.GetType();
			for(int i=0,c=lstTypes.Items.Count;i<c;i++)
			{
				clsControlType obj=lstTypes.Items[i] as clsControlType;
				if(obj!=null && obj.obj!=null)
				{
					if(t.Equals(obj.obj.GetType()))
					{
						lstTypes.Items.RemoveAt(i);
						return obj;
					}
				}
			}
			return null;
		}

		private void reLoadData()
		{
			// Clearing first means a reload from chkApp does not leave the earlier type entries
			// behind.
			lstTypes.Items.Clear();
			lstTypes.LoadTypes("");
			// Each stored value moves its matching type entry into the chosen list and swaps in
			// the stored properties object, so the grid and sample show the stored instance;
			// values with no matching entry are skipped.
			for(int i=0,c=objRet.ValueCount;i<c;i++)
			{
				PropertyDesignValue v=objRet.GetValueType(i);
				clsControlType obj=getObj(v);
				if(obj!=null)
				{
					obj.obj =(Iepid)v.Properties;
					lstTypesUsed.Items.Add(obj);
				}
			}
		}
	
		public void LoadData(PerformerDefaults obj)
		{
			objRet=obj;
			reLoadData();
		}

		/// <summary>
		/// Builds a fresh PerformerDefaults from only the types still in lstTypesUsed, in list
		/// order, then swaps its list into objRet and saves. This is where values for types removed
		/// with btDelType are dropped.
		/// </summary>
		private void saveCurrent()
		{
			IProperties prop=null;
			PerformerDefaults obj=new PerformerDefaults();
			obj.ForApp=objRet.ForApp;
			for(int i=0;i<lstTypesUsed.Items.Count;i++)
			{
				clsControlType t=lstTypesUsed.Items[i] as clsControlType;
				if(t!=null)
				{
					prop=t.obj  as IProperties;
					PropertyDesignValue v=objRet.GetValueType(prop);
					if(v!=null)
					{
						obj.AddType(v);
					}
				}
			}
			objRet.list=obj.list;
			objRet.SaveData();
		}
	
		private void btOK_Click(object sender, System.EventArgs e)
		{
			this.saveCurrent();
			this.DialogResult=DialogResult.OK;
			this.Close();
		}

		private void btUseType_Click(object sender, System.EventArgs e)
		{
			int nIdx=this.lstTypes.SelectedIndex;
			// Only indexes above zero are accepted, so the first entry of lstTypes is never moved.
			if(nIdx>0)
			{
				clsControlType objCtrl=lstTypes.Items[nIdx] as clsControlType;
				if(objCtrl!=null)
				{
                    IProperties objProp = objCtrl.obj as IProperties;
					if(objProp!=null)
					{
						int n=this.lstTypesUsed.Items.Add(objCtrl);
						lstTypes.Items.RemoveAt(nIdx);
						this.objRet.AddType(objProp);
						// Setting the selection fires lstTypesUsed_SelectedIndexChanged, which
						// finds the value just added by AddType and fills the property lists.
						this.lstTypesUsed.SelectedIndex=n;
					}
				}
			}
		}

		/// <summary>
		/// Only moves the entry back between lists; objRet keeps its value until saveCurrent
		/// rebuilds the list.
		/// </summary>
		private void btDelType_Click(object sender, System.EventArgs e)
		{
			int nIdx=this.lstTypesUsed.SelectedIndex;
			if(nIdx>=0)
			{
				object obj=this.lstTypesUsed.Items[nIdx];
				lstTypes.Items.Add(obj);
				lstTypesUsed.Items.RemoveAt(nIdx);
			}
		}

		private void lstTypesUsed_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Everything is cleared first, so with no selection the sample box and checks stay
			// empty and setPerformer receives null.
			grpSample.Controls.Clear();
			this.lstPropsUsed.Items.Clear();
            IProperties prop = null;
			int nIdx=this.lstTypesUsed.SelectedIndex;
			if(nIdx>=0)
			{
				clsControlType objType=this.lstTypesUsed.Items[nIdx] as clsControlType;
				if(objType!=null)
				{
					prop=objType.obj as IProperties;
				}
			}
			this.lstProps.setPerformer(prop);
			if(prop!=null)
			{
				this.curValue=this.objRet.GetValueType(prop);
				if(this.curValue==null)
				{
					// Selecting a type without a stored value creates one, so every checkbox has
					// an entry to write to.
					this.curValue=this.objRet.AddType(prop);
				}
				if(this.curValue!=null)
				{
					for(int i=0,c=prop.Count;i<c;i++)
					{
						// UseDefaults is indexed by property position and must hold at least
						// prop.Count items.
						this.lstPropsUsed.Items.Add(prop.GetPropertyName(i),
							this.curValue.UseDefaults[i]);
					}
				}

				// The earlier Controls.Clear removed the previous sample, so the box only ever
				// shows the current type's control, placed at (30, 30).
				Control obj=prop as Control;
				if(obj!=null)
				{
					grpSample.Controls.Add(obj);
					obj.Left=30;
					obj.Top=30;
					obj.Visible=true;
				}
			}
		}

		private void lstPropsUsed_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(this.curValue!=null)
			{
				this.curValue.UseDefaults[e.Index]= (e.NewValue==CheckState.Checked);
			}
		}

		private void chkApp_CheckedChanged(object sender, System.EventArgs e)
		{
			// Saving happens under the old ForApp setting before it is switched, then the lists
			// reload for the new scope.
			saveCurrent();
			objRet.ForApp=chkApp.Checked;
			lstProps.Items.Clear();
			this.lstPropsUsed.Items.Clear();
			lstTypesUsed.Items.Clear();
			reLoadData();
		}

		/// <summary>
		/// Both lists hold the same properties in the same order, so one index keeps selection and
		/// scroll position in step.
		/// </summary>
		private void lstProps_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int idx=lstProps.SelectedIndex;
			if(idx>=0)
			{
				this.lstPropsUsed.TopIndex=lstProps.TopIndex;
				this.lstPropsUsed.SelectedIndex=idx;
			}
		}

		private void lstPropsUsed_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int idx=lstPropsUsed.SelectedIndex;
			if(idx>=0)
			{
				lstProps.TopIndex=this.lstPropsUsed.TopIndex;
				lstProps.SelectedIndex=idx;
			}
		}
	}
}
