// dlgAskApplyDelta: asks, when received delta releases wait in the work folder, whether to apply
// them now (Yes: the program starts update.exe and ends) or later (No: asked again).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgAskApplyDelta : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btYes;
		private System.Windows.Forms.Button btNo;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(4, 0, "System", 7440, "Update");

		public dlgAskApplyDelta()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Update");
			objMsg.SetDefault(1, "An update of the application has been received. Apply it now? The application closes and starts again.");
			objMsg.SetDefault(2, "Yes");
			objMsg.SetDefault(3, "No");
			SetUIText();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblInfo = new System.Windows.Forms.Label();
			this.btYes = new System.Windows.Forms.Button();
			this.btNo = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblInfo
			//
			this.lblInfo.Location = new System.Drawing.Point(12, 12);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(316, 48);
			this.lblInfo.TabIndex = 0;
			//
			// btYes
			//
			this.btYes.Location = new System.Drawing.Point(172, 68);
			this.btYes.Name = "btYes";
			this.btYes.Size = new System.Drawing.Size(75, 23);
			this.btYes.TabIndex = 1;
			this.btYes.Text = "Yes";
			this.btYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			//
			// btNo
			//
			this.btNo.Location = new System.Drawing.Point(253, 68);
			this.btNo.Name = "btNo";
			this.btNo.Size = new System.Drawing.Size(75, 23);
			this.btNo.TabIndex = 2;
			this.btNo.Text = "No";
			this.btNo.DialogResult = System.Windows.Forms.DialogResult.No;
			//
			// dlgAskApplyDelta
			//
			this.AcceptButton = this.btYes;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btNo;
			this.ClientSize = new System.Drawing.Size(340, 100);
			this.Controls.Add(this.btNo);
			this.Controls.Add(this.btYes);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgAskApplyDelta";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Update";
			this.ResumeLayout(false);
		}
		#endregion

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btYes.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btNo.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.TopMost = true;
		}
	}
}
