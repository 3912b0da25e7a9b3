// clsFormGrid: the design grid of the pages (its size, whether it is shown and whether controls snap to it).
using System;

namespace EPControl
{
	/// <summary>
	/// The grid the page designer draws and aligns controls to; stored with the application's configuration.
	/// </summary>
	[Serializable]
	public class clsFormGrid
	{
		/// <summary>The distance of the grid points in pixels.</summary>
		public byte btGridSize = 8;
		/// <summary>Off until the configuration turns them on (clsPrjDB.ReadConfig only ever sets them).</summary>
		public bool bShowGrid = false;
		public bool bSnapToGrid = false;

		public clsFormGrid()
		{
		}
	}
}
