// clsAssemblyReg: one DLL the program loads its types from (its ID in the application database, its file,
// the loaded assembly), and whether a page or the application uses it.
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace EPControl
{
	/// <summary>
	/// A DLL registered with the application. The path is kept as the program stores it (lower case,
	/// '\' separators); the file is found on disk from it on any system.
	/// </summary>
	public class clsAssemblyReg
	{
		private int nAssemblyID;
		private string sPath;
		private int nType;
		private Assembly objAssembly;
		/// <summary>Set by FlagUsage while the program checks whether the assembly is in use.</summary>
		public bool bAssemblyUsed = false;

		/// <summary>
		/// Registers the DLL at path and loads it. A file that is not a .NET assembly throws
		/// BadImageFormatException; a file that cannot be found leaves LoadedAssembly null.
		/// </summary>
		public clsAssemblyReg(int assemblyID, string path, int type)
		{
			nAssemblyID = assemblyID;
			sPath = path;
			nType = type;
			string sFile = ResolvePath(path);
			if(sFile != null)
				objAssembly = load(sFile);
		}

		public int AssemblyID
		{
			get{return nAssemblyID;}
			set{nAssemblyID = value;}
		}
		/// <summary>The path as stored by the application.</summary>
		public string Path
		{
			get{return sPath;}
		}
		public int AssemblyType
		{
			get{return nType;}
		}
		public Assembly LoadedAssembly
		{
			get{return objAssembly;}
		}

		/// <summary>
		/// Handler of clsAppGlobals.OnLoadableLoad: called with the assembly of every performer
		/// loaded while the program checks the pages; flags this assembly as used when it is that one.
		/// </summary>
		public void FlagUsage(Assembly objLoaded)
		{
			if(objLoaded != null && objAssembly != null && objLoaded == objAssembly)
				bAssemblyUsed = true;
		}

		/// <summary>
		/// Creates (or takes the existing instance of) every exported clsTypes list class of the
		/// assembly: the lists that the types of all assemblies are offered to. Null when there is none.
		/// </summary>
		public clsTypes[] FindLoadableInterface()
		{
			if(objAssembly == null)
				return null;
			Type[] tps;
			try
			{
				tps = objAssembly.GetExportedTypes();
			}
			catch(Exception)
			{
				return null;
			}
			ArrayList list = new ArrayList();
			for(int i = 0; i < tps.Length; i++)
			{
				if(tps[i].IsClass && !tps[i].IsAbstract && typeof(clsTypes).IsAssignableFrom(tps[i]))
				{
					clsTypes o;
					if(tps[i] == typeof(clsIPerformerTypes))
						o = clsAppGlobals.PerformerFactory;
					else
						o = clsTypes.GetTypesInstance(tps[i]);
					if(o != null)
						list.Add(o);
				}
			}
			if(list.Count == 0)
				return null;
			return (clsTypes[])list.ToArray(typeof(clsTypes));
		}

		/// <summary>
		/// The file on disk of a stored path: '\' becomes the system's separator, and where the
		/// stored (lower case) spelling differs from the file's, the directories are matched
		/// ignoring case. Null when no such file exists.
		/// </summary>
		public static string ResolvePath(string path)
		{
			if(path == null || path.Length == 0)
				return null;
			if(File.Exists(path))
				return path;
			string p = path;
			if(System.IO.Path.DirectorySeparatorChar != '\\')
				p = p.Replace('\\', System.IO.Path.DirectorySeparatorChar);
			if(File.Exists(p))
				return p;
			string[] parts = p.Split(System.IO.Path.DirectorySeparatorChar);
			string cur = System.IO.Path.IsPathRooted(p) ? System.IO.Path.GetPathRoot(p) : Directory.GetCurrentDirectory();
			for(int i = 0; i < parts.Length; i++)
			{
				if(parts[i].Length == 0)
					continue;
				if(i == 0 && cur.TrimEnd(System.IO.Path.DirectorySeparatorChar, ':').ToLower() == parts[i].TrimEnd(':').ToLower())
					continue;
				string next = System.IO.Path.Combine(cur, parts[i]);
				bool bLast = (i == parts.Length - 1);
				if((bLast && File.Exists(next)) || (!bLast && Directory.Exists(next)))
				{
					cur = next;
					continue;
				}
				string found = null;
				try
				{
					string[] entries = bLast ? Directory.GetFiles(cur) : Directory.GetDirectories(cur);
					for(int j = 0; j < entries.Length; j++)
					{
						if(string.Compare(System.IO.Path.GetFileName(entries[j]), parts[i], StringComparison.OrdinalIgnoreCase) == 0)
						{
							found = entries[j];
							break;
						}
					}
				}
				catch(Exception)
				{
				}
				if(found == null)
					return null;
				cur = found;
			}
			return File.Exists(cur) ? cur : null;
		}

		private static Assembly load(string sFile)
		{
			string full = System.IO.Path.GetFullPath(sFile);
			// An assembly the program has loaded already (EPControl.dll, Performer.dll ...) is used as it is,
			// so its types are the same types the program works with.
			foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				try
				{
					if(!a.IsDynamic && a.Location.Length > 0 && string.Compare(System.IO.Path.GetFullPath(a.Location), full, StringComparison.OrdinalIgnoreCase) == 0)
						return a;
				}
				catch(Exception)
				{
				}
			}
			AssemblyName an = AssemblyName.GetAssemblyName(full);
			foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if(AssemblyName.ReferenceMatchesDefinition(an, a.GetName()) && a.GetName().Name == an.Name)
					return a;
			}
			return Assembly.LoadFrom(full);
		}
	}
}
