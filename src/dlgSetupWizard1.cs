// dlgSetupWizard1: first page of the setup wizard (Distribution > Application Distribute): the
// kind of setup to make: files to run from a CD, an installer package, or files for another
// installer. Same layout as the other wizard pages (dlgSetupWizard2, dlgSetupWizard3).
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgSetupWizard1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btBack;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btNext;
		private System.Windows.Forms.Label lblWhite;
		private System.Windows.Forms.Label lblBlack;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.RadioButton rdoCD;
		private System.Windows.Forms.RadioButton rdoPackage;
		private System.Windows.Forms.RadioButton rdoThirdParty;
		private System.ComponentModel.Container components = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages(8, 0, "System", 7180, "Setup Wizard");

		private SetupWizard obj = null;

		public dlgSetupWizard1()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Distribution Wizard");
			objMsg.SetDefault(1, "Setup Type");
			objMsg.SetDefault(2, "Files to run from a CD");
			objMsg.SetDefault(3, "Installer package");
			objMsg.SetDefault(4, "Files for another installer");
			objMsg.SetDefault(5, "&Back");
			objMsg.SetDefault(6, "&Cancel");
			objMsg.SetDefault(7, "&Next");
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.label1.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.rdoCD.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.rdoPackage.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.rdoThirdParty.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
			this.btBack.Text = clsAppGlobals.objUIText.GetText(objMsg, 5);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(objMsg, 6);
			this.btNext.Text = clsAppGlobals.objUIText.GetText(objMsg, 7);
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
			this.btBack = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.btNext = new System.Windows.Forms.Button();
			this.lblWhite = new System.Windows.Forms.Label();
			this.lblBlack = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.rdoCD = new System.Windows.Forms.RadioButton();
			this.rdoPackage = new System.Windows.Forms.RadioButton();
			this.rdoThirdParty = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			//
			// btBack
			//
			this.btBack.Enabled = false;
			this.btBack.Location = new System.Drawing.Point(136, 256);
			this.btBack.Name = "btBack";
			this.btBack.TabIndex = 17;
			this.btBack.Text = "&Back";
			//
			// btCancel
			//
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(216, 256);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 16;
			this.btCancel.Text = "&Cancel";
			//
			// btNext
			//
			this.btNext.Location = new System.Drawing.Point(296, 256);
			this.btNext.Name = "btNext";
			this.btNext.TabIndex = 15;
			this.btNext.Text = "&Next";
			this.btNext.Click += new System.EventHandler(this.btNext_Click);
			//
			// lblWhite
			//
			this.lblWhite.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.lblWhite.Location = new System.Drawing.Point(0, 242);
			this.lblWhite.Name = "lblWhite";
			this.lblWhite.Size = new System.Drawing.Size(432, 1);
			this.lblWhite.TabIndex = 14;
			//
			// lblBlack
			//
			this.lblBlack.BackColor = System.Drawing.SystemColors.ControlText;
			this.lblBlack.Location = new System.Drawing.Point(0, 240);
			this.lblBlack.Name = "lblBlack";
			this.lblBlack.Size = new System.Drawing.Size(440, 2);
			this.lblBlack.TabIndex = 13;
			//
			// label1
			//
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.Navy;
			this.label1.Location = new System.Drawing.Point(120, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 40);
			this.label1.TabIndex = 10;
			this.label1.Text = "Setup Type";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// pictureBox1
			//
			this.pictureBox1.Location = new System.Drawing.Point(16, 32);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(80, 64);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 9;
			this.pictureBox1.TabStop = false;
			//
			// rdoCD
			//
			this.rdoCD.Location = new System.Drawing.Point(128, 104);
			this.rdoCD.Name = "rdoCD";
			this.rdoCD.Size = new System.Drawing.Size(256, 24);
			this.rdoCD.TabIndex = 18;
			this.rdoCD.Text = "Files to run from a CD";
			//
			// rdoPackage
			//
			this.rdoPackage.Location = new System.Drawing.Point(128, 136);
			this.rdoPackage.Name = "rdoPackage";
			this.rdoPackage.Size = new System.Drawing.Size(256, 24);
			this.rdoPackage.TabIndex = 19;
			this.rdoPackage.Text = "Installer package";
			//
			// rdoThirdParty
			//
			this.rdoThirdParty.Location = new System.Drawing.Point(128, 168);
			this.rdoThirdParty.Name = "rdoThirdParty";
			this.rdoThirdParty.Size = new System.Drawing.Size(256, 24);
			this.rdoThirdParty.TabIndex = 20;
			this.rdoThirdParty.Text = "Files for another installer";
			//
			// dlgSetupWizard1
			//
			this.AcceptButton = this.btNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(418, 295);
			this.Controls.Add(this.rdoThirdParty);
			this.Controls.Add(this.rdoPackage);
			this.Controls.Add(this.rdoCD);
			this.Controls.Add(this.btBack);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btNext);
			this.Controls.Add(this.lblWhite);
			this.Controls.Add(this.lblBlack);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgSetupWizard1";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Distribution Wizard";
			this.ResumeLayout(false);
		}
		#endregion

		public void LoadData(SetupWizard v)
		{
			obj = v;
			rdoCD.Checked = (obj.SetupType == enumSetupType.RunFromCD);
			rdoPackage.Checked = (obj.SetupType == enumSetupType.Package);
			rdoThirdParty.Checked = (obj.SetupType == enumSetupType.ThirdParty);
		}

		private void btNext_Click(object sender, System.EventArgs e)
		{
			if (rdoCD.Checked)
				obj.SetupType = enumSetupType.RunFromCD;
			else if (rdoThirdParty.Checked)
				obj.SetupType = enumSetupType.ThirdParty;
			else
				obj.SetupType = enumSetupType.Package;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
