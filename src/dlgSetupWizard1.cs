// dlgSetupWizard1: first page of the setup wizard (Distribution > Application Distribute): the
// kind of setup to make: files to run from a CD, an installer package, or files for another
// installer. Its frame and buttons: dlgSetupWizardPage.
using System;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// LoadData must be called before the frame can call keepData, because keepData writes through
	/// obj, which LoadData sets.
	/// </summary>
	public class dlgSetupWizard1 : dlgSetupWizardPage
	{
		private System.Windows.Forms.RadioButton rdoCD;
		private System.Windows.Forms.RadioButton rdoPackage;
		private System.Windows.Forms.RadioButton rdoThirdParty;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages(8, 0, "System", 7180, "Setup Wizard");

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
			// 5 is the index of the first button text here: Back is 5, Cancel 6 and Next 7.
			SetFrameText(objMsg, 5);
			this.rdoCD.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.rdoPackage.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.rdoThirdParty.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
			// the first page: nothing before it
			this.btBack.Enabled = false;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.rdoCD = new System.Windows.Forms.RadioButton();
			this.rdoPackage = new System.Windows.Forms.RadioButton();
			this.rdoThirdParty = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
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
			this.Controls.Add(this.rdoThirdParty);
			this.Controls.Add(this.rdoPackage);
			this.Controls.Add(this.rdoCD);
			this.Name = "dlgSetupWizard1";
			this.ResumeLayout(false);
		}
		#endregion

		public void LoadData(SetupWizard v)
		{
			obj = v;
			// Each button is checked only on an exact match, so an unknown SetupType leaves all
			// three unchecked.
			rdoCD.Checked = (obj.SetupType == enumSetupType.RunFromCD);
			rdoPackage.Checked = (obj.SetupType == enumSetupType.Package);
			rdoThirdParty.Checked = (obj.SetupType == enumSetupType.ThirdParty);
		}

		protected override void keepData()
		{
			// Package is the fallback: it is stored when its button is checked and also when none
			// is.
			if (rdoCD.Checked)
				obj.SetupType = enumSetupType.RunFromCD;
			else if (rdoThirdParty.Checked)
				obj.SetupType = enumSetupType.ThirdParty;
			else
				obj.SetupType = enumSetupType.Package;
		}
	}
}
