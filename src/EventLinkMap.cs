using System;
using EPControl;

namespace EP
{
	/// <summary>
	/// To link an Event to an Action, task or any object that supports IpertToCustomScript point
	/// </summary>
	public class EventLinkMap
	{
		public int EventID = 0;
		public int ActionID = 0;

		public bool IsAction = true;
		public IPerformer EventFirer = null;
		public MapObject LinkSource = null;
		public EventLinkDest LinkedObjs = null;
		public string sEventName = "";

		public EventLinkMap() { }
		
		/// <summary>
		/// Two links match on event ID plus firer's ParentID and ID; with either firer null they
		/// never match.
		/// </summary>
		public bool IsSameEvent(EventLinkMap map)
		{
			return map != null &&
				this.EventID == map.EventID &&
				EventFirer != null &&
				map.EventFirer != null &&
				EventFirer.ParentID == map.EventFirer.ParentID &&
				EventFirer.ID == map.EventFirer.ID;
		}

		#region
		public override string ToString()
		{
			return sEventName;
		}
		#endregion

		/// <summary>
		/// Builds the tree of linked steps under LinkedObjs; does nothing while LinkedObjs is null.
		/// </summary>
		public void LoadActionOwner()
		{
			if (LinkedObjs != null)
				LinkedObjs.LoadActionOwner();
		}
	}
}
