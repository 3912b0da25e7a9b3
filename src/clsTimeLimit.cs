// clsTimeLimit: the trial period record kept (serialized) in sys32info.dll of the system folder
// (frmMain.checkActivePage): when the trial started, and whether it has run out (30 days).
using System;

namespace EP
{
	[Serializable]
	public class clsTimeLimit
	{
		/// <summary>Set once the 30 days from dt are over; it stays set.</summary>
		public bool bExpired = false;
		/// <summary>Start of the trial: when the record was first made.</summary>
		public DateTime dt = DateTime.Now;

		public clsTimeLimit()
		{
		}
	}
}
