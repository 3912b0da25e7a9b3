// ChildIndex, PropChildPerformerDesc, enumPerformerStatus: how a child performer of a wrapped .NET
// object is addressed (a chain of indexes from the innermost child up to its root), the descriptor
// of a property whose value is a child performer, and the state of a wrapper.
using System;
using EPControl;

namespace Performer
{
	/// <summary>
	/// The state of a wrapper performer.
	/// </summary>
	public enum enumPerformerStatus
	{
		/// <summary>The wrapped object exists and is read and written.</summary>
		Normal = 0,
		/// <summary>
		/// Only the shell is kept: the wrapped object's type could not be found or created, so the
		/// performer keeps its identity and saved values but has no object, properties, events or methods.
		/// </summary>
		ShellingOnly = 1
	}

	/// <summary>
	/// One step of the address of a child performer: the kind of child, its index (property index,
	/// method ID or event index), a second index (the action's position under a method return, the
	/// parameter under an event), the event name, and the step above it (ParentIndex; null at the root).
	/// </summary>
	[Serializable]
	public class ChildIndex
	{
		private enumChildType eType;
		private int nIndex;
		private int nIndex2 = -1;
		private string sKey = "";
		private ChildIndex parentIndex = null;

		public ChildIndex(enumChildType type, int index)
		{
			eType = type;
			nIndex = index;
		}
		public ChildIndex(enumChildType type, int index, int index2, string key) : this(type, index)
		{
			nIndex2 = index2;
			sKey = key == null ? "" : key;
		}
		public ChildIndex ParentIndex
		{
			get { return parentIndex; }
			set { parentIndex = value; }
		}
		public enumChildType ChildType
		{
			get { return eType; }
		}
		public int Index
		{
			get { return nIndex; }
		}
		public int Index2
		{
			get { return nIndex2; }
		}
		public string Key
		{
			get { return sKey; }
		}
		public override string ToString()
		{
			string s = eType.ToString() + ":" + nIndex.ToString();
			if (nIndex2 >= 0)
				s += "/" + nIndex2.ToString();
			if (sKey.Length > 0)
				s += "(" + sKey + ")";
			return parentIndex == null ? s : parentIndex.ToString() + " > " + s;
		}
	}

	/// <summary>
	/// The descriptor of a property whose value is an object of a performer type: its property holds
	/// the child performer that wraps the value (getCoreValue returns the child Performer).
	/// </summary>
	[Serializable]
	public class PropChildPerformerDesc : clsPropertyDesc
	{
		public PropChildPerformerDesc(int index, bool bReadOnly, Performer child)
			: base(index, bReadOnly, new clsProperty(child))
		{
		}
		public Performer Child
		{
			get { return objProperty == null ? null : objProperty.getCoreValue() as Performer; }
		}
	}
}
