// DesignWindowsStates, enumWinState: which design windows (toolbox, property window, other topmost windows)
// were shown before the program hid them, so that they can be shown again the same way.
using System;
using System.Collections;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>The state a design window was in.</summary>
	public enum enumWinState
	{
		hidden = 0,
		Visible,
		TopMostVisible,
		onShow,
		TopMost
	}

	/// <summary>
	/// The states of the design windows, recorded before they are hidden (e.g. while a dialog or run
	/// mode has the screen) and used to restore them.
	/// </summary>
	public class DesignWindowsStates
	{
		private ArrayList topMosts = new ArrayList();
		public enumWinState ToolBox = enumWinState.hidden;
		public enumWinState Property = enumWinState.hidden;

		public DesignWindowsStates()
		{
		}

		/// <summary>Records a window that was shown topmost.</summary>
		public void AddTopMost(Form frm)
		{
			if(frm != null && !topMosts.Contains(frm))
				topMosts.Add(frm);
		}
		/// <summary>The windows that were shown topmost (null when none).</summary>
		public Form[] TopMosts
		{
			get
			{
				if(topMosts.Count == 0)
					return null;
				return (Form[])topMosts.ToArray(typeof(Form));
			}
		}
		/// <summary>Forgets the recorded states.</summary>
		public void Clear()
		{
			topMosts.Clear();
			ToolBox = enumWinState.hidden;
			Property = enumWinState.hidden;
		}
	}
}
