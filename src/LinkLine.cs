// LinkLine: the drawn link of an application or page map (frmMap) from the icon of a performer whose
// event runs actions (objStart) to the icon of the performer that carries them out (objEnd). It is an
// arrow between the icon centres, painted by the map form (MapLinkList.OnPaint), hit-tested for the
// mouse, coloured by its debug state, and it lists the event-to-action links it stands for (destList,
// EventLinkLine items). LinkCircle derives from it for an icon linked to itself.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace EP
{
	public class LinkLine
	{
		public MapObject objStart = null;
		public MapObject objEnd = null;
		public ArrayList destList = new ArrayList();
		public event EventHandler OnDrawMouseDown;

		/// <summary>
		/// Start (px0, py0) and end (px1, py1) of the line, and the point (x0, y0) where the arrow
		/// head sits (the middle of the line; the centre for a circle).
		/// </summary>
		protected double px0 = 0, py0 = 0, px1 = 0, py1 = 0;
		protected double x0 = 0, y0 = 0;
		protected Pen pen = new Pen(Color.Black, 1);
		protected Brush br = new SolidBrush(Color.Black);
		protected Point[] pts = new Point[3];
		protected int dotSize = 6;
		protected double ht = 0;
		protected Control Owner = null;

		protected enumLineState state = enumLineState.Design;
		protected bool bHighlighted = false;
		protected bool bSelected = false;
		protected bool bShifted = false;
		protected int nOffsetX = 0, nOffsetY = 0;
		/// <summary>
		/// Distance (pixels) within which a click hits the line, length of the arrow head, and the
		/// distance a shifted line keeps from its reverse.
		/// </summary>
		protected const double HitDistance = 4;
		protected const double ArrowLength = 10;
		protected const double ShiftDistance = 6;

		public LinkLine()
		{
		}

		#region state and colours
		public enumLineState State
		{
			get { return state; }
			set { state = value; }
		}

		public virtual bool Highlighted
		{
			get { return bHighlighted; }
			set
			{
				bHighlighted = value;
				Reset();
			}
		}

		public void Select()
		{
			bSelected = true;
			Reset();
		}

		public void Unselect()
		{
			bSelected = false;
			Reset();
		}

		/// <summary>
		/// Makes the pen and brush again from the state, the highlight and the selection, and
		/// repaints the line.
		/// </summary>
		public void Reset()
		{
			Color c;
			switch (state)
			{
				case enumLineState.Unexecuted: c = Color.Gray; break;
				case enumLineState.BreakPoint: c = Color.Red; break;
				case enumLineState.Executed: c = Color.Green; break;
				default: c = Color.Black; break;
			}
			if (bHighlighted)
				c = Color.Blue;
			else if (bSelected && state == enumLineState.Design)
				c = Color.RoyalBlue;
			float w = (bHighlighted || bSelected) ? 2 : 1;
			pen = new Pen(c, w);
			if (state == enumLineState.Unexecuted)
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			br = new SolidBrush(c);
			Refresh();
		}

		/// <summary>
		/// After a debug run the lines that did not run go back to their design look; executed lines
		/// keep theirs.
		/// </summary>
		public void ResetUnexecuted()
		{
			if (state != enumLineState.Executed)
			{
				state = enumLineState.Design;
				Reset();
			}
		}
		#endregion

		#region owner and map objects
		public void SetDrawOwner(Form frmMap)
		{
			Owner = frmMap;
			if (Owner != null)
				Owner.MouseDown += new MouseEventHandler(Owner_MouseDown);
		}

		private void Owner_MouseDown(object sender, MouseEventArgs e)
		{
			// while the map links an event to an action a click belongs to the linking
			frmMap map = Owner as frmMap;
			if (map != null && map.objEvent != null)
				return;
			// a line of icons the map has removed (reloaded) is no longer on it
			if (objStart == null || objStart.Parent != Owner)
				return;
			if (OnDrawMouseDown != null && e.Button == MouseButtons.Left && HitTest(e.X, e.Y))
				OnDrawMouseDown(this, EventArgs.Empty);
		}

		/// <summary>
		/// Links the two icons; the line follows them when they move.
		/// </summary>
		public void AssignMapObjects(MapObject source, MapObject dest)
		{
			objStart = source;
			objEnd = dest;
			if (objStart != null)
				objStart.LocationChanged += new EventHandler(onObjMoved);
			if (objEnd != null && objEnd != objStart)
				objEnd.LocationChanged += new EventHandler(onObjMoved);
			OnOwnerScroll();
		}

		private void onObjMoved(object sender, EventArgs e)
		{
			// the old place is repainted, then the new one
			Refresh();
			OnOwnerScroll();
		}

		/// <summary>
		/// Recomputes the ends from the icon positions (which move when the owner scrolls) and
		/// repaints.
		/// </summary>
		public void OnOwnerScroll()
		{
			if (objStart == null || objEnd == null)
				return;
			px0 = objStart.Left + objStart.Width / 2.0 + nOffsetX;
			py0 = objStart.Top + objStart.Height / 2.0 + nOffsetY;
			SetEnd(objEnd.Left + objEnd.Width / 2.0 + nOffsetX, objEnd.Top + objEnd.Height / 2.0 + nOffsetY);
			Refresh();
		}

		public int OffsetX
		{
			set
			{
				nOffsetX = value;
				OnOwnerScroll();
			}
		}

		public int OffsetY
		{
			set
			{
				nOffsetY = value;
				OnOwnerScroll();
			}
		}
		#endregion

		#region geometry
		public virtual void SetEnd(double x, double y)
		{
			px1 = x;
			py1 = y;
			Calculate();
		}

		/// <summary>
		/// Moves a link sideways so that it does not lie on top of the link going the other way.
		/// </summary>
		public virtual void Shift()
		{
			bShifted = true;
			OnOwnerScroll();
		}

		/// <summary>
		/// Middle point and arrow head (pointing from start to end) of the line.
		/// </summary>
		protected void Calculate()
		{
			double dx = px1 - px0;
			double dy = py1 - py0;
			double len = Math.Sqrt(dx * dx + dy * dy);
			double ux = 0, uy = 1;
			if (len > 0.5)
			{
				ux = dx / len;
				uy = dy / len;
			}
			if (bShifted && len > 0.5)
			{
				// perpendicular to the line, to its right seen from the start
				double sx = -uy * ShiftDistance, sy = ux * ShiftDistance;
				px0 += sx; py0 += sy; px1 += sx; py1 += sy;
			}
			x0 = (px0 + px1) / 2;
			y0 = (py0 + py1) / 2;
			// the head's tip lies ahead of the middle point, its base half an arrow behind it
			double tipX = x0 + ux * ArrowLength / 2, tipY = y0 + uy * ArrowLength / 2;
			double baseX = x0 - ux * ArrowLength / 2, baseY = y0 - uy * ArrowLength / 2;
			double wx = -uy * ArrowLength / 2, wy = ux * ArrowLength / 2;
			pts = new Point[] {
				new Point((int)tipX, (int)tipY),
				new Point((int)(baseX + wx), (int)(baseY + wy)),
				new Point((int)(baseX - wx), (int)(baseY - wy)) };
		}

		public virtual void Draw(Graphics g)
		{
			g.DrawLine(pen, (float)px0, (float)py0, (float)px1, (float)py1);
			g.FillPolygon(br, pts);
			g.FillEllipse(br, (float)(px0 - dotSize / 2.0), (float)(py0 - dotSize / 2.0), dotSize, dotSize);
		}

		/// <summary>
		/// Repaints the rectangle the line covers.
		/// </summary>
		public virtual void Refresh()
		{
			if (Owner != null && !Owner.IsDisposed)
			{
				int l = (int)Math.Min(px0, px1) - dotSize - (int)ArrowLength;
				int t = (int)Math.Min(py0, py1) - dotSize - (int)ArrowLength;
				int r = (int)Math.Max(px0, px1) + dotSize + (int)ArrowLength;
				int b = (int)Math.Max(py0, py1) + dotSize + (int)ArrowLength;
				Owner.Invalidate(new Rectangle(l, t, r - l, b - t));
			}
		}

		/// <summary>
		/// True when (x, y) is within a few pixels of the segment; ht keeps that distance.
		/// </summary>
		public virtual bool HitTest(int x, int y)
		{
			double dx = px1 - px0, dy = py1 - py0;
			double len2 = dx * dx + dy * dy;
			double t = 0;
			if (len2 > 0)
				t = Math.Max(0, Math.Min(1, ((x - px0) * dx + (y - py0) * dy) / len2));
			double cx = px0 + t * dx - x, cy = py0 + t * dy - y;
			ht = Math.Sqrt(cx * cx + cy * cy);
			return ht <= HitDistance;
		}
		#endregion

		/// <summary>
		/// True when one of the actions (searched through nested lists too) is reached by one of the
		/// event links this line stands for.
		/// </summary>
		public bool FindDestination(EventLinkDest[] actions)
		{
			if (actions == null || destList == null)
				return false;
			for (int i = 0; i < actions.Length; i++)
			{
				EventLinkDest a = actions[i];
				if (a == null)
					continue;
				EventLinkDestAction act = a as EventLinkDestAction;
				if (act != null)
				{
					for (int j = 0; j < destList.Count; j++)
					{
						EventLinkLine l = destList[j] as EventLinkLine;
						if (l != null && l.LinkedAct == act)
							return true;
					}
				}
				if (FindDestination(a.Actions))
					return true;
			}
			return false;
		}
	}
}
