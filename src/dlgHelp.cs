using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using EPControl;

namespace EP
{
	/// <summary>
	/// Summary description for dlgHelp.
	/// </summary>
	public partial class dlgHelp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picHelp;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		public dlgHelp()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}//new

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

		#region Methods

		public void LoadPicture(string sFile)
		{
			try
			{
				// A missing or unreadable file is reported instead of thrown, and the previous
				// image and size stay in place.
				Image imgHelp = Image.FromFile(sFile);
				picHelp.Image = imgHelp;
				// The window is sized to the picture box, which takes the image's size if the box
				// is set to auto-size.
				this.ClientSize = picHelp.ClientSize;
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}//LoadPicture

		#endregion
	}//dlgHelp
}//namespace EP
