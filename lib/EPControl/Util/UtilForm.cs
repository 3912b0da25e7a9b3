// UtilForm: window placement helpers: moves a tool window off another window it covers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	public static class UtilForm
	{
		/// <summary>
		/// If frmNonUIComponents overlaps frmProperty, it is moved beside it (right, left, below or
		/// above, the first place that fits the screen); when no side fits, it goes to the side
		/// with the most room, kept on the screen.
		/// </summary>
		public static void UncoverForm(Form frmNonUIComponents, Form frmProperty)
		{
			if (frmNonUIComponents == null || frmProperty == null) return;
			if (frmNonUIComponents.IsDisposed || frmProperty.IsDisposed) return;
			if (!frmProperty.Visible || frmNonUIComponents == frmProperty) return;
			Rectangle r = frmNonUIComponents.Bounds;
			Rectangle o = frmProperty.Bounds;
			if (!r.IntersectsWith(o)) return;
			Rectangle scr = Screen.FromRectangle(o).WorkingArea;
			Point[] places = new Point[]
			{
				new Point(o.Right, r.Top),
				new Point(o.Left - r.Width, r.Top),
				new Point(r.Left, o.Bottom),
				new Point(r.Left, o.Top - r.Height)
			};
			foreach (Point p in places)
			{
				Rectangle t = new Rectangle(p, r.Size);
				if (scr.Contains(t))
				{
					frmNonUIComponents.Location = p;
					return;
				}
			}
			// no side fits: use the side with most room and keep the window on the screen
			int right = scr.Right - o.Right, left = o.Left - scr.Left;
			int x = right >= left ? o.Right : o.Left - r.Width;
			x = Math.Max(scr.Left, Math.Min(x, scr.Right - r.Width));
			int y = Math.Max(scr.Top, Math.Min(r.Top, scr.Bottom - r.Height));
			frmNonUIComponents.Location = new Point(x, y);
		}
	}
}
