// dlgHelp.Designer.cs: the designer half of dlgHelp, a window that shows one help picture
// (LoadPicture sizes the window to it).
namespace EP
{
	public partial class dlgHelp
	{
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.picHelp = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// picHelp
			// 
			this.picHelp.Location = new System.Drawing.Point(0, 0);
			this.picHelp.Name = "picHelp";
			this.picHelp.Size = new System.Drawing.Size(300, 200);
			this.picHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picHelp.TabStop = false;
			// 
			// dlgHelp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(300, 200);
			this.Controls.Add(this.picHelp);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgHelp";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Help";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
