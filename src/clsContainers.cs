// clsContainers: the containers a performer being moved on the design surface may be dropped into
// (clsContainerItem), for the move frame (FRMbox): which one lies under the pointer, and which one
// holds the performer now (curItem).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace EP
{
	public class clsContainers
	{
		private ArrayList items = new ArrayList();
		private clsContainerItem objCurrent = null;

		public clsContainers()
		{
		}

		/// <summary>
		/// Adds a container; isCurrent marks the one holding the moving performer. A container whose
		/// window is listed already gives null.
		/// </summary>
		public clsContainerItem AddItem(clsEPDesigner theContainer, bool isCurrent, int Handle)
		{
			foreach (clsContainerItem it in items)
			{
				if (it.HasWindow(Handle))
					return null;
			}
			clsContainerItem item = new clsContainerItem(theContainer, isCurrent, Handle);
			items.Add(item);
			if (isCurrent)
				objCurrent = item;
			return item;
		}

		public clsContainerItem curItem
		{
			get { return objCurrent; }
		}

		/// <summary>
		/// The innermost container whose area holds the screen point p1; null when none does.
		/// </summary>
		public clsContainerItem GetItemFromPoint(Point p1)
		{
			clsContainerItem best = null;
			long bestArea = long.MaxValue;
			foreach (clsContainerItem it in items)
			{
				Rectangle r = it.ScreenBounds;
				if (r.IsEmpty || !r.Contains(p1))
					continue;
				long area = (long)r.Width * r.Height;
				if (area < bestArea)
				{
					best = it;
					bestArea = area;
				}
			}
			return best;
		}
	}
}
