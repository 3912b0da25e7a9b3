/*
 * Menu item that keeps a reference to one EPForm page.
 */
using System.Windows.Forms;
using EPControl;

namespace EP
{
    public class clsMenuItemPage : MenuItem
    {
        public EPForm page = null;
        public clsMenuItemPage(string text) : base(text)
        {
        }
    }
}
