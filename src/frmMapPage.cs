/*
 * Map form for one page that places an icon for a performer and, recursively, for the performers
 * below it. loadData creates a MapObject for each performer, places it with setObjLocation and
 * hooks its location changes. Children come from child controls that are performers and from an
 * EPForm's Children. Only if neither yields any does it fall back to IPerformerParent items.
 * setObjLocation takes the project's stored position and otherwise uses a grid: page icons
 * (ControlID 0) go at x0/y0, and control icons go into a wider grid below picSep.
 */
using System;
using EPControl;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Map of Page
	/// </summary>
	public class frmMapPage : frmMap
	{
		/// <summary>
		/// Right edges where the page grid and the control grid wrap. ControlX and ControlY hold
		/// the next free slot for a control icon.
		/// </summary>
		int PagePanelSize = 100;
		int ControlPanelSize = 600;
		int ControlX = 120;
		int ControlY = 30;

		public frmMapPage()
		{
		}

		protected override void loadData(IPerformer performer, bool bInScope)
		{
			if (performer != null)
			{
				MapObject icon = new MapObject();
				icon.PageID = performer.ParentID;
				icon.Image = performer.ImageIcon;
				icon.ControlID = performer.ID;
				icon.ObjName = performer.InstanceName;
				icon.ParentID = MapPageID;
				icon.InScope = bInScope;

				setObjLocation(icon);

				icon.Performer = performer;
				this.Controls.Add(icon);
				icon.Visible = true;
				icon.OnLocationChange += new EventHandler(onObjLocationChange);

				// Counts the children found. IPerformerParent items are read only when the count
				// stays zero.
				int n = 0;
				Control ctrl = performer as Control;
				if(ctrl != null)
				{
					for (int i = 0; i < ctrl.Controls.Count; i++)
					{
						IPerformer obj = ctrl.Controls[i] as IPerformer;
						if (obj != null)
						{
							n++;
							loadData(obj, bInScope);
						}
					}
				}
				// A page also holds its performers that wrap a control or are no control (Children).
				EPForm page = performer as EPForm;
				if (page != null)
				{
					IPerformer[] cs = page.Children;
					for (int j = 0; j < cs.Length; j++)
					{
						// Children with a negative ID get no icon.
						if (cs[j] != null && cs[j].ID >= 0) { n++; loadData(cs[j], bInScope); }
					}
				}
				if (n == 0)
				{
					IPerformerParent p_page = performer as IPerformerParent;
					if (p_page != null)
					{
						int pic = p_page.ItemCount;
						for (int j = 0; j < pic; j++)
						{
							IPerformer obj = p_page.Items(j, default(enumChildCreation));
							if (obj != null && obj.ID >= 0)
							{
								loadData(obj, bInScope);
							}
						}
					}
				}
			}
		}

		/// <summary>A reload lays out the icons without a stored place from the grid's start again.</summary>
		public override void Reload()
		{
			ControlX = 120;
			ControlY = 30;
			base.Reload();
		}

		protected override void setObjLocation(MapObject obj)
		{
			int x, y;
			frmMain.objMainForm.objPrj.GetMapObjPos(obj.ParentID, obj.PageID, obj.ControlID, out x, out y);
			// A stored position is rejected when x or y is outside 0..6000, or when y is more than
			// 10 pixels above the separator's top.
			if ((x < 0 || x>6000) ||( y + 10 < this.picSep.Top || y > 6000))
			{
				if (obj.ControlID == 0)
				{
					x = x0; y = y0;

					// For example, with x0 = 50 the icon goes to 50, then x0 becomes 110 > 100 and
					// wraps to 10 on a row 60 lower.
					this.x0 += 60;
					if (this.x0 > PagePanelSize)
					{
						this.x0 = 10;
						this.y0 += 60;
					}
				}
				else
				{
					// The grid starts below the separator, where the icons are not hidden by the tree.
					if (this.ControlY < this.picSep.Top + this.picSep.Height + 10) this.ControlY = this.picSep.Top + this.picSep.Height + 10;
					x = this.ControlX; y = this.ControlY;

					// For example, ControlX 600 becomes 660 > 600, so the next slot is 110 on a
					// row 60 lower.
					this.ControlX += 60;
					if (this.ControlX > this.ControlPanelSize)
					{
						this.ControlX = PagePanelSize + 10;
						this.ControlY += 60;
					}
				}
			}

			obj.Left = x;
			obj.Top = y;
		}
	}
}
