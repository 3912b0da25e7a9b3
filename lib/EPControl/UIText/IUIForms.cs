// IUIForms: indexes of form texts in ep.objUIForms used by the page deletion dialogs.
using System;

namespace EPControl
{
	public class IUIForms
	{
		public enum Msg
		{
			t_DeletePageHd = 84,
			t_DeletePageTplHd = 85,
			l_PageName = 86,
			l_CheckPageStatus = 87,
			b_OK = 88,
			b_Cancel = 89
		}
	}
}
