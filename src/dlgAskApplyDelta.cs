// dlgAskApplyDelta: asks, when received delta releases wait in the work folder, whether to apply
// them now (Yes: the program starts update.exe and ends) or later (No: asked again).
using System;
using EPControl;

namespace EP
{
	public class dlgAskApplyDelta : dlgYesNo
	{
		private clsUIMessages objMsg = new clsUIMessages(4, 0, "System", 7440, "Update");

		public dlgAskApplyDelta()
		{
			objMsg.SetDefault(0, "Update");
			objMsg.SetDefault(1, "An update of the application has been received. Apply it now? The application closes and starts again.");
			objMsg.SetDefault(2, "Yes");
			objMsg.SetDefault(3, "No");
			SetUIText(objMsg, true);
			this.TopMost = true;
		}
	}
}
