// dlgYesNo: the question dialogs dlgAskApplyDelta and dlgUnReg: a text and the Yes and No buttons,
// their texts 0 (caption) to 3 (No) in the dialog's own message table.
using System;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgYesNo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		protected System.Windows.Forms.Button btYes;
		private System.Windows.Forms.Button btNo;

		public dlgYesNo()
		{
			InitializeComponent();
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
			// dlgYesNo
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
			this.Name = "dlgYesNo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The caption, the question and the button texts: texts 0 to 3 of objMsg. bYesDefault: Enter
		/// answers Yes, else No.
		/// </summary>
		protected void SetUIText(clsUIMessages objMsg, bool bYesDefault)
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btYes.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btNo.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.AcceptButton = bYesDefault ? btYes : btNo;
		}
	}
}
