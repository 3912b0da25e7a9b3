// clsUIMethodParam: the translatable texts of one method of a performer type: text 0 is the method's
// name, text 1 its description, then the name and description of each parameter. It is made for a given
// method, so the program does not create it on its own when it collects the text sets of an assembly.
using System;

namespace EPControl
{
	public class clsUIMethodParam : IUIText
	{
		private ushort nCategoryID;
		private string sCategoryName;
		private ushort nSubsetID;
		private string[] sDefaults;

		/// <summary>The texts of method; their IDs are nCategoryID + nSubsetID + index.</summary>
		public clsUIMethodParam(clsMethod method, ushort nCategoryID, string sCategoryName, ushort nSubsetID)
		{
			this.nCategoryID = nCategoryID;
			this.sCategoryName = (sCategoryName == null) ? "" : sCategoryName;
			this.nSubsetID = nSubsetID;
			int n = method.ParamCount;
			sDefaults = new string[2 + 2 * n];
			sDefaults[0] = method.MethodName;
			sDefaults[1] = method.MethodDesc;
			for(int i = 0; i < n; i++)
			{
				sDefaults[2 + 2 * i] = method.GetParameterName(i);
				sDefaults[3 + 2 * i] = method.GetParameterDesc(i);
			}
		}
		#region IUIText
		/// <summary>The texts are read with GetText where the method is shown; nothing to relabel.</summary>
		public void SetUIText(object sender, EventArgs e)
		{
		}
		public ushort CategoryID { get { return nCategoryID; } }
		public string CategoryName { get { return sCategoryName; } }
		public ushort SubsetID { get { return nSubsetID; } }
		public string SubsetName { get { return sDefaults[0]; } }
		public ushort Count { get { return (ushort)sDefaults.Length; } }
		public ushort TextID(ushort index)
		{
			return (ushort)(nCategoryID + index + nSubsetID);
		}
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
