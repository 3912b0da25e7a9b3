// clsPerformer, clsPerformerID: a reference to a performer by the ID of its page and its own ID (page 0 and
// control 0: the application; control 0: the page itself).
using System;

namespace EPControl
{
	/// <summary>
	/// A performer named by page ID and control ID, as properties and the trace keep it.
	/// </summary>
	[Serializable]
	public class clsPerformer
	{
		private int nPageID = 0;
		private int nControlID = 0;

		public clsPerformer()
		{
		}
		public clsPerformer(int PageID, int ControlID)
		{
			nPageID = PageID;
			nControlID = ControlID;
		}
		public int PageID
		{
			get{return nPageID;}
			set{nPageID = value;}
		}
		public int ControlID
		{
			get{return nControlID;}
			set{nControlID = value;}
		}
		/// <summary>The performer as it is now (found through the program), or null when it is not loaded.</summary>
		public IPerformer OwnerCurrent
		{
			get
			{
				if(nPageID < 0 || nControlID < 0 || clsAppGlobals.RequestFindPerformer == null)
					return null;
				try
				{
					return clsAppGlobals.RequestFindPerformer(nPageID, nControlID, false, false);
				}
				catch(Exception)
				{
					return null;
				}
			}
		}
		/// <summary>The performer's name when it is loaded, else its page and control IDs.</summary>
		public override string ToString()
		{
			IPerformer p = OwnerCurrent;
			if(p != null)
				return p.InstanceName;
			return nPageID.ToString() + "-" + nControlID.ToString();
		}
	}

	/// <summary>
	/// The fixed page ID and control ID of a performer.
	/// </summary>
	[Serializable]
	public class clsPerformerID
	{
		private int nPageID;
		private int nControlID;

		public clsPerformerID(int PageID, int ControlID)
		{
			nPageID = PageID;
			nControlID = ControlID;
		}
		public int PageID
		{
			get{return nPageID;}
		}
		public int ControlID
		{
			get{return nControlID;}
		}
		public override string ToString()
		{
			return nPageID.ToString() + "-" + nControlID.ToString();
		}
	}
}
