// clsSubset: a subset of UI texts (the texts of one form or message table) within a category.
using System;

namespace EPControl
{
	public class clsSubset
	{
		private ushort nSubsetID;
		/// <summary>The name shown for the subset.</summary>
		public string SubsetName;
		/// <summary>The category the subset belongs to.</summary>
		public clsUICategory objCat;

		public clsSubset(ushort nSubsetID, string sSubsetName)
		{
			this.nSubsetID = nSubsetID;
			SubsetName = (sSubsetName == null) ? "" : sSubsetName;
		}
		public ushort SubsetID { get { return nSubsetID; } }
		public override string ToString()
		{
			return SubsetName;
		}
	}
}
