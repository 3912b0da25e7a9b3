// PerformerWrapper: the hooks through which EPControl creates and reads the wrappers (Performer.Performer) of
// plain .NET objects; the Performer library, which EPControl cannot reference, sets them.
using System;
using System.IO;
using System.Reflection;

namespace EPControl
{
	/// <summary>Creates the performer that wraps a new object of type tp (ID id, owner the page or application).</summary>
	public delegate IPerformer fnCreatePerformerWrapper(int id, IPerformer owner, Type tp);
	/// <summary>Returns the object a wrapper performer wraps, or null when p is not a wrapper.</summary>
	public delegate object fnGetWrappedObject(IPerformer p);

	/// <summary>
	/// Hooks for performers that wrap plain .NET objects. The Performer library sets both fields
	/// (Create = Performer.Performer.CreatePerformer, GetObject = the wrapper's GetObject) when it is
	/// loaded; a page uses them to recreate such performers when it is loaded from its bytes.
	/// </summary>
	public static class PerformerWrapper
	{
		/// <summary>Set by the Performer library: wraps a new object of a type that is not an IPerformer.</summary>
		public static fnCreatePerformerWrapper Create;
		/// <summary>Set by the Performer library: the wrapped object of a wrapper performer, else null.</summary>
		public static fnGetWrappedObject GetObject;

		/// <summary>The name of the wrapper class in the Performer library.</summary>
		public const string WRAPPERTYPE = "Performer.Performer";

		/// <summary>The wrapped object of p, or null when p wraps nothing.</summary>
		public static object WrappedObject(IPerformer p)
		{
			if(p == null)
				return null;
			if(GetObject != null)
				return GetObject(p);
			// The hook is not set yet: ask the wrapper itself.
			Type t = p.GetType();
			if(t.FullName != WRAPPERTYPE)
				return null;
			MethodInfo mi = t.GetMethod("GetObject", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			return mi == null ? null : mi.Invoke(p, null);
		}

		/// <summary>
		/// Wraps a new object of type tp. When the hook is not set yet, the Performer library is found
		/// (loaded, or beside EPControl.dll) and its static CreatePerformer(int, IPerformer, Type) is called.
		/// </summary>
		public static IPerformer Wrap(int id, IPerformer owner, Type tp)
		{
			if(Create != null)
				return Create(id, owner, tp);
			Type tw = findWrapperType();
			if(tw == null)
				throw new InvalidOperationException("No performer wrapper for " + tp.FullName + ": the Performer library is not available");
			// Its class constructor may register the hooks.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(tw.TypeHandle);
			if(Create != null)
				return Create(id, owner, tp);
			MethodInfo mi = tw.GetMethod("CreatePerformer", BindingFlags.Public | BindingFlags.Static, null, new Type[]{typeof(int), typeof(IPerformer), typeof(Type)}, null);
			if(mi == null)
				throw new InvalidOperationException(WRAPPERTYPE + ".CreatePerformer(int, IPerformer, Type) not found");
			return (IPerformer)mi.Invoke(null, new object[]{id, owner, tp});
		}

		private static Type findWrapperType()
		{
			foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(WRAPPERTYPE, false);
				if(t != null)
					return t;
			}
			try
			{
				string path = Path.Combine(Path.GetDirectoryName(typeof(PerformerWrapper).Assembly.Location), "Performer.dll");
				if(File.Exists(path))
					return Assembly.LoadFrom(path).GetType(WRAPPERTYPE, false);
			}
			catch(Exception)
			{
			}
			return null;
		}
	}
}
