// ToolBox: the tabbed toolbox control. Tab headers are stacked: the selected tab's header, with those
// before it, at the top, the rest at the bottom, and the selected tab's items (or its hosted control)
// in between. Items are drawn as a list or as small icons, can be selected, scrolled with the wheel,
// dragged out (drag format EPControl.clsControlType.CONTROLTYPE, the data being the item's GetData)
// and, with AllowSwappingByDragDrop, dropped on another item of the same tab to swap places. The
// right mouse button shows the tab's item menu. When the items do not fit, scroll buttons appear
// at the top and bottom of the tab; holding one repeats after InitialScrollDelay, every ScrollDelay.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace EPToolBox
{
	/// <summary>
	/// tabs holds ToolBoxTab objects in header order; images is one list shared by all tabs, and
	/// items refer to it by index; nSelectedTab is -1 while no tab is open.
	/// </summary>
	public class ToolBox : Control
	{
		/// <summary>
		/// A private format that carries the ToolBoxItem itself; OnDragOver and OnDragDrop swap
		/// only when it is present, so drops from other sources are ignored.
		/// </summary>
		private const string FORMAT_ITEM = "EPToolBox.ToolBoxItem";

		private ArrayList tabs = new ArrayList();
		private ArrayList images = new ArrayList();
		private int nSelectedTab = -1;
		/// <summary>
		/// hoverItem and nHoverTab follow the pointer for painting. downItem is the item pressed
		/// with the left button, a pending drag until the pointer moves far enough.
		/// </summary>
		private ToolBoxItem hoverItem = null;
		private int nHoverTab = -1;
		private ToolBoxItem downItem = null;
		private Point ptDown;
		private Timer scrollTimer;
		/// <summary>
		/// -1 while the up button is held, 1 for down, 0 when not scrolling; painting also uses it
		/// to draw the held button pushed.
		/// </summary>
		private int nScrollDir = 0;
		/// <summary>
		/// The side of a scroll button in pixels; a content area lower than two buttons (32 pixels)
		/// shows none.
		/// </summary>
		private const int SCROLLBUTTON = 16;

		#region appearance
		public bool AllowSwappingByDragDrop { get; set; }
		public int InitialScrollDelay { get; set; }
		public Color ItemBackgroundColor { get; set; }
		public Color ItemBorderColor { get; set; }
		public int ItemHeight { get; set; }
		public Color ItemHoverColor { get; set; }
		public Color ItemHoverTextColor { get; set; }
		public Color ItemNormalColor { get; set; }
		public Color ItemNormalTextColor { get; set; }
		public Color ItemSelectedColor { get; set; }
		public Color ItemSelectedTextColor { get; set; }
		public int ItemSpacing { get; set; }
		public Size LargeItemSize { get; set; }
		public int LayoutDelay { get; set; }
		public int ScrollDelay { get; set; }
		public bool SelectAllTextWhileRenaming { get; set; }
		public bool ShowOnlyOneItemPerRow { get; set; }
		public Size SmallItemSize { get; set; }
		public int TabHeight { get; set; }
		public Color TabHoverTextColor { get; set; }
		public Color TabNormalTextColor { get; set; }
		public Color TabSelectedTextColor { get; set; }
		public int TabSpacing { get; set; }
		public bool UseItemColorInRename { get; set; }
		#endregion

		public ToolBox()
		{
			// Double buffering with AllPaintingInWmPaint lets OnPaint redraw everything without
			// flicker, ResizeRedraw repaints on every size change, and Selectable lets OnMouseDown
			// take the focus so wheel messages arrive.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			AllowSwappingByDragDrop = true;
			ItemHeight = 20;
			ItemSpacing = 2;
			ItemBackgroundColor = Color.Empty;
			ItemBorderColor = Color.Empty;
			ItemHoverColor = SystemColors.ControlLight;
			ItemHoverTextColor = SystemColors.ControlText;
			ItemNormalColor = SystemColors.Control;
			ItemNormalTextColor = SystemColors.ControlText;
			ItemSelectedColor = Color.White;
			ItemSelectedTextColor = SystemColors.ControlText;
			LargeItemSize = new Size(64, 64);
			SmallItemSize = new Size(32, 32);
			TabHeight = 18;
			TabSpacing = 1;
			TabHoverTextColor = SystemColors.HotTrack;
			TabNormalTextColor = SystemColors.ControlText;
			TabSelectedTextColor = SystemColors.ControlText;
			// The delays are in milliseconds.
			InitialScrollDelay = 500;
			ScrollDelay = 60;
			LayoutDelay = 10;
			BackColor = SystemColors.Control;
			// A Windows Forms timer ticks on the UI thread, so its handler can change the scroll
			// state and invalidate directly.
			scrollTimer = new Timer();
			scrollTimer.Tick += new EventHandler(scrollTimer_Tick);
		}

		protected override void Dispose(bool disposing)
		{
			// The timer is stopped before disposing, and the field is set to null; stopScrolling
			// checks for null, so a late mouse event after disposal does not touch it.
			if (disposing && scrollTimer != null)
			{
				scrollTimer.Stop();
				scrollTimer.Dispose();
				scrollTimer = null;
			}
			base.Dispose(disposing);
		}

		#region tabs
		public void AddTab(ToolBoxTab tab)
		{
			if (tab == null)
				return;
			// The tab's parent field points back to this control.
			tab.parent = this;
			tabs.Add(tab);
			// Only the first tab added becomes selected; later additions keep the selection.
			if (nSelectedTab < 0)
				nSelectedTab = 0;
			// A new tab after the selected one moves the bottom of the content area, so the hosted
			// control's bounds must be recomputed.
			PlaceTabControls();
			Invalidate();
		}

		public int TabCount
		{
			get { return tabs.Count; }
		}

		public ToolBoxTab this[int i]
		{
			// Out-of-range indexes, including -1, give null; code such as this[nSelectedTab]
			// relies on this when no tab is open.
			get { return (i >= 0 && i < tabs.Count) ? (ToolBoxTab)tabs[i] : null; }
		}

		/// <summary>The tab shown open; -1 for none.</summary>
		public int SelectedTabIndex
		{
			get { return nSelectedTab; }
			set
			{
				// Any out-of-range value closes all tabs (-1). The hover item is cleared because
				// it belonged to the old tab.
				nSelectedTab = (value >= 0 && value < tabs.Count) ? value : -1;
				hoverItem = null;
				PlaceTabControls();
				Invalidate();
			}
		}

		/// <summary>Fills every tab.</summary>
		public void LoadItems()
		{
			for (int i = 0; i < tabs.Count; i++)
				((ToolBoxTab)tabs[i]).LoadItems();
			PlaceTabControls();
			Invalidate();
		}
		#endregion

		#region images
		/// <summary>Adds an image to the images shared by the tabs; returns its index (-1 for none).</summary>
		public int AddImage(Image img)
		{
			if (img == null)
				return -1;
			images.Add(img);
			return images.Count - 1;
		}

		internal Image GetImage(int i)
		{
			return (i >= 0 && i < images.Count) ? (Image)images[i] : null;
		}
		#endregion

		#region layout
		private int headerStep
		{
			get { return TabHeight + TabSpacing; }
		}

		private Rectangle headerRect(int i)
		{
			int y;
			// Headers up to the selected one stack from the top; the rest stack from the bottom.
			// With TabHeight 18, TabSpacing 1 (step 19), four tabs, tab 1 selected and a height of
			// 200: tab 0 is at 0, tab 1 at 19, tab 2 at 200-2*19=162, and tab 3 at 181. With no
			// selection every header stacks from the top.
			if (nSelectedTab < 0 || i <= nSelectedTab)
				y = i * headerStep;
			else
				y = ClientSize.Height - (tabs.Count - i) * headerStep;
			return new Rectangle(0, y, ClientSize.Width, TabHeight);
		}

		/// <summary>The area of the selected tab's items.</summary>
		internal Rectangle contentRect
		{
			get
			{
				if (nSelectedTab < 0)
					return Rectangle.Empty;
				// Same example: top = 2*19 = 38, bottom = 200 - (4-1-1)*19 = 162, so the content
				// is 124 high; Math.Max gives 0 when the control is too short.
				int top = (nSelectedTab + 1) * headerStep;
				int bottom = ClientSize.Height - (tabs.Count - nSelectedTab - 1) * headerStep;
				return new Rectangle(0, top, ClientSize.Width, Math.Max(0, bottom - top));
			}
		}

		private int columns(ToolBoxTab tab)
		{
			if (tab.View == ViewMode.List || ShowOnlyOneItemPerRow)
				return 1;
			Size s = tab.View == ViewMode.SmallIcon ? SmallItemSize : LargeItemSize;
			// For example, a width of 200 with small icons of 32 and spacing 2 gives 200/34 = 5
			// columns; at least one column is always returned.
			return Math.Max(1, ClientSize.Width / (s.Width + ItemSpacing));
		}

		private Size cellSize(ToolBoxTab tab)
		{
			if (tab.View == ViewMode.List)
				return new Size(ClientSize.Width, ItemHeight);
			return tab.View == ViewMode.SmallIcon ? SmallItemSize : LargeItemSize;
		}

		/// <summary>The rectangle of item i of a tab (scrolled), inside the content area.</summary>
		private Rectangle itemRect(ToolBoxTab tab, int i)
		{
			Rectangle c = contentRect;
			Size s = cellSize(tab);
			int cols = columns(tab);
			int row = i / cols;
			int col = i % cols;
			int w = tab.View == ViewMode.List ? c.Width : s.Width;
			// Columns step by cell width plus ItemSpacing from the left edge; rows start
			// ItemSpacing below the content top and are shifted up by the tab's scroll offset.
			return new Rectangle(c.Left + col * (s.Width + ItemSpacing), c.Top + ItemSpacing + row * (s.Height + ItemSpacing) - tab.nScroll, w, s.Height);
		}

		private int contentHeight(ToolBoxTab tab)
		{
			if (tab.ItemCount == 0)
				return 0;
			Size s = cellSize(tab);
			// Rows round up: 11 items in 5 columns make 3 rows, so small icons need 2 + 3*34 = 104
			// pixels.
			int rows = (tab.ItemCount + columns(tab) - 1) / columns(tab);
			return ItemSpacing + rows * (s.Height + ItemSpacing);
		}

		private void clampScroll(ToolBoxTab tab)
		{
			// The largest scroll offset is content height minus visible height: 104 - 60 = 44. The
			// lower bound is applied second, so content shorter than the area scrolls to 0.
			int max = Math.Max(0, contentHeight(tab) - contentRect.Height);
			if (tab.nScroll > max)
				tab.nScroll = max;
			if (tab.nScroll < 0)
				tab.nScroll = 0;
		}

		#region scroll buttons
		/// <summary>The button scrolling the selected tab's items up; empty when they cannot go up.</summary>
		private Rectangle scrollUpRect
		{
			get
			{
				ToolBoxTab tab = this[nSelectedTab];
				Rectangle c = contentRect;
				// The up button appears only when the tab is scrolled, shows items rather than a
				// hosted control, and the area is at least 32 pixels high.
				if (tab == null || tab.Control != null || tab.nScroll <= 0 || c.Height < 2 * SCROLLBUTTON)
					return Rectangle.Empty;
				return new Rectangle(c.Right - SCROLLBUTTON - 2, c.Top + 2, SCROLLBUTTON, SCROLLBUTTON);
			}
		}

		/// <summary>The button scrolling the selected tab's items down; empty when they cannot go down.</summary>
		private Rectangle scrollDownRect
		{
			get
			{
				ToolBoxTab tab = this[nSelectedTab];
				Rectangle c = contentRect;
				if (tab == null || tab.Control != null || c.Height < 2 * SCROLLBUTTON)
					return Rectangle.Empty;
				// The down button disappears once the scroll offset reaches the end: with 104
				// pixels of content in 60, at offset 44.
				if (tab.nScroll >= contentHeight(tab) - c.Height)
					return Rectangle.Empty;
				return new Rectangle(c.Right - SCROLLBUTTON - 2, c.Bottom - SCROLLBUTTON - 2, SCROLLBUTTON, SCROLLBUTTON);
			}
		}

		/// <summary>Scrolls the selected tab by one row up (dir -1) or down (dir 1).</summary>
		private void scrollStep(int dir)
		{
			ToolBoxTab tab = this[nSelectedTab];
			if (tab == null)
				return;
			// One step is one row, 34 pixels for small icons of 32 with spacing 2; clampScroll
			// keeps the result in range.
			tab.nScroll += dir * (cellSize(tab).Height + ItemSpacing);
			clampScroll(tab);
			Invalidate();
		}

		/// <summary>
		/// While a scroll button is held: the first repeat after InitialScrollDelay, then one every
		/// ScrollDelay milliseconds.
		/// </summary>
		private void scrollTimer_Tick(object sender, EventArgs e)
		{
			// OnMouseDown starts the timer with InitialScrollDelay; the first tick switches it to
			// ScrollDelay, so only the first wait is the long one. Math.Max keeps the interval at
			// least 1.
			scrollTimer.Interval = Math.Max(1, ScrollDelay);
			if (nScrollDir == 0)
			{
				scrollTimer.Stop();
				return;
			}
			scrollStep(nScrollDir);
			// Scrolling stops by itself when the held button disappears at either end.
			if ((nScrollDir < 0 && scrollUpRect.IsEmpty) || (nScrollDir > 0 && scrollDownRect.IsEmpty))
				stopScrolling();
		}

		private void stopScrolling()
		{
			nScrollDir = 0;
			if (scrollTimer != null)
				scrollTimer.Stop();
		}
		#endregion

		internal void EnsureVisible(ToolBoxTab tab, int i)
		{
			if (tab == null || i < 0 || i >= tab.ItemCount)
				return;
			int t = tabs.IndexOf(tab);
			// Selecting the item's tab first also places hosted controls and clears the hover
			// item.
			if (t != nSelectedTab)
				SelectedTabIndex = t;
			Rectangle c = contentRect;
			Rectangle r = itemRect(tab, i);
			// The offset changes by the overshoot plus ItemSpacing: an item whose top is 10 pixels
			// above the content area scrolls it back by 12.
			if (r.Top < c.Top)
				tab.nScroll -= c.Top - r.Top + ItemSpacing;
			else if (r.Bottom > c.Bottom)
				tab.nScroll += r.Bottom - c.Bottom + ItemSpacing;
			clampScroll(tab);
			Invalidate();
		}

		/// <summary>Shows the hosted control of the selected tab over the content area; hides the others.</summary>
		internal void PlaceTabControls()
		{
			for (int i = 0; i < tabs.Count; i++)
			{
				Control c = ((ToolBoxTab)tabs[i]).Control;
				if (c == null)
					continue;
				if (i == nSelectedTab)
				{
					// A hosted control becomes a child the first time its tab is shown and stays
					// one afterwards; other tabs' controls are only hidden.
					if (c.Parent != this)
						Controls.Add(c);
					c.Bounds = contentRect;
					c.Visible = true;
				}
				else
					c.Visible = false;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			PlaceTabControls();
			// A taller area lowers the largest scroll offset, so the offset is clamped again.
			if (this[nSelectedTab] != null)
				clampScroll(this[nSelectedTab]);
			Invalidate();
		}
		#endregion

		#region hit test
		private int tabAt(Point p)
		{
			for (int i = 0; i < tabs.Count; i++)
			{
				if (headerRect(i).Contains(p))
					return i;
			}
			return -1;
		}

		private ToolBoxItem itemAt(Point p)
		{
			ToolBoxTab tab = this[nSelectedTab];
			if (tab == null || tab.Control != null || !contentRect.Contains(p))
				return null;
			// Presses on the scroll buttons must not hit the items beneath them.
			if (scrollUpRect.Contains(p) || scrollDownRect.Contains(p))
				return null;
			for (int i = 0; i < tab.ItemCount; i++)
			{
				if (itemRect(tab, i).Contains(p))
					return tab[i];
			}
			return null;
		}

		private int indexOf(ToolBoxTab tab, ToolBoxItem item)
		{
			for (int i = 0; i < tab.ItemCount; i++)
			{
				if (tab[i] == item)
					return i;
			}
			return -1;
		}
		#endregion

		#region painting
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Paint order matters: items clipped to the content area first, then the scroll
			// buttons over them, then the headers last, so they cover anything beneath.
			g.Clear(BackColor);
			ToolBoxTab sel = this[nSelectedTab];
			if (sel != null && sel.Control == null)
			{
				Rectangle c = contentRect;
				g.SetClip(c);
				for (int i = 0; i < sel.ItemCount; i++)
				{
					Rectangle r = itemRect(sel, i);
					// Rows outside the content area are skipped rather than drawn and clipped.
					if (r.Bottom < c.Top || r.Top > c.Bottom)
						continue;
					paintItem(g, sel, sel[i], r, i == sel.SelectedItemIndex);
				}
				g.ResetClip();
			}
			Rectangle ru = scrollUpRect;
			if (!ru.IsEmpty)
				ControlPaint.DrawScrollButton(g, ru, ScrollButton.Up, nScrollDir < 0 ? ButtonState.Pushed : ButtonState.Normal);
			Rectangle rd = scrollDownRect;
			if (!rd.IsEmpty)
				ControlPaint.DrawScrollButton(g, rd, ScrollButton.Down, nScrollDir > 0 ? ButtonState.Pushed : ButtonState.Normal);
			for (int i = 0; i < tabs.Count; i++)
				paintHeader(g, i);
			base.OnPaint(e);
		}

		private void paintHeader(Graphics g, int i)
		{
			Rectangle r = headerRect(i);
			ControlPaint.DrawButton(g, r, ButtonState.Normal);
			// Text color precedence: selected, then hover, then normal.
			Color tc = i == nSelectedTab ? TabSelectedTextColor : (i == nHoverTab ? TabHoverTextColor : TabNormalTextColor);
			using (StringFormat sf = new StringFormat())
			{
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				using (SolidBrush b = new SolidBrush(tc))
				{
					// The bold font is created for each paint and disposed at once; the control's
					// own Font is left alone.
					Font f = i == nSelectedTab ? new Font(Font, FontStyle.Bold) : Font;
					g.DrawString(((ToolBoxTab)tabs[i]).Caption, f, b, r, sf);
					if (f != Font)
						f.Dispose();
				}
			}
		}

		private void paintItem(Graphics g, ToolBoxTab tab, ToolBoxItem item, Rectangle r, bool bSelected)
		{
			bool bHover = item == hoverItem;
			// Fill precedence: selected, then hover, then ItemBackgroundColor when set, else
			// ItemNormalColor.
			Color back = bSelected ? ItemSelectedColor : (bHover ? ItemHoverColor : (ItemBackgroundColor.IsEmpty ? ItemNormalColor : ItemBackgroundColor));
			Color text = bSelected ? ItemSelectedTextColor : (bHover ? ItemHoverTextColor : ItemNormalTextColor);
			using (SolidBrush b = new SolidBrush(back))
			{
				g.FillRectangle(b, r);
			}
			if (bSelected || bHover)
			{
				Color border = ItemBorderColor.IsEmpty ? SystemColors.ControlDark : ItemBorderColor;
				using (Pen p = new Pen(border))
				{
					// Width and height are reduced by 1 so the border falls inside r.
					g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
				}
			}
			// Only LargeIcon view uses LargeImageIndex; List and SmallIcon use SmallImageIndex. An
			// index out of range gives no image.
			Image img = GetImage(tab.View == ViewMode.LargeIcon ? item.LargeImageIndex : item.SmallImageIndex);
			if (tab.View == ViewMode.List)
			{
				// The list icon is a square of row height minus 4 (16 for ItemHeight 20). The
				// caption starts after that space even with no image, so captions line up.
				int sz = Math.Max(1, r.Height - 4);
				int x = r.Left + 2;
				if (img != null)
					g.DrawImage(img, new Rectangle(x, r.Top + 2, sz, sz));
				x += sz + 4;
				using (SolidBrush b = new SolidBrush(text))
				using (StringFormat sf = new StringFormat())
				{
					sf.LineAlignment = StringAlignment.Center;
					sf.Trimming = StringTrimming.EllipsisCharacter;
					sf.FormatFlags = StringFormatFlags.NoWrap;
					g.DrawString(item.Caption, Font, b, new RectangleF(x, r.Top, r.Right - x, r.Height), sf);
				}
			}
			else if (img != null)
			{
				// Icon views draw the image centered (28 pixels in a 32 cell); the caption is
				// drawn only when there is no image.
				int sz = Math.Min(r.Width, r.Height) - 4;
				g.DrawImage(img, new Rectangle(r.Left + (r.Width - sz) / 2, r.Top + (r.Height - sz) / 2, sz, sz));
			}
			else
			{
				using (SolidBrush b = new SolidBrush(text))
				using (StringFormat sf = new StringFormat())
				{
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Center;
					sf.Trimming = StringTrimming.EllipsisCharacter;
					g.DrawString(item.Caption, Font, b, r, sf);
				}
			}
		}
		#endregion

		#region mouse
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Taking focus makes mouse wheel messages reach this control.
			Focus();
			downItem = null;
			int t = tabAt(e.Location);
			if (t >= 0)
			{
				// Only a left click on a header changes the tab; a right click on a header does
				// nothing, and OnMouseUp shows no menu there either.
				if (e.Button == MouseButtons.Left && t != nSelectedTab)
					SelectedTabIndex = t;
				return;
			}
			if (e.Button == MouseButtons.Left)
			{
				// A held scroll button scrolls one step at once, then repeats through the timer
				// until release or the end.
				int dir = scrollUpRect.Contains(e.Location) ? -1 : (scrollDownRect.Contains(e.Location) ? 1 : 0);
				if (dir != 0)
				{
					nScrollDir = dir;
					scrollStep(dir);
					scrollTimer.Interval = Math.Max(1, InitialScrollDelay);
					scrollTimer.Start();
					return;
				}
			}
			ToolBoxItem item = itemAt(e.Location);
			ToolBoxTab tab = this[nSelectedTab];
			if (item != null && tab != null)
			{
				// Any button selects the item, but only the left button arms a drag.
				tab.SelectedItemIndex = indexOf(tab, item);
				if (e.Button == MouseButtons.Left)
				{
					downItem = item;
					ptDown = e.Location;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (downItem != null && e.Button == MouseButtons.Left)
			{
				Size ds = SystemInformation.DragSize;
				// The drag starts once the pointer moves more than half the system drag size on
				// either axis; a DragSize of 4 by 4 needs more than 2 pixels.
				if (Math.Abs(e.X - ptDown.X) > ds.Width / 2 || Math.Abs(e.Y - ptDown.Y) > ds.Height / 2)
				{
					ToolBoxItem item = downItem;
					// downItem is cleared so that one press starts at most one drag.
					downItem = null;
					// The pointer has nothing to place.
					if (item.Object != null)
						DoDragDrop(CreateDragData(item), DragDropEffects.Copy | DragDropEffects.Move);
					// DoDragDrop returns only when the drag ends, and the hover update is skipped
					// for this move.
					return;
				}
			}
			ToolBoxItem h = itemAt(e.Location);
			int ht = tabAt(e.Location);
			// The control repaints only when the hovered item or header changes.
			if (h != hoverItem || ht != nHoverTab)
			{
				hoverItem = h;
				nHoverTab = ht;
				Invalidate();
			}
		}

		/// <summary>
		/// The data of a drag of an item: the item's GetData under the control-type format the design
		/// surfaces accept, and the item itself for swapping inside the toolbox.
		/// </summary>
		public DataObject CreateDragData(ToolBoxItem item)
		{
			// Public so other code can build the same drag data for an item.
			DataObject d = new DataObject();
			d.SetData(EPControl.clsControlType.CONTROLTYPE, item.GetData(typeof(object)));
			d.SetData(FORMAT_ITEM, item);
			return d;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			downItem = null;
			// A release with any button ends a held scroll and repaints the button unpressed, and
			// no menu is shown for it.
			if (nScrollDir != 0)
			{
				stopScrolling();
				Invalidate();
				return;
			}
			if (e.Button == MouseButtons.Right && tabAt(e.Location) < 0)
			{
				ToolBoxTab tab = this[nSelectedTab];
				if (tab != null && tab.Control == null)
				{
					// Right-clicking empty space or a scroll button passes null to CreateItemMenu.
					ContextMenu cm = tab.CreateItemMenu(itemAt(e.Location));
					cm.Show(this, e.Location);
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// The button may be released outside the control, so leaving it also ends a held
			// scroll.
			stopScrolling();
			hoverItem = null;
			nHoverTab = -1;
			Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			ToolBoxTab tab = this[nSelectedTab];
			if (tab == null || tab.Control != null)
				return;
			// Delta is divided by 120 in integers: one notch up (120) scrolls one row toward the
			// top, and -240 scrolls two rows down, 68 pixels for small icons.
			tab.nScroll -= e.Delta / 120 * (cellSize(tab).Height + ItemSpacing);
			clampScroll(tab);
			Invalidate();
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			// By default nothing is accepted; a move is allowed only onto a different item of the
			// same tab.
			e.Effect = DragDropEffects.None;
			if (!AllowSwappingByDragDrop || !e.Data.GetDataPresent(FORMAT_ITEM))
				return;
			ToolBoxItem src = e.Data.GetData(FORMAT_ITEM) as ToolBoxItem;
			// Drag coordinates are in screen pixels and are converted before the hit test.
			ToolBoxItem dst = itemAt(PointToClient(new Point(e.X, e.Y)));
			if (src != null && dst != null && src != dst && src.Tab == dst.Tab)
				e.Effect = DragDropEffects.Move;
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			if (!AllowSwappingByDragDrop || !e.Data.GetDataPresent(FORMAT_ITEM))
				return;
			ToolBoxItem src = e.Data.GetData(FORMAT_ITEM) as ToolBoxItem;
			ToolBoxItem dst = itemAt(PointToClient(new Point(e.X, e.Y)));
			// Swapping repeats the drag-over checks, because the drop point may differ from the
			// last drag-over point.
			if (src != null && dst != null && src != dst && src.Tab == dst.Tab)
				src.Tab.SwapItems(indexOf(src.Tab, src), indexOf(src.Tab, dst));
		}
		#endregion
	}
}
