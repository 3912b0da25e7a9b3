// MultiLangString: a text given in several languages (language ID -> text), e.g. the file descriptions of
// a distribution.
using System;
using System.Collections.Specialized;

namespace EPControl
{
	[Serializable]
	public class MultiLangString
	{
		private ListDictionary strings;

		public MultiLangString(ListDictionary strings)
		{
			this.strings = (strings == null) ? new ListDictionary() : strings;
		}
		/// <summary>The texts by language ID.</summary>
		public ListDictionary Strings
		{
			get { return strings; }
		}
	}
}
