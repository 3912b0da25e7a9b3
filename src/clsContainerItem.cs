// clsContainerItem: one container (the page or a container performer) that a performer being moved
// on the design surface could be dropped into, with the windows that lie inside it (its performers,
// their covers and selection frames: AddSubWindow). bCurrent marks the container the performer is in
// now. Built by clsEPFormDesigner.LoadContainers for the move frame (FRMbox).
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace EP
{
	public class clsContainerItem
	{
		private clsEPDesigner objDesigner = null;
		private bool bIsCurrent = false;
		private int nHandle = 0;
		private ArrayList subWindows = new ArrayList();
		private IntPtr hChild = IntPtr.Zero;

		public clsContainerItem(clsEPDesigner theContainer, bool isCurrent, int handle)
		{
			objDesigner = theContainer;
			bIsCurrent = isCurrent;
			nHandle = handle;
		}

		public clsEPDesigner designer
		{
			get { return objDesigner; }
		}

		/// <summary>
		/// True for the container that holds the moving performer now.
		/// </summary>
		public bool bCurrent
		{
			get { return bIsCurrent; }
		}

		public int Handle
		{
			get { return nHandle; }
		}

		public void AddSubWindow(int Handle)
		{
			if (Handle != 0 && Handle != nHandle && !subWindows.Contains(Handle))
				subWindows.Add(Handle);
		}

		/// <summary>
		/// True when the window belongs to this container (itself or one of its windows).
		/// </summary>
		public bool HasWindow(int Handle)
		{
			return Handle == nHandle || subWindows.Contains(Handle);
		}

		/// <summary>
		/// Records the performer being moved: it lies in this container.
		/// </summary>
		public void FindChild(IntPtr Handle)
		{
			hChild = Handle;
			AddSubWindow(Handle.ToInt32());
		}

		/// <summary>
		/// The container's client area in screen coordinates (empty when it has no window).
		/// </summary>
		public Rectangle ScreenBounds
		{
			get
			{
				Control c = (objDesigner != null) ? objDesigner.Ctrl : null;
				if (c == null || c.IsDisposed || !c.IsHandleCreated)
					return Rectangle.Empty;
				return c.RectangleToScreen(c.ClientRectangle);
			}
		}
	}
}
