// clsMethod: a method a performer offers to actions: its index, name, description and parameter
// descriptors. Performers may derive from it to adjust parameters while an action is edited.
using System;

namespace EPControl
{
	public class clsMethod
	{
		#region declarations
		protected int nIndex;
		protected string sName;
		protected string sDesc;
		protected clsPropertyDesc[] paramTypes;
		protected string[] paramNames;
		protected string[] paramDescs;

		/// <param name="index">the method's index in its performer (the action's nMethodID)</param>
		/// <param name="name">name shown in menus and actions</param>
		/// <param name="desc">description</param>
		public clsMethod(int index, string name, string desc)
			: this(index, name, desc, null, null, null)
		{
		}
		/// <param name="parameters">one descriptor (type and default value) per parameter</param>
		/// <param name="names">parameter names, in the order of parameters</param>
		/// <param name="descs">parameter descriptions, in the order of parameters</param>
		public clsMethod(int index, string name, string desc, clsPropertyDesc[] parameters, string[] names, string[] descs)
		{
			nIndex = index;
			sName = name == null ? "" : name;
			sDesc = desc == null ? "" : desc;
			paramTypes = parameters;
			paramNames = names;
			paramDescs = descs;
		}
		#endregion

		public int Index { get { return nIndex; } }
		public string MethodName { get { return sName; } }
		public string MethodDesc { get { return sDesc; } }
		public int ParamCount { get { return paramTypes == null ? 0 : paramTypes.Length; } }

		/// <summary>Descriptor (type and default value) of parameter i; null out of range.</summary>
		public clsPropertyDesc getParameterType(int i)
		{
			if (paramTypes == null || i < 0 || i >= paramTypes.Length) return null;
			return paramTypes[i];
		}
		public string GetParameterName(int index)
		{
			if (paramNames != null && index >= 0 && index < paramNames.Length && paramNames[index] != null)
				return paramNames[index];
			return "p" + index.ToString();
		}
		public string GetParameterDesc(int index)
		{
			if (paramDescs != null && index >= 0 && index < paramDescs.Length && paramDescs[index] != null)
				return paramDescs[index];
			return GetParameterName(index);
		}

		#region hooks for performers
		/// <summary>Called once the action's values are bound to copies of the descriptors; a method may adjust them.</summary>
		public virtual void OnHookAction(clsAction act, clsPropertyDesc[] paramDescs)
		{
		}
		/// <summary>Called when parameter i of an action is being given its first value.</summary>
		public virtual void OnInitParameter(clsAction objAction, int i, clsPropertyDesc[] paramDescs)
		{
		}
		/// <summary>Called after parameter index of an action was set; a method may adjust the other parameters.</summary>
		public virtual void OnParameterSet(clsAction objAction, int index, clsPropertyDesc[] paramDescs)
		{
		}
		#endregion

		public override string ToString()
		{
			return sName;
		}
	}
}
