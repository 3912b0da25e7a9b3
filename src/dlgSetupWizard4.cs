// dlgSetupWizard4: page of the setup wizard for an installer package: the title of the desktop
// shortcut and the program group and item the installer makes. Same layout as the other wizard
// pages (dlgSetupWizard2, dlgSetupWizard3).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgSetupWizard4 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btBack;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btNext;
		private System.Windows.Forms.Label lblWhite;
		private System.Windows.Forms.Label lblBlack;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblDesktop;
		private System.Windows.Forms.TextBox txtDesktop;
		private System.Windows.Forms.Label lblGroup;
		private System.Windows.Forms.TextBox txtGroup;
		private System.Windows.Forms.Label lblItem;
		private System.Windows.Forms.TextBox txtItem;
		private System.ComponentModel.Container components = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages(9, 0, "System", 7200, "Setup Wizard");

		private SetupWizard obj = null;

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
			this.lblDesktop = new System.Windows.Forms.Label();
			this.txtDesktop = new System.Windows.Forms.TextBox();
			this.lblGroup = new System.Windows.Forms.Label();
			this.txtGroup = new System.Windows.Forms.TextBox();
			this.lblItem = new System.Windows.Forms.Label();
			this.txtItem = new System.Windows.Forms.TextBox();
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
			this.AcceptButton = this.btNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(418, 295);
			this.Controls.Add(this.lblDesktop);
			this.Controls.Add(this.txtDesktop);
			this.Controls.Add(this.lblGroup);
			this.Controls.Add(this.txtGroup);
			this.Controls.Add(this.lblItem);
			this.Controls.Add(this.txtItem);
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
			this.Name = "dlgSetupWizard4";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Distribution Wizard";
			this.ResumeLayout(false);
		}
		#endregion

		private void SetUIText()
		{
			this.lblDesktop.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.lblGroup.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.lblItem.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
			this.btBack.Text = clsAppGlobals.objUIText.GetText(objMsg, 5);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(objMsg, 6);
			this.btNext.Text = clsAppGlobals.objUIText.GetText(objMsg, 7);
		}

		/// <summary>
		/// Shows the stored names; an empty one is offered as the application's name.
		/// </summary>
		public void LoadData(SetupWizard v)
		{
			obj = v;
			string sApp = Path.GetFileNameWithoutExtension(frmMain.sPrjFile);
			txtDesktop.Text = obj.DesktopTitle.Length > 0 ? obj.DesktopTitle : sApp;
			txtGroup.Text = obj.ProgramGroup.Length > 0 ? obj.ProgramGroup : sApp;
			txtItem.Text = obj.ProgramItem.Length > 0 ? obj.ProgramItem : sApp;
		}

		private void keepData()
		{
			obj.DesktopTitle = txtDesktop.Text.Trim();
			obj.ProgramGroup = txtGroup.Text.Trim();
			obj.ProgramItem = txtItem.Text.Trim();
		}

		private void btBack_Click(object sender, System.EventArgs e)
		{
			keepData();
			this.DialogResult = DialogResult.Retry;
			this.Close();
		}

		private void btNext_Click(object sender, System.EventArgs e)
		{
			if (txtItem.Text.Trim().Length == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 8), this.Text);
				return;
			}
			keepData();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
