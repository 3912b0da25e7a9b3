// dlgSetupWizard3D: closing page of the setup wizard: tells where the made setup is and what to do
// with it: files for another installer, a folder to write to a CD (SetForCD), or an installer
// package (SetForPackage). Same layout as the other wizard pages (dlgSetupWizard2, dlgSetupWizard3).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgSetupWizard3D : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btBack;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btNext;
		private System.Windows.Forms.Label lblWhite;
		private System.Windows.Forms.Label lblBlack;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Button btOpen;
		private System.ComponentModel.Container components = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages(8, 0, "System", 7240, "Setup Wizard");

		private SetupWizard obj = null;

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
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.label1.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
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
			this.btBack = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.btNext = new System.Windows.Forms.Button();
			this.lblWhite = new System.Windows.Forms.Label();
			this.lblBlack = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblInfo = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.btOpen = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// btBack
			//
			this.btBack.Location = new System.Drawing.Point(136, 256);
			this.btBack.Name = "btBack";
			this.btBack.TabIndex = 17;
			this.btBack.Text = "&Back";
			this.btBack.Click += new System.EventHandler(this.btBack_Click);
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
			this.AcceptButton = this.btNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(418, 295);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.btOpen);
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
			this.Name = "dlgSetupWizard3D";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Distribution Wizard";
			this.ResumeLayout(false);
		}
		#endregion

		private void SetUIText()
		{
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btBack.Text = clsAppGlobals.objUIText.GetText(objMsg, 5);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(objMsg, 6);
			this.btNext.Text = clsAppGlobals.objUIText.GetText(objMsg, 7);
			this.btBack.Visible = false;
			this.btCancel.Visible = false;
		}

		public void LoadData(SetupWizard v)
		{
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
			if (Directory.Exists(txtFolder.Text))
				WindowsUtility.WinUtil.spawn(this.Handle, txtFolder.Text, "", txtFolder.Text);
		}

		private void btBack_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Retry;
			this.Close();
		}

		private void btNext_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
