// EPSTDEvent: the standard event signature of performers; the design surface and the run-time
// handlers (tasks) are plugged into performer events through it.
using System;

namespace EPControl
{
	public delegate void EPSTDEvent(object sender, EPSTDEventArgs e);
}
