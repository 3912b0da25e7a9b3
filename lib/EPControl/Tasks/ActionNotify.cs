// ActionNotify: what the task runner tells the debugger and the map before it runs a task
// (ActionIdx -1) or one action of a task's list; the debugger answers by setting Break.
using System;

namespace EPControl
{
	public class ActionNotify
	{
		#region declarations
		protected int nActionIdx;
		protected bool bIsElse;
		protected clsTask objTask;
		protected object objSender;
		protected int nEventID;
		protected int nLevel;
		protected ActionNotify objParent;
		protected bool bLastDebugAction;

		/// <summary>True while the run waits for the debugger to release it.</summary>
		public bool Break = false;
		/// <summary>Tells the notifications of one run from another; 0 until set.</summary>
		public int DebugID = 0;
		/// <summary>Set by the debugger for notifications of a run other than the one it steps.</summary>
		public bool SubThread = false;
		/// <summary>The notification of the called list, set while the map walks the chain.</summary>
		public ActionNotify Child = null;

		/// <param name="actionIdx">index of the action in its list; -1 for the task itself</param>
		/// <param name="isElse">true when the ELSE list runs</param>
		/// <param name="task">the task whose list runs</param>
		/// <param name="sender">the performer whose event started the run</param>
		/// <param name="eventID">that event's ID</param>
		/// <param name="level">call depth</param>
		/// <param name="parent">the notification of the calling list, or null</param>
		/// <param name="lastDebugAction">true for the last action of the list</param>
		public ActionNotify(int actionIdx, bool isElse, clsTask task, object sender, int eventID, int level, ActionNotify parent, bool lastDebugAction)
		{
			nActionIdx = actionIdx;
			bIsElse = isElse;
			objTask = task;
			objSender = sender;
			nEventID = eventID;
			nLevel = level;
			objParent = parent;
			bLastDebugAction = lastDebugAction;
			// a called list belongs to the same run as its caller
			if (parent != null)
				DebugID = parent.DebugID;
		}
		#endregion

		public int ActionIdx { get { return nActionIdx; } }
		public bool IsElse { get { return bIsElse; } }
		public clsTask Task { get { return objTask; } }
		public int TaskID { get { return objTask == null ? 0 : objTask.nTaskID; } }
		public object Sender { get { return objSender; } }
		public int EventID { get { return nEventID; } }
		public int Level { get { return nLevel; } }
		public ActionNotify Parent { get { return objParent; } }
		public bool LastDebugAction { get { return bLastDebugAction; } }

		/// <summary>The action about to run; null for the task itself.</summary>
		protected clsAction Action
		{
			get
			{
				if (objTask == null || nActionIdx < 0) return null;
				return objTask[nActionIdx, bIsElse];
			}
		}
		/// <summary>ID of the action about to run (for a called list, the list's task ID); for the task itself, its ID.</summary>
		public int ActionID
		{
			get
			{
				clsAction a = Action;
				if (a != null) return a.nID;
				if (objTask != null && nActionIdx < 0) return objTask.IsAction ? objTask.ActionID : objTask.nTaskID;
				return 0;
			}
		}
		/// <summary>True when the action about to run calls another list.</summary>
		public bool IsActionList
		{
			get
			{
				clsAction a = Action;
				return a != null && a.nMethodID == -100;
			}
		}
		/// <summary>The performer that carries out the action about to run (only when it is loaded).</summary>
		public IPerformer ActionExecuter
		{
			get
			{
				clsAction a = Action;
				if (a == null || a.nMethodID == -100) return null;
				if (clsAppGlobals.RequestFindPerformer == null) return null;
				return clsAppGlobals.RequestFindPerformer(a.nPageID, a.nPerformerID, false, false);
			}
		}
		/// <summary>The performer whose event started the run.</summary>
		public IPerformer EventFirer
		{
			get { return objSender as IPerformer; }
		}
	}
}
