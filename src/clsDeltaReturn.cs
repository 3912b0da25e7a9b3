// clsDeltaReturn: what applying the received delta releases (frmMain.applyDelta, run behind a
// progress box) reports back: how many releases were found, and the error text (empty when none).
using System;

namespace EP
{
	public class clsDeltaReturn
	{
		/// <summary>Releases found in the work folder; -1 when the application had to be restored.</summary>
		public int nCount = 0;
		public string sErr = "";

		public clsDeltaReturn()
		{
		}
	}
}
