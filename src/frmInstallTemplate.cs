/*
 * A setup window with a banner picture, a message label and an installation-folder text box. Each
 * edit of the folder text is pushed to the attached SetupWizard's DefaultDir. The window refuses
 * to close until bCanCancel is true, so the caller controls when it may be dismissed. OnPaint adds
 * an "Installation Folder:" caption drawn with ft inside rc.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Summary description for frmInstallTemplate.
	/// </summary>
	public class frmInstallTemplate : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Setup wizard receiving the installation folder
		/// </summary>
		public SetupWizard obj;
		/// <summary>
		/// ft and rc are the font and layout rectangle that OnPaint uses for the folder caption.
		/// </summary>
		private Font ft;
		private RectangleF rc;
		/// <summary>
		/// While false, every close attempt is cancelled in the Closing handler, including calls to
		/// Close.
		/// </summary>
		public bool bCanCancel;
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmInstallTemplate));
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(224, 304);
			this.button1.Name = "button1";
			this.button1.TabIndex = 0;
			this.button1.Text = "Cancel";
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(312, 304);
			this.button2.Name = "button2";
			this.button2.TabIndex = 1;
			this.button2.Text = "Install";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(32, 256);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(360, 20);
			this.textBox1.TabIndex = 2;
			this.textBox1.Text = "";
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 120);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(352, 80);
			this.label1.TabIndex = 3;
			this.label1.Text = "Welcome to Application setup. This application is protected by copy rights laws.";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(432, 94);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 5;
			this.pictureBox1.TabStop = false;
			// 
			// frmInstallTemplate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(424, 357);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmInstallTemplate";
			this.Text = "Application Setup";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmInstallTemplate_Closing);
			this.ResumeLayout(false);

		}
		#endregion
		private void setZorders()
		{
			// Raises the text controls and buttons above the picture box so that, where they
			// overlap, a newly set image does not cover them.
			textBox1.BringToFront();
			button1.BringToFront();
			button2.BringToFront();
			label1.BringToFront();
		}
		public void SetPicFile(string sFile)
		{
			try
			{
				// If loading fails, the error goes to NotifyException and the old image stays; the
				// z-order is reset either way.
				pictureBox1.Image=System.Drawing.Image.FromFile(sFile);
			}
			catch (Exception e)
			{
				EPControl.clsAppGlobals.NotifyException(this,e);
			}
			setZorders();
		}
		public void SetMsg(string s)
		{
			s=s.Trim();
			label1.Text=s;
			// A blank or all-space message hides the label, e.g. "  " trims to "" and gives
			// Visible false.
			label1.Visible=s.Length>0;
		}
		public void SetDefaultDir(string s)
		{
			s=s.Trim();
			textBox1.Text=s;
		}
		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{
			if (obj!=null)
			{
				// SetDefaultDir also raises this event, so a default folder reaches the wizard
				// once obj is set.
				obj.DefaultDir=textBox1.Text;
			}
		}

		private void frmInstallTemplate_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!(bCanCancel))
			{
				e.Cancel=true;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			e.Graphics.DrawString("Installation Folder:",ft,Brushes.Black,rc);
		}
	}
}
#pragma warning restore 1591 
