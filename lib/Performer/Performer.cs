// Performer: the wrapper that makes any .NET object a performer. It reads the object's type by
// reflection: its properties become the performer's properties (index 0 the instance name; for a
// control 1-4 Left, Top, Width, Height), its public methods the methods actions call, its events the
// events tasks are bound to. Properties whose value is itself an object become child performers;
// the values methods return and the parameters events pass are kept as child properties too.
// Loading this class registers it with EPControl (PerformerWrapper.Create / GetObject).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using EPControl;

namespace Performer
{
	[Serializable]
	public class Performer : IPerformer, IPerformerParent
	{
		/// <summary>
		/// Event IDs of a wrapped object start here, so they never meet the IDs of the standard
		/// control events a designer asks for (those are hooked on the control directly).
		/// </summary>
		public const int EVENTID_BASE = 0x1000;

		#region fields
		private string sTypeName;
		[NonSerialized]
		private object obj = null;
		[NonSerialized]
		private Type tpObj = null;
		private int nID = 0;
		private int nParentID = 0;
		private string sInstanceName = "";
		private bool bFixedName = false;
		private string sDescription = null;
		[NonSerialized]
		private Image imgIcon = null;
		[NonSerialized]
		private IPerformer objOwner = null;
		private Performer parentPerformer = null;
		private enumChildType eChildType = 0;
		private int nChildIndex = 0;
		private int nActionID = 0;
		private enumPerformerStatus eStatus = enumPerformerStatus.Normal;
		[NonSerialized]
		private bool bChanged = false;
		private bool bReadOnly = false;
		[NonSerialized]
		private IEPUIDesigner groupOwner = null;
		[NonSerialized]
		private Hashtable runData = null;

		/// <summary>Descriptors, in property-index order.</summary>
		private ArrayList props = new ArrayList();
		/// <summary>The PropertyInfo of each descriptor (null for the name and the list properties).</summary>
		[NonSerialized]
		private PropertyInfo[] propInfos = null;
		[NonSerialized]
		private MethodInfo[] methodInfos = null;
		[NonSerialized]
		private clsMethod[] methods = null;
		[NonSerialized]
		private EventInfo[] eventInfos = null;
		[NonSerialized]
		private clsEPEvent[] events = null;
		[NonSerialized]
		private Delegate[] eventHooks = null;
		[NonSerialized]
		private MethodReturnList methodReturns = null;
		[NonSerialized]
		private EventParamsList eventParams = null;
		/// <summary>The value each property had when it was last read from the object (by index).</summary>
		[NonSerialized]
		private Hashtable lastRead = null;
		#endregion

		#region registration with EPControl
		static Performer()
		{
			PerformerWrapper.Create = new fnCreatePerformerWrapper(CreatePerformer);
			PerformerWrapper.GetObject = new fnGetWrappedObject(wrappedObject);
		}

		private static object wrappedObject(IPerformer p)
		{
			Performer w = p as Performer;
			return w == null ? null : w.GetObject();
		}

		#endregion

		#region construction
		public Performer()
		{
		}

		/// <summary>
		/// Wraps an object (its type is taken from the object).
		/// </summary>
		public Performer(int id, IPerformer owner, object o)
		{
			nID = id;
			objOwner = owner;
			if (owner != null)
				nParentID = owner.ID;
			obj = o;
			tpObj = o == null ? null : o.GetType();
			sTypeName = tpObj == null ? "" : tpObj.AssemblyQualifiedName;
			initType();
		}

		/// <summary>
		/// Creates a new object of type tp and wraps it. The owner is the page (or application)
		/// performer the new performer is placed on.
		/// </summary>
		public static IPerformer CreatePerformer(int id, IPerformer owner, Type tp)
		{
			object o = Activator.CreateInstance(tp);
			Performer p = new Performer(id, owner, o);
			p.setDefault();
			return p;
		}

		/// <summary>
		/// True for a type whose objects are wrapped as performers of their own: a class that is not a
		/// plain value (string, font, image, cursor, type, delegate, array).
		/// </summary>
		public static bool IsPerformerType(Type t)
		{
			if (t == null || t.IsValueType || t.IsArray || t.IsPointer || t.IsGenericParameter)
				return false;
			if (t == typeof(string) || t == typeof(object))
				return false;
			if (typeof(Delegate).IsAssignableFrom(t) || typeof(Type).IsAssignableFrom(t))
				return false;
			if (typeof(Font).IsAssignableFrom(t) || typeof(Image).IsAssignableFrom(t) ||
				typeof(Icon).IsAssignableFrom(t) || typeof(Cursor).IsAssignableFrom(t))
				return false;
			return t.IsClass || t.IsInterface;
		}

		/// <summary>
		/// The performer among children (and their child performers) that wraps the given object.
		/// </summary>
		public static IPerformer FindPerformerByObject(IPerformer[] children, Control c)
		{
			if (children == null || c == null)
				return null;
			for (int i = 0; i < children.Length; i++)
			{
				Performer p = children[i] as Performer;
				if (p == null)
					continue;
				if (object.ReferenceEquals(p.obj, c))
					return p;
				IPerformer r = FindPerformerByObject(p.existingChildren(), c);
				if (r != null)
					return r;
			}
			return null;
		}

		/// <summary>
		/// Creates a child performer of this one for a value of type t: the value of a property
		/// (childIndex = property index), of a method called by an action (actionID), or of an event
		/// parameter. bCreateObject creates a new object of type t; otherwise the object is set later
		/// (SetObject) or read from this performer (RefreshObject).
		/// </summary>
		public Performer CreateChildPerformer(Type t, int childIndex, int actionID, enumChildType flags, bool bCreateObject)
		{
			Performer c = new Performer();
			c.nID = 0;
			c.parentPerformer = this;
			c.objOwner = objOwner;
			c.nParentID = nParentID;
			c.eChildType = flags;
			c.nChildIndex = childIndex;
			c.nActionID = actionID;
			c.tpObj = t;
			c.sTypeName = t == null ? "" : t.AssemblyQualifiedName;
			if (bCreateObject && t != null)
			{
				try
				{
					if (!t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null)
						c.obj = Activator.CreateInstance(t);
				}
				catch (Exception)
				{
				}
			}
			if (c.obj == null)
				c.readObjectFromParent();
			if (c.obj != null)
				c.tpObj = c.obj.GetType();
			c.sInstanceName = t == null ? "" : t.Name;
			c.initType();
			return c;
		}
		#endregion

		#region the wrapped object
		public object GetObject()
		{
			return obj;
		}

		/// <summary>
		/// Replaces the wrapped object (e.g. by the edited copy from the form designer). Events are moved
		/// to the new object and the properties read from it.
		/// </summary>
		public void SetObject(object o)
		{
			unhookEvents();
			bool bSameType = o != null && tpObj != null && o.GetType() == tpObj;
			obj = o;
			if (o != null)
			{
				tpObj = o.GetType();
				sTypeName = tpObj.AssemblyQualifiedName;
				eStatus = enumPerformerStatus.Normal;
			}
			if (bSameType && propInfos != null)
			{
				readAll();
				hookEvents();
			}
			else
				initType();
			bChanged = true;
		}

		public Type ObjType
		{
			get { return tpObj; }
		}

		public bool IsControl
		{
			get { return obj is Control; }
		}

		public enumPerformerStatus Status
		{
			get { return eStatus; }
		}

		public bool ReadOnly
		{
			get { return bReadOnly; }
			set { bReadOnly = value; }
		}

		public Performer ParentPerformer
		{
			get { return parentPerformer; }
		}

		/// <summary>
		/// A child reads its object again from its parent (the property value, the value returned to
		/// its action); then every property is read again. bRecursive does the same for the children.
		/// </summary>
		public void RefreshObject(bool bRecursive)
		{
			if (parentPerformer != null)
			{
				object o = obj;
				readObjectFromParent();
				if (!object.ReferenceEquals(o, obj))
				{
					if (obj != null && (tpObj == null || obj.GetType() != tpObj))
					{
						tpObj = obj.GetType();
						sTypeName = tpObj.AssemblyQualifiedName;
						initType();
					}
				}
			}
			readAll();
			if (bRecursive)
			{
				IPerformer[] cs = existingChildren();
				for (int i = 0; i < cs.Length; i++)
				{
					Performer p = cs[i] as Performer;
					if (p != null)
						p.RefreshObject(true);
				}
			}
		}

		private void readObjectFromParent()
		{
			Performer pp = parentPerformer;
			if (pp == null || pp.obj == null)
				return;
			if ((eChildType & enumChildType.Property) != 0)
			{
				PropertyInfo pi = pp.propertyInfo(nChildIndex);
				if (pi != null)
				{
					try
					{
						obj = pi.GetValue(pp.obj, null);
					}
					catch (Exception)
					{
					}
				}
			}
			else if ((eChildType & enumChildType.MethodReturn) != 0 && pp.methodReturns != null)
			{
				for (int m = 0; m < pp.methodReturns.MethodCount; m++)
				{
					MethodReturn mr = pp.methodReturns[m];
					for (int k = 0; k < mr.ActionCount; k++)
					{
						ActionReturn ar = mr.GetReturnValue(k);
						if (ar.ActionID == nActionID && ar.Value != null)
						{
							obj = ar.Value;
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// The instance name is fixed (e.g. the name of the action whose return value this is) and
		/// cannot be changed in the property window.
		/// </summary>
		public void SetFixedName(string name)
		{
			sInstanceName = name == null ? "" : name;
			bFixedName = true;
			if (props.Count > 0)
				((clsPropertyDesc)props[0]).bReadOnly = true;
			setDescValue(0, sInstanceName);
		}

		/// <summary>
		/// Reads the type of the wrapped object: builds the property descriptors, the methods, the
		/// events, the method-return and event-parameter lists, and reads every value.
		/// </summary>
		public void initType()
		{
			unhookEvents();
			props = new ArrayList();
			ArrayList infos = new ArrayList();
			clsPropertyDesc d0 = new clsPropertyDesc(0, bFixedName, sInstanceName == null ? "" : sInstanceName);
			d0.SetOwner(this);
			props.Add(d0);
			infos.Add(null);
			if (tpObj == null && !string.IsNullOrEmpty(sTypeName))
				tpObj = Type.GetType(sTypeName, false);
			if (tpObj == null)
			{
				eStatus = enumPerformerStatus.ShellingOnly;
				propInfos = (PropertyInfo[])infos.ToArray(typeof(PropertyInfo));
				methods = new clsMethod[0];
				methodInfos = new MethodInfo[0];
				events = new clsEPEvent[0];
				eventInfos = new EventInfo[0];
				eventHooks = new Delegate[0];
				methodReturns = new MethodReturnList();
				eventParams = new EventParamsList();
				return;
			}
			if (obj != null)
				eStatus = enumPerformerStatus.Normal;
			bool bControl = typeof(Control).IsAssignableFrom(tpObj);
			if (bControl)
			{
				string[] bounds = new string[] { "Left", "Top", "Width", "Height" };
				for (int i = 0; i < bounds.Length; i++)
				{
					PropertyInfo pi = tpObj.GetProperty(bounds[i], BindingFlags.Public | BindingFlags.Instance);
					addDesc(pi, infos, false);
				}
			}
			PropertyInfo[] all = tpObj.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			Array.Sort(all, delegate (PropertyInfo a, PropertyInfo b) { return string.CompareOrdinal(a.Name, b.Name); });
			for (int i = 0; i < all.Length; i++)
			{
				PropertyInfo pi = all[i];
				if (!pi.CanRead || pi.GetIndexParameters().Length > 0)
					continue;
				if (pi.Name == "Name" || (bControl && (pi.Name == "Left" || pi.Name == "Top" || pi.Name == "Width" ||
					pi.Name == "Height" || pi.Name == "Location" || pi.Name == "Size" || pi.Name == "Bounds" ||
					pi.Name == "ClientSize" || pi.Name == "ClientRectangle")))
					continue;
				if (IsPerformerType(pi.PropertyType))
				{
					// only the object's own properties, not the framework's (Parent, Site ...)
					if (isFrameworkType(pi.DeclaringType))
						continue;
					addDesc(pi, infos, true);
				}
				else if (isValueType(pi.PropertyType) && browsable(pi))
				{
					addDesc(pi, infos, false);
				}
			}
			buildMethods();
			methodReturns = new MethodReturnList();
			for (int m = 0; m < methodInfos.Length; m++)
			{
				if (methodInfos[m].ReturnType != typeof(void))
					methodReturns.Add(new MethodReturn(this, m, methodInfos[m].Name, methodInfos[m].ReturnType));
			}
			buildEvents();
			PropEventParamsDesc pe = new PropEventParamsDesc(props.Count, eventParams);
			pe.SetOwner(this);
			props.Add(pe);
			infos.Add(null);
			PropMethodReturnsDesc pm = new PropMethodReturnsDesc(props.Count, methodReturns);
			pm.SetOwner(this);
			props.Add(pm);
			infos.Add(null);
			propInfos = (PropertyInfo[])infos.ToArray(typeof(PropertyInfo));
			readAll();
			hookEvents();
		}

		private void addDesc(PropertyInfo pi, ArrayList infos, bool bChild)
		{
			if (pi == null)
				return;
			int index = props.Count;
			bool ro = !pi.CanWrite || pi.GetSetMethod() == null;
			clsPropertyDesc d;
			if (bChild)
				d = new PropChildPerformerDesc(index, true, null);
			else
			{
				d = new clsPropertyDesc(index, ro, defaultOf(pi.PropertyType));
				d.objProperty.setTypeAndValue(defaultOf(pi.PropertyType));
			}
			d.SetOwner(this);
			props.Add(d);
			infos.Add(pi);
		}

		private static bool isFrameworkType(Type t)
		{
			if (t == null)
				return true;
			Assembly a = t.Assembly;
			return a == typeof(object).Assembly || a == typeof(Component).Assembly ||
				a == typeof(Control).Assembly || a == typeof(Color).Assembly;
		}

		/// <summary>
		/// Types whose values are kept in a property as they are (and saved with the page).
		/// </summary>
		private static bool isValueType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) ||
				t == typeof(DateTime) || t == typeof(TimeSpan) || t == typeof(Guid))
				return true;
			if (t == typeof(Color) || t == typeof(Font) || t == typeof(Point) || t == typeof(Size) ||
				t == typeof(Rectangle) || t == typeof(Padding) || typeof(Image).IsAssignableFrom(t))
				return true;
			return false;
		}

		private static bool browsable(PropertyInfo pi)
		{
			object[] a = pi.GetCustomAttributes(typeof(BrowsableAttribute), true);
			if (a.Length > 0 && !((BrowsableAttribute)a[0]).Browsable)
				return false;
			a = pi.GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), true);
			if (a.Length > 0 && ((DesignerSerializationVisibilityAttribute)a[0]).Visibility == DesignerSerializationVisibility.Hidden)
				return false;
			return true;
		}

		private static object defaultOf(Type t)
		{
			if (t == typeof(string))
				return "";
			if (t.IsValueType)
			{
				try
				{
					return Activator.CreateInstance(t);
				}
				catch
				{
					return null;
				}
			}
			return null;
		}

		private PropertyInfo propertyInfo(int index)
		{
			if (propInfos == null || index < 0 || index >= propInfos.Length)
				return null;
			return propInfos[index];
		}

		private void setDescValue(int index, object v)
		{
			if (index < 0 || index >= props.Count)
				return;
			clsPropertyDesc d = (clsPropertyDesc)props[index];
			if (d.objProperty == null)
				d.objProperty = new clsProperty(v);
			else if (v != null)
				d.objProperty.setTypeAndValue(v);
			else
				d.objProperty.setProperty(null);
		}

		/// <summary>
		/// Reads one property from the wrapped object into its descriptor.
		/// </summary>
		private void readProperty(int index)
		{
			if (index == 0)
			{
				setDescValue(0, sInstanceName);
				return;
			}
			PropertyInfo pi = propertyInfo(index);
			if (pi == null || obj == null)
				return;
			clsPropertyDesc d = (clsPropertyDesc)props[index];
			PropChildPerformerDesc cd = d as PropChildPerformerDesc;
			if (cd != null)
			{
				Performer child = cd.Child;
				object v = null;
				try
				{
					v = pi.GetValue(obj, null);
				}
				catch (Exception)
				{
				}
				if (v == null)
				{
					cd.objProperty.setProperty(null);
				}
				else if (child == null || !object.ReferenceEquals(child.obj, v))
				{
					child = CreateChildPerformer(pi.PropertyType, index, 0, enumChildType.Property, false);
					child.SetFixedName(pi.Name);
					cd.objProperty.setTypeAndValue(child);
				}
				return;
			}
			try
			{
				object v = pi.GetValue(obj, null);
				setDescValue(index, v);
				if (lastRead == null)
					lastRead = new Hashtable();
				lastRead[index] = v;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// True when the descriptor's value was changed by someone else since it was last read from
		/// the object (so it is a new value to apply, not a stale copy).
		/// </summary>
		private bool descChanged(int index)
		{
			if (lastRead == null || !lastRead.ContainsKey(index))
				return true;
			object dv = ((clsPropertyDesc)props[index]).objProperty.getCoreValue();
			return !object.Equals(dv, lastRead[index]);
		}

		private void readAll()
		{
			for (int i = 0; i < props.Count; i++)
				readProperty(i);
		}

		/// <summary>
		/// Writes the value of a descriptor to the wrapped object.
		/// </summary>
		private void writeProperty(int index)
		{
			if (index == 0)
			{
				object v = ((clsPropertyDesc)props[0]).objProperty.getCoreValue();
				if (!bFixedName)
					sInstanceName = v == null ? "" : v.ToString();
				return;
			}
			PropertyInfo pi = propertyInfo(index);
			if (pi == null || obj == null || !pi.CanWrite || pi.GetSetMethod() == null)
				return;
			clsPropertyDesc d = (clsPropertyDesc)props[index];
			if (d is PropChildPerformerDesc)
				return;
			object val = d.objProperty.getCoreValue();
			object conv;
			if (val != null && !pi.PropertyType.IsInstanceOfType(val))
			{
				if (!clsProperty.TryConvert(val, pi.PropertyType, out conv))
					return;
				val = conv;
			}
			if (val == null && pi.PropertyType.IsValueType)
				return;
			pi.SetValue(obj, val, null);
		}
		#endregion

		#region children
		private IPerformer[] existingChildren()
		{
			ArrayList a = new ArrayList();
			for (int i = 0; i < props.Count; i++)
			{
				PropChildPerformerDesc cd = props[i] as PropChildPerformerDesc;
				if (cd != null && cd.Child != null)
					a.Add(cd.Child);
			}
			if (methodReturns != null)
			{
				for (int m = 0; m < methodReturns.MethodCount; m++)
				{
					MethodReturn mr = methodReturns[m];
					for (int k = 0; k < mr.ActionCount; k++)
					{
						Performer p = mr.GetReturnValue(k).RawData as Performer;
						if (p != null)
							a.Add(p);
					}
				}
			}
			return (IPerformer[])a.ToArray(typeof(IPerformer));
		}

		/// <summary>
		/// The address of the child performer with the given ID below this performer: a chain from
		/// the innermost entry up to idx (the entry of this performer). null when none has that ID.
		/// </summary>
		public ChildIndex FindChild(ChildIndex idx, int ControlID)
		{
			for (int i = 0; i < props.Count; i++)
			{
				PropChildPerformerDesc cd = props[i] as PropChildPerformerDesc;
				if (cd == null)
					continue;
				if (cd.Child == null)
					readProperty(i);
				Performer c = cd.Child;
				if (c == null)
					continue;
				ChildIndex ci = new ChildIndex(enumChildType.Property, i);
				ci.ParentIndex = idx;
				if (c.ID == ControlID)
					return ci;
				ChildIndex r = c.FindChild(ci, ControlID);
				if (r != null)
					return r;
			}
			if (methodReturns != null)
			{
				for (int m = 0; m < methodReturns.MethodCount; m++)
				{
					MethodReturn mr = methodReturns[m];
					for (int k = 0; k < mr.ActionCount; k++)
					{
						Performer c = mr.GetReturnValue(k).RawData as Performer;
						if (c == null)
							continue;
						ChildIndex ci = new ChildIndex(enumChildType.MethodReturn, mr.MethodID, k, mr.MethodName);
						ci.ParentIndex = idx;
						if (c.ID == ControlID)
							return ci;
						ChildIndex r = c.FindChild(ci, ControlID);
						if (r != null)
							return r;
					}
				}
			}
			if (eventParams != null)
			{
				for (int e = 0; e < eventParams.EventCount; e++)
				{
					EventParams ep = eventParams.GetParameters(e);
					for (int k = 0; k < ep.ParameterCount; k++)
					{
						Performer c = ep[k].RawData as Performer;
						if (c == null)
							continue;
						ChildIndex ci = new ChildIndex(enumChildType.EventParams, e, k, ep.EventName);
						ci.ParentIndex = idx;
						if (c.ID == ControlID)
							return ci;
						ChildIndex r = c.FindChild(ci, ControlID);
						if (r != null)
							return r;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The highest ID of this performer and all its child performers.
		/// </summary>
		public int GetMaximumUsedID()
		{
			int n = nID;
			IPerformer[] cs = existingChildren();
			for (int i = 0; i < cs.Length; i++)
			{
				Performer p = cs[i] as Performer;
				int m = p != null ? p.GetMaximumUsedID() : cs[i].ID;
				if (m > n)
					n = m;
			}
			return n;
		}

		public int MaxUsedID
		{
			get { return GetMaximumUsedID(); }
		}

		#region IPerformerParent
		/// <summary>The number of properties whose value is a child performer.</summary>
		public int ItemCount
		{
			get
			{
				int n = 0;
				for (int i = 0; i < props.Count; i++)
				{
					if (props[i] is PropChildPerformerDesc)
						n++;
				}
				return n;
			}
		}

		/// <summary>
		/// The child performer of the index-th object-valued property, read (and wrapped) from the
		/// object when it does not exist yet or when a new one is asked for.
		/// </summary>
		public IPerformer Items(int index, enumChildCreation creation)
		{
			int n = 0;
			for (int i = 0; i < props.Count; i++)
			{
				PropChildPerformerDesc cd = props[i] as PropChildPerformerDesc;
				if (cd == null)
					continue;
				if (n == index)
				{
					if (cd.Child == null || creation == enumChildCreation.eNew)
						readProperty(i);
					return cd.Child;
				}
				n++;
			}
			return null;
		}
		#endregion
		#endregion

		#region design
		/// <summary>
		/// Hooks the wrapped object's events once it is on the design surface, so design handlers can
		/// be plugged into them.
		/// </summary>
		public void hookDesignEvents()
		{
			hookEvents();
		}

		/// <summary>
		/// After the control was moved or sized: reads the bounds again and tells the group designer.
		/// </summary>
		public void OnMoveSize()
		{
			if (obj is Control)
			{
				for (int i = 1; i <= 4 && i < props.Count; i++)
					readProperty(i);
			}
			if (groupOwner != null)
			{
				groupOwner.OnMoved(this);
				groupOwner.OnResized(this);
			}
		}
		#endregion

		#region Iepid
		public string StaticTypeName
		{
			get { return tpObj != null ? tpObj.Name : typeNameOnly(); }
			set { }
		}
		public string StaticParentCategory
		{
			get { return ".NET"; }
		}
		public string StaticCategory
		{
			get { return tpObj != null && tpObj.Namespace != null ? tpObj.Namespace : ""; }
		}
		public string StaticDescription
		{
			get
			{
				if (sDescription != null)
					return sDescription;
				if (tpObj == null)
					return sTypeName;
				object[] a = tpObj.GetCustomAttributes(typeof(DescriptionAttribute), true);
				if (a.Length > 0)
					return ((DescriptionAttribute)a[0]).Description;
				return tpObj.FullName;
			}
			set { sDescription = value; }
		}
		public Image ImageIcon
		{
			get
			{
				if (imgIcon == null && tpObj != null)
				{
					try
					{
						object[] a = tpObj.GetCustomAttributes(typeof(ToolboxBitmapAttribute), true);
						if (a.Length > 0)
							imgIcon = ((ToolboxBitmapAttribute)a[0]).GetImage(tpObj, false);
					}
					catch (Exception)
					{
					}
				}
				return imgIcon;
			}
			set { imgIcon = value; }
		}
		public string InstanceName
		{
			get { return sInstanceName; }
			set
			{
				sInstanceName = value == null ? "" : value;
				setDescValue(0, sInstanceName);
				Control c = obj as Control;
				if (c != null && string.IsNullOrEmpty(c.Name))
					c.Name = sInstanceName;
			}
		}
		public int ID
		{
			get { return nID; }
			set { nID = value; }
		}

		private string typeNameOnly()
		{
			if (string.IsNullOrEmpty(sTypeName))
				return "";
			string s = sTypeName;
			int k = s.IndexOf(',');
			if (k > 0)
				s = s.Substring(0, k);
			k = s.LastIndexOf('.');
			return k >= 0 ? s.Substring(k + 1) : s;
		}
		#endregion

		#region IProperties
		public bool Changed
		{
			get { return bChanged; }
			set
			{
				bChanged = value;
				// A changed performer is a change of the page (or application) that holds it.
				if (value && objOwner != null && objOwner != this)
					objOwner.Changed = true;
			}
		}
		public int Count
		{
			get { return props.Count; }
		}
		public string GetPropertyName(int index)
		{
			if (index == 0)
				return "Name";
			if (index < 0 || index >= props.Count)
				return "";
			PropertyInfo pi = propertyInfo(index);
			if (pi != null)
				return pi.Name;
			if (props[index] is PropEventParamsDesc)
				return "EventParameters";
			if (props[index] is PropMethodReturnsDesc)
				return "MethodReturns";
			return "";
		}
		public string GetPropertyDesc(int index)
		{
			PropertyInfo pi = propertyInfo(index);
			if (pi != null)
			{
				object[] a = pi.GetCustomAttributes(typeof(DescriptionAttribute), true);
				if (a.Length > 0)
					return ((DescriptionAttribute)a[0]).Description;
				return pi.PropertyType.Name + " " + pi.Name;
			}
			if (index == 0)
				return "The name of the performer";
			if (index >= 0 && index < props.Count)
			{
				if (props[index] is PropEventParamsDesc)
					return "The parameters of the events, as they were when each event fired last";
				if (props[index] is PropMethodReturnsDesc)
					return "The values the methods returned to the actions calling them";
			}
			return "";
		}
		public clsPropertyDesc GetDescObject(int index)
		{
			if (index < 0 || index >= props.Count)
				return null;
			return (clsPropertyDesc)props[index];
		}
		public clsPropertyDesc this[int index]
		{
			get
			{
				if (index < 0 || index >= props.Count)
					return null;
				readProperty(index);
				clsPropertyDesc d = (clsPropertyDesc)props[index];
				if (bReadOnly)
					d.bReadOnly = true;
				return d;
			}
		}
		/// <summary>
		/// Writes a value to the property and the wrapped object without marking the performer changed.
		/// </summary>
		public void setProperty(int index, object key, object oValue)
		{
			if (index < 0 || index >= props.Count)
				return;
			clsPropertyDesc d = (clsPropertyDesc)props[index];
			if (d is PropChildPerformerDesc || d is PropEventParamsDesc || d is PropMethodReturnsDesc)
				return;
			d.objProperty.setProperty(oValue);
			try
			{
				writeProperty(index);
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
			readProperty(index);
		}
		public object getProperty(int index, object key)
		{
			if (index < 0 || index >= props.Count)
				return null;
			readProperty(index);
			clsPropertyDesc d = (clsPropertyDesc)props[index];
			return d.objProperty == null ? null : d.objProperty.getCoreValue(key);
		}
		/// <summary>
		/// Applies a value edited in the property window (rawData, or with rawData null the value put
		/// in the descriptor) to the wrapped object; the value is then read back from it. A descriptor
		/// left as it was last read is refreshed from the object first (the designer moves and sizes the
		/// real control, the property grid edits the real object), so a replay of the bounds pushes the
		/// control's own values, not stale ones.
		/// </summary>
		public void OnPropertyChange(int index, object rawData, ref bool bReload)
		{
			if (index < 0 || index >= props.Count)
				return;
			clsPropertyDesc d = (clsPropertyDesc)props[index];
			if (d is PropChildPerformerDesc || d is PropEventParamsDesc || d is PropMethodReturnsDesc)
				return;
			if (rawData != null)
				d.objProperty.setProperty(rawData);
			else if (!descChanged(index))
				readProperty(index);
			try
			{
				writeProperty(index);
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
			readProperty(index);
			bChanged = true;
			if (index >= 1 && index <= 4 && obj is Control && groupOwner != null)
			{
				if (index <= 2)
					groupOwner.OnMoved(this);
				else
					groupOwner.OnResized(this);
			}
		}
		#endregion

		#region IPerformer
		public short Version
		{
			get { return 1; }
		}
		public IEPUIDesigner GroupOwner
		{
			get { return groupOwner; }
			set { groupOwner = value; }
		}
		public int ParentID
		{
			get { return nParentID; }
			set { nParentID = value; }
		}
		public void OnClosing()
		{
			unhookEvents();
			IPerformer[] cs = existingChildren();
			for (int i = 0; i < cs.Length; i++)
				cs[i].OnClosing();
		}
		/// <summary>A plain object has no data binding of the program's own: its values are read again.</summary>
		public void OnRebindData()
		{
			readAll();
		}
		/// <summary>A plain object has no texts of the program's own: its values are read again.</summary>
		public void OnLanguageChange()
		{
			readAll();
		}
		/// <summary>The object's own defaults: every property is read from the object.</summary>
		public void setDefault()
		{
			readAll();
		}
		public void OnModeChange(bool bRun)
		{
			hookEvents();
			readAll();
		}
		/// <summary>
		/// After the page was loaded from its bytes: creates the object again from its type and gives
		/// it the saved property values; ShellingOnly when the type cannot be found or created.
		/// </summary>
		public void OnDeserialize()
		{
			if (obj != null)
				return;
			tpObj = string.IsNullOrEmpty(sTypeName) ? null : Type.GetType(sTypeName, false);
			if (tpObj == null && !string.IsNullOrEmpty(sTypeName))
				tpObj = findType(sTypeName);
			if (parentPerformer != null)
				readObjectFromParent();
			else if (tpObj != null)
			{
				try
				{
					obj = Activator.CreateInstance(tpObj);
				}
				catch (Exception)
				{
					obj = null;
				}
			}
			if (obj == null)
			{
				eStatus = enumPerformerStatus.ShellingOnly;
				return;
			}
			eStatus = enumPerformerStatus.Normal;
			ArrayList saved = props;
			initType();
			// apply the saved values by property name
			for (int i = 1; i < saved.Count && i < props.Count; i++)
			{
				clsPropertyDesc ds = saved[i] as clsPropertyDesc;
				if (ds == null || ds is PropChildPerformerDesc || ds is PropEventParamsDesc || ds is PropMethodReturnsDesc)
					continue;
				if (propInfos[i] == null || ds.objProperty == null)
					continue;
				try
				{
					((clsPropertyDesc)props[i]).objProperty.setProperty(ds.objProperty.getCoreValue());
					writeProperty(i);
				}
				catch (Exception)
				{
				}
			}
			readAll();
			bChanged = false;
		}

		private static Type findType(string name)
		{
			string tn = name;
			int k = tn.IndexOf(',');
			if (k > 0)
				tn = tn.Substring(0, k).Trim();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(tn, false);
				if (t != null)
					return t;
			}
			return null;
		}

		public void setRunData(string dataName, object data)
		{
			if (runData == null)
				runData = new Hashtable();
			runData[dataName] = data;
		}
		public object getRunData(string dataName)
		{
			if (runData == null || dataName == null)
				return null;
			return runData[dataName];
		}
		#endregion

		#region methods
		private void buildMethods()
		{
			ArrayList a = new ArrayList();
			foreach (MethodInfo mi in tpObj.GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (mi.IsSpecialName || mi.IsGenericMethodDefinition || mi.ContainsGenericParameters)
					continue;
				Type dt = mi.DeclaringType;
				if (dt == typeof(object) || dt == typeof(MarshalByRefObject) || dt == typeof(Component))
					continue;
				bool ok = true;
				foreach (ParameterInfo p in mi.GetParameters())
				{
					Type pt = p.ParameterType;
					if (pt.IsByRef || p.IsOut || !(isValueType(pt) || pt == typeof(object)))
					{
						ok = false;
						break;
					}
				}
				if (ok)
					a.Add(mi);
			}
			a.Sort(new methodOrder());
			methodInfos = (MethodInfo[])a.ToArray(typeof(MethodInfo));
			methods = new clsMethod[methodInfos.Length];
			for (int m = 0; m < methodInfos.Length; m++)
			{
				ParameterInfo[] ps = methodInfos[m].GetParameters();
				clsPropertyDesc[] pds = new clsPropertyDesc[ps.Length];
				string[] names = new string[ps.Length];
				string[] descs = new string[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					pds[i] = new clsPropertyDesc(i, false, defaultOf(ps[i].ParameterType));
					pds[i].objProperty.setTypeAndValue(defaultOf(ps[i].ParameterType));
					names[i] = ps[i].Name;
					descs[i] = ps[i].ParameterType.Name + " " + ps[i].Name;
				}
				string desc = methodInfos[m].ReturnType == typeof(void) ? methodInfos[m].Name :
					methodInfos[m].Name + " returns " + methodInfos[m].ReturnType.Name;
				methods[m] = new clsMethod(m, methodInfos[m].Name, desc, pds, names, descs);
			}
		}

		private class methodOrder : IComparer
		{
			public int Compare(object x, object y)
			{
				MethodInfo a = (MethodInfo)x, b = (MethodInfo)y;
				int c = string.CompareOrdinal(a.Name, b.Name);
				if (c != 0)
					return c;
				c = a.GetParameters().Length - b.GetParameters().Length;
				if (c != 0)
					return c;
				return string.CompareOrdinal(a.ToString(), b.ToString());
			}
		}

		public int getMethodCount()
		{
			return methods == null ? 0 : methods.Length;
		}
		public clsMethod getMethod(int index)
		{
			if (methods == null || index < 0 || index >= methods.Length)
				return null;
			return methods[index];
		}
		public void OnSetMethodParameter(clsMethod Method)
		{
			// parameters are plain values edited in the program's generic parameter dialog
		}
		/// <summary>Retry: the program's generic parameter dialog sets the parameters.</summary>
		public DialogResult SetActionParameters(clsMethod Method, clsAction objAct)
		{
			return DialogResult.Retry;
		}

		/// <summary>
		/// Carries out an action: calls the method with the action's parameter values (converted to the
		/// parameter types) on the wrapped object; a returned value is kept for the action (wrapped in
		/// a child performer when it is of a performer type).
		/// </summary>
		public void DO(clsAction objAction, object sender, EPSTDEventArgs e)
		{
			if (objAction == null || obj == null || methodInfos == null)
				return;
			int m = objAction.nMethodID;
			if (m < 0 || m >= methodInfos.Length)
				return;
			MethodInfo mi = methodInfos[m];
			ParameterInfo[] ps = mi.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				object v = objAction.GetParameterValue(i);
				Type pt = ps[i].ParameterType;
				if (v != null && !pt.IsInstanceOfType(v))
				{
					object conv;
					if (clsProperty.TryConvert(v, pt, out conv))
						v = conv;
				}
				if (v == null && pt.IsValueType)
					v = defaultOf(pt);
				args[i] = v;
			}
			object ret;
			try
			{
				ret = mi.Invoke(obj, args);
			}
			catch (TargetInvocationException tie)
			{
				clsAppGlobals.NotifyException(this, tie.InnerException != null ? tie.InnerException : tie);
				return;
			}
			if (mi.ReturnType != typeof(void) && methodReturns != null)
			{
				MethodReturn mr = methodReturns.FindMethod(m);
				if (mr != null)
				{
					ActionReturn ar = mr.GetActionReturn(objAction.nID, objAction.sName);
					ar.Value = ret;
					if (ret != null && IsPerformerType(mi.ReturnType))
					{
						Performer child = ar.RawData as Performer;
						if (child == null)
						{
							child = CreateChildPerformer(ret.GetType(), 0, objAction.nID, enumChildType.MethodReturn | enumChildType.ForRuntime, false);
							child.SetFixedName(objAction.sName);
							ar.RawData = child;
						}
						child.SetObject(ret);
					}
				}
			}
			readAll();
		}
		#endregion

		#region events
		/// <summary>
		/// Receives a .NET event of the wrapped object and fires the performer event.
		/// </summary>
		private class eventHook
		{
			private Performer owner;
			private int index;
			public eventHook(Performer p, int i)
			{
				owner = p;
				index = i;
			}
			public void Handler(object sender, EventArgs e)
			{
				owner.onObjectEvent(index, sender, e);
			}
		}

		private void buildEvents()
		{
			ArrayList a = new ArrayList();
			foreach (EventInfo ei in tpObj.GetEvents(BindingFlags.Public | BindingFlags.Instance))
			{
				MethodInfo inv = ei.EventHandlerType == null ? null : ei.EventHandlerType.GetMethod("Invoke");
				if (inv == null || inv.ReturnType != typeof(void))
					continue;
				ParameterInfo[] ps = inv.GetParameters();
				if (ps.Length != 2 || ps[0].ParameterType != typeof(object) || !typeof(EventArgs).IsAssignableFrom(ps[1].ParameterType))
					continue;
				a.Add(ei);
			}
			a.Sort(new eventOrder());
			eventInfos = (EventInfo[])a.ToArray(typeof(EventInfo));
			events = new clsEPEvent[eventInfos.Length];
			eventHooks = new Delegate[eventInfos.Length];
			eventParams = new EventParamsList();
			for (int i = 0; i < eventInfos.Length; i++)
			{
				events[i] = new clsEPEvent(EVENTID_BASE + i);
				Type argsType = eventInfos[i].EventHandlerType.GetMethod("Invoke").GetParameters()[1].ParameterType;
				eventParams.Add(new EventParams(eventInfos[i].Name, argsType));
			}
		}

		private class eventOrder : IComparer
		{
			public int Compare(object x, object y)
			{
				return string.CompareOrdinal(((EventInfo)x).Name, ((EventInfo)y).Name);
			}
		}

		private void hookEvents()
		{
			if (obj == null || eventInfos == null || eventHooks == null)
				return;
			MethodInfo h = typeof(eventHook).GetMethod("Handler");
			for (int i = 0; i < eventInfos.Length; i++)
			{
				if (eventHooks[i] != null)
					continue;
				try
				{
					Delegate d = Delegate.CreateDelegate(eventInfos[i].EventHandlerType, new eventHook(this, i), h);
					eventInfos[i].AddEventHandler(obj, d);
					eventHooks[i] = d;
				}
				catch (Exception)
				{
				}
			}
		}

		private void unhookEvents()
		{
			if (obj == null || eventInfos == null || eventHooks == null)
				return;
			for (int i = 0; i < eventInfos.Length && i < eventHooks.Length; i++)
			{
				if (eventHooks[i] == null)
					continue;
				try
				{
					eventInfos[i].RemoveEventHandler(obj, eventHooks[i]);
				}
				catch (Exception)
				{
				}
				eventHooks[i] = null;
			}
		}

		private void onObjectEvent(int index, object sender, EventArgs e)
		{
			if (eventParams != null)
			{
				EventParams ep = eventParams.GetParameters(index);
				if (ep != null)
					ep.SetValues(e, this, index);
			}
			EPSTDEventArgs args = null;
			if (e is MouseEventArgs)
				args = new EPMouseEventArgs((MouseEventArgs)e);
			else if (e is KeyEventArgs)
				args = new EPKeyEventArgs((KeyEventArgs)e);
			else
			{
				args = new EPSTDEventArgs();
				EventParams ep = eventParams == null ? null : eventParams.GetParameters(index);
				if (ep != null)
				{
					for (int k = 0; k < ep.ParameterCount; k++)
						args.AddParameter(ep[k].RawData);
				}
			}
			if (events != null && index < events.Length)
				events[index].Fire(this, args);
		}

		public int getEventCount()
		{
			return events == null ? 0 : events.Length;
		}
		public IEvent getEventByIndex(int Index)
		{
			if (events == null || Index < 0 || Index >= events.Length)
				return null;
			return events[Index];
		}
		public IEvent getEventByID(int eventID)
		{
			return getEventByIndex(eventID - EVENTID_BASE);
		}
		public string getEventNameByID(int eventID)
		{
			int i = eventID - EVENTID_BASE;
			if (eventInfos == null || i < 0 || i >= eventInfos.Length)
				return "";
			return eventInfos[i].Name;
		}
		public string getEventDescByID(int eventID)
		{
			int i = eventID - EVENTID_BASE;
			if (eventInfos == null || i < 0 || i >= eventInfos.Length)
				return "";
			object[] a = eventInfos[i].GetCustomAttributes(typeof(DescriptionAttribute), true);
			if (a.Length > 0)
				return ((DescriptionAttribute)a[0]).Description;
			return eventInfos[i].Name + " of " + tpObj.Name;
		}
		#endregion

		public override string ToString()
		{
			return sInstanceName;
		}
	}
}
