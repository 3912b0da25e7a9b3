// PerformerSaver, PageData, PageCollection: performers, a page, or several pages kept as bytes (the page in the
// application file, the clipboard, library items) and recreated from them.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// Performers kept as bytes: each with its type, ID, name, property values, place and the
	/// performers nested in it. GetPerformers recreates them.
	/// </summary>
	[Serializable]
	public class PerformerSaver
	{
		private byte[] bsData = null;
		private int nPageID = 0;
		private int nCount = 0;
		[NonSerialized]
		private IPerformer[] objPerformers = null;

		public PerformerSaver()
		{
		}
		/// <summary>Keeps the performers (and what is nested in them) of page nPageID.</summary>
		public PerformerSaver(IPerformer[] Performers, int nPageID)
		{
			this.nPageID = nPageID;
			SetData(Performers);
		}

		/// <summary>The saved bytes. Setting them drops performers recreated from earlier bytes.</summary>
		public virtual byte[] Data
		{
			get{return bsData;}
			set
			{
				bsData = value;
				objPerformers = null;
				nCount = countData();
			}
		}
		/// <summary>The page the performers come from.</summary>
		public int PageID
		{
			get{return nPageID;}
			set{nPageID = value;}
		}
		/// <summary>The number of saved performers.</summary>
		public int Count
		{
			get{return nCount;}
		}

		/// <summary>Saves the performers (null entries are skipped).</summary>
		public virtual void SetData(IPerformer[] Performers)
		{
			ArrayList list = new ArrayList();
			if(Performers != null)
			{
				for(int i = 0; i < Performers.Length; i++)
				{
					if(Performers[i] != null)
						list.Add(clsPerformerRecord.FromPerformer(Performers[i], null));
				}
			}
			clsPerformerRecord[] recs = (clsPerformerRecord[])list.ToArray(typeof(clsPerformerRecord));
			bsData = Serialize(recs);
			nCount = recs.Length;
			objPerformers = null;
		}

		/// <summary>The performers, recreated from the bytes on first use.</summary>
		public virtual IPerformer[] GetPerformers()
		{
			if(objPerformers == null)
				RecreatePerformers();
			return objPerformers;
		}

		/// <summary>Creates new performers from the bytes (each call gives new objects).</summary>
		public virtual void RecreatePerformers()
		{
			clsPerformerRecord[] recs = Deserialize(bsData) as clsPerformerRecord[];
			ArrayList list = new ArrayList();
			if(recs != null)
			{
				for(int i = 0; i < recs.Length; i++)
				{
					IPerformer p = recs[i].Create(null);
					if(p != null)
						list.Add(p);
				}
			}
			objPerformers = (IPerformer[])list.ToArray(typeof(IPerformer));
		}

		protected virtual int countData()
		{
			clsPerformerRecord[] recs = Deserialize(bsData) as clsPerformerRecord[];
			return recs == null ? 0 : recs.Length;
		}

		#region bytes
		/// <summary>The bytes of a serializable object (BinaryFormatter).</summary>
		public static byte[] Serialize(object o)
		{
			if(o == null)
				return null;
			MemoryStream ms = new MemoryStream();
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(ms, o);
			return ms.ToArray();
		}
		/// <summary>
		/// The object of bytes made by Serialize; the types are looked up in every assembly loaded,
		/// also those loaded from a file (performer DLLs). Null for null or empty bytes.
		/// </summary>
		public static object Deserialize(byte[] bs)
		{
			if(bs == null || bs.Length == 0)
				return null;
			MemoryStream ms = new MemoryStream(bs);
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new clsLoadedTypesBinder();
			return bf.Deserialize(ms);
		}
		/// <summary>
		/// A type by its assembly-qualified name, looked up in the assemblies loaded (by full and then
		/// by simple name), then in the assembly file sAssemblyFile. Null when it cannot be found.
		/// </summary>
		public static Type FindType(string sTypeName, string sAssemblyName, string sAssemblyFile)
		{
			Type t = null;
			try
			{
				t = Type.GetType(sTypeName + ", " + sAssemblyName, false);
			}
			catch(Exception)
			{
				t = null;
			}
			if(t != null)
				return t;
			string sSimple = sAssemblyName;
			int n = sSimple.IndexOf(',');
			if(n >= 0)
				sSimple = sSimple.Substring(0, n).Trim();
			foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if(string.Compare(a.GetName().Name, sSimple, StringComparison.OrdinalIgnoreCase) == 0)
				{
					t = a.GetType(sTypeName, false);
					if(t != null)
						return t;
				}
			}
			if(sAssemblyFile != null && sAssemblyFile.Length > 0)
			{
				try
				{
					string sFile = clsAssemblyReg.ResolvePath(sAssemblyFile);
					if(sFile != null)
					{
						t = Assembly.LoadFrom(sFile).GetType(sTypeName, false);
						if(t != null)
							return t;
					}
				}
				catch(Exception)
				{
				}
			}
			foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				try
				{
					t = a.GetType(sTypeName, false);
				}
				catch(Exception)
				{
					t = null;
				}
				if(t != null)
					return t;
			}
			return null;
		}
		#endregion
	}

	/// <summary>
	/// A page kept as bytes (its properties and all its performers); GetPage makes a new page of them.
	/// </summary>
	[Serializable]
	public class PageData : PerformerSaver
	{
		public PageData()
		{
		}
		public PageData(EPForm page)
		{
			if(page != null)
			{
				PageID = page.ID;
				Data = Serialize(clsPageRecord.FromPage(page));
			}
		}

		/// <summary>A new page made of the bytes (not shown; its performers not yet told they were loaded).</summary>
		public EPForm GetPage()
		{
			clsPageRecord rec = Deserialize(Data) as clsPageRecord;
			if(rec == null)
				return null;
			return rec.CreatePage(0, 0, 0, null, null, false);
		}

		/// <summary>The page as the one performer of the data.</summary>
		public override IPerformer[] GetPerformers()
		{
			EPForm page = GetPage();
			if(page == null)
				return new IPerformer[0];
			return new IPerformer[]{page};
		}
		public override void RecreatePerformers()
		{
		}
		/// <summary>Saves the first performer, which must be a page.</summary>
		public override void SetData(IPerformer[] Performers)
		{
			EPForm page = (Performers != null && Performers.Length > 0) ? Performers[0] as EPForm : null;
			Data = page == null ? null : Serialize(clsPageRecord.FromPage(page));
		}
		protected override int countData()
		{
			return (Data == null || Data.Length == 0) ? 0 : 1;
		}
	}

	/// <summary>
	/// Several pages kept as bytes (an application library item).
	/// </summary>
	[Serializable]
	public class PageCollection : PerformerSaver
	{
		public PageCollection()
		{
		}
		/// <summary>Saves the pages among the performers.</summary>
		public override void SetData(IPerformer[] Performers)
		{
			ArrayList list = new ArrayList();
			if(Performers != null)
			{
				for(int i = 0; i < Performers.Length; i++)
				{
					EPForm page = Performers[i] as EPForm;
					if(page != null)
						list.Add(clsPageRecord.FromPage(page));
				}
			}
			Data = Serialize((clsPageRecord[])list.ToArray(typeof(clsPageRecord)));
		}
		/// <summary>New pages made of the bytes, with the IDs and names they were saved with.</summary>
		public override IPerformer[] GetPerformers()
		{
			clsPageRecord[] recs = Deserialize(Data) as clsPageRecord[];
			ArrayList list = new ArrayList();
			if(recs != null)
			{
				for(int i = 0; i < recs.Length; i++)
				{
					EPForm page = recs[i].CreatePage(recs[i].nID, recs[i].nPageTemplateID, 0, recs[i].sInstanceName, null, false);
					if(page != null)
						list.Add(page);
				}
			}
			return (IPerformer[])list.ToArray(typeof(IPerformer));
		}
		public override void RecreatePerformers()
		{
		}
		protected override int countData()
		{
			clsPageRecord[] recs = Deserialize(Data) as clsPageRecord[];
			return recs == null ? 0 : recs.Length;
		}
	}

	/// <summary>
	/// Finds the types of saved data in the assemblies loaded, including performer DLLs loaded from
	/// their files.
	/// </summary>
	internal class clsLoadedTypesBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			return PerformerSaver.FindType(typeName, assemblyName, null);
		}
	}

	/// <summary>
	/// One saved performer: its type, identity, property values, place, and the performers nested in it.
	/// </summary>
	[Serializable]
	internal class clsPerformerRecord
	{
		public string sTypeName;
		public string sAssemblyName;
		public string sAssemblyFile;
		/// <summary>The performer wraps a plain object of type sTypeName.</summary>
		public bool bWrapped;
		/// <summary>The whole performer (a serializable one that is not a control).</summary>
		public byte[] bsObject;
		public int nID;
		public int nParentID;
		public string sName;
		/// <summary>The value of each property, null where it could not be saved.</summary>
		public byte[][] properties;
		public bool bControl;
		public Rectangle rcBounds;
		public bool bVisible = true;
		/// <summary>The ID of the performer whose control holds this one (-1: the page itself).</summary>
		public int nContainerID = -1;
		/// <summary>The place in the z-order of its container.</summary>
		public int nZIndex = -1;
		public clsPerformerRecord[] children;

		public static clsPerformerRecord FromPerformer(IPerformer p, Control container)
		{
			clsPerformerRecord r = new clsPerformerRecord();
			object objWrapped = PerformerWrapper.WrappedObject(p);
			Type t;
			if(objWrapped != null)
			{
				r.bWrapped = true;
				t = objWrapped.GetType();
			}
			else
				t = p.GetType();
			r.sTypeName = t.FullName;
			r.sAssemblyName = t.Assembly.FullName;
			try
			{
				r.sAssemblyFile = t.Assembly.Location;
			}
			catch(Exception)
			{
				r.sAssemblyFile = "";
			}
			r.nID = p.ID;
			r.nParentID = p.ParentID;
			r.sName = p.InstanceName;
			Control c = (objWrapped != null ? objWrapped : p) as Control;
			if(c == null && objWrapped == null && t.IsSerializable && !(p is System.ComponentModel.Component))
			{
				// A plain serializable performer is kept whole.
				try
				{
					r.bsObject = PerformerSaver.Serialize(p);
				}
				catch(Exception)
				{
					r.bsObject = null;
				}
			}
			if(r.bsObject == null)
				r.properties = saveProperties(p);
			if(c != null)
			{
				r.bControl = true;
				r.rcBounds = c.Bounds;
				r.bVisible = isVisible(c);
				if(c.Parent != null)
				{
					r.nZIndex = c.Parent.Controls.GetChildIndex(c, false);
					IPerformer pc = c.Parent as IPerformer;
					if(pc != null && c.Parent != container)
						r.nContainerID = pc.ID;
				}
				// The performers nested in the control (a wrapped control's nested performers are
				// saved with the page, as its children).
				ArrayList list = new ArrayList();
				for(int i = 0; i < c.Controls.Count; i++)
				{
					IPerformer pn = c.Controls[i] as IPerformer;
					if(pn != null)
						list.Add(FromPerformer(pn, c));
				}
				if(list.Count > 0)
					r.children = (clsPerformerRecord[])list.ToArray(typeof(clsPerformerRecord));
			}
			return r;
		}

		/// <summary>
		/// The control's own Visible setting: Control.Visible is false for every control of a page that
		/// is not shown (pages are saved hidden too).
		/// </summary>
		internal static bool isVisible(Control c)
		{
			try
			{
				// Mono's Windows Forms keeps the setting in this field.
				FieldInfo fi = typeof(Control).GetField("is_visible", BindingFlags.NonPublic | BindingFlags.Instance);
				if(fi != null)
					return (bool)fi.GetValue(c);
				// The .NET Framework keeps it in the control's state bits (STATE_VISIBLE).
				MethodInfo mi = typeof(Control).GetMethod("GetState", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[]{typeof(int)}, null);
				if(mi != null)
					return (bool)mi.Invoke(c, new object[]{0x00000002});
			}
			catch(Exception)
			{
			}
			return c.Visible;
		}

		private static byte[][] saveProperties(IPerformer p)
		{
			int n = 0;
			try
			{
				n = p.Count;
			}
			catch(Exception)
			{
				n = 0;
			}
			byte[][] props = new byte[n][];
			for(int i = 0; i < n; i++)
			{
				try
				{
					object v = p.getProperty(i, null);
					if(v != null && (v.GetType().IsSerializable || v is ISerializable))
						props[i] = PerformerSaver.Serialize(v);
				}
				catch(Exception)
				{
					props[i] = null;
				}
			}
			return props;
		}

		/// <summary>The type of the saved performer (or of the object it wraps).</summary>
		public Type FindSavedType()
		{
			return PerformerSaver.FindType(sTypeName, sAssemblyName, sAssemblyFile);
		}

		/// <summary>
		/// Creates the performer, its property values, place and nested performers. owner is the page
		/// that will hold it (null when there is none yet). Null when its type cannot be found.
		/// </summary>
		public IPerformer Create(EPForm owner)
		{
			Type t = FindSavedType();
			if(t == null)
			{
				clsAppGlobals.NotifyException(this, new Exception("Performer type not found: " + sTypeName + " (" + sAssemblyName + ")"));
				return null;
			}
			if(clsAppGlobals.OnLoadableLoad != null)
				clsAppGlobals.OnLoadableLoad(t.Assembly);
			IPerformer p;
			if(bsObject != null)
				p = PerformerSaver.Deserialize(bsObject) as IPerformer;
			else if(bWrapped)
				p = PerformerWrapper.Wrap(nID, owner, t);
			else
				p = Activator.CreateInstance(t) as IPerformer;
			if(p == null)
				return null;
			apply(p, owner);
			return p;
		}

		/// <summary>Gives an existing performer the saved ID, property values, place and nested performers.</summary>
		private void apply(IPerformer p, EPForm owner)
		{
			p.ID = nID;
			p.ParentID = nParentID;
			if(properties != null)
			{
				for(int i = 0; i < properties.Length && i < p.Count; i++)
				{
					if(properties[i] == null)
						continue;
					try
					{
						p.setProperty(i, null, PerformerSaver.Deserialize(properties[i]));
					}
					catch(Exception)
					{
					}
				}
			}
			p.InstanceName = sName;
			Control c = (bWrapped ? PerformerWrapper.WrappedObject(p) : p) as Control;
			if(c != null && bControl)
			{
				c.Bounds = rcBounds;
				c.Visible = bVisible;
				if(children != null)
				{
					// Performers the container made itself (in its constructor) are given their saved
					// state rather than made a second time.
					ArrayList own = new ArrayList();
					for(int i = 0; i < c.Controls.Count; i++)
					{
						if(c.Controls[i] is IPerformer)
							own.Add(c.Controls[i]);
					}
					for(int i = 0; i < children.Length; i++)
					{
						IPerformer existing = children[i].takeOwn(own);
						if(existing != null)
						{
							children[i].apply(existing, owner);
							continue;
						}
						IPerformer pc = children[i].Create(owner);
						Control cc = pc as Control;
						if(cc != null)
							c.Controls.Add(cc);
					}
					for(int i = 0; i < children.Length; i++)
						children[i].restoreZOrder(c);
				}
			}
		}

		/// <summary>Takes from own the performer this record stands for: same type, and the saved ID or none yet.</summary>
		private IPerformer takeOwn(ArrayList own)
		{
			if(bWrapped || bsObject != null)
				return null;
			for(int pass = 0; pass < 2; pass++)
			{
				for(int i = 0; i < own.Count; i++)
				{
					IPerformer p = (IPerformer)own[i];
					if(p.GetType().FullName != sTypeName)
						continue;
					if((pass == 0 && p.ID == nID) || (pass == 1 && p.ID == 0))
					{
						own.RemoveAt(i);
						return p;
					}
				}
			}
			return null;
		}

		/// <summary>Puts the control of this record back to its place in the z-order of container.</summary>
		internal void restoreZOrder(Control container)
		{
			if(nZIndex < 0 || container == null)
				return;
			for(int i = 0; i < container.Controls.Count; i++)
			{
				IPerformer p = container.Controls[i] as IPerformer;
				if(p != null && p.ID == nID && !bWrapped)
				{
					container.Controls.SetChildIndex(container.Controls[i], Math.Min(nZIndex, container.Controls.Count - 1));
					return;
				}
			}
		}
	}

	/// <summary>
	/// A saved page: its identity, property values, and its performers (the controls placed on it and
	/// its other children).
	/// </summary>
	[Serializable]
	internal class clsPageRecord
	{
		public int nVersion = 1;
		public int nID;
		public int nPageTemplateID;
		public string sInstanceName;
		public string sPageTemplateName;
		public int nSecurity;
		public byte[][] properties;
		/// <summary>The performer controls placed on the page, in z-order.</summary>
		public clsPerformerRecord[] controls;
		/// <summary>The page's other performers (components, wrapped objects, drawings).</summary>
		public clsPerformerRecord[] children;

		public static clsPageRecord FromPage(EPForm page)
		{
			clsPageRecord r = new clsPageRecord();
			r.nID = page.ID;
			r.nPageTemplateID = page.PageTemplateID;
			r.sInstanceName = page.InstanceName;
			r.sPageTemplateName = page.PageTemplateName;
			r.nSecurity = (int)page.security;
			int n = ((IProperties)page).Count;
			r.properties = new byte[n][];
			for(int i = 0; i < n; i++)
			{
				try
				{
					object v = ((IProperties)page).getProperty(i, null);
					if(v != null && v.GetType().IsSerializable)
						r.properties[i] = PerformerSaver.Serialize(v);
				}
				catch(Exception)
				{
				}
			}
			ArrayList list = new ArrayList();
			for(int i = 0; i < page.Controls.Count; i++)
			{
				IPerformer p = page.Controls[i] as IPerformer;
				if(p != null)
					list.Add(clsPerformerRecord.FromPerformer(p, page));
			}
			r.controls = (clsPerformerRecord[])list.ToArray(typeof(clsPerformerRecord));
			list.Clear();
			IPerformer[] ch = page.Children;
			for(int i = 0; i < ch.Length; i++)
			{
				if(ch[i] != null)
					list.Add(clsPerformerRecord.FromPerformer(ch[i], page));
			}
			r.children = (clsPerformerRecord[])list.ToArray(typeof(clsPerformerRecord));
			return r;
		}

		/// <summary>
		/// Makes the page. IDs and names that are given (not 0 / null) replace the saved ones. With
		/// bLoadBuffer the page is put into clsAppGlobals.pageLoadBuffer before its performers are made,
		/// so that they find it by its ID.
		/// </summary>
		public EPForm CreatePage(int pageID, int pageTemplateID, int prjID, string sName, string sTemplateName, bool bLoadBuffer)
		{
			EPForm page = new EPForm();
			page.bLoading = true;
			try
			{
				page.ID = pageID != 0 ? pageID : nID;
				page.PageTemplateID = pageTemplateID != 0 ? pageTemplateID : nPageTemplateID;
				page.setPrjID(prjID);
				page.InstanceName = sName != null ? sName : sInstanceName;
				try
				{
					page.security = (enumSecurityTypes)nSecurity;
				}
				catch(Exception)
				{
				}
				if(bLoadBuffer)
					clsAppGlobals.pageLoadBuffer.AddPage(page.ID, page);
				if(properties != null)
				{
					for(int i = 0; i < properties.Length && i < ((IProperties)page).Count; i++)
					{
						if(properties[i] == null)
							continue;
						try
						{
							((IProperties)page).setProperty(i, null, PerformerSaver.Deserialize(properties[i]));
						}
						catch(Exception)
						{
						}
					}
				}
				page.PageTemplateName = sTemplateName != null ? sTemplateName : (sPageTemplateName == null ? page.PageTemplateName : sPageTemplateName);
				if(controls != null)
				{
					for(int i = 0; i < controls.Length; i++)
					{
						IPerformer p = controls[i].Create(page);
						Control c = p as Control;
						if(c != null)
						{
							p.ParentID = page.ID;
							page.Controls.Add(c);
						}
					}
				}
				if(children != null)
				{
					for(int i = 0; i < children.Length; i++)
					{
						IPerformer p = children[i].Create(page);
						if(p == null)
							continue;
						p.ParentID = page.ID;
						page.AddChildPerformer(p);
						Control c = PerformerWrapper.WrappedObject(p) as Control;
						if(c == null)
							c = p as Control;
						if(c != null)
						{
							Control container = page;
							if(children[i].nContainerID >= 0)
							{
								Control cc = page.FindComponentByID(children[i].nContainerID) as Control;
								if(cc != null)
									container = cc;
							}
							container.Controls.Add(c);
						}
					}
				}
				// The z-order of the page: performer controls and wrapped controls as they were saved.
				restoreZOrder(page, controls);
				restoreZOrder(page, children);
				// Every performer belongs to the page (also those nested in containers).
				EPForm.SetControlParentID(page);
			}
			finally
			{
				page.bLoading = false;
			}
			page.bDirty = false;
			return page;
		}

		private static void restoreZOrder(EPForm page, clsPerformerRecord[] recs)
		{
			if(recs == null)
				return;
			for(int i = 0; i < recs.Length; i++)
			{
				if(recs[i].nZIndex < 0 || !recs[i].bControl)
					continue;
				IPerformer p = recs[i].bWrapped ? page.GetNonUIChild(recs[i].nID) : page.FindComponentByID(recs[i].nID);
				Control c = recs[i].bWrapped ? PerformerWrapper.WrappedObject(p) as Control : p as Control;
				if(c != null && c.Parent != null)
					c.Parent.Controls.SetChildIndex(c, Math.Min(recs[i].nZIndex, c.Parent.Controls.Count - 1));
			}
		}
	}
}
