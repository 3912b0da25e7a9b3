// dlgUnReg: File > Register on a registered copy: removes the registration from this computer.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgUnReg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btYes;
		private System.Windows.Forms.Button btNo;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(5, 0, "System", 7580, "Unregister");

		public dlgUnReg()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Unregister");
			objMsg.SetDefault(1, "This copy of the program is registered. Remove the registration from this computer?");
			objMsg.SetDefault(2, "Yes");
			objMsg.SetDefault(3, "No");
			objMsg.SetDefault(4, "The registration is removed.");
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
			this.btYes.Click += new System.EventHandler(this.btYes_Click);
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
			// dlgUnReg
			//
			this.AcceptButton = this.btNo;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btNo;
			this.ClientSize = new System.Drawing.Size(340, 100);
			this.Controls.Add(this.btNo);
			this.Controls.Add(this.btYes);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgUnReg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Unregister";
			this.ResumeLayout(false);
		}
		#endregion

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btYes.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btNo.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
		}

		/// <summary>Withdraws the registration of this copy: it runs as an unregistered one again.</summary>
		private void btYes_Click(object sender, System.EventArgs e)
		{
			frmMain.resetY();
			clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 4), this.Text);
			this.DialogResult = DialogResult.Yes;
			this.Close();
		}
	}
}
