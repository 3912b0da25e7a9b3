// enumTask, enumTaskSelect, enumLogicType2, enumLogicJoin, fnExecuteTask, fnExecuteAction: the kind
// of an event handler (a task or a single action), the uses of the task/action chooser, the
// comparison operators and joins of a condition, and the task and action runners the program sets.
using System;

namespace EPControl
{
	/// <summary>
	/// What an event handler record points at; stored as the IsAction byte of the Events table
	/// (1 = a single action, 0 = a task, i.e. an action list).
	/// </summary>
	public enum enumTask
	{
		SubTask = 0,
		Action = 1
	}

	/// <summary>
	/// How the task/action chooser is used and, after it closes, what kind of item was picked.
	/// </summary>
	public enum enumTaskSelect
	{
		/// <summary>Pick one task (action list).</summary>
		SelectTask = 0,
		/// <summary>Pick one item, a task or an action; after the pick: a task was chosen.</summary>
		Select,
		/// <summary>After the pick: a task (action list) was chosen.</summary>
		TASK,
		/// <summary>Show only actions.</summary>
		onlyAction,
		/// <summary>Show only tasks.</summary>
		onlyTask,
		/// <summary>Pick several tasks or actions.</summary>
		MultiTaskOrAction,
		/// <summary>The picked item's kind is not known yet.</summary>
		TaskUnknown,
		/// <summary>An action is chosen for a task's list.</summary>
		TaskAction,
		/// <summary>A task is chosen for a task's list.</summary>
		TaskTask,
		/// <summary>Pick tasks and actions for a property holding several of them.</summary>
		Tasks,
		/// <summary>Pick an action for an event line of the map.</summary>
		ACTForMap,
		/// <summary>Pick a task for an event line of the map.</summary>
		TASKForMap,
		/// <summary>Show actions and tasks together.</summary>
		ACTION_AND_TASK
	}

	/// <summary>The comparison of a condition: left value, operator, right value.</summary>
	public enum enumLogicType2
	{
		eEQ = 0,
		eNE,
		eGT,
		eGE,
		eLT,
		eLE,
		/// <summary>The left text contains the right text.</summary>
		eContains,
		/// <summary>The left value is empty (null, DBNull or ""); the right value is not used.</summary>
		eEmpty,
		/// <summary>The left value is not empty; the right value is not used.</summary>
		eNotEmpty
	}

	/// <summary>How a condition joins the conditions before it.</summary>
	public enum enumLogicJoin
	{
		And = 0,
		Or = 1
	}

	/// <summary>Runs a task bound to an event (set by the program to its task runner).</summary>
	public delegate void fnExecuteTask(clsTask task, object sender, EPSTDEventArgs e, int nEventID, ActionNotify notifyInfo);
	/// <summary>Runs a single action bound to an event (set by the program to its action runner).</summary>
	public delegate void fnExecuteAction(clsAction act, object sender, EPSTDEventArgs e, int nEventID);
}
