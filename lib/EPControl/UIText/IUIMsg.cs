// IUIMsg: indexes of messages in ep.objMsg used by the page deletion dialogs.
using System;

namespace EPControl
{
	public class IUIMsg
	{
		public enum Msg
		{
			l_CheckHomepage = 75,
			l_PageIsHomepage = 76,
			l_CheckTemplate = 77,
			l_CheckAction = 78,
			l_PageIsTemplate = 79,
			l_DontDelete = 80,
			l_CheckActParam = 81,
			l_PageIsUsed = 82,
			l_CheckDataSource = 83,
			l_PageDelete = 84,
			l_PageIsUsed2 = 85,
			l_TemplateDelete = 86,
			l_TemplatDelete2 = 87
		}
	}
}
