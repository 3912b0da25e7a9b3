// clsAction: one action: a method of a performer with its parameter values and an optional
// condition. Method ID -100 marks an action that runs a task (action list) instead. The
// parameters and the condition are saved together (WriteParameters/ReadParameters).
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace EPControl
{
	[Serializable]
	public class clsAction : ICloneable
	{
		#region declarations
		/// <summary>Action ID; for an action that runs a task, the task's ID.</summary>
		public int nID = 0;
		/// <summary>Project the action belongs to.</summary>
		public int PrjID = 0;
		public string sName = "";
		/// <summary>Page of the performer (0: the application or an application-level performer).</summary>
		public int nPageID = 0;
		public int nPerformerID = 0;
		/// <summary>Index of the performer's method; -100: the action runs objTask.</summary>
		public int nMethodID = 0;
		public clsProperty[] methodParams = null;
		/// <summary>The task the action runs when nMethodID is -100.</summary>
		public clsTask objTask = null;

		/// <summary>The condition; null: the action always runs.</summary>
		protected BoolValue objController = null;
		/// <summary>Set on a copy of a task to leave this action out of a run (debugger).</summary>
		internal bool bSkip = false;
		[NonSerialized]
		protected IPerformer objPerformer = null;
		[NonSerialized]
		protected int nFoundPageID = 0;
		[NonSerialized]
		protected int nFoundPerformerID = 0;

		public clsAction()
		{
		}
		#endregion

		#region performer and method
		/// <summary>
		/// The performer that carries out the action, found by page and performer ID (the page is
		/// loaded, not shown, when needed).
		/// </summary>
		public IPerformer Performer
		{
			get
			{
				if (objPerformer != null && nFoundPageID == nPageID && nFoundPerformerID == nPerformerID)
					return objPerformer;
				objPerformer = null;
				if (nMethodID == -100) return null;
				if (clsAppGlobals.RequestFindPerformer != null)
				{
					objPerformer = clsAppGlobals.RequestFindPerformer(nPageID, nPerformerID, true, false);
					nFoundPageID = nPageID;
					nFoundPerformerID = nPerformerID;
				}
				return objPerformer;
			}
		}

		/// <summary>The performer's method the action calls; null for an action that runs a task.</summary>
		public clsMethod Method
		{
			get
			{
				if (nMethodID < 0) return null;
				IPerformer p = Performer;
				if (p == null) return null;
				if (nMethodID >= p.getMethodCount()) return null;
				return p.getMethod(nMethodID);
			}
		}

		/// <summary>The value of parameter index as the method gets it; null when there is none.</summary>
		public object GetParameterValue(int index)
		{
			if (methodParams == null || index < 0 || index >= methodParams.Length) return null;
			clsProperty p = methodParams[index];
			if (p == null) return null;
			return p.getCoreValue();
		}
		#endregion

		#region condition
		/// <summary>Whether the action runs now: true without a condition, else the condition's value.</summary>
		public bool Enabled
		{
			get { return objController == null || objController.Evaluate(); }
		}
		/// <summary>Whether the action is left out of this run (a debugger copy of a task).</summary>
		public bool Skip
		{
			get { return bSkip; }
		}
		public BoolValue GetController()
		{
			return objController;
		}
		public void SetController(BoolValue LogicExp)
		{
			if (LogicExp != null && LogicExp.Count == 0) LogicExp = null;
			objController = LogicExp;
		}
		public string ControllerDisplayString
		{
			get { return objController == null ? "True" : objController.ToString(); }
		}
		#endregion

		#region storage
		/// <summary>The parameter values and the condition, as saved with the action.</summary>
		public byte[] WriteParameters()
		{
			object[] data = new object[2];
			data[0] = methodParams;
			data[1] = objController;
			MemoryStream ms = new MemoryStream();
			new BinaryFormatter().Serialize(ms, data);
			return ms.ToArray();
		}
		/// <summary>
		/// Reads what WriteParameters saved. Empty data gives no parameters and no condition; data
		/// that holds only a parameter list is read as such.
		/// </summary>
		public void ReadParameters(byte[] ba)
		{
			methodParams = null;
			objController = null;
			if (ba == null || ba.Length == 0) return;
			object o;
			try
			{
				o = new BinaryFormatter().Deserialize(new MemoryStream(ba));
			}
			catch (Exception err)
			{
				clsAppGlobals.NotifyException(this, err);
				return;
			}
			object[] data = o as object[];
			if (data != null && !(o is clsProperty[]))
			{
				if (data.Length > 0) methodParams = data[0] as clsProperty[];
				if (data.Length > 1) SetController(data[1] as BoolValue);
			}
			else
			{
				methodParams = o as clsProperty[];
			}
		}
		#endregion

		#region copies
		/// <summary>
		/// A copy for one run or one edit: parameter values and condition are copied, so changes
		/// to the copy leave this action as it is. A called task is shared.
		/// </summary>
		public object Clone()
		{
			clsAction a = (clsAction)MemberwiseClone();
			if (methodParams != null)
			{
				a.methodParams = new clsProperty[methodParams.Length];
				for (int i = 0; i < methodParams.Length; i++)
				{
					if (methodParams[i] != null)
					{
						a.methodParams[i] = methodParams[i].Clone2();
						a.methodParams[i].owner = methodParams[i].owner;
					}
				}
			}
			if (objController != null)
				a.objController = (BoolValue)objController.Clone();
			return a;
		}

		/// <summary>Takes over everything of objAct (after it was edited as a copy of this action).</summary>
		public void SimpleCopy(clsAction objAct)
		{
			if (objAct == null || objAct == this) return;
			nID = objAct.nID;
			PrjID = objAct.PrjID;
			sName = objAct.sName;
			nPageID = objAct.nPageID;
			nPerformerID = objAct.nPerformerID;
			nMethodID = objAct.nMethodID;
			methodParams = objAct.methodParams;
			objTask = objAct.objTask;
			objController = objAct.objController;
			bSkip = objAct.bSkip;
			objPerformer = null;
		}
		#endregion

		public override string ToString()
		{
			return sName == null ? "" : sName;
		}
	}
}
