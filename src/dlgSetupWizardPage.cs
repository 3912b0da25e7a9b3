// dlgSetupWizardPage: the frame of the setup wizard pages dlgSetupWizard1, 3D, 4 and 5: a title and a
// picture at the top, a rule and the Back, Cancel and Next buttons at the bottom, in the layout of
// dlgSetupWizard2 and dlgSetupWizard3. Back keeps the page's choices and answers Retry; Next goes on
// (goOn) and answers OK.
using System;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgSetupWizardPage : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.Button btBack;
		protected System.Windows.Forms.Button btCancel;
		protected System.Windows.Forms.Button btNext;
		private System.Windows.Forms.Label lblWhite;
		private System.Windows.Forms.Label lblBlack;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;

		protected SetupWizard obj = null;

		public dlgSetupWizardPage()
		{
			InitializeComponent();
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
			// dlgSetupWizardPage
			//
			this.AcceptButton = this.btNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(418, 295);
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
			this.Name = "dlgSetupWizardPage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Distribution Wizard";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The caption (text 0) and the title (text 1) of a page, and its Back, Cancel and Next texts
		/// from text nBack on.
		/// </summary>
		protected void SetFrameText(clsUIMessages objMsg, int nBack)
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.label1.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btBack.Text = clsAppGlobals.objUIText.GetText(objMsg, nBack);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(objMsg, nBack + 1);
			this.btNext.Text = clsAppGlobals.objUIText.GetText(objMsg, nBack + 2);
		}

		/// <summary>The page's choices go into the wizard's data.</summary>
		protected virtual void keepData()
		{
		}

		/// <summary>Next: false keeps the page open (the page has said why).</summary>
		protected virtual bool goOn()
		{
			keepData();
			return true;
		}

		private void btBack_Click(object sender, System.EventArgs e)
		{
			keepData();
			this.DialogResult = DialogResult.Retry;
			this.Close();
		}

		private void btNext_Click(object sender, System.EventArgs e)
		{
			if (!goOn())
				return;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
