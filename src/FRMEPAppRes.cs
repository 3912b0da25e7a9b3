#pragma warning disable 1591

namespace EP
{
	/// <summary>
	/// Summary description for FRMEPAppRes.
	/// </summary>
	public class FRMEPAppRes : System.Windows.Forms.Form
	{
		/// <summary>
		/// The fields come in pairs such as picTools/picTools2, and each pair shares one size.
		/// </summary>
		private System.Windows.Forms.PictureBox picTools;
		private System.Windows.Forms.PictureBox picTools2;
		private System.Windows.Forms.PictureBox picMiniBT;
		private System.Windows.Forms.PictureBox picMiniBT2;
		private System.Windows.Forms.PictureBox picProp;
		private System.Windows.Forms.PictureBox picProp2;
		private System.Windows.Forms.PictureBox picTask;
		private System.Windows.Forms.PictureBox picTask2;
		private System.Windows.Forms.PictureBox picApp;
		private System.Windows.Forms.PictureBox picPrj;
		private System.Windows.Forms.PictureBox picMenu2;
		private System.Windows.Forms.PictureBox picMenu;
		private System.Windows.Forms.PictureBox pic_prj2;
		private System.Windows.Forms.PictureBox pic_prj;
		private System.Windows.Forms.PictureBox picHomePage;
		private System.Windows.Forms.PictureBox picForm;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FRMEPAppRes()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent never assigns components, so components stays null here and only
			// the base class disposes the picture boxes.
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FRMEPAppRes));
			this.picTools = new System.Windows.Forms.PictureBox();
			this.picMiniBT2 = new System.Windows.Forms.PictureBox();
			this.picTools2 = new System.Windows.Forms.PictureBox();
			this.picTask = new System.Windows.Forms.PictureBox();
			this.picProp2 = new System.Windows.Forms.PictureBox();
			this.picApp = new System.Windows.Forms.PictureBox();
			this.picProp = new System.Windows.Forms.PictureBox();
			this.picMiniBT = new System.Windows.Forms.PictureBox();
			this.picPrj = new System.Windows.Forms.PictureBox();
			this.picTask2 = new System.Windows.Forms.PictureBox();
			this.picMenu2 = new System.Windows.Forms.PictureBox();
			this.picMenu = new System.Windows.Forms.PictureBox();
			this.pic_prj2 = new System.Windows.Forms.PictureBox();
			this.pic_prj = new System.Windows.Forms.PictureBox();
			this.picHomePage = new System.Windows.Forms.PictureBox();
			this.picForm = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// picTools
			// 
			this.picTools.Image = (System.Drawing.Image)(resources.GetObject("picTools.Image"));
			this.picTools.Location = new System.Drawing.Point(144, 32);
			this.picTools.Name = "picTools";
			this.picTools.Size = new System.Drawing.Size(18, 20);
			this.picTools.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picTools.TabIndex = 0;
			this.picTools.TabStop = false;
			// 
			// picMiniBT2
			// 
			this.picMiniBT2.Image = (System.Drawing.Image)(resources.GetObject("picMiniBT2.Image"));
			this.picMiniBT2.Location = new System.Drawing.Point(168, 64);
			this.picMiniBT2.Name = "picMiniBT2";
			this.picMiniBT2.Size = new System.Drawing.Size(24, 24);
			this.picMiniBT2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picMiniBT2.TabIndex = 3;
			this.picMiniBT2.TabStop = false;
			// 
			// picTools2
			// 
			this.picTools2.Image = (System.Drawing.Image)(resources.GetObject("picTools2.Image"));
			this.picTools2.Location = new System.Drawing.Point(176, 32);
			this.picTools2.Name = "picTools2";
			this.picTools2.Size = new System.Drawing.Size(18, 20);
			this.picTools2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picTools2.TabIndex = 1;
			this.picTools2.TabStop = false;
			// 
			// picTask
			// 
			this.picTask.Image = (System.Drawing.Image)(resources.GetObject("picTask.Image"));
			this.picTask.Location = new System.Drawing.Point(144, 128);
			this.picTask.Name = "picTask";
			this.picTask.Size = new System.Drawing.Size(18, 21);
			this.picTask.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picTask.TabIndex = 6;
			this.picTask.TabStop = false;
			// 
			// picProp2
			// 
			this.picProp2.Image = (System.Drawing.Image)(resources.GetObject("picProp2.Image"));
			this.picProp2.Location = new System.Drawing.Point(168, 96);
			this.picProp2.Name = "picProp2";
			this.picProp2.Size = new System.Drawing.Size(19, 18);
			this.picProp2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picProp2.TabIndex = 5;
			this.picProp2.TabStop = false;
			// 
			// picApp
			// 
			this.picApp.Image = (System.Drawing.Image)(resources.GetObject("picApp.Image"));
			this.picApp.Location = new System.Drawing.Point(176, 168);
			this.picApp.Name = "picApp";
			this.picApp.Size = new System.Drawing.Size(32, 32);
			this.picApp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picApp.TabIndex = 8;
			this.picApp.TabStop = false;
			// 
			// picProp
			// 
			this.picProp.Image = (System.Drawing.Image)(resources.GetObject("picProp.Image"));
			this.picProp.Location = new System.Drawing.Point(136, 96);
			this.picProp.Name = "picProp";
			this.picProp.Size = new System.Drawing.Size(19, 18);
			this.picProp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picProp.TabIndex = 4;
			this.picProp.TabStop = false;
			// 
			// picMiniBT
			// 
			this.picMiniBT.Image = (System.Drawing.Image)(resources.GetObject("picMiniBT.Image"));
			this.picMiniBT.Location = new System.Drawing.Point(136, 64);
			this.picMiniBT.Name = "picMiniBT";
			this.picMiniBT.Size = new System.Drawing.Size(24, 24);
			this.picMiniBT.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picMiniBT.TabIndex = 2;
			this.picMiniBT.TabStop = false;
			// 
			// picPrj
			// 
			this.picPrj.Image = (System.Drawing.Image)(resources.GetObject("picPrj.Image"));
			this.picPrj.Location = new System.Drawing.Point(176, 208);
			this.picPrj.Name = "picPrj";
			this.picPrj.Size = new System.Drawing.Size(16, 16);
			this.picPrj.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picPrj.TabIndex = 9;
			this.picPrj.TabStop = false;
			// 
			// picTask2
			// 
			this.picTask2.Image = (System.Drawing.Image)(resources.GetObject("picTask2.Image"));
			this.picTask2.Location = new System.Drawing.Point(176, 128);
			this.picTask2.Name = "picTask2";
			this.picTask2.Size = new System.Drawing.Size(18, 21);
			this.picTask2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picTask2.TabIndex = 7;
			this.picTask2.TabStop = false;
			// 
			// picMenu2
			// 
			this.picMenu2.Image = (System.Drawing.Image)(resources.GetObject("picMenu2.Image"));
			this.picMenu2.Location = new System.Drawing.Point(240, 128);
			this.picMenu2.Name = "picMenu2";
			this.picMenu2.Size = new System.Drawing.Size(19, 18);
			this.picMenu2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picMenu2.TabIndex = 11;
			this.picMenu2.TabStop = false;
			// 
			// picMenu
			// 
			this.picMenu.Image = (System.Drawing.Image)(resources.GetObject("picMenu.Image"));
			this.picMenu.Location = new System.Drawing.Point(208, 128);
			this.picMenu.Name = "picMenu";
			this.picMenu.Size = new System.Drawing.Size(19, 18);
			this.picMenu.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picMenu.TabIndex = 10;
			this.picMenu.TabStop = false;
			// 
			// pic_prj2
			// 
			this.pic_prj2.Image = (System.Drawing.Image)(resources.GetObject("pic_prj2.Image"));
			this.pic_prj2.Location = new System.Drawing.Point(64, 32);
			this.pic_prj2.Name = "pic_prj2";
			this.pic_prj2.Size = new System.Drawing.Size(15, 18);
			this.pic_prj2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pic_prj2.TabIndex = 13;
			this.pic_prj2.TabStop = false;
			// 
			// pic_prj
			// 
			this.pic_prj.Image = (System.Drawing.Image)(resources.GetObject("pic_prj.Image"));
			this.pic_prj.Location = new System.Drawing.Point(32, 32);
			this.pic_prj.Name = "pic_prj";
			this.pic_prj.Size = new System.Drawing.Size(15, 18);
			this.pic_prj.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pic_prj.TabIndex = 12;
			this.pic_prj.TabStop = false;
			// 
			// picHomePage
			// 
			this.picHomePage.Image = (System.Drawing.Image)(resources.GetObject("picHomePage.Image"));
			this.picHomePage.Location = new System.Drawing.Point(32, 144);
			this.picHomePage.Name = "picHomePage";
			this.picHomePage.Size = new System.Drawing.Size(32, 32);
			this.picHomePage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picHomePage.TabIndex = 14;
			this.picHomePage.TabStop = false;
			// 
			// picForm
			// 
			this.picForm.Image = (System.Drawing.Image)(resources.GetObject("picForm.Image"));
			this.picForm.Location = new System.Drawing.Point(32, 200);
			this.picForm.Name = "picForm";
			this.picForm.Size = new System.Drawing.Size(32, 32);
			this.picForm.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picForm.TabIndex = 15;
			this.picForm.TabStop = false;
			// 
			// FRMEPAppRes
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.picForm);
			this.Controls.Add(this.picHomePage);
			this.Controls.Add(this.pic_prj2);
			this.Controls.Add(this.pic_prj);
			this.Controls.Add(this.picMenu2);
			this.Controls.Add(this.picMenu);
			this.Controls.Add(this.picPrj);
			this.Controls.Add(this.picApp);
			this.Controls.Add(this.picTask2);
			this.Controls.Add(this.picTask);
			this.Controls.Add(this.picProp2);
			this.Controls.Add(this.picProp);
			this.Controls.Add(this.picMiniBT2);
			this.Controls.Add(this.picMiniBT);
			this.Controls.Add(this.picTools2);
			this.Controls.Add(this.picTools);
			this.Name = "FRMEPAppRes";
			this.ShowInTaskbar = false;
			this.Text = "FRMEPAppRes";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
#pragma warning restore 1591
