// clsEPBaseEvent: the working part of a performer event. It holds the task (or single action)
// bound to the event and the design handler plugged into it, and fires them: the plugged design
// handler while designing, the bound task through clsTask.OnExecuteTask.
using System;

namespace EPControl
{
	[Serializable]
	public class clsEPBaseEvent : IEventPlug
	{
		protected int nID = 0;
		[NonSerialized]
		protected clsTask objTask = null;
		[NonSerialized]
		protected EPSTDEvent designHandler = null;

		public clsEPBaseEvent(int id)
		{
			nID = id;
		}

		/// <summary>The event's ID within its performer.</summary>
		public int ID
		{
			get { return nID; }
		}
		/// <summary>Gives the event a new ID (its place changed in the performer's event list).</summary>
		public void ChangeID(int j)
		{
			nID = j;
		}

		#region task
		/// <summary>Binds a task (or an action wrapped in a task) to the event; null unbinds it.</summary>
		public void setTask(clsTask objT)
		{
			objTask = objT;
		}
		public clsTask getTask()
		{
			return objTask;
		}
		public bool hasHandler()
		{
			return objTask != null;
		}
		public string handlerName()
		{
			if (objTask == null) return "";
			return objTask.sTaskName == null ? "" : objTask.sTaskName;
		}
		#endregion

		#region IEventPlug
		/// <summary>A design handler takes the event; the bound task is not run while it is plugged.</summary>
		public void Plug(EPSTDEvent handler)
		{
			designHandler = handler;
		}
		public void Unplug()
		{
			designHandler = null;
		}
		public bool IsPlugged
		{
			get { return designHandler != null; }
		}
		#endregion

		/// <summary>
		/// Fires the event: a plugged design handler gets it; otherwise the bound task runs through
		/// clsTask.OnExecuteTask (which the program sets to its task runner).
		/// </summary>
		public void Fire(object sender, EPSTDEventArgs e)
		{
			if (e == null) e = new EPSTDEventArgs();
			e.EventID = nID;
			EPSTDEvent h = designHandler;
			if (h != null)
			{
				h(sender, e);
				return;
			}
			clsTask t = objTask;
			if (t != null && clsTask.OnExecuteTask != null)
			{
				clsTask.OnExecuteTask(t, sender, e, nID, null);
			}
		}
	}
}
