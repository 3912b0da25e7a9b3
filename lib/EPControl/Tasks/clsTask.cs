// clsTask: a task (action list): its actions for when its condition holds (IF: objActions) and
// for when it does not (ELSE: objActions2). A task with ID 0 or below is a wrapper holding one
// action bound directly to an event. The program sets OnExecuteTask/OnExecuteAction to its task
// and action runners; performer events fire tasks through them.
using System;

namespace EPControl
{
	[Serializable]
	public class clsTask : ICloneable
	{
		#region declarations
		/// <summary>Runs a task (set by the program).</summary>
		public static fnExecuteTask OnExecuteTask = null;
		/// <summary>Runs a single action (set by the program).</summary>
		public static fnExecuteAction OnExecuteAction = null;

		public int nTaskID = 0;
		public string sTaskName = "";
		/// <summary>Actions run when the condition holds (IF).</summary>
		public clsAction[] objActions = null;
		/// <summary>Actions run when the condition does not hold (ELSE).</summary>
		public clsAction[] objActions2 = null;
		/// <summary>The task whose list calls this one (null for a task bound to an event).</summary>
		public clsTask ParentTask = null;

		/// <summary>The condition; null: the IF list always runs.</summary>
		protected BoolValue objEnabler = null;
		/// <summary>The kind of event arguments the task was made for.</summary>
		[NonSerialized]
		protected EPSTDEventArgs objEventArgs = null;

		public clsTask()
		{
		}
		#endregion

		#region lists
		/// <summary>Action t of the IF list (p2 false) or of the ELSE list (p2 true); null out of range.</summary>
		public clsAction this[int t, bool p2]
		{
			get
			{
				clsAction[] list = p2 ? objActions2 : objActions;
				if (list == null || t < 0 || t >= list.Length) return null;
				return list[t];
			}
		}
		/// <summary>Number of actions of the IF list.</summary>
		public int Count1
		{
			get { return objActions == null ? 0 : objActions.Length; }
		}
		/// <summary>Number of actions of the ELSE list.</summary>
		public int Count2
		{
			get { return objActions2 == null ? 0 : objActions2.Length; }
		}
		public int Count(bool IsElse)
		{
			return IsElse ? Count2 : Count1;
		}

		/// <summary>True for a wrapper holding one action bound directly to an event (task ID 0 or below).</summary>
		public bool IsAction
		{
			get { return nTaskID <= 0; }
		}
		/// <summary>For a wrapper: the ID of the action it holds; otherwise 0.</summary>
		public int ActionID
		{
			get
			{
				if (IsAction && objActions != null && objActions.Length > 0 && objActions[0] != null)
					return objActions[0].nID;
				return 0;
			}
		}

		/// <summary>Leaves action t of a list out of the runs of this task (used on a copy).</summary>
		public void DisableAction(int t, bool p2)
		{
			clsAction a = this[t, p2];
			if (a != null) a.bSkip = true;
		}

		/// <summary>Swaps two actions of the IF or the ELSE list; indexes out of range change nothing.</summary>
		public void SwitchActions(int nSrc, int nTar, bool IsElse)
		{
			clsAction[] list = IsElse ? objActions2 : objActions;
			if (list == null || nSrc == nTar) return;
			if (nSrc < 0 || nTar < 0 || nSrc >= list.Length || nTar >= list.Length) return;
			clsAction a = list[nSrc];
			list[nSrc] = list[nTar];
			list[nTar] = a;
		}

		/// <summary>
		/// This task or the nearest task above it (through ParentTask) with ID nID; null when none.
		/// Loading a task that calls one of its callers uses it instead of loading it again.
		/// </summary>
		public clsTask FindParentTask(int nID)
		{
			clsTask t = this;
			while (t != null)
			{
				if (t.nTaskID == nID) return t;
				t = t.ParentTask;
			}
			return null;
		}
		#endregion

		#region condition
		/// <summary>
		/// Picks the branch: true (run objActions) when there is no condition or it holds now,
		/// false (run objActions2) otherwise.
		/// </summary>
		public bool Enabled
		{
			get { return objEnabler == null || objEnabler.Evaluate(); }
		}
		public BoolValue GetController()
		{
			return objEnabler;
		}
		public void SetEnabler(BoolValue c)
		{
			if (c != null && c.Count == 0) c = null;
			objEnabler = c;
		}
		/// <summary>The condition as shown; for a one-action wrapper, the action's condition.</summary>
		public string ControllerDisplayString
		{
			get
			{
				if (IsAction && objActions != null && objActions.Length == 1 && objActions[0] != null)
					return objActions[0].ControllerDisplayString;
				return objEnabler == null ? "True" : objEnabler.ToString();
			}
		}
		/// <summary>The condition as stored with the task (empty: none).</summary>
		public byte[] WriteController()
		{
			return BoolValue.ToBytes(objEnabler);
		}
		public void ReadController(byte[] bs)
		{
			objEnabler = BoolValue.FromBytes(bs);
		}
		#endregion

		#region event arguments
		public void setEventArgs(EPSTDEventArgs args)
		{
			objEventArgs = args;
		}
		public EPSTDEventArgs getEventArgs()
		{
			return objEventArgs;
		}
		#endregion

		#region copies
		/// <summary>
		/// A copy whose lists hold copies of the actions, so actions can be disabled or changed in
		/// it without touching this task. Called tasks are shared.
		/// </summary>
		public object Clone()
		{
			clsTask t = (clsTask)MemberwiseClone();
			t.objActions = cloneList(objActions);
			t.objActions2 = cloneList(objActions2);
			if (objEnabler != null) t.objEnabler = (BoolValue)objEnabler.Clone();
			return t;
		}
		private static clsAction[] cloneList(clsAction[] list)
		{
			if (list == null) return null;
			clsAction[] ret = new clsAction[list.Length];
			for (int i = 0; i < list.Length; i++)
				ret[i] = list[i] == null ? null : (clsAction)list[i].Clone();
			return ret;
		}

		/// <summary>Takes over ID, name, lists, condition and event arguments of objTask (after an edit); ParentTask stays.</summary>
		public void SimpleCopy(clsTask objTask)
		{
			if (objTask == null || objTask == this) return;
			nTaskID = objTask.nTaskID;
			sTaskName = objTask.sTaskName;
			objActions = objTask.objActions;
			objActions2 = objTask.objActions2;
			objEnabler = objTask.objEnabler;
			objEventArgs = objTask.objEventArgs;
		}
		#endregion

		public override string ToString()
		{
			return sTaskName == null ? "" : sTaskName;
		}
	}
}
