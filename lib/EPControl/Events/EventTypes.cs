// Small event types: the standard control event IDs, the link of an event to a task or action as
// saved (EventMap) and as listed for an action (ActionEventHeader), the name-change arguments of
// the property window, and the menu item that stands for one event of a performer.
using System;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>The IDs of the standard events every control performer offers.</summary>
	public enum enumControlEvents : ushort
	{
		EVENT_MOUSEDOWN = 0,
		EVENT_MOUSEMOVE = 1,
		EVENT_MOUSEUP = 2,
		EVENT_KEYDOWN = 3,
		EVENT_KEYUP = 4,
		EVENT_MOVE = 5,
		EVENT_RESIZE = 6
	}

	/// <summary>The handler of one event as saved: page, control, event and the task or action bound.</summary>
	[Serializable]
	public class EventMap
	{
		public int PageID = 0;
		public int ControlID = 0;
		public int EventID = 0;
		/// <summary>The ID of the task, or of the action when IsAction.</summary>
		public int TaskID = 0;
		public bool IsAction = false;

		public EventMap()
		{
		}
	}

	/// <summary>One event an action or task is bound to (as the trees list it).</summary>
	[Serializable]
	public class ActionEventHeader
	{
		public int ActionID = 0;
		public int PageID = 0;
		public int ControlID = 0;
		public int EventID = 0;
		public string EventName = "";

		public ActionEventHeader()
		{
		}
		public override string ToString()
		{
			return string.IsNullOrEmpty(EventName) ? EventID.ToString() : EventName;
		}
	}

	/// <summary>A performer is about to get a new name; a handler can refuse it (bCancel).</summary>
	public class NameEventArgs : EventArgs
	{
		protected string sName;
		public bool bCancel = false;

		public NameEventArgs(string sNewName)
		{
			sName = sNewName;
		}
		public string sNewName
		{
			get { return sName; }
		}
	}

	/// <summary>Asked before a performer's name changes in the property window; dlgOwner owns any message.</summary>
	public delegate void fnBeforeNamechange(object sender, NameEventArgs e, Form dlgOwner);

	/// <summary>A menu item standing for one event (e) of a performer (p), shown by frmCaller.</summary>
	public class clsEventMenuItem : MenuItem
	{
		public IEvent e = null;
		public IPerformer p = null;
		public Form frmCaller = null;

		public clsEventMenuItem(string text) : base(text)
		{
		}
	}
}
