// ctrlLabel: a flat button of the floating design bar. It draws its caption at (x, y), across or
// (SetTextDir(true)) down the button, and its picture (BackgroundImage) at (xPic, yPic); it is
// outlined while the mouse is over it. Resting the mouse on it starts its timer, whose Tick opens
// what the button stands for without a click; disableTimer stops the timer.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPDN
{
	public class ctrlLabel : Control
	{
		/// <summary>Caption position inside the button.</summary>
		public int x = 2;
		public int y = 2;
		/// <summary>Picture position inside the button.</summary>
		public int xPic = 0;
		public int yPic = 0;

		private string sCaption = "";
		private bool bVertical = false;
		private bool bHover = false;
		private Timer timer;

		/// <summary>
		/// Raised when the mouse has rested on the button for the hover delay.
		/// </summary>
		public event EventHandler Tick;

		public ctrlLabel()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			timer = new Timer();
			timer.Interval = 1000;
			timer.Tick += new EventHandler(timer_Tick);
		}

		public string sText
		{
			get { return sCaption; }
			set
			{
				sCaption = value == null ? "" : value.Replace("&", "");
				Text = sCaption;
				Invalidate();
			}
		}

		/// <summary>
		/// true: the caption runs down the button (vertical bar); false: across it.
		/// </summary>
		public void SetTextDir(bool vertical)
		{
			bVertical = vertical;
			Invalidate();
		}

		/// <summary>
		/// Stops a pending hover Tick (the button's action is already being carried out).
		/// </summary>
		public void disableTimer()
		{
			timer.Stop();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			timer.Stop();
			if (Tick != null)
				Tick(this, e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			bHover = true;
			timer.Stop();
			timer.Start();
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			bHover = false;
			timer.Stop();
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			timer.Stop();
			base.OnMouseDown(e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Color c = Parent != null ? Parent.BackColor : BackColor;
			using (SolidBrush b = new SolidBrush(bHover ? ControlPaint.Light(c) : c))
			{
				e.Graphics.FillRectangle(b, ClientRectangle);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			if (BackgroundImage != null)
				g.DrawImage(BackgroundImage, xPic, yPic, BackgroundImage.Width, BackgroundImage.Height);
			if (sCaption.Length > 0)
			{
				using (SolidBrush b = new SolidBrush(ForeColor))
				{
					if (bVertical)
					{
						using (StringFormat sf = new StringFormat(StringFormatFlags.DirectionVertical))
						{
							g.DrawString(sCaption, Font, b, x, y, sf);
						}
					}
					else
						g.DrawString(sCaption, Font, b, x, y);
				}
			}
			if (bHover)
			{
				Rectangle r = ClientRectangle;
				r.Width -= 1;
				r.Height -= 1;
				g.DrawRectangle(SystemPens.ControlDark, r);
			}
			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && timer != null)
			{
				timer.Stop();
				timer.Dispose();
				timer = null;
			}
			base.Dispose(disposing);
		}
	}
}
