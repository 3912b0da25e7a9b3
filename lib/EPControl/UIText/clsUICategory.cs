// clsUICategory: a category of UI texts in the UI text database (e.g. "System").
using System;

namespace EPControl
{
	public class clsUICategory
	{
		private ushort nCategoryID;
		private string sCategoryName;

		public clsUICategory(ushort nCategoryID, string sCategoryName)
		{
			this.nCategoryID = nCategoryID;
			this.sCategoryName = (sCategoryName == null) ? "" : sCategoryName;
		}
		public ushort CategoryID { get { return nCategoryID; } }
		public string CategoryName { get { return sCategoryName; } }
		public override string ToString()
		{
			return sCategoryName;
		}
	}
}
