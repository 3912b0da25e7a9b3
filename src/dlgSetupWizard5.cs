// dlgSetupWizard5: last page of the setup wizard for an installer package: what the installer
// shows (title, picture, message) and the folder it offers to install into. The choices are kept
// (SetupWizard.SaveInterface) and written to the package's autorun.inf, the picture copied beside
// it. Its frame and buttons: dlgSetupWizardPage.
using System;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgSetupWizard5 : dlgSetupWizardPage
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.Label lblPic;
		private System.Windows.Forms.TextBox txtPic;
		private System.Windows.Forms.Button btPic;
		private System.Windows.Forms.Label lblMsg;
		private System.Windows.Forms.TextBox txtMsg;
		private System.Windows.Forms.Label lblDir;
		private System.Windows.Forms.TextBox txtDir;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages(11, 0, "System", 7220, "Setup Wizard");

		public dlgSetupWizard5()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Distribution Wizard");
			objMsg.SetDefault(1, "Installer");
			objMsg.SetDefault(2, "Title:");
			objMsg.SetDefault(3, "Picture:");
			objMsg.SetDefault(4, "Message:");
			objMsg.SetDefault(5, "Install folder:");
			objMsg.SetDefault(6, "&Back");
			objMsg.SetDefault(7, "&Cancel");
			objMsg.SetDefault(8, "&Finish");
			objMsg.SetDefault(9, "Picture file not found: ");
			objMsg.SetDefault(10, "The install folder cannot be empty.");
			// 6 is the index of the first button text: Back is 6, Cancel 7 and Finish 8.
			SetFrameText(objMsg, 6);
			// the frame's picture reaches down into the title's line
			this.lblTitle.BringToFront();
			SetUIText();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.lblPic = new System.Windows.Forms.Label();
			this.txtPic = new System.Windows.Forms.TextBox();
			this.btPic = new System.Windows.Forms.Button();
			this.lblMsg = new System.Windows.Forms.Label();
			this.txtMsg = new System.Windows.Forms.TextBox();
			this.lblDir = new System.Windows.Forms.Label();
			this.txtDir = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			//
			// lblTitle
			//
			this.lblTitle.Location = new System.Drawing.Point(16, 88);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(112, 20);
			this.lblTitle.TabIndex = 18;
			this.lblTitle.Text = "Title:";
			//
			// txtTitle
			//
			this.txtTitle.Location = new System.Drawing.Point(128, 88);
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(256, 20);
			this.txtTitle.TabIndex = 19;
			//
			// lblPic
			//
			this.lblPic.Location = new System.Drawing.Point(16, 116);
			this.lblPic.Name = "lblPic";
			this.lblPic.Size = new System.Drawing.Size(112, 20);
			this.lblPic.TabIndex = 20;
			this.lblPic.Text = "Picture:";
			//
			// txtPic
			//
			this.txtPic.Location = new System.Drawing.Point(128, 116);
			this.txtPic.Name = "txtPic";
			this.txtPic.Size = new System.Drawing.Size(232, 20);
			this.txtPic.TabIndex = 21;
			//
			// btPic
			//
			this.btPic.Location = new System.Drawing.Point(360, 116);
			this.btPic.Name = "btPic";
			this.btPic.Size = new System.Drawing.Size(24, 20);
			this.btPic.TabIndex = 22;
			this.btPic.Text = "...";
			this.btPic.Click += new System.EventHandler(this.btPic_Click);
			//
			// lblMsg
			//
			this.lblMsg.Location = new System.Drawing.Point(16, 144);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(112, 20);
			this.lblMsg.TabIndex = 23;
			this.lblMsg.Text = "Message:";
			//
			// txtMsg
			//
			this.txtMsg.Location = new System.Drawing.Point(128, 144);
			this.txtMsg.Name = "txtMsg";
			this.txtMsg.Size = new System.Drawing.Size(256, 56);
			this.txtMsg.TabIndex = 24;
			this.txtMsg.Multiline = true;
			//
			// lblDir
			//
			this.lblDir.Location = new System.Drawing.Point(16, 208);
			this.lblDir.Name = "lblDir";
			this.lblDir.Size = new System.Drawing.Size(112, 20);
			this.lblDir.TabIndex = 25;
			this.lblDir.Text = "Install folder:";
			//
			// txtDir
			//
			this.txtDir.Location = new System.Drawing.Point(128, 208);
			this.txtDir.Name = "txtDir";
			this.txtDir.Size = new System.Drawing.Size(256, 20);
			this.txtDir.TabIndex = 26;
			//
			// dlgSetupWizard5
			//
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.txtTitle);
			this.Controls.Add(this.lblPic);
			this.Controls.Add(this.txtPic);
			this.Controls.Add(this.btPic);
			this.Controls.Add(this.lblMsg);
			this.Controls.Add(this.txtMsg);
			this.Controls.Add(this.lblDir);
			this.Controls.Add(this.txtDir);
			this.Name = "dlgSetupWizard5";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// This is the Win32 call that writes one key and value into a named section of an INI
		/// file.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32")]
		private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

		private void SetUIText()
		{
			this.lblTitle.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.lblPic.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.lblMsg.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
			this.lblDir.Text = clsAppGlobals.objUIText.GetText(objMsg, 5);
		}

		public void LoadData(SetupWizard v)
		{
			obj = v;
			txtTitle.Text = obj.Title;
			txtPic.Text = obj.PicFile;
			txtMsg.Text = obj.SetupMsg;
			txtDir.Text = obj.DefaultDir;
		}

		protected override void keepData()
		{
			obj.Title = txtTitle.Text.Trim();
			obj.PicFile = txtPic.Text.Trim();
			// The message is kept untrimmed and with its line breaks; only its copy in autorun.inf
			// is flattened.
			obj.SetupMsg = txtMsg.Text;
			obj.DefaultDir = txtDir.Text.Trim();
		}

		private void btPic_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			// All files is offered too, and goOn checks only that the file exists, not its type.
			dlg.Filter = "Pictures|*.bmp;*.jpg;*.jpeg;*.gif;*.png|All files|*.*";
			dlg.FileName = txtPic.Text;
			if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
				txtPic.Text = dlg.FileName;
		}

		protected override bool goOn()
		{
			string sPic = txtPic.Text.Trim();
			// An empty path means no picture and passes; a path that is given must name an
			// existing file.
			if (sPic.Length > 0 && !File.Exists(sPic))
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 9) + sPic, this.Text);
				return false;
			}
			if (txtDir.Text.Trim().Length == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 10), this.Text);
				return false;
			}
			// keepData runs first so that SaveInterface and the INI entries use what is on the
			// page now, not what LoadData loaded.
			keepData();
			try
			{
				obj.SaveInterface();
				string tfn = Path.Combine(obj.WorkFolder, "autorun.inf");
				WritePrivateProfileString("autorun", "Title", obj.Title, tfn);
				// An INI value must fit on one line, so CR is dropped and LF becomes a space:
				// "Hello\r\nWorld" is written as "Hello World".
				WritePrivateProfileString("autorun", "Message", obj.SetupMsg.Replace("\r", "").Replace("\n", " "), tfn);
				WritePrivateProfileString("autorun", "DefaultDir", obj.DefaultDir, tfn);
				if (sPic.Length > 0)
				{
					string sName = Path.GetFileName(sPic);
					// A file of the same name in the work folder is overwritten, and only the bare
					// name is written, so Picture is found beside autorun.inf.
					File.Copy(sPic, Path.Combine(obj.WorkFolder, sName), true);
					WritePrivateProfileString("autorun", "Picture", sName, tfn);
				}
			}
			catch (Exception err)
			{
				// Any failure in saving, writing or copying is reported and the page stays open;
				// steps done before the failure are not undone.
				clsAppGlobals.NotifyException(this, err);
				return false;
			}
			// Success returns true directly, without asking the frame's goOn.
			return true;
		}
	}
}
