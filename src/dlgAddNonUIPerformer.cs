using System;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Pick dialog of the project explorer's Application > New: lists the performer types that are
	/// not controls (an application-level performer has no page to show on), without the pointer.
	/// The type picked with OK is returned in objRet.
	/// </summary>
	public class dlgAddNonUIPerformer : System.Windows.Forms.Form
	{
		public clsControlType objRet = null;
		private EPControl.clsToolList lstToolbox;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;

		public dlgAddNonUIPerformer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms,(ushort)EP.FORMS.TOOLBOX);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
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
			this.lstToolbox = new EPControl.clsToolList();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstToolbox
			// 
			this.lstToolbox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lstToolbox.bCanDrop = false;
			this.lstToolbox.IntegralHeight = false;
			this.lstToolbox.Location = new System.Drawing.Point(0, 0);
			this.lstToolbox.Name = "lstToolbox";
			this.lstToolbox.Size = new System.Drawing.Size(264, 240);
			this.lstToolbox.TabIndex = 0;
			// 
			// btOK
			// 
			this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btOK.Location = new System.Drawing.Point(104, 248);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(184, 248);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			// 
			// dlgAddNonUIPerformer
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(264, 276);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lstToolbox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgAddNonUIPerformer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Performers";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Fills the list from the performer factory: the types clsToolList would list, less the
		/// pointer (entry 0) and every type that is a control or wraps one.
		/// </summary>
		public void AddTypes()
		{
			clsControlType[] types = clsToolList.ControlTypes;
			this.lstToolbox.Items.Clear();
			for (int i = 1; i < types.Length; i++)
			{
				Iepid o = types[i].obj;
				if (o is IChildPerformer || o is IInternal || o is Control
					|| PerformerWrapper.WrappedObject(o as IPerformer) is Control)
					continue;
				this.lstToolbox.Items.Add(types[i]);
			}
		}

		/// <summary>
		/// Case-insensitive match on the type name. Returns false when nothing matches, without
		/// changing the list selection.
		/// </summary>
		public bool SelectPerformer(string sName)
		{
			string s = sName.ToUpper();
			for (int i = 0; i < this.lstToolbox.Items.Count; i++)
			{
				clsControlType cl = this.lstToolbox.Items[i] as clsControlType;
				if (cl.obj.StaticTypeName.ToUpper() == s)
				{
					this.lstToolbox.SelectedIndex = i;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With nothing selected the dialog stays open. Cancel closes through the button's
		/// DialogResult.
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			int i = this.lstToolbox.SelectedIndex;
			if (i >= 0)
			{
				this.objRet = this.lstToolbox.Items[i] as clsControlType;
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}
	}
}
