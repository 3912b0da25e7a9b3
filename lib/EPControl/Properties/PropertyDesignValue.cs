// PropertyDesignValue: the default property values the designer gives new performers of one type:
// a properties object of that type holding the values, and for each property whether its value is
// used (UseDefaults). Kept in the registry with BinaryFormatter (PerformerDefaults).
using System;

namespace EPControl
{
	[Serializable]
	public class PropertyDesignValue
	{
		protected IProperties objProperties;
		protected bool[] bUse;

		/// <summary>Defaults taken from p (none used yet: every flag is off).</summary>
		public PropertyDesignValue(IProperties p)
		{
			objProperties = p;
			bUse = new bool[p == null ? 0 : p.Count];
		}
		public IProperties Properties
		{
			get { return objProperties; }
		}
		/// <summary>Flag i: property i of new performers takes the value of Properties.</summary>
		public bool[] UseDefaults
		{
			get { return bUse; }
		}
	}
}
