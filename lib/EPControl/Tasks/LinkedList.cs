// LinkedList: a list used as a stack by the debugger and the map (call stack, tree paths).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EPControl
{
	[Serializable]
	public class LinkedList : LinkedList<object>
	{
		public LinkedList()
		{
		}
		protected LinkedList(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>Adds an item at the end.</summary>
		public void Add(object node)
		{
			AddLast(node);
		}
		/// <summary>Pushes an index; the last pushed is popped first.</summary>
		public void PushToStack(int Index)
		{
			AddLast(Index);
		}
		/// <summary>Removes and returns the last pushed item; null when the stack is empty.</summary>
		public object PopFromStack()
		{
			LinkedListNode<object> n = Last;
			if (n == null) return null;
			RemoveLast();
			return n.Value;
		}
	}
}
