using EPControl;

namespace EP
{
	/// <summary>
	/// Link between a map event and an action
	/// </summary>
	public class EventLinkLine
	{
		public EventLinkMap eventSource = null;
		public EventLinkDestAction LinkedAct = null;

		public EventLinkLine(EventLinkMap eventSrc, EventLinkDestAction act)
		{
			eventSource = eventSrc;
			LinkedAct = act;
		}

		/// <summary>
		/// False when either side or either eventSource is null, so two lines without a source are
		/// never the same event.
		/// </summary>
		public bool IsSameEvent(EventLinkLine line)
		{
			return line != null &&
				line.eventSource != null &&
				eventSource != null &&
				line.eventSource.IsSameEvent(eventSource);
		}
	}
}
