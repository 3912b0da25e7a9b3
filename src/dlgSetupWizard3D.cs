// dlgSetupWizard3D: closing page of the setup wizard: tells where the made setup is and what to do
// with it: files for another installer, a folder to write to a CD (SetForCD), or an installer
// package (SetForPackage). Its frame and buttons: dlgSetupWizardPage.
using System;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgSetupWizard3D : dlgSetupWizardPage
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Button btOpen;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages(8, 0, "System", 7240, "Setup Wizard");

		public dlgSetupWizard3D()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Distribution Wizard");
			objMsg.SetDefault(1, "Finished");
			objMsg.SetDefault(2, "The application files are in the folder below. Use your own installer to install them.");
			objMsg.SetDefault(3, "The folder below holds the application to run from a CD, with AUTORUN.INF. Write the contents of the folder to a CD.");
			objMsg.SetDefault(4, "The installer package is in the folder below: the application CAB file, Install.exe and autorun.inf. Run Install.exe to install the application.");
			objMsg.SetDefault(5, "&Back");
			objMsg.SetDefault(6, "&Cancel");
			objMsg.SetDefault(7, "&Finish");
			// With nBack 5, the Back and Cancel buttons take texts 5 and 6, and the Next button
			// shows text 7, "&Finish", so this closing page ends the wizard through the base Next
			// handler, which answers OK.
			SetFrameText(objMsg, 5);
			SetUIText();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblInfo = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.btOpen = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblInfo
			//
			this.lblInfo.Location = new System.Drawing.Point(128, 88);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(264, 96);
			this.lblInfo.TabIndex = 18;
			//
			// txtFolder
			//
			this.txtFolder.Location = new System.Drawing.Point(128, 192);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(232, 20);
			this.txtFolder.TabIndex = 19;
			this.txtFolder.ReadOnly = true;
			//
			// btOpen
			//
			this.btOpen.Location = new System.Drawing.Point(360, 192);
			this.btOpen.Name = "btOpen";
			this.btOpen.Size = new System.Drawing.Size(24, 20);
			this.btOpen.TabIndex = 20;
			this.btOpen.Text = "...";
			this.btOpen.Click += new System.EventHandler(this.btOpen_Click);
			//
			// dlgSetupWizard3D
			//
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.btOpen);
			this.Name = "dlgSetupWizard3D";
			this.ResumeLayout(false);
		}
		#endregion

		private void SetUIText()
		{
			// Text 2 describes plain files for another installer; SetForCD and SetForPackage
			// replace it with text 3 or 4, so whichever is called last wins.
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			// Back and Cancel are hidden, so Finish is the only way on from this page.
			this.btBack.Visible = false;
			this.btCancel.Visible = false;
		}

		public void LoadData(SetupWizard v)
		{
			// Sets the wizard data held in the shared base field and shows its work folder.
			obj = v;
			txtFolder.Text = obj.WorkFolder;
		}

		/// <summary>The setup is a folder to run from a CD.</summary>
		public void SetForCD()
		{
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
		}

		/// <summary>The setup is an installer package.</summary>
		public void SetForPackage()
		{
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
		}

		private void btOpen_Click(object sender, System.EventArgs e)
		{
			// A folder that does not exist, or an empty box before LoadData, opens nothing.
			if (Directory.Exists(txtFolder.Text))
				WindowsUtility.WinUtil.spawn(this.Handle, txtFolder.Text, "", txtFolder.Text);
		}
	}
}
