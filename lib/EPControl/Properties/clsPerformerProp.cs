// The reference to a property of a performer (page, control, property index, optional index of a
// multi-valued property and optional path into child properties), and the property types that
// hold such references as action parameters: clsPropPerformerProp (a performer's property) and
// clsPropPerformer (a performer itself).
using System;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>One step into the child properties of a property (IChildProperty).</summary>
	[Serializable]
	public class SubProperty : ICloneable
	{
		/// <summary>The index of the child property in its owner.</summary>
		public int nPropIndex = -1;
		/// <summary>The next step, or null when the chosen property is a property of this child.</summary>
		public SubProperty subProp = null;

		public SubProperty()
		{
		}
		/// <summary>The child performer that property nPropIndex of po holds, or null.</summary>
		public IPerformer GetCurrentPropertyOwner(IPerformer po)
		{
			if (po == null || nPropIndex < 0 || nPropIndex >= po.Count) return null;
			clsPropertyDesc d = po[nPropIndex];
			if (d == null || d.objProperty == null) return null;
			return d.objProperty.getCoreValue() as IPerformer;
		}
		/// <summary>Follows this step and the following ones from po; the last child reached.</summary>
		public IPerformer GetFinalOwner(IPerformer po)
		{
			IPerformer p = GetCurrentPropertyOwner(po);
			if (p == null) return null;
			return subProp == null ? p : subProp.GetFinalOwner(p);
		}
		public object Clone()
		{
			SubProperty s = new SubProperty();
			s.nPropIndex = nPropIndex;
			s.subProp = subProp == null ? null : (SubProperty)subProp.Clone();
			return s;
		}
	}

	/// <summary>A reference to a property of a performer: page, performer, property and index.</summary>
	[Serializable]
	public class clsPerformerProp : ICloneable
	{
		public int PageID = -1;
		public int PerformerID = -1;
		public int PropertyID = -1;
		/// <summary>The index within a multi-valued property (or a PropertyIndexer key path).</summary>
		public object AdditionalID = null;
		public SubProperty subProp = null;

		public clsPerformerProp()
		{
		}

		/// <summary>The referenced performer (looked up through the program), or null when none is chosen or found.</summary>
		public object Owner
		{
			get
			{
				if (PageID < 0 || PerformerID < 0) return null;
				if (clsAppGlobals.RequestFindPerformer == null) return null;
				try
				{
					return clsAppGlobals.RequestFindPerformer(PageID, PerformerID, false, false);
				}
				catch
				{
					return null;
				}
			}
		}
		/// <summary>The performer whose property PropertyID is meant: the owner, or the child reached through subProp.</summary>
		public IPerformer GetPropertyOwner(IPerformer owner)
		{
			if (owner == null) return null;
			return subProp == null ? owner : subProp.GetFinalOwner(owner);
		}
		/// <summary>The current value of the referenced property of owner (the performer found for PageID/PerformerID).</summary>
		public object GetValue(IPerformer owner)
		{
			IPerformer p = GetPropertyOwner(owner);
			if (p == null || PropertyID < 0 || PropertyID >= p.Count) return null;
			return p.getProperty(PropertyID, AdditionalID);
		}
		/// <summary>Sets the referenced property of owner.</summary>
		public bool SetValue(IPerformer owner, object value)
		{
			IPerformer p = GetPropertyOwner(owner);
			if (p == null || PropertyID < 0 || PropertyID >= p.Count) return false;
			p.setProperty(PropertyID, AdditionalID, value);
			bool bReload = false;
			p.OnPropertyChange(PropertyID, value, ref bReload);
			return true;
		}

		public object Clone()
		{
			clsPerformerProp p = (clsPerformerProp)this.MemberwiseClone();
			if (subProp != null) p.subProp = (SubProperty)subProp.Clone();
			ICloneable c = AdditionalID as ICloneable;
			if (c != null && !(AdditionalID is string)) p.AdditionalID = c.Clone();
			return p;
		}

		/// <summary>Two references are equal when they point at the same page, performer, property and index.</summary>
		public override bool Equals(object obj)
		{
			clsPerformerProp o = obj as clsPerformerProp;
			if (o == null) return false;
			return PageID == o.PageID && PerformerID == o.PerformerID && PropertyID == o.PropertyID
				&& object.Equals(AdditionalID, o.AdditionalID);
		}
		public override int GetHashCode()
		{
			return PageID ^ (PerformerID << 8) ^ (PropertyID << 16);
		}
		public static bool operator ==(clsPerformerProp a, clsPerformerProp b)
		{
			if (object.ReferenceEquals(a, b)) return true;
			if ((object)a == null || (object)b == null) return false;
			return a.Equals(b);
		}
		public static bool operator !=(clsPerformerProp a, clsPerformerProp b)
		{
			return !(a == b);
		}

		/// <summary>"page.performer.property[index]" as the selection lists show it.</summary>
		public override string ToString()
		{
			string sPage = "";
			if (PageID > 0 && clsAppGlobals.GetPageNameByInstanceID != null)
			{
				try { sPage = clsAppGlobals.GetPageNameByInstanceID(PageID); }
				catch { sPage = ""; }
			}
			if (string.IsNullOrEmpty(sPage)) sPage = PageID.ToString();
			IPerformer owner = Owner as IPerformer;
			string sPerformer = owner != null ? owner.InstanceName : PerformerID.ToString();
			string sProp = PropertyID.ToString();
			IPerformer p = GetPropertyOwner(owner);
			if (p != null)
			{
				if (p != owner) sPerformer = sPerformer + "." + p.InstanceName;
				if (PropertyID >= 0 && PropertyID < p.Count) sProp = p.GetPropertyName(PropertyID);
			}
			string s = sPage + "." + sPerformer + "." + sProp;
			if (AdditionalID != null) s += "[" + clsProperty.ToString(AdditionalID) + "]";
			return s;
		}
	}

	/// <summary>
	/// An action parameter that takes the value of a property of another performer. getValue gives
	/// the reference (clsPerformerProp); getCoreValue gives the referenced property's current value.
	/// </summary>
	[Serializable]
	public class clsPropPerformerProp : clsProperty
	{
		[NonSerialized]
		protected IPerformer objRefOwner = null;

		public clsPropPerformerProp()
		{
			objValue = new clsPerformerProp();
			tpValue = typeof(clsPerformerProp);
		}
		public clsPropPerformerProp(clsPerformerProp p)
		{
			objValue = p == null ? new clsPerformerProp() : p;
			tpValue = typeof(clsPerformerProp);
		}

		/// <summary>The reference held, or a new empty one for a value that is none.</summary>
		public static clsPerformerProp ToPropPerformerProp(object p1)
		{
			clsPerformerProp p = p1 as clsPerformerProp;
			return p != null ? p : new clsPerformerProp();
		}

		protected clsPerformerProp Reference
		{
			get { return objValue as clsPerformerProp; }
		}

		/// <summary>The performer the reference points to (found on demand; set by ForceOwner).</summary>
		public IPerformer Owner
		{
			get
			{
				if (objRefOwner == null)
				{
					clsPerformerProp r = Reference;
					if (r != null) objRefOwner = r.Owner as IPerformer;
				}
				return objRefOwner;
			}
			set { objRefOwner = value; }
		}
		/// <summary>Points the reference at another instance of the performer (e.g. in a repeated group).</summary>
		public void ForceOwner(IPerformer p)
		{
			objRefOwner = p;
		}
		/// <summary>
		/// Looks the referenced performer up again (it may have been loaded or reloaded since) and
		/// tells whether its property can be read.
		/// </summary>
		public bool DataReady()
		{
			clsPerformerProp r = Reference;
			if (r == null || r.PageID < 0 || r.PerformerID < 0) return false;
			IPerformer p = null;
			if (clsAppGlobals.RequestFindPerformer != null)
			{
				try
				{
					p = clsAppGlobals.RequestFindPerformer(r.PageID, r.PerformerID, true, false);
				}
				catch
				{
					p = null;
				}
			}
			objRefOwner = p;
			if (p == null) return false;
			IPerformer po = r.GetPropertyOwner(p);
			return po != null && r.PropertyID >= 0 && r.PropertyID < po.Count;
		}

		public override object getValue()
		{
			return objValue;
		}
		/// <summary>The current value of the referenced property.</summary>
		public override object getCoreValue()
		{
			clsPerformerProp r = Reference;
			if (r == null) return null;
			return r.GetValue(Owner);
		}
		public override object getCoreValue(object key)
		{
			return PropertyIndexer.Resolve(getCoreValue(), key);
		}
		/// <summary>A reference replaces the reference; any other value is written into the referenced property.</summary>
		public override void setProperty(object oValue)
		{
			if (oValue == null || oValue is clsPerformerProp)
			{
				objValue = oValue == null ? new clsPerformerProp() : oValue;
				objRefOwner = null;
				return;
			}
			clsPerformerProp r = Reference;
			if (r != null) r.SetValue(Owner, oValue);
		}
		public override void setTypeAndValue(object oValue)
		{
			clsPerformerProp r = oValue as clsPerformerProp;
			if (r != null || oValue == null)
			{
				objValue = r == null ? new clsPerformerProp() : r;
				tpValue = typeof(clsPerformerProp);
				objRefOwner = null;
			}
			else
			{
				base.setTypeAndValue(oValue);
			}
		}
		/// <summary>A reference, or a value the referenced property takes (text is typed in as a value).</summary>
		public override bool IsCompatible(Type t)
		{
			if (t == null) return false;
			return t == typeof(clsPerformerProp) || t == typeof(string);
		}
		public override bool IsMultipleValued()
		{
			return false;
		}
		public override object Clone()
		{
			clsPropPerformerProp p = (clsPropPerformerProp)this.MemberwiseClone();
			clsPerformerProp r = Reference;
			if (r != null) p.objValue = r.Clone();
			p.objRefOwner = null;
			return p;
		}
		public override string ToDispString()
		{
			clsPerformerProp r = Reference;
			return r == null ? "" : r.ToString();
		}
	}

	/// <summary>An action parameter that is a performer (page and control); the core value is the performer.</summary>
	[Serializable]
	public class clsPropPerformer : clsProperty
	{
		public clsPropPerformer()
		{
			objValue = new clsPerformer();
			((clsPerformer)objValue).PageID = -1;
			((clsPerformer)objValue).ControlID = -1;
			tpValue = typeof(clsPerformer);
		}
		public clsPropPerformer(clsPerformer p)
		{
			objValue = p;
			tpValue = typeof(clsPerformer);
		}
		/// <summary>The performer referenced (found through the program), or null.</summary>
		public override object getCoreValue()
		{
			clsPerformer p = objValue as clsPerformer;
			if (p == null || p.PageID < 0 || p.ControlID < 0) return null;
			if (clsAppGlobals.RequestFindPerformer == null) return null;
			try
			{
				return clsAppGlobals.RequestFindPerformer(p.PageID, p.ControlID, true, false);
			}
			catch
			{
				return null;
			}
		}
		public override bool IsCompatible(Type t)
		{
			return t != null && typeof(clsPerformer).IsAssignableFrom(t);
		}
		public override bool IsMultipleValued()
		{
			return false;
		}
		public override object Clone()
		{
			clsPropPerformer c = (clsPropPerformer)this.MemberwiseClone();
			clsPerformer p = objValue as clsPerformer;
			if (p != null)
			{
				clsPerformer n = new clsPerformer();
				n.PageID = p.PageID;
				n.ControlID = p.ControlID;
				c.objValue = n;
			}
			return c;
		}
		public override string ToDispString()
		{
			clsPerformer p = objValue as clsPerformer;
			if (p == null || p.PageID < 0 || p.ControlID < 0) return "";
			IPerformer o = getCoreValue() as IPerformer;
			if (o != null) return o.InstanceName;
			return p.PageID.ToString() + "." + p.ControlID.ToString();
		}
	}

	/// <summary>Descriptor of a performer parameter; tpPerformer is the performer type that may be chosen.</summary>
	[Serializable]
	public class clsPropPerformerDesc : clsPropertyDesc
	{
		protected Type tpPerf = null;

		public clsPropPerformerDesc(int index, bool bReadOnly, Type tp) : base(index, bReadOnly, null)
		{
			tpPerf = tp;
		}
		protected override clsProperty CreateProperty(object defaultValue)
		{
			clsPerformer p = defaultValue as clsPerformer;
			return p != null ? new clsPropPerformer(p) : new clsPropPerformer();
		}
		public Type tpPerformer
		{
			get { return tpPerf; }
		}
		public override bool HasEditor
		{
			get { return true; }
		}
		/// <summary>Lets the user pick the performer (the program's selection dialog).</summary>
		public override bool EditValue(IWin32Window owner)
		{
			if (clsAppGlobals.RequestPerformer == null) return false;
			object ret = null;
			if (clsAppGlobals.RequestPerformer(owner as Form, this, tpPerf, ref ret))
			{
				clsPerformer p = ret as clsPerformer;
				if (p != null) objProperty.setTypeAndValue(p);
				return true;
			}
			return false;
		}
	}
}
