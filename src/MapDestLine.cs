/*
 * Builds a tree of link destinations from a task's action lists, so a map event can be linked to
 * one of them. EventLinkDest wraps a task, and LoadActionOwner reads the task's two action lists:
 * Count1 entries through index flag false, then Count2 entries through flag true. Call-task
 * actions (method id -100) become nested EventLinkDest nodes that load their own actions
 * recursively, and other actions become EventLinkDestAction leaves. Entries from the second list
 * are flagged IsElse. EventLinkDestIf, EventLinkDestElse and EventLinkDestEnd copy an existing
 * node's task, position and children into an object of their own type.
 */
using System;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Object that will show up to user to select to link to a map event to one task as a Tree Node
	/// </summary>
	public class EventLinkDest
	{
		public clsTask objContainerTask = null;
		public EventLinkMap LinkSource = null;
		/// <summary>
		/// Filled by LoadActionOwner with one slot per action, first list before second. A slot
		/// stays null for a null action or for a call-task action without a task.
		/// </summary>
		public EventLinkDest[] Actions = null;

		/// <summary>
		/// True for entries taken from the parent task's second action list.
		/// </summary>
		public bool IsElse = false;
		/// <summary>
		/// Tree depth: each child gets its parent's Level plus one, and the root stays 0.
		/// </summary>
		public int Level = 0;
		public EventLinkDest Parent = null;
		/// <summary>
		/// Starts at -1 and is not set in this class; EventLinkDestIf copies it.
		/// </summary>
		public int Index = -1;

		public EventLinkDest(EventLinkMap source, clsTask task)
		{
			LinkSource = source;
			objContainerTask = task;
		}

		#region
		public override string ToString()
		{
			string str = "";
			if (objContainerTask != null)
				str = objContainerTask.sTaskName;
			return str;
		}
		public string IF
		{
			get
			{
				string str = "";
				if (objContainerTask != null)
					str = objContainerTask.sTaskName + " If " + objContainerTask.ControllerDisplayString;
				return str;
			}
		}
		public string ELSE
		{
			get
			{
				string str = "";
				if (objContainerTask != null)
					str = objContainerTask.sTaskName + " - Else:";
				return str;
			}
		}
		public string END
		{
			get
			{
				string str = "";
				if (objContainerTask != null)
					str = objContainerTask.sTaskName + " - End";
				return str;
			}
		}
		/// <summary>
		/// Returns 0 when there is no task or the task has no parent task.
		/// </summary>
		public virtual int ParentTaskID
		{
			get
			{
				if (objContainerTask != null && objContainerTask.ParentTask != null)
					return objContainerTask.ParentTask.nTaskID;
				return 0;
			}
		}
		public virtual int TaskID
		{
			get
			{
				if (objContainerTask != null)
					return objContainerTask.nTaskID;
				return 0;
			}
		}
		/// <summary>
		/// The base returns 0, and EventLinkDestAction overrides it with the wrapped action's id.
		/// </summary>
		public virtual int ActionID
		{
			get { return 0; }
		}
		#endregion

		/// <summary>
		/// Replaces Actions on every call, dropping any children loaded before. With no task it
		/// returns and leaves Actions unchanged.
		/// </summary>
		public virtual void LoadActionOwner()
		{
			if (objContainerTask == null)
				return;

			int c1 = objContainerTask.Count1;
			int c2 = objContainerTask.Count2;

			// With Count1 = 3 and Count2 = 2 this makes five slots, and the second list fills
			// indices 3 and 4.
			Actions = new EventLinkDest[c1 + c2];

			for (int i = 0; i < c1; i++)
			{
				clsAction act = objContainerTask[i, false];
				if (act == null)
					continue;
				// Method id -100 marks an action that calls another task, and that task becomes a
				// nested subtree.
				if (act.nMethodID == -100)
				{
					//Action is a call task. load them as's well
					if (act.objTask != null)
					{
						// Cycle check: the called task is the container itself, or a task on its
						// ParentTask chain has an nTaskID equal to the action's nID. The node is
						// still added but not expanded, so a task that calls itself does not
						// recurse without end.
						bool loop = act.objTask == this.objContainerTask;
						clsTask task = act.objTask.ParentTask;
						while (task != null)
						{
							if (task.nTaskID == act.nID && act.nMethodID == -100)
							{
								loop = true;
								break;
							}
							task = task.ParentTask;
						}

						// A called task with no parent is given this container as its parent. This
						// changes the shared task object and lengthens the chain that the cycle
						// check walks at deeper levels.
						if (act.objTask.ParentTask == null && act.objTask != this.objContainerTask)
							act.objTask.ParentTask = this.objContainerTask;
						Actions[i] = new EventLinkDest(LinkSource, act.objTask);
						Actions[i].Level = this.Level + 1;
						Actions[i].Parent = this;
						if (!loop)
							Actions[i].LoadActionOwner();
					}
				}
				else
				{
					// The leaf wraps the container task, and the action itself goes into
					// objAction.
					Actions[i] = new EventLinkDestAction(LinkSource, objContainerTask);
					Actions[i].Level = this.Level + 1;
					Actions[i].Parent = this;
					((EventLinkDestAction)Actions[i]).objAction = act;
				}
			}

			// Mirrors the first loop, but offsets slots by c1 and sets IsElse.
			for (int i = 0; i < c2; i++)
			{
				clsAction act = objContainerTask[i, true];
				if (act == null)
					continue;
				if (act.nMethodID == -100)
				{
					//Action is a call task. load them as's well
					if (act.objTask != null)
					{
						bool loop = act.objTask == this.objContainerTask;
						clsTask task = act.objTask.ParentTask;
						while (task != null)
						{
							if (task.nTaskID == act.nID && act.nMethodID == -100)
							{
								loop = true;
								break;
							}
							task = task.ParentTask;
						}

						if (act.objTask.ParentTask == null && act.objTask != this.objContainerTask)
							act.objTask.ParentTask = this.objContainerTask;
						Actions[i + c1] = new EventLinkDest(LinkSource, act.objTask);
						Actions[i + c1].Level = this.Level + 1;
						Actions[i + c1].Parent = this;
						if (!loop)
							Actions[i + c1].LoadActionOwner();
						Actions[i + c1].IsElse = true;
					}
				}
				else
				{
					Actions[i + c1] = new EventLinkDestAction(LinkSource, objContainerTask);
					Actions[i + c1].Level = this.Level + 1;
					Actions[i + c1].Parent = this;
					((EventLinkDestAction)Actions[i + c1]).objAction = act;
					Actions[i + c1].IsElse = true;
				}
			}
		}
	}


	/// <summary>
	/// Holds the same Actions array as the source node, not a copy, so both nodes share their
	/// children.
	/// </summary>
	public class EventLinkDestIf : EventLinkDest
	{
		public EventLinkDestIf(EventLinkDest obj)
			: base(obj.LinkSource, obj.objContainerTask)
		{
			this.Index = obj.Index;
			this.Level = obj.Level;
			this.Parent = obj.Parent;
			this.Actions = obj.Actions;
			this.IsElse = obj.IsElse;
		}
	}


	public class EventLinkDestElse : EventLinkDestIf
	{
		public EventLinkDestElse(EventLinkDest obj)
			: base(obj)
		{
		}
	}


	public class EventLinkDestEnd : EventLinkDestIf
	{
		public EventLinkDestEnd(EventLinkDest obj)
			: base(obj)
		{
		}
	}


	/// <summary>
	/// Action that is to be linked by map event
	/// </summary>
	public class EventLinkDestAction : EventLinkDest
	{
		/// <summary>
		/// Static and shared by all instances, and never reset, so IDs keep rising for the life of
		/// the program. The first instance gets 1.
		/// </summary>
		static protected int nMaxID = 1;
		protected int nID = 0;

		public clsAction objAction = null;
		public MapObject ActionOwner = null;

		public EventLinkDestAction(EventLinkMap source, clsTask task)
			: base(source, task)
		{
			nID = nMaxID;
			nMaxID++;
		}

		public int ID { get { return nID; } }
		public override int ActionID
		{
			get
			{
				if (objAction != null)
					return objAction.nID;
				return 0;
			}
		}

		/// <summary>
		/// With owner instance name A and action name B the result is "A::B If " followed by the
		/// action's controller text. Either part is omitted when its object is missing.
		/// </summary>
		public override string ToString()
		{
			string str = "";
			if (ActionOwner != null && ActionOwner.Performer != null)
				str += ActionOwner.Performer.InstanceName + "::";

			if (objAction != null)
				str += objAction.sName + " If " + objAction.ControllerDisplayString;
			return str;
		}
	}

}
