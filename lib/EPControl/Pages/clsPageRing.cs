// clsPageRing: the pages the program has open, in slots, with the current page; found by ID, template, window
// handle, and walked with getStartIndex/getNextIndex.
using System;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// The open pages. Each page has a slot (its index); a closed page leaves an empty slot that a new
	/// page can take. One page is the current page.
	/// </summary>
	public class clsPageRing
	{
		private EPForm[] pages;
		private int nCurrent = -1;

		/// <summary>A ring with room for nSize pages to start with (it grows when needed).</summary>
		public clsPageRing(int nSize)
		{
			if(nSize < 1)
				nSize = 1;
			pages = new EPForm[nSize];
		}

		#region walking
		/// <summary>The index of the first page, or -1 when no page is open.</summary>
		public int getStartIndex()
		{
			return getNextIndex(-1);
		}
		/// <summary>The index of the next page after index i, or -1 when there is none.</summary>
		public int getNextIndex(int i)
		{
			lock(this)
			{
				for(int j = i + 1; j < pages.Length; j++)
				{
					if(pages[j] != null)
						return j;
				}
			}
			return -1;
		}
		/// <summary>The page in slot i (null for an empty slot or an index out of range).</summary>
		public EPForm getPageByIndex(int i)
		{
			lock(this)
			{
				if(i < 0 || i >= pages.Length)
					return null;
				return pages[i];
			}
		}
		/// <summary>Puts a page into slot PageIndex (the page it held leaves the ring); it becomes current.</summary>
		public void setPageByIndex(int PageIndex, EPForm frm)
		{
			if(PageIndex < 0)
			{
				AddPage(frm);
				return;
			}
			lock(this)
			{
				grow(PageIndex + 1);
				pages[PageIndex] = frm;
				if(frm != null)
					nCurrent = PageIndex;
				else if(nCurrent == PageIndex)
					nCurrent = -1;
			}
		}
		/// <summary>Does the work for every open page.</summary>
		public void ActOnAllPages(fnPageWork work)
		{
			if(work == null)
				return;
			EPForm[] ps = snapshot();
			for(int i = 0; i < ps.Length; i++)
			{
				if(ps[i] != null && !ps[i].IsDisposed)
					work(ps[i]);
			}
		}
		/// <summary>Does the work for every open page of the template.</summary>
		public void ActOnPageTemplate(int PageTemplateID, fnPageWork work)
		{
			if(work == null)
				return;
			EPForm[] ps = snapshot();
			for(int i = 0; i < ps.Length; i++)
			{
				if(ps[i] != null && !ps[i].IsDisposed && ps[i].PageTemplateID == PageTemplateID)
					work(ps[i]);
			}
		}
		#endregion

		#region adding and removing
		/// <summary>Puts the page into the first empty slot and makes it current (a page already in the ring only becomes current).</summary>
		public void AddPage(EPForm frm)
		{
			if(frm == null)
				return;
			lock(this)
			{
				int n = indexOf(frm);
				if(n < 0)
				{
					for(int i = 0; i < pages.Length; i++)
					{
						if(pages[i] == null)
						{
							n = i;
							break;
						}
					}
					if(n < 0)
					{
						n = pages.Length;
						grow(pages.Length * 2);
					}
					pages[n] = frm;
				}
				nCurrent = n;
			}
		}
		/// <summary>Takes the page out of the ring; false when it was not in it.</summary>
		public bool RemovePage(EPForm frm)
		{
			if(frm == null)
				return false;
			lock(this)
			{
				int n = indexOf(frm);
				if(n < 0)
					return false;
				pages[n] = null;
				if(nCurrent == n)
					nCurrent = getNextIndexOrFirst(n);
				return true;
			}
		}
		/// <summary>
		/// Closes every page and empties the ring. The pages' callbacks are cleared first, so the program
		/// does not act on their closing (changed pages are saved before through RequestSavePage).
		/// </summary>
		public void ClearPages()
		{
			EPForm[] ps;
			lock(this)
			{
				ps = snapshot();
				for(int i = 0; i < pages.Length; i++)
					pages[i] = null;
				nCurrent = -1;
			}
			for(int i = 0; i < ps.Length; i++)
			{
				EPForm frm = ps[i];
				if(frm == null || frm.IsDisposed)
					continue;
				try
				{
					if(!clsAppGlobals.RunMode && frm.Changed && clsAppGlobals.RequestSavePage != null)
						clsAppGlobals.RequestSavePage(frm);
				}
				catch(Exception ex)
				{
					clsAppGlobals.NotifyException(this, ex);
				}
				frm.OnEPFormActivate = null;
				frm.OnEPFormClose = null;
				try
				{
					frm.Close();
				}
				catch(Exception ex)
				{
					clsAppGlobals.NotifyException(this, ex);
				}
			}
		}
		#endregion

		#region finding
		public EPForm FindPageByID(int pageID)
		{
			int n = FindPageIndexByID(pageID);
			return n < 0 ? null : pages[n];
		}
		/// <summary>The page of the ID given as text (null when the text is not a number).</summary>
		public EPForm FindPageByID(string pageID)
		{
			int n;
			if(pageID == null || !int.TryParse(pageID.Trim(), out n))
				return null;
			return FindPageByID(n);
		}
		/// <summary>The slot of the page with that ID, or -1.</summary>
		public int FindPageIndexByID(int PageID)
		{
			lock(this)
			{
				for(int i = 0; i < pages.Length; i++)
				{
					if(pages[i] != null && !pages[i].IsDisposed && pages[i].ID == PageID)
						return i;
				}
			}
			return -1;
		}
		/// <summary>An open page of the template.</summary>
		public EPForm FindPageTemplate(int PageTemplateID)
		{
			lock(this)
			{
				for(int i = 0; i < pages.Length; i++)
				{
					if(pages[i] != null && pages[i].PageTemplateID == PageTemplateID)
						return pages[i];
				}
			}
			return null;
		}
		/// <summary>The page of the template that is open for design (design mode only), or null.</summary>
		public EPForm FindPageTemplateInDesign(int pageTemplateID)
		{
			if(clsAppGlobals.RunMode)
				return null;
			lock(this)
			{
				for(int i = 0; i < pages.Length; i++)
				{
					if(pages[i] != null && !pages[i].IsDisposed && pages[i].PageTemplateID == pageTemplateID && pages[i].bOpenForDesign)
						return pages[i];
				}
			}
			return null;
		}
		/// <summary>The page of the window handle, or null.</summary>
		public EPForm FindPageByHwnd(IntPtr hWnd)
		{
			EPForm[] ps = snapshot();
			for(int i = 0; i < ps.Length; i++)
			{
				if(ps[i] != null && !ps[i].IsDisposed && ps[i].IsHandleCreated && ps[i].Handle == hWnd)
					return ps[i];
			}
			return null;
		}
		/// <summary>True when no open page is shown.</summary>
		public bool AllHidden()
		{
			EPForm[] ps = snapshot();
			for(int i = 0; i < ps.Length; i++)
			{
				if(ps[i] != null && !ps[i].IsDisposed && ps[i].Visible)
					return false;
			}
			return true;
		}
		#endregion

		#region current page
		/// <summary>The current page (null when none is open).</summary>
		public EPForm GetCurPage()
		{
			lock(this)
			{
				if(nCurrent >= 0 && nCurrent < pages.Length && pages[nCurrent] != null && !pages[nCurrent].IsDisposed)
					return pages[nCurrent];
				nCurrent = getNextIndexOrFirst(-1);
				return nCurrent < 0 ? null : pages[nCurrent];
			}
		}
		/// <summary>Makes the open page of that ID current and shows it; null when it is not open.</summary>
		public EPForm SetCurPage(int pageID)
		{
			int n = FindPageIndexByID(pageID);
			if(n < 0)
				return null;
			EPForm frm = pages[n];
			lock(this)
			{
				nCurrent = n;
			}
			if(!frm.Visible)
			{
				if(clsAppGlobals.ShowNonModule(frm))
					frm.BringToFront();
			}
			else
				frm.BringToFront();
			return frm;
		}
		/// <summary>Makes the page current (bShow: shows it too); false when it is not in the ring.</summary>
		public bool SetCurPage(EPForm Page, bool bShow)
		{
			lock(this)
			{
				int n = indexOf(Page);
				if(n < 0)
					return false;
				nCurrent = n;
			}
			if(bShow && !Page.Visible)
				clsAppGlobals.ShowNonModule(Page);
			return true;
		}
		/// <summary>Shows the page of that ID: an open page is brought to the front, another one is opened.</summary>
		public void OnShowPage(int nID)
		{
			EPForm frm = SetCurPage(nID);
			if(frm == null && clsAppGlobals.GetPageByID != null)
				frm = clsAppGlobals.GetPageByID(nID);
			if(frm != null && !frm.IsDisposed)
			{
				if(!frm.Visible)
					clsAppGlobals.ShowNonModule(frm);
				if(frm.WindowState == FormWindowState.Minimized)
					frm.WindowState = FormWindowState.Normal;
				frm.BringToFront();
			}
		}
		#endregion

		#region helpers
		private EPForm[] snapshot()
		{
			lock(this)
			{
				return (EPForm[])pages.Clone();
			}
		}
		private int indexOf(EPForm frm)
		{
			for(int i = 0; i < pages.Length; i++)
			{
				if(pages[i] == frm)
					return i;
			}
			return -1;
		}
		private int getNextIndexOrFirst(int n)
		{
			int k = getNextIndex(n);
			if(k < 0)
				k = getNextIndex(-1);
			return k;
		}
		private void grow(int nSize)
		{
			if(nSize <= pages.Length)
				return;
			EPForm[] a = new EPForm[nSize];
			Array.Copy(pages, a, pages.Length);
			pages = a;
		}
		#endregion
	}
}
