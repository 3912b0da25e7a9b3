/*
 * PictureBox icon on a frmMap that stands for one page or control performer. While the form has a
 * pending event (objEvent set), hovering swaps in an active image and a click links this icon
 * through LinkAction. Otherwise a left drag moves the icon inside its parent, the release raises
 * OnLocationChange, a right click shows the form's context menu and a left click selects the icon.
 * SetActiveImage and RestoreOriginImage keep the first image so it can be put back. The icon also
 * collects its event links and compares itself to others by page and control id.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;
using System.Drawing.Imaging;

namespace EP
{
	/// <summary>
	/// Icon on frmMap to indicate one page / control
	/// </summary>
	public class MapObject : PictureBox
	{
		public IPerformer Performer = null;
		public int PageID = 0;
		public int ControlID = 0;

		public bool ForPage = false;
		protected int nParentID = -1;

		public string ObjName = "";
		/// <summary>
		/// Press point within the icon. OnMouseMove uses it so the icon keeps the same offset under
		/// the cursor.
		/// </summary>
		private int L1 = 0, T1 = 0;
		public EventHandler OnLocationChange = null;
		public EventLinkMap[] Links = null;

		public bool InScope = false;
		public bool Selected = false;

		/// <summary>
		/// Image from before the first SetActiveImage. Null means there is nothing to restore.
		/// </summary>
		protected Image imgOrigin = null;
		
		public MapObject()
		{
			this.Cursor = Cursors.Hand;
			this.SizeMode = PictureBoxSizeMode.StretchImage;
			this.Width = 32;
			this.Height = 32;
		}

		public void SetActiveImage(Image img)
		{
			// Only the first swap saves the image, so later swaps cannot overwrite the original
			// with an active image.
			if (this.imgOrigin == null)
				this.imgOrigin = this.Image;
			this.Image = img;
		}

		public void RestoreOriginImage()
		{
			if (this.imgOrigin != null)
			{
				this.Image = this.imgOrigin;
				this.imgOrigin = null;
			}
		}

		#region Event Procedures
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			frmMap frm = this.FindForm() as frmMap;
			if (frm != null && !frm.IsDisposed)
			{
				if (frm.objEvent != null)
					frm.SetActIcon(this);
			}
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			frmMap frm = this.FindForm() as frmMap;
			if (frm != null && !frm.IsDisposed)
			{
				// When this icon is the form's pending event, the form sets its event image
				// instead of the original being restored.
				if (frm.objEvent != this)
				{
					RestoreOriginImage();
				}
				else
					frm.SetEventIcon(this);
			}
		}

		public void OnPageClose(object sender, EventArgs e)
		{
			this.InScope = false;
			frmMap frm = this.FindForm() as frmMap;
			if (frm != null && !frm.IsDisposed)
				frm.OnPageClosed(this.Performer);
		}
		#endregion

		#region static functions
		/// <summary>
		/// Two nulls are equal. Only PageID and ControlID are compared.
		/// </summary>
		public static bool IsSame(MapObject v1, MapObject v2)
		{
			if (v1 == null)
				return (v2 == null);
			if (v2 == null)
				return false;

			if (v1.PageID != v2.PageID)
				return false;
			if (v1.ControlID != v2.ControlID)
				return false;
			return true;
		}

		/// <summary>
		/// The exact negation of IsSame.
		/// </summary>
		public static bool IsNotSame(MapObject v1, MapObject v2)
		{
			if (v1 == null)
				return !(v2 == null);
			if (v2 == null)
				return true;

			if (v1.PageID != v2.PageID)
				return true;
			if (v1.ControlID != v2.ControlID)
				return true;
			return false;
		}
		#endregion

		public int ParentID
		{
			get { return nParentID; }
			set
			{
				nParentID = value;
				// Any parent id other than -1 marks the icon as belonging to a page.
				ForPage = (nParentID != -1);
			}
		}

		/// <summary>
		/// Grows the array by one and copies all entries on each call. For example, 3 links give a
		/// new array of 4 with the link at index 3. Duplicates are not checked.
		/// </summary>
		public void AddLink(EventLinkMap link)
		{
			int c;

			if (Links == null)
			{
				c = 0;
				Links = new EventLinkMap[1];
			}
			else
			{
				c = Links.Length;
				EventLinkMap[] links = new EventLinkMap[c + 1];
				for (int i = 0; i < c; i++)
					links[i] = Links[i];

				Links = links;
			}

			Links[c] = link;
		}

		#region Event Procedures
		protected override void OnMouseDown(MouseEventArgs e)
		{
			frmMap frm = this.FindForm() as frmMap;
			if (frm != null)
			{
				// A click while an event is pending links to this icon and clears the pending
				// event. The base handler is skipped, so no drag starts.
				if (frm.objEvent != null)
				{
					frm.objEvent.RestoreOriginImage();
					frm.LinkAction(this);
					frm.objEvent = null;
				}
				else
				{
					base.OnMouseDown(e);
					L1 = e.X;
					T1 = e.Y;

					// The menu and selection apply only when the icon sits directly on the form,
					// not inside a nested container.
					frmMap parent = this.Parent as frmMap;
					if (parent != null && !parent.IsDisposed)
					{
						if (e.Button == MouseButtons.Right)
						{
							ContextMenu menu = parent.createMenu(this);
							menu.Show(this, new Point(e.X, e.Y));
						}
						else
							parent.OnSelectIcon(this);
					}
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.Parent != null && e.Button == MouseButtons.Left)
			{
				frmMap frm = this.FindForm() as frmMap;
				if (frm != null)
				{
					if (frm.objEvent != null)
						return;
					
					int width = this.Parent.Width;
					int height = this.Parent.Height;

					// For example, pressed at (5,5) and now at (20,8) in icon coordinates with
					// Left 100 gives x = 115. Each axis moves only when its new value is strictly
					// inside the parent's size.
					int x = this.Left + e.X - L1;
					int y = this.Top + e.Y - T1;
					base.OnMouseMove(e);

					if (x > 0 && x < width)
						this.Left = x;
					if (y > 0 && y < height)
						this.Top = y;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			frmMap parent = this.FindForm() as frmMap;
			if (parent != null)
			{
				// A release after a pending event only clears it and reports no location change.
				if (parent.objEvent != null)
					parent.objEvent = null;
				else
				{
					if (e.Button == MouseButtons.Left && this.OnLocationChange != null)
						this.OnLocationChange(this, e);
				}
			}
			if (this.Parent != null)
				this.Parent.Refresh();
		}
		#endregion

		/// <summary>
		/// Draws under the icon at its Left and Top in the parent's font, so the Graphics must
		/// belong to the parent.
		/// </summary>
		public void DrawName(PaintEventArgs e)
		{
			e.Graphics.DrawString(this.ObjName, this.Parent.Font, Brushes.Black, this.Left, this.Top + this.Height);
		}

		#region Event Procedure
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The selection shows as a red ellipse over the client area.
			if (this.Selected)
				e.Graphics.DrawEllipse(Pens.Red, this.ClientRectangle);
		}
		#endregion
	}
}
