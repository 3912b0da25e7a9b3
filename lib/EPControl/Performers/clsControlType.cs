// clsControlType: a performer type as the toolbox offers it and drags it onto a page: its place in the
// performer factory (assembly and type index) or a plain .NET type, a sample object and its icon.
using System;
using System.Drawing;

namespace EPControl
{
	/// <summary>
	/// A performer type offered by the toolbox. A factory type (AssemblyIndex, ControlType) is created
	/// by clsAppGlobals.PerformerFactory; a plain .NET type (ObjectType) is wrapped by a performer.
	/// </summary>
	public class clsControlType
	{
		/// <summary>The drag and drop data format of a clsControlType (and of a toolbox item).</summary>
		public static string CONTROLTYPE
		{
			get{return "EPControl.clsControlType";}
		}

		private int nAssembly = -1;
		private int nType = -1;
		private Type objType = null;
		private Image imgIcon = null;
		/// <summary>A sample object of the type: its names, category, icon and property defaults.</summary>
		private Iepid objSample = null;

		/// <summary>The entry of the factory at assembly nAssembly, type nType (a sample object is created).</summary>
		public clsControlType(int nAssembly, int nType)
		{
			this.nAssembly = nAssembly;
			this.nType = nType;
			if(nAssembly >= 0 && nType >= 0)
				objSample = clsAppGlobals.PerformerFactory.MakeObject(nAssembly, nType) as Iepid;
		}

		/// <summary>
		/// A type from a toolbox item. A type that the factory holds becomes that factory entry;
		/// any other type is created through the performer wrapper.
		/// </summary>
		public clsControlType(Type tp, Image img)
		{
			imgIcon = img;
			int a, t;
			if(tp != null && clsAppGlobals.PerformerFactory != null && clsAppGlobals.PerformerFactory.FindType(tp, out a, out t))
			{
				nAssembly = a;
				nType = t;
				objSample = clsAppGlobals.PerformerFactory.MakeObject(a, t) as Iepid;
			}
			else
				objType = tp;
		}

		/// <summary>The pointer entry of a tool list (no type).</summary>
		internal clsControlType()
		{
		}

		public int AssemblyIndex
		{
			get{return nAssembly;}
		}
		public int ControlType
		{
			get{return nType;}
		}
		/// <summary>The plain .NET type to wrap; null for a factory type.</summary>
		public Type ObjectType
		{
			get{return objType;}
		}
		public Image ObjectIcon
		{
			get
			{
				if(imgIcon != null)
					return imgIcon;
				return objSample == null ? null : objSample.ImageIcon;
			}
		}
		public Iepid obj
		{
			get{return objSample;}
			set{objSample = value;}
		}
		/// <summary>The name shown in lists.</summary>
		public override string ToString()
		{
			if(objSample != null)
				return objSample.StaticTypeName;
			if(objType != null)
				return objType.Name;
			return "";
		}
	}
}
