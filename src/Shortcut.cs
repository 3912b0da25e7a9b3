/*
 * Holds a display title and target file path for a shortcut.
 */
using System.Windows.Forms;

namespace EP
{
	public class Shortcut
	{
		public string Title = "";
        public string DistFile = null;
}
}
