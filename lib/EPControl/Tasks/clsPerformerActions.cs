// clsPerformerActions: a task or action chosen for a performer (e.g. the value of an actions
// property): its ID, whether it is a task, its name and the performer it was chosen from.
using System;

namespace EPControl
{
	[Serializable]
	public class clsPerformerActions
	{
		public int ActionID = 0;
		public bool bIsTask = false;
		public object name = null;
		/// <summary>The performer the task or action was chosen for; null when not known.</summary>
		public clsPerformerID objPerformerID = null;

		public clsPerformerActions()
		{
		}

		public override string ToString()
		{
			return name == null ? "" : name.ToString();
		}
	}
}
