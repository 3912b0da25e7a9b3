/*
 * Menu item that carries an integer ID, an nAttributes value and a calling form.
 */
using System.Windows.Forms;

namespace EP
{
    public class clsIDMenuItem : MenuItem
    {
        public int ID = 0;
        public int nAttributes = 0;
        public Form frmCaller = null;
        public clsIDMenuItem(string text) : base(text)
        {
        }
    }
}
