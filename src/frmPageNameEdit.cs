/*
 * Modal dialog that renames a page instance; SetHeader must be called before Start so objHeader is
 * set. On OK a non-empty name is checked with the project, then written to the project, the header
 * and, if open, the page form. Start returns true only after a successful rename and rethrows any
 * error caught in the OK handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using EPControl;
using System.Runtime.InteropServices;

namespace EP
{
	/// <summary>
	/// Summary description for frmPageNameEdit.
	/// </summary>
	[ComVisible(false)]	
public class frmPageNameEdit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;

		private bool bRet=false;
		private System.Exception excp=null;

		public clsPageHeader objHeader=null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmPageNameEdit()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The title and label share the text at index 79.
			Text=frmMain.objUIText.GetText(EPControl.ep.objUIForms,79);
			label1.Text=frmMain.objUIText.GetText(EPControl.ep.objUIForms,79);
			btOK.Text=frmMain.objUIText.GetText(EPControl.ep.objUIForms,2);
			btCancel.Text=frmMain.objUIText.GetText(EPControl.ep.objUIForms,3);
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
			this.txtName = new System.Windows.Forms.TextBox();
			this.btCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(48, 40);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(208, 20);
			this.txtName.TabIndex = 1;
			this.txtName.Text = "";
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(192, 80);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(24, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(110, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Page instance name:";
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(120, 80);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 4;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// frmPageNameEdit
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 122);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPageNameEdit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Page instance name";
			this.ResumeLayout(false);

		}
		#endregion

		public void SetHeader(clsPageHeader p)
		{
			objHeader=p;
			txtName.Text=objHeader.pageName;
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			bRet=false;
			Close();
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				string name=txtName.Text.Trim();
				if(name.Length==0)
				{
					EPControl.clsAppGlobals.MsgBox(this,frmMain.objUIText.GetText(EPControl.ep.objMsg,37),
						frmMain.objUIText.GetText(EPControl.ep.objMsg,38));
				}else if(frmMain.objMainForm.objPrj.CanChangeToNewPageName(objHeader.pageID,name))
				{
					frmMain.objMainForm.objPrj.UpdatePageName(objHeader.pageID,name);
					objHeader.pageName=name;
					// The page may not be open, in which case only the project and header are
					// updated.
					EPControl.EPForm frm=frmMain.objMainForm.objPageRing.FindPageByID(objHeader.pageID);
					if(frm!=null)
						frm.InstanceName=name;
					bRet=true;
					Close();
				}else
				{
					EPControl.clsAppGlobals.MsgBox(this,frmMain.objUIText.GetText(EPControl.ep.objMsg,39),
						frmMain.objUIText.GetText(EPControl.ep.objMsg,40));
					return;
				}
			}
			catch(System.Exception exp)
			{
				string msg="\r\n***********************************\r\n";
				msg+=exp.Message+"\r\n"+exp.StackTrace;
				excp=new System.Exception(msg);
				// Forces Start to take the rethrow path.
				bRet=false;
				Close();
			}
		}

		public bool Start(System.Windows.Forms.Form owner)
		{
			EPControl.clsAppGlobals.ShowModule(this,owner);

			// Only a failed rename rethrows; a Cancel leaves excp null and returns false.
			if(!bRet && excp!=null)
				throw excp;

			return bRet;
		}
	}
}
