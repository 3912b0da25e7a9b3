// IUIText: a set of user-interface texts (a form's captions, a message table) that can be translated.
// Each text has an index within the set; its ID in the UI text database is CategoryID + SubsetID + index.
using System;

namespace EPControl
{
	public interface IUIText
	{
		/// <summary>Sets the texts of the owner in the current UI language (also an OnUILanguageChange handler).</summary>
		void SetUIText(object sender, EventArgs e);
		ushort CategoryID { get; }
		string CategoryName { get; }
		ushort SubsetID { get; }
		string SubsetName { get; }
		/// <summary>The number of texts in the set.</summary>
		ushort Count { get; }
		/// <summary>The ID of the text at index in the UI text database.</summary>
		ushort TextID(ushort index);
		/// <summary>The text at index in the default language (as written in the program).</summary>
		string DefaultText(ushort index);
		/// <summary>All the text sets of the owner (itself first).</summary>
		IUIText[] GetAllUI();
	}
}
