/*
 * A borderless, topmost rubber-band form. Its white background matches TransparencyKey, so only
 * the one-pixel black outline drawn in Paint shows. A caller sets a screen anchor with
 * setStartingPoint, and each mouse move then stretches the form between that anchor and the
 * pointer. Mouse-up releases capture and, if OnFinish has a subscriber, reports the final bounds
 * and hides the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Summary description for FRMSizing.
	/// </summary>
	public class FRMSizing : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		static private Pen m_pen = new Pen(Brushes.Black,1);
		/// <summary>
		/// Anchor corner in screen coordinates; it stays fixed while the opposite corner follows
		/// the pointer.
		/// </summary>
		private int x0=0,y0=0;

		public FRMSizing()
		{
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
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = Color.White;
			this.ClientSize = new System.Drawing.Size(308, 327);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FRMSizing";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.TransparencyKey = Color.White;
			this.MouseUp+=new MouseEventHandler(FRMSizing_MouseUp);
			this.Paint += new PaintEventHandler(FRMSizing_Paint);
			this.MouseMove += new MouseEventHandler(FRMSizing_MouseMove);
		}
		#endregion

		private void FRMSizing_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			Graphics g = e.Graphics;
			g.DrawLine(m_pen,0,0,Width,0);
			g.DrawLine(m_pen,0,Height-1,Width,Height-1);
			g.DrawLine(m_pen,Width-1,0,Width-1,Height);
			g.DrawLine(m_pen,0,0,0,Height-1);
		}

		public void setStartingPoint(int x,int y){
			x0 = x;
			y0 = y;
		}

		private void FRMSizing_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			Point p = new Point(e.X,e.Y);
			// Mouse coordinates are client-relative, so they are converted before being compared
			// with the screen anchor.
			p = PointToScreen(p);

			// Example: with anchor x0=100 and the pointer at 60, Left becomes 60 and Width 40. A
			// pointer exactly at the anchor leaves that axis unchanged.
			if(p.X>x0){
				Left = x0;
				Width = p.X - x0;
			}else if(p.X < x0){
				Width = x0 - p.X;
				Left = p.X;
			}
			if(p.Y > y0){
				Top = y0;
				Height = p.Y - y0;			
			}else if(p.Y < y0){
				Height = y0 - p.Y;
				Top = p.Y;
			}
		}

		public event MoveSizeFinish OnFinish;
		private void FRMSizing_MouseUp(object sender,MouseEventArgs e) {
			Capture = false;
			if(OnFinish != null){
				OnFinish(sender,new EventArgsSizing(Left,Top,Width,Height,enumMoveType.Activator,false));
				Hide();
			}
		}
	}
}
