/*
 * Menu item that carries one arbitrary object in Data, with or without a click handler.
 */
using System;
using System.Windows.Forms;

namespace EP
{
    public class clsMenuItemData : MenuItem
    {
        public object Data = null;
        public clsMenuItemData(string text) : base(text) { }
        public clsMenuItemData(string text, EventHandler e) : base(text, e) { }
    }
}
