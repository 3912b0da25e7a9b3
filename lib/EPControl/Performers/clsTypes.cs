// clsTypes: a list of loadable types (grouped by the assembly they come from) that the program fills from
// every DLL beside ep.exe; clsIPerformerTypes, the list of performer types, derives from it.
using System;
using System.Collections;

namespace EPControl
{
	/// <summary>
	/// A list of loadable types, grouped by assembly. Each DLL offers its exported classes to
	/// CheckAddType; a subclass decides with IsLoadable which of them belong to the list. There is one
	/// instance of each subclass (GetTypesInstance).
	/// </summary>
	public abstract class clsTypes
	{
		private static Hashtable instances = new Hashtable();
		/// <summary>The assemblies that gave types, in the order they were added.</summary>
		protected ArrayList typeAssemblies = new ArrayList();

		protected clsTypes()
		{
			lock(instances)
			{
				// The first instance of each subclass is the one the program works with.
				if(!instances.ContainsKey(GetType()))
					instances[GetType()] = this;
			}
		}

		/// <summary>The single instance of the clsTypes subclass t (created on first use).</summary>
		public static clsTypes GetTypesInstance(Type t)
		{
			lock(instances)
			{
				clsTypes o = instances[t] as clsTypes;
				if(o == null)
					o = (clsTypes)Activator.CreateInstance(t, true);
				return (clsTypes)instances[t];
			}
		}

		/// <summary>True when tp belongs to this list.</summary>
		public abstract bool IsLoadable(Type tp);

		/// <summary>The number of assemblies that gave types.</summary>
		public int Count
		{
			get{return typeAssemblies.Count;}
		}

		/// <summary>The types of one assembly.</summary>
		public clsTypeAssembly this[int i]
		{
			get{return (clsTypeAssembly)typeAssemblies[i];}
		}

		/// <summary>The name stored with an assembly to say which list its types belong to.</summary>
		public virtual string InterfaceName
		{
			get{return GetType().FullName;}
		}

		/// <summary>Adds tp (exported by the assembly of objReg) when it belongs to this list.</summary>
		public virtual void CheckAddType(Type tp, clsAssemblyReg objReg)
		{
			if(tp == null || !IsLoadable(tp))
				return;
			clsTypeAssembly ta = findTypeAssembly(objReg);
			if(ta == null)
			{
				ta = new clsTypeAssembly(objReg, InterfaceName);
				typeAssemblies.Add(ta);
			}
			ta.AddType(tp);
		}

		/// <summary>Adds the types of an assembly that was added later (replacing an earlier entry for it).</summary>
		public void AddTypeAssembly(clsTypeAssembly ta)
		{
			if(ta == null)
				return;
			clsTypeAssembly old = findTypeAssembly(ta.AssemblyReg);
			if(old != null)
				typeAssemblies.Remove(old);
			typeAssemblies.Add(ta);
		}

		/// <summary>Drops the types of the assembly with that ID.</summary>
		public void RemoveAssembly(int AssemblyID)
		{
			for(int i = typeAssemblies.Count - 1; i >= 0; i--)
			{
				if(((clsTypeAssembly)typeAssemblies[i]).AssemblyID == AssemblyID)
					typeAssemblies.RemoveAt(i);
			}
		}

		/// <summary>Creates an object of type nType of assembly nAssembly.</summary>
		public object MakeObject(int nAssembly, int nType)
		{
			Type tp = this[nAssembly][nType];
			return Activator.CreateInstance(tp);
		}

		/// <summary>Finds the assembly index and type index of tp; false when it is not in the list.</summary>
		public bool FindType(Type tp, out int nAssembly, out int nType)
		{
			for(nAssembly = 0; nAssembly < typeAssemblies.Count; nAssembly++)
			{
				clsTypeAssembly ta = this[nAssembly];
				for(nType = 0; nType < ta.Count; nType++)
				{
					if(ta[nType].Equals(tp))
						return true;
				}
			}
			nAssembly = -1;
			nType = -1;
			return false;
		}

		private clsTypeAssembly findTypeAssembly(clsAssemblyReg objReg)
		{
			for(int i = 0; i < typeAssemblies.Count; i++)
			{
				clsTypeAssembly ta = (clsTypeAssembly)typeAssemblies[i];
				if(ta.AssemblyReg == objReg)
					return ta;
				if(objReg != null && ta.AssemblyReg != null && ta.AssemblyReg.LoadedAssembly != null && ta.AssemblyReg.LoadedAssembly == objReg.LoadedAssembly)
					return ta;
			}
			return null;
		}
	}
}
