/*
 * Keeps debugger breakpoints as action IDs grouped by task ID, and saves them as one binary value
 * named "BreakPoints" through clsAppReg("Debug"). BreakPoints holds one TaskBreakPoints per task,
 * created on the first add for that task and never removed. Each TaskBreakPoints holds a main list
 * and an else list, chosen by an isElse flag. Both types write themselves through ISerializable,
 * so the keys in each GetObjectData must match the serialization constructor that reads them.
 * Loading binds only these two types and yields null when nothing is stored or reading fails.
 */
using System;
using WindowsUtility;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

using EPControl;
using EP;


namespace EP
{
	#region TaskBreakPoints
	[Serializable()]
	public class TaskBreakPoints : ISerializable
	{
		#region Members
		public int TaskID = 0;
		/// <summary>
		/// Null until the first add, and set back to null when the last entry is deleted; Count1
		/// reports 0 for null.
		/// </summary>
		protected int[] ActionIDs = null;
		protected int[] ActionIDs2 = null;
		#endregion

		#region Construction
		public TaskBreakPoints()
		{
		}
		#endregion

		#region Properties
		public int Count1
		{
			get
			{
				if(ActionIDs == null)return 0;
				return ActionIDs.Length;
			}
		}
		public int Count2
		{
			get
			{
				if(ActionIDs2 == null)return 0;
				return ActionIDs2.Length;
			}
		}
		/// <summary>
		/// Key prefix of the else entries: "i2", or "e" when the main list has more than 20 entries
		/// and its keys "i20", "i21"... would collide with "i2" ones.
		/// </summary>
		private string ElseKey
		{
			get
			{
				return (Count1 > 20) ? "e" : "i2";
			}
		}
		/// <summary>
		/// An out-of-range index or a null list returns 0 instead of throwing; e.g. with three main
		/// entries, this[3, false] yields 0.
		/// </summary>
		public int this[int index, bool IsElse]
		{
			get
			{
				if(IsElse)
				{
					if((index >= 0) && (index < Count2))
						return ActionIDs2[index];
				}
				else
				{
					if((index >= 0) && (index < Count1))
						return ActionIDs[index];
				}
				return 0;
			}
		}
		#endregion

		#region Method
		public int Count(bool isElse)
		{
			if(isElse)
				return Count2;
			return Count1;
		}
		public int[] ActionIDList(bool isElse)
		{
			if(isElse)
				return ActionIDs2;
			return ActionIDs;
		}
		public bool IsBreakPoint(int actID, bool isElse)
		{
			int[] list = ActionIDList(isElse);
			if(list != null)
			{
				for(int i=0; i<list.Length; i++)
				{
					if(list[i] == actID)
						return true;
				}
			}
			else
			{
				if(actID == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Appends by copying into an array one longer, so adding to a list of 3 gives a 4-element
		/// array with actID at index 3; an ID already present is ignored, which keeps each list
		/// free of duplicates.
		/// </summary>
		public void AddBreakPoint(int actID, bool isElse)
		{
			int count = Count(isElse);
			int[] list = ActionIDList(isElse);
			if(count > 0)
			{
				if(IsBreakPoint(actID, isElse))
					return;
				//
				int[] newlist = new int[count+1];
				for(int i=0; i<count; i++)
					newlist[i] = list[i];
				list = newlist;
			}
			else
			{
				list = new int[1];
			}
			list[count] = actID;
			// The new array replaces the field and the old one is left as it was, so an array got
			// earlier from ActionIDList keeps its old entries.
			if(isElse)
				ActionIDs2 = list;
			else
				ActionIDs = list;
		}
		/// <summary>
		/// Only the first match is removed, which is enough because AddBreakPoint keeps IDs unique;
		/// e.g. removing 7 from {5,7,9} finds i = 1 and builds {5,9}.
		/// </summary>
		public void DeleteBreakPoint(int actID, bool isElse)
		{
			int[] list = ActionIDList(isElse);
			int count = Count(isElse);
			if(count > 0)
			{
				for(int i=0; i<count; i++)
				{
					if(list[i] == actID)
					{
						if(count == 1)
						{
							// Removing the only entry leaves the list null rather than empty, the
							// same state as before any add.
							list = null;
						}
						else
						{
							int[] newlist = new int[count-1];
							for(int j=0; j<count; j++)
							{
								if(j<i)
									newlist[j] = list[j];
								else if(j>i)
									newlist[j-1] = list[j];
							}
							list = newlist;
						}
						break;
					}
				}
				// If actID is not found, the loop ends without a match and the same array is
				// written back unchanged.
				if(isElse)
					ActionIDs2 = list;
				else
					ActionIDs = list;
			}
		}
		#endregion

		#region Serialize
		/// <summary>
		/// The keys are "id", then count "c" with entries "i0", "i1"..., then count "c2" with
		/// entries "i20", "i21"..., or "e0", "e1"... when the main list has more than 20 entries.
		/// The constructor below reads the same keys, so renaming one
		/// breaks loading of settings saved earlier.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context )
		{
			info.AddValue("id", TaskID);
			int c = Count1;
			info.AddValue("c", c);
			for(int i=0; i<c; i++)
			{
				info.AddValue("i"+i.ToString(),ActionIDs[i]);
			}
			c = Count2;
			info.AddValue("c2", c);
			for(int i=0; i<c; i++)
			{
				info.AddValue(ElseKey+i.ToString(),ActionIDs2[i]);
			}
		}
		/// <summary>
		/// The main list is read before the else list because ElseKey looks at Count1, which must
		/// already hold the loaded length to pick the same prefix used when saving.
		/// </summary>
		protected TaskBreakPoints(SerializationInfo info, StreamingContext context)
		{
			TaskID = info.GetInt32("id");
			int c = info.GetInt32("c");
			if(c > 0)
			{
				ActionIDs = new int[c];
				for(int i=0; i<c; i++)
				{
					ActionIDs[i] = info.GetInt32("i"+i.ToString());
				}
			}
			// A missing "c2" key makes GetInt32 throw, and the empty catch lets the object load
			// with its main list only.
			try
			{
				c = info.GetInt32("c2");
				if(c > 0)
				{
					ActionIDs2 = new int[c];
					for(int i=0; i<c; i++)
					{
						ActionIDs2[i] = info.GetInt32(ElseKey+i.ToString());
					}
				}
			}
			catch{}
		}
		#endregion
	}
	#endregion
	#region BreakPoints
	[Serializable()]
	public class BreakPoints : ISerializable
	{
		#region Members
		/// <summary>
		/// One entry per task ID, found by a linear search on TaskID; entries stay in the array
		/// even after their last breakpoint is deleted.
		/// </summary>
		protected TaskBreakPoints[] breakPoints = null;
		#endregion

		#region Initialization
		public BreakPoints()
		{
		}
		#endregion

		#region Save/Load
		// only the breakpoint types may be read back from the stored data
		private sealed class BreakPointsBinder : SerializationBinder
		{
			/// <summary>
			/// The assembly name is ignored and only full type names are compared; any other type
			/// throws, which LoadBreakPoints turns into a null result.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				if(typeName == typeof(BreakPoints).FullName)
					return typeof(BreakPoints);
				if(typeName == typeof(TaskBreakPoints).FullName)
					return typeof(TaskBreakPoints);
				throw new SerializationException("Unexpected type: " + typeName);
			}
		}
		static public void SaveBreakPoints(BreakPoints breaks)
		{
			byte[] bytes;
			// A null argument stores an empty byte array, which LoadBreakPoints reads back as
			// null.
			if(breaks == null)
			{
				bytes = new byte[0];
			}
			else
			{
				IFormatter formatter = new BinaryFormatter();
				MemoryStream stream = new MemoryStream();
				formatter.Serialize(stream, breaks);
				stream.Close();
				bytes = stream.ToArray();
			}
			clsAppReg reg = new clsAppReg("Debug");
			reg.SetRegValue("BreakPoints", bytes);
		}
		static public BreakPoints LoadBreakPoints()
		{
			BreakPoints bps = null;
			clsAppReg reg = new clsAppReg("Debug");
			byte[] bytes = reg.GetRegValueBytes("BreakPoints");
			// Null or zero-length data skips deserialization, and any exception while reading is
			// swallowed; both give null.
			if((bytes != null) && (bytes.Length > 0))
			{
				MemoryStream stream = new MemoryStream(bytes);
				IFormatter formatter = new BinaryFormatter();
				formatter.Binder = new BreakPointsBinder();
				try
				{
					bps = (BreakPoints)formatter.Deserialize(stream);  
				}
				catch{}
			}
			return bps;
		}
		#endregion

		#region Properties
		public int TaskCount
		{
			get
			{
				if(breakPoints == null)return 0;
				return breakPoints.Length;
			}
		}
		/// <summary>
		/// Since deleting never removes a task entry, this checks both counts of each task instead
		/// of TaskCount; e.g. one task whose only breakpoint was deleted gives TaskCount 1 but
		/// IsEmpty true.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				if(breakPoints == null)
					return true;
				for(int i=0; i<breakPoints.Length; i++)
				{
					if(breakPoints[i].Count(false) > 0)
						return false;
					if(breakPoints[i].Count(true) > 0)
						return false;
				}
				return true;
			}
		}
		#endregion

		#region Methods
		public bool IsAtBreakPoint(int nTaskID, int nActID, bool isElse)
		{
			TaskBreakPoints tbrk = null;
			if(breakPoints != null)
			{
				int n = breakPoints.Length;
				for(int i=0; i<n; i++)
				{
					if(breakPoints[i].TaskID == nTaskID)
					{
						tbrk = breakPoints[i];
						break;
					}
				}
			}
			if(tbrk != null)
			{
				return tbrk.IsBreakPoint(nActID, isElse);
			}
			return false;
		}
		/// <summary>
		/// Creates the task entry when missing by growing the array by one; e.g. with tasks 4 and 9
		/// stored, adding to task 6 puts a new entry at index 2 and then adds the action to it.
		/// </summary>
		public void AddBreakPoint(int nTaskID, int nActID, bool isElse)
		{
			TaskBreakPoints tbrk = null;
			if(breakPoints == null)
			{
				breakPoints = new TaskBreakPoints[1];
				breakPoints[0] = new TaskBreakPoints();
				breakPoints[0].TaskID = nTaskID;
				tbrk = breakPoints[0];
			}
			else
			{
				int n = breakPoints.Length;
				for(int i=0; i<n; i++)
				{
					if(breakPoints[i].TaskID == nTaskID)
					{
						tbrk = breakPoints[i];
						break;
					}
				}
				if(tbrk == null)
				{
					TaskBreakPoints[] newList = new TaskBreakPoints[n+1];
					for(int i=0; i<n; i++)
						newList[i] = breakPoints[i];
					breakPoints = newList;
					breakPoints[n] = new TaskBreakPoints();
					breakPoints[n].TaskID = nTaskID;
					tbrk = breakPoints[n];
				}
			}
			tbrk.AddBreakPoint(nActID, isElse);
		}
		/// <summary>
		/// An unknown task ID does nothing, and the task entry is kept even when both its lists
		/// become empty.
		/// </summary>
		public void DeleteBreakPoint(int nTaskID, int nActID, bool isElse)
		{
			TaskBreakPoints tbrk = null;
			if(breakPoints != null)
			{
				int n = breakPoints.Length;
				for(int i=0; i<n; i++)
				{
					if(breakPoints[i].TaskID == nTaskID)
					{
						tbrk = breakPoints[i];
						break;
					}
				}
			}
			if(tbrk != null)
			{
				tbrk.DeleteBreakPoint(nActID, isElse);
			}
		}
		#endregion

		#region Serialize
		/// <summary>
		/// Writes count "c" and each task under "i0", "i1"...; each task then writes its own keys
		/// through its GetObjectData.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context )
		{
			int c = TaskCount;
			info.AddValue("c", c);
			for(int i=0; i<c; i++)
			{
				info.AddValue("i"+i.ToString(),breakPoints[i],typeof(TaskBreakPoints));
			}
		}
		protected BreakPoints(SerializationInfo info, StreamingContext context)
		{
			int c = info.GetInt32("c");
			if(c > 0)
			{
				breakPoints = new TaskBreakPoints[c];
				for(int i=0; i<c; i++)
				{
					breakPoints[i] = (TaskBreakPoints)info.GetValue("i"+i.ToString(), typeof(TaskBreakPoints));
				}
			}
		}
		#endregion
	}
	#endregion
}
