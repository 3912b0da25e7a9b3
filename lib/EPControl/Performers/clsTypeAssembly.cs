// clsTypeAssembly: the loadable types that one assembly gives to a clsTypes list.
using System;
using System.Collections;
using System.Reflection;

namespace EPControl
{
	/// <summary>
	/// The types one assembly (clsAssemblyReg) gives to a clsTypes list, e.g. the performer types of a DLL.
	/// </summary>
	public class clsTypeAssembly
	{
		private clsAssemblyReg objReg;
		private string sInterface;
		private ArrayList types = new ArrayList();

		public clsTypeAssembly(clsAssemblyReg assemblyReg, string interfaceName)
		{
			objReg = assemblyReg;
			sInterface = interfaceName;
		}

		public clsAssemblyReg AssemblyReg
		{
			get{return objReg;}
		}
		/// <summary>The ID of the assembly in the application database.</summary>
		public int AssemblyID
		{
			get{return objReg == null ? 0 : objReg.AssemblyID;}
		}
		/// <summary>The file of the assembly as the application stores it.</summary>
		public string Filename
		{
			get{return objReg == null ? "" : objReg.Path;}
		}
		public Assembly theAssembly
		{
			get{return objReg == null ? null : objReg.LoadedAssembly;}
		}
		/// <summary>The name of the clsTypes list these types belong to.</summary>
		public string InterfaceName()
		{
			return sInterface;
		}
		public int Count
		{
			get{return types.Count;}
		}
		public Type this[int i]
		{
			get{return (Type)types[i];}
		}
		public void AddType(Type tp)
		{
			if(!types.Contains(tp))
				types.Add(tp);
		}
		/// <summary>The assembly's name, as the explorer and the performer dialog show it.</summary>
		public override string ToString()
		{
			if(theAssembly != null)
				return theAssembly.GetName().Name;
			return System.IO.Path.GetFileNameWithoutExtension(Filename.Replace('\\', '/'));
		}
	}
}
