// MethodReturn, MethodReturnList, ActionReturn, PropMethodReturnsDesc: the values the methods of a
// wrapped .NET object return. Each method with a return value has a MethodReturn; each action that
// calls the method has an ActionReturn under it holding the value of its last call (or the child
// performer wrapping that value when the return type is a performer type).
using System;
using System.Collections;
using EPControl;

namespace Performer
{
	/// <summary>
	/// The value returned to one action: the action's ID and name, the value itself, and (RawData)
	/// the child performer built for it.
	/// </summary>
	[Serializable]
	public class ActionReturn
	{
		private int nActionID;
		private string sActionName;
		private MethodReturn owner;
		[NonSerialized]
		private object objValue = null;
		[NonSerialized]
		private object objRawData = null;

		public ActionReturn(int actionID, string actionName, MethodReturn valueOwner)
		{
			nActionID = actionID;
			sActionName = actionName == null ? "" : actionName;
			owner = valueOwner;
		}
		public int ActionID
		{
			get { return nActionID; }
		}
		public string ActionName
		{
			get { return sActionName; }
			set { sActionName = value == null ? "" : value; }
		}
		/// <summary>The MethodReturn this value belongs to.</summary>
		public object GetValueOwner()
		{
			return owner;
		}
		/// <summary>The value the method returned the last time the action ran.</summary>
		public object Value
		{
			get { return objValue; }
			set { objValue = value; }
		}
		/// <summary>The child performer wrapping the returned value (a Performer), cached here.</summary>
		public object RawData
		{
			get { return objRawData; }
			set { objRawData = value; }
		}
		public override string ToString()
		{
			return sActionName;
		}
	}

	/// <summary>
	/// The return values of one method of a performer: which performer (PageID, ControlID), which
	/// method (MethodID, MethodName), the return type (ObjType), and one ActionReturn per action that
	/// calls it. As an IPropertyIndexer its values are the ActionReturns keyed by position.
	/// </summary>
	[Serializable]
	public class MethodReturn : IPropertyIndexer
	{
		private Performer owner;
		private int nMethodID;
		private string sMethodName;
		private Type tpReturn;
		private ArrayList returns = new ArrayList();

		public MethodReturn(Performer performer, int methodID, string methodName, Type returnType)
		{
			owner = performer;
			nMethodID = methodID;
			sMethodName = methodName;
			tpReturn = returnType;
		}
		public int PageID
		{
			get { return owner == null ? 0 : owner.ParentID; }
		}
		public int ControlID
		{
			get { return owner == null ? 0 : owner.ID; }
		}
		public int MethodID
		{
			get { return nMethodID; }
		}
		public string MethodName
		{
			get { return sMethodName; }
		}
		public Type ObjType
		{
			get { return tpReturn; }
		}
		public Performer Owner
		{
			get { return owner; }
		}
		public int ActionCount
		{
			get { return returns.Count; }
		}
		public ActionReturn GetReturnValue(int k)
		{
			if (k < 0 || k >= returns.Count)
				return null;
			return (ActionReturn)returns[k];
		}
		/// <summary>The entry of an action, created when missing.</summary>
		public ActionReturn GetActionReturn(int actionID, string actionName)
		{
			for (int i = 0; i < returns.Count; i++)
			{
				ActionReturn r = (ActionReturn)returns[i];
				if (r.ActionID == actionID)
				{
					if (!string.IsNullOrEmpty(actionName))
						r.ActionName = actionName;
					return r;
				}
			}
			ActionReturn n = new ActionReturn(actionID, actionName, this);
			returns.Add(n);
			return n;
		}

		#region IPropertyIndexer
		/// <summary>
		/// Brings the list in line with the actions that call this method (asked from the program
		/// through clsAppGlobals.GetActions); the values of actions that remain are kept.
		/// </summary>
		public void OnLoad()
		{
			if (clsAppGlobals.GetActions == null)
				return;
			clsAction[] acts = clsAppGlobals.GetActions(PageID, ControlID, nMethodID);
			ArrayList list = new ArrayList();
			if (acts != null)
			{
				for (int i = 0; i < acts.Length; i++)
				{
					if (acts[i] != null)
						list.Add(GetActionReturn(acts[i].nID, acts[i].sName));
				}
			}
			returns = list;
		}
		public Hashtable ValueCollection
		{
			get
			{
				Hashtable h = new Hashtable();
				for (int i = 0; i < returns.Count; i++)
					h[i] = returns[i];
				return h;
			}
		}
		public bool AsProperty
		{
			get { return false; }
		}
		public int IconType
		{
			get { return 0; }
		}
		#endregion

		public override string ToString()
		{
			return sMethodName;
		}
	}

	/// <summary>
	/// The MethodReturns of a performer, one per method that returns a value.
	/// </summary>
	[Serializable]
	public class MethodReturnList : IPropertyIndexer
	{
		private ArrayList list = new ArrayList();

		public void Add(MethodReturn mr)
		{
			list.Add(mr);
		}
		public int MethodCount
		{
			get { return list.Count; }
		}
		public MethodReturn this[int j]
		{
			get { return (j >= 0 && j < list.Count) ? (MethodReturn)list[j] : null; }
		}
		/// <summary>The entry of a method ID, or null.</summary>
		public MethodReturn FindMethod(int methodID)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (((MethodReturn)list[i]).MethodID == methodID)
					return (MethodReturn)list[i];
			}
			return null;
		}

		#region IPropertyIndexer
		public void OnLoad()
		{
		}
		public Hashtable ValueCollection
		{
			get
			{
				Hashtable h = new Hashtable();
				for (int i = 0; i < list.Count; i++)
					h[((MethodReturn)list[i]).MethodName] = list[i];
				return h;
			}
		}
		public bool AsProperty
		{
			get { return false; }
		}
		public int IconType
		{
			get { return 0; }
		}
		#endregion
	}

	/// <summary>
	/// The descriptor of the "method returns" property of a performer; its property's core value is the
	/// performer's MethodReturnList.
	/// </summary>
	[Serializable]
	public class PropMethodReturnsDesc : clsPropertyDesc
	{
		public PropMethodReturnsDesc(int index, MethodReturnList list)
			: base(index, true, new clsProperty(list))
		{
			bRunRO = true;
		}
	}
}
