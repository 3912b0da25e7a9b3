using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Summary description for FRMVerticalTransparent.
	/// </summary>
	public class FRMVerticalTransparent : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// A borderless window with no taskbar entry and a split cursor.
		/// </summary>
		public FRMVerticalTransparent()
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
				if (components != null) 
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
			//
			// FRMVerticalTransparent
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(300, 300);
			this.ControlBox = false;
			this.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FRMVerticalTransparent";
			this.ShowInTaskbar = false;
			this.TransparencyKey = System.Drawing.Color.White;

		}
		#endregion
	}
}
