// IEvent: one event of a performer. Its base event holds the task bound to it (run mode) and the
// design handler plugged into it (design mode).
using System;

namespace EPControl
{
	public interface IEvent
	{
		/// <summary>The event's ID within its performer (the number getEventByID takes).</summary>
		int ID { get; }
		/// <summary>The part that carries the bound task and the plugged design handler.</summary>
		clsEPBaseEvent getBaseEvent();
		/// <summary>True when a task or action is bound to the event.</summary>
		bool hasHandler();
		/// <summary>The name of the bound task or action, or "" when none is bound.</summary>
		string handlerName();
	}

	/// <summary>Lets the design surface take over an event while designing.</summary>
	public interface IEventPlug
	{
		/// <summary>Routes the event to a design handler instead of the bound task.</summary>
		void Plug(EPSTDEvent handler);
		/// <summary>Removes the design handler; the event goes to its task again.</summary>
		void Unplug();
	}

	/// <summary>An event that can hold a bound action instead of a task.</summary>
	public interface IEvent2
	{
		int ActionTaskID { get; set; }
		bool IsAction { get; set; }
	}
}
