// clsTextItem: one UI text while it is translated: its ID, its default text and its texts by language.
using System;
using System.Collections;

namespace EPControl
{
	public class clsTextItem
	{
		public uint TextID;
		public string DefaultText = "";
		/// <summary>The subset the text belongs to.</summary>
		public clsSubset subcat;
		private Hashtable texts = new Hashtable();

		public clsTextItem()
		{
		}
		/// <summary>The text in language LangID; "" when it is not translated.</summary>
		public string GetText(int LangID)
		{
			string s = texts[LangID] as string;
			return (s == null) ? "" : s;
		}
		public void SetText(int LangID, string sText)
		{
			texts[LangID] = (sText == null) ? "" : sText;
		}
		public override string ToString()
		{
			return DefaultText;
		}
	}
}
