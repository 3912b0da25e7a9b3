using System.Collections;

namespace EP
{
    /// <summary>
    /// Pages recently opened in design mode, newest first, shown under Recent pages in the page
    /// menus. A page pushed again moves to the front instead of appearing twice. The indexer
    /// returns null past the end, which is how the menu builder finds the end of the list.
    /// </summary>
    public class clsRecentPages
    {
        /// <summary>
        /// Longest list kept; the oldest entry drops off when a new page is pushed.
        /// </summary>
        private const int MAXCOUNT = 10;
        private ArrayList items = new ArrayList();

        public clsRecentPages()
        {
        }

        public clsPageItem this[int index]
        {
            get
            {
                if (index < 0 || index >= items.Count)
                    return null;
                return (clsPageItem)items[index];
            }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void PushPageID(int pageTemplateID, string name)
        {
            if (pageTemplateID <= 0)
                return;
            for (int i = 0; i < items.Count; i++)
            {
                if (((clsPageItem)items[i]).PageID == pageTemplateID)
                {
                    items.RemoveAt(i);
                    break;
                }
            }
            items.Insert(0, new clsPageItem(pageTemplateID, name));
            while (items.Count > MAXCOUNT)
            {
                items.RemoveAt(items.Count - 1);
            }
        }

        public void Clear()
        {
            items.Clear();
        }
    }
}
