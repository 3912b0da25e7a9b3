// clsPageLoadBuffer: pages that are being loaded from the application file. A page is put here while it
// deserializes (so that its performers, looking up pages by ID, find it before it reaches the page
// ring) and taken out by the loader once it is complete.
using System;
using System.Collections;

namespace EPControl
{
	public class clsPageLoadBuffer
	{
		private Hashtable pages = new Hashtable();

		public clsPageLoadBuffer()
		{
		}
		/// <summary>Puts a page that is being loaded into the buffer (replacing one of the same ID).</summary>
		public void AddPage(int pageID, EPForm page)
		{
			lock(pages)
			{
				pages[pageID] = page;
			}
		}
		/// <summary>The page of that ID that is being loaded, or null.</summary>
		public EPForm GetPage(int pageID)
		{
			lock(pages)
			{
				return pages[pageID] as EPForm;
			}
		}
		/// <summary>Takes the page out of the buffer; false when it was not there.</summary>
		public bool RemovePage(int pageID)
		{
			lock(pages)
			{
				if(!pages.ContainsKey(pageID))
					return false;
				pages.Remove(pageID);
				return true;
			}
		}
		/// <summary>Empties the buffer.</summary>
		public void Clear()
		{
			lock(pages)
			{
				pages.Clear();
			}
		}
	}
}
