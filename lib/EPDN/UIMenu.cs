// UIMenu: the ids of the main-menu texts (frmMain.objUIMenu) that the floating design bar shows on
// its buttons.
using System;

namespace EPDN
{
	public class UIMenu
	{
		/// <summary>
		/// Text ids in frmMain.objUIMenu (see the SetDefault list in frmMain): the captions of the
		/// design bar's buttons.
		/// </summary>
		public enum ProcText : ushort
		{
			/// <summary>"Project": opens the project explorer.</summary>
			Explorer = 16,
			/// <summary>"Properties".</summary>
			Properties = 25,
			/// <summary>"Run": switches between run and design mode.</summary>
			RunStop = 35,
			/// <summary>"Actions": the tasks and action lists.</summary>
			Tasks = 36,
			/// <summary>"Performers": the toolbox.</summary>
			Tools = 37,
			/// <summary>"Menu": the main menu.</summary>
			Menu = 38
		}
	}
}
