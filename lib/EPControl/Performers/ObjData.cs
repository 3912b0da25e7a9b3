// ObjData: finds a child performer of a performer that has children, at any depth.
using System;

namespace EPControl
{
	public static class ObjData
	{
		/// <summary>The child (or child of a child ...) of objParent with that ID, or null.</summary>
		public static IPerformer GetChildPerformer(IPerformerParent objParent, int ctrlID)
		{
			if(objParent == null)
				return null;
			int n = objParent.ItemCount;
			for(int i = 0; i < n; i++)
			{
				IPerformer p = objParent.Items(i, enumChildCreation.None);
				if(p == null)
					continue;
				if(p.ID == ctrlID)
					return p;
				IPerformerParent pp = p as IPerformerParent;
				if(pp != null && pp != objParent)
				{
					IPerformer c = GetChildPerformer(pp, ctrlID);
					if(c != null)
						return c;
				}
			}
			return null;
		}
	}
}
