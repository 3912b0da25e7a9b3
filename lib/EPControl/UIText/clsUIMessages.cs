// clsUIMessages: a table of translatable texts (messages, menu texts) held by the program: its default
// texts are set once with SetDefault, and clsUIText.GetText gives them in the current UI language.
using System;

namespace EPControl
{
	public class clsUIMessages : IUIText
	{
		private ushort nCategoryID;
		private string sCategoryName;
		private ushort nSubsetID;
		private string sSubsetName;
		private string[] sDefaults;

		/// <summary>A table of nCount texts; their IDs are nCategoryID + nSubsetID + index.</summary>
		public clsUIMessages(int nCount, int nCategoryID, string sCategoryName, int nSubsetID, string sSubsetName)
		{
			this.nCategoryID = (ushort)nCategoryID;
			this.sCategoryName = sCategoryName;
			this.nSubsetID = (ushort)nSubsetID;
			this.sSubsetName = sSubsetName;
			sDefaults = new string[nCount];
		}
		/// <summary>Sets the default text of entry index (the table grows when index is past its end).</summary>
		public void SetDefault(int index, string sText)
		{
			if(index >= sDefaults.Length)
			{
				string[] a = new string[index + 1];
				sDefaults.CopyTo(a, 0);
				sDefaults = a;
			}
			sDefaults[index] = sText;
		}

		#region IUIText
		/// <summary>A message table has no controls to relabel: its texts are read with GetText
		/// each time they are shown.</summary>
		public void SetUIText(object sender, EventArgs e)
		{
		}
		public ushort CategoryID { get { return nCategoryID; } }
		public string CategoryName { get { return sCategoryName; } }
		public ushort SubsetID { get { return nSubsetID; } }
		public string SubsetName { get { return sSubsetName; } }
		public ushort Count { get { return (ushort)sDefaults.Length; } }
		public ushort TextID(ushort index)
		{
			return (ushort)(nCategoryID + index + nSubsetID);
		}
		/// <summary>The default text of entry index; "" when it has none.</summary>
		public string DefaultText(ushort index)
		{
			if(index < sDefaults.Length && sDefaults[index] != null)
				return sDefaults[index];
			return "";
		}
		public IUIText[] GetAllUI()
		{
			return new IUIText[] { this };
		}
		#endregion
	}
}
