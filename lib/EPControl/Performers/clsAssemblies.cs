// clsAssemblies: the DLLs the program has loaded its types from (clsAssemblyReg list).
using System;
using System.Collections;

namespace EPControl
{
	/// <summary>
	/// The registered assemblies of the running program, in load order.
	/// </summary>
	public class clsAssemblies
	{
		private ArrayList list = new ArrayList();

		public clsAssemblies()
		{
		}

		public int Count
		{
			get{return list.Count;}
		}
		public clsAssemblyReg this[int i]
		{
			get{return (clsAssemblyReg)list[i];}
		}
		public void AppendAssembly(clsAssemblyReg assemblyReg)
		{
			if(assemblyReg != null)
				list.Add(assemblyReg);
		}
		/// <summary>The index of the assembly with that ID, or -1.</summary>
		public int FindAssemblyByID(int AssemblyID)
		{
			for(int i = 0; i < list.Count; i++)
			{
				if(this[i].AssemblyID == AssemblyID)
					return i;
			}
			return -1;
		}
		/// <summary>Adds the assemblies of newly added type lists that are not registered yet.</summary>
		public void MergeAssemblies(clsTypeAssembly[] objAssemblies)
		{
			if(objAssemblies == null)
				return;
			for(int i = 0; i < objAssemblies.Length; i++)
			{
				clsAssemblyReg reg = objAssemblies[i].AssemblyReg;
				if(reg == null || list.Contains(reg))
					continue;
				int n = FindAssemblyByID(reg.AssemblyID);
				if(n >= 0)
					list[n] = reg;
				else
					list.Add(reg);
			}
		}
		public void removeAssembly(int AssemblyID)
		{
			int n;
			while((n = FindAssemblyByID(AssemblyID)) >= 0)
				list.RemoveAt(n);
		}
	}
}
