// IHealthMonitor: a performer that watches a device and reports its health; the program sends these
// reports at a set interval (clsAppGlobals.DeviceMonitorCount / GetDeviceMonitor).
using System;

namespace EPControl
{
	public interface IHealthMonitor
	{
		/// <summary>The name that identifies the watched device.</summary>
		string DeviceID();
		/// <summary>The current health of the device as text.</summary>
		string HealthInfo();
	}
}
