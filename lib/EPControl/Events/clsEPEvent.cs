// clsEPEvent, clsEPMouseEvent, clsEPKeyEvent, clsMultiEvent: the events a performer offers. Each
// wraps a clsEPBaseEvent; the epHandler methods are hooked to the Windows Forms events of the
// performer's control and fire the base event with EPSTDEventArgs.
using System;
using System.Collections;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>A plain event (Click, Move, Resize ...).</summary>
	[Serializable]
	public class clsEPEvent : IEvent
	{
		protected clsEPBaseEvent baseEvent;

		public clsEPEvent(int id)
		{
			baseEvent = new clsEPBaseEvent(id);
		}
		public int ID
		{
			get { return baseEvent.ID; }
		}
		public clsEPBaseEvent getBaseEvent()
		{
			return baseEvent;
		}
		public virtual bool hasHandler()
		{
			return baseEvent.hasHandler();
		}
		public virtual string handlerName()
		{
			return baseEvent.handlerName();
		}
		/// <summary>Fires the event with the given arguments.</summary>
		public void Fire(object sender, EPSTDEventArgs e)
		{
			baseEvent.Fire(sender, e);
		}
		/// <summary>Hooked to an EventHandler event of a control.</summary>
		public void epHandler(object sender, EventArgs e)
		{
			baseEvent.Fire(sender, new EPSTDEventArgs());
		}
	}

	/// <summary>A mouse event: the arguments carry button, x, y, clicks and wheel delta.</summary>
	[Serializable]
	public class clsEPMouseEvent : clsEPEvent
	{
		public clsEPMouseEvent(int id) : base(id)
		{
		}
		/// <summary>Hooked to a MouseEventHandler event of a control.</summary>
		public void epMouseHandler(object sender, MouseEventArgs e)
		{
			baseEvent.Fire(sender, new EPMouseEventArgs(e));
		}
	}

	/// <summary>A key event: the arguments carry key code, Shift, Control and Alt.</summary>
	[Serializable]
	public class clsEPKeyEvent : clsEPEvent
	{
		public clsEPKeyEvent(int id) : base(id)
		{
		}
		/// <summary>Hooked to a KeyEventHandler event of a control.</summary>
		public void epKeyHandler(object sender, KeyEventArgs e)
		{
			baseEvent.Fire(sender, new EPKeyEventArgs(e));
		}
	}

	/// <summary>
	/// An event made of several sub-events (e.g. the Click of each item of a menu performer). The
	/// event has a handler of its own and each sub-event can have one.
	/// </summary>
	[Serializable]
	public class clsMultiEvent : clsEPEvent
	{
		protected ArrayList events = new ArrayList();

		public clsMultiEvent(int id) : base(id)
		{
		}
		public void Add(IEvent e)
		{
			events.Add(e);
		}
		public void RemoveAt(int i)
		{
			if (i >= 0 && i < events.Count) events.RemoveAt(i);
		}
		public void Clear()
		{
			events.Clear();
		}
		public int Count
		{
			get { return events.Count; }
		}
		public IEvent this[int i]
		{
			get { return i >= 0 && i < events.Count ? (IEvent)events[i] : null; }
		}
		public bool HasHandler(int j)
		{
			IEvent e = this[j];
			return e != null && e.hasHandler();
		}
		public void ClearHandler(int j)
		{
			IEvent e = this[j];
			if (e != null && e.getBaseEvent() != null) e.getBaseEvent().setTask(null);
		}
	}
}
