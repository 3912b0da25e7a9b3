/*
 * Keeps a list of EventLinkLine entries with at most one entry per event, which is identified by
 * the firer's parent id, the firer id and the event id. Add returns the index of an existing match
 * instead of adding a second one, and throws for any other type of value.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Map Links Destinations List
	/// </summary>
	public class MapDestList : ArrayList
	{
		public MapDestList() { }

		/// <summary>
		/// Only accept EventLinkLine.  item in list cannot be duplicated
		/// </summary>
		public override int Add(object value)
		{
			if (value is EventLinkLine)
			{
				EventLinkLine newLine, line = value as EventLinkLine;
				int c = this.Count;
				for (int i = 0; i < c; i++)
				{
					newLine = this[i] as EventLinkLine;
					if (newLine.eventSource != null &&
						newLine.eventSource.EventFirer.ParentID == line.eventSource.EventFirer.ParentID &&
						newLine.eventSource.EventFirer.ID == line.eventSource.EventFirer.ID &&
						newLine.eventSource.EventID == line.eventSource.EventID
					   )
						return i;
				}
				return base.Add(value);
			}
			else
				throw new Exception("Invalid map link destination");
		}
	}
}
