namespace EP
{
    /// <summary>
    /// One entry of the recent-pages list: a page template ID and the name shown in the Recent
    /// pages menu.
    /// </summary>
    public class clsPageItem
    {
        public int PageID = 0;
        public string PageName = "";

        public clsPageItem()
        {
        }

        public clsPageItem(int pageID, string pageName)
        {
            PageID = pageID;
            PageName = pageName;
        }
    }
}
