/*
 * Shows a borderless, always-on-top window with an icon and a name, set through ShowLang, which
 * the user drags with the left mouse button. A right-click sends an action with method ID 15 to
 * frmMain.objApp through IPerformer.DO.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Performer;

namespace EP
{
	public class frmLang : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picLang;
		private System.Windows.Forms.Label lblLang;
		private int x;
		private int y;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Client-space point where the button was pressed; dragging keeps this point under the
		/// cursor.
		/// </summary>
		int x0 = 0;
		int y0 = 0;
		bool bMoving = false;

		public frmLang()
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
			this.picLang = new System.Windows.Forms.PictureBox();
			this.lblLang = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// picLang
			// 
			this.picLang.Enabled = false;
			this.picLang.Location = new System.Drawing.Point(0, 0);
			this.picLang.Name = "picLang";
			this.picLang.Size = new System.Drawing.Size(56, 32);
			this.picLang.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picLang.TabIndex = 0;
			this.picLang.TabStop = false;
			// 
			// lblLang
			// 
			this.lblLang.Enabled = false;
			this.lblLang.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblLang.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblLang.Location = new System.Drawing.Point(56, 0);
			this.lblLang.Name = "lblLang";
			this.lblLang.Size = new System.Drawing.Size(128, 32);
			this.lblLang.TabIndex = 1;
			this.lblLang.Text = "English";
			this.lblLang.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// frmLang
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(184, 32);
			this.Controls.Add(this.lblLang);
			this.Controls.Add(this.picLang);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmLang";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "frmLang";
			this.TopMost = true;
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmLang_MouseDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.frmLang_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.frmLang_MouseMove);
			this.ResumeLayout(false);

		}
		#endregion

		public void ShowLang(string name, Image icon)
		{
			picLang.Image = icon;
			lblLang.Text = name;
		}

		private void frmLang_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				// The first left-button move only starts the drag and captures the mouse, so later
				// moves still arrive when the cursor leaves the form.
				if(!bMoving)
				{
					bMoving = true;
					this.Capture = true;
				}
				else
				{
					// Grabbed at (10,5), a move to (14,5) shifts the form 4 pixels right.
					x = this.Left + (e.X-x0);
					y = this.Top + (e.Y-y0); 
					this.Location = new Point(x,y);
				}
			}
		}

		private void frmLang_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				EPControl.clsAction Action = new EPControl.clsAction();
				Action.nMethodID = 15;
				((EPControl.IPerformer)frmMain.objApp).DO(Action, this, null);
			}
			// The grab point and cursor are recorded for any button, including right.
			x0 = e.X;
			y0 = e.Y;
			this.Cursor = Cursors.SizeAll;
		}

		private void frmLang_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Ends the drag, so the next left-button move starts a new one.
			this.Capture = false;
			bMoving = false;
			this.Cursor = Cursors.Default;
		}
	}
}
