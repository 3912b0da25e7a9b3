// TaskRec, ActionList, ActionRec, TaskActionRec, ActionTaskHeader: the stored form of tasks as the
// project and library databases hold them: a task's ID, name and condition, the order numbers of
// its IF and ELSE lists, one row of a task's action list, and a task found by one of its actions.
using System;

namespace EPControl
{
	/// <summary>A task as stored: ID, name, stored condition and the order numbers of its two lists.</summary>
	[Serializable]
	public class TaskRec
	{
		public int TaskID = 0;
		public string TaskName = "";
		/// <summary>The ActionOrder values of the IF list, in list order.</summary>
		public ActionList actList = null;
		/// <summary>The ActionOrder values of the ELSE list, in list order.</summary>
		public ActionList actListElse = null;
		/// <summary>The condition as stored (the Enabled column).</summary>
		protected byte[] controller = null;

		public TaskRec()
		{
		}

		/// <summary>The stored order number of action t of the IF (p2 false) or ELSE list; null when not known.</summary>
		public object GetActionOrder(int t, bool p2)
		{
			ActionList list = p2 ? actListElse : actList;
			if (list == null || list.actList == null || t < 0 || t >= list.actList.Length || list.actList[t] == null)
				return null;
			return list.actList[t].order;
		}
		/// <summary>The condition as stored (empty: none).</summary>
		public byte[] WriteController()
		{
			return controller == null ? new byte[0] : controller;
		}
		public void ReadController(byte[] buf)
		{
			controller = (buf == null || buf.Length == 0) ? null : buf;
		}
	}

	/// <summary>The rows of one list of a task.</summary>
	[Serializable]
	public class ActionList
	{
		public ActionRec[] actList = null;
	}

	/// <summary>One row of a task's list: its ActionOrder value.</summary>
	[Serializable]
	public class ActionRec
	{
		public int order = 0;
	}

	/// <summary>One row of a task's IF (TaskActions) or ELSE (TaskActions2) list in a library item.</summary>
	[Serializable]
	public class TaskActionRec
	{
		public int TaskID = 0;
		/// <summary>The action's ID; a called task is stored with its ID negated.</summary>
		public int ActionID = 0;
		public int Order = 0;
		public bool IsElse = false;
	}

	/// <summary>A task (or a one-action event handler) found by one of its actions.</summary>
	[Serializable]
	public class ActionTaskHeader
	{
		public int TaskID = 0;
		public int ActionID = 0;
		public bool IsAction = false;
		public string TaskName = "";

		public override string ToString()
		{
			return TaskName == null ? "" : TaskName;
		}
	}
}
