using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Summary description for frmHide.
	/// </summary>
	public class frmHide : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// A borderless 1x1 window at (0,-100), above the top edge of the primary screen and absent
		/// from the taskbar, so showing it leaves nothing visible.
		/// </summary>
		public frmHide()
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
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1, 1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Location = new System.Drawing.Point(0, -100);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmHide";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "frmHide";

		}
		#endregion
	}
}
