// dlgSetupWizard4: page of the setup wizard for an installer package: the title of the desktop
// shortcut and the program group and item the installer makes. Its frame and buttons:
// dlgSetupWizardPage.
using System;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// LoadData must run before the frame calls keepData or goOn, since both use obj, which
	/// LoadData sets.
	/// </summary>
	public class dlgSetupWizard4 : dlgSetupWizardPage
	{
		private System.Windows.Forms.Label lblDesktop;
		private System.Windows.Forms.TextBox txtDesktop;
		private System.Windows.Forms.Label lblGroup;
		private System.Windows.Forms.TextBox txtGroup;
		private System.Windows.Forms.Label lblItem;
		private System.Windows.Forms.TextBox txtItem;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages(9, 0, "System", 7200, "Setup Wizard");

		public dlgSetupWizard4()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Distribution Wizard");
			objMsg.SetDefault(1, "Shortcuts");
			objMsg.SetDefault(2, "Desktop shortcut:");
			objMsg.SetDefault(3, "Program group:");
			objMsg.SetDefault(4, "Program item:");
			objMsg.SetDefault(5, "&Back");
			objMsg.SetDefault(6, "&Cancel");
			objMsg.SetDefault(7, "&Next");
			objMsg.SetDefault(8, "The program item needs a name.");
			// 5 is the index of the first button text: Back is 5, Cancel 6 and Next 7.
			SetFrameText(objMsg, 5);
			SetUIText();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblDesktop = new System.Windows.Forms.Label();
			this.txtDesktop = new System.Windows.Forms.TextBox();
			this.lblGroup = new System.Windows.Forms.Label();
			this.txtGroup = new System.Windows.Forms.TextBox();
			this.lblItem = new System.Windows.Forms.Label();
			this.txtItem = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			//
			// lblDesktop
			//
			this.lblDesktop.Location = new System.Drawing.Point(16, 104);
			this.lblDesktop.Name = "lblDesktop";
			this.lblDesktop.Size = new System.Drawing.Size(112, 20);
			this.lblDesktop.TabIndex = 18;
			this.lblDesktop.Text = "Desktop shortcut:";
			//
			// txtDesktop
			//
			this.txtDesktop.Location = new System.Drawing.Point(128, 104);
			this.txtDesktop.Name = "txtDesktop";
			this.txtDesktop.Size = new System.Drawing.Size(256, 20);
			this.txtDesktop.TabIndex = 19;
			//
			// lblGroup
			//
			this.lblGroup.Location = new System.Drawing.Point(16, 136);
			this.lblGroup.Name = "lblGroup";
			this.lblGroup.Size = new System.Drawing.Size(112, 20);
			this.lblGroup.TabIndex = 20;
			this.lblGroup.Text = "Program group:";
			//
			// txtGroup
			//
			this.txtGroup.Location = new System.Drawing.Point(128, 136);
			this.txtGroup.Name = "txtGroup";
			this.txtGroup.Size = new System.Drawing.Size(256, 20);
			this.txtGroup.TabIndex = 21;
			//
			// lblItem
			//
			this.lblItem.Location = new System.Drawing.Point(16, 168);
			this.lblItem.Name = "lblItem";
			this.lblItem.Size = new System.Drawing.Size(112, 20);
			this.lblItem.TabIndex = 22;
			this.lblItem.Text = "Program item:";
			//
			// txtItem
			//
			this.txtItem.Location = new System.Drawing.Point(128, 168);
			this.txtItem.Name = "txtItem";
			this.txtItem.Size = new System.Drawing.Size(256, 20);
			this.txtItem.TabIndex = 23;
			//
			// dlgSetupWizard4
			//
			this.Controls.Add(this.lblDesktop);
			this.Controls.Add(this.txtDesktop);
			this.Controls.Add(this.lblGroup);
			this.Controls.Add(this.txtGroup);
			this.Controls.Add(this.lblItem);
			this.Controls.Add(this.txtItem);
			this.Name = "dlgSetupWizard4";
			this.ResumeLayout(false);
		}
		#endregion

		private void SetUIText()
		{
			this.lblDesktop.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.lblGroup.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.lblItem.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
		}

		/// <summary>
		/// Shows the stored names; an empty one is offered as the application's name.
		/// </summary>
		public void LoadData(SetupWizard v)
		{
			obj = v;
			// The fallback is the project file's name without folder or extension, e.g.
			// C:\Work\Shop.prj gives Shop.
			string sApp = Path.GetFileNameWithoutExtension(frmMain.sPrjFile);
			// Length is read directly, so the three stored names must not be null.
			txtDesktop.Text = obj.DesktopTitle.Length > 0 ? obj.DesktopTitle : sApp;
			txtGroup.Text = obj.ProgramGroup.Length > 0 ? obj.ProgramGroup : sApp;
			txtItem.Text = obj.ProgramItem.Length > 0 ? obj.ProgramItem : sApp;
		}

		protected override void keepData()
		{
			// All three are stored trimmed; an empty desktop title or group is accepted as is.
			obj.DesktopTitle = txtDesktop.Text.Trim();
			obj.ProgramGroup = txtGroup.Text.Trim();
			obj.ProgramItem = txtItem.Text.Trim();
		}

		protected override bool goOn()
		{
			// Only the program item is required, and the check is on trimmed text, so a name of
			// spaces alone is refused and the page stays open.
			if (txtItem.Text.Trim().Length == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 8), this.Text);
				return false;
			}
			// Otherwise the frame's own goOn decides.
			return base.goOn();
		}
	}
}
