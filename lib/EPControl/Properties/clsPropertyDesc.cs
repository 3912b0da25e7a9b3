// clsPropertyDesc: the descriptor of one property in an IProperties list: its index, its flags
// (read-only, read-only at run time, common to several performers, attributes) and the property
// object that holds the value. A descriptor stands for its property where a clsProperty is needed.
using System;
using System.Windows.Forms;

namespace EPControl
{
	[Serializable]
	public class clsPropertyDesc : ICloneable
	{
		protected int nIndex = 0;
		protected clsProperty objProp = null;
		protected bool bRO = false;
		protected bool bRunRO = false;
		protected bool bCommon = true;
		protected uint nAttr = 0;

		public clsPropertyDesc()
		{
			objProp = CreateProperty(null);
		}
		/// <summary>index: the property's index; bReadOnly: not editable; defaultValue: the first
		/// value (its type is the property's type).</summary>
		public clsPropertyDesc(int index, bool bReadOnly, object defaultValue)
		{
			nIndex = index;
			bRO = bReadOnly;
			objProp = CreateProperty(defaultValue);
		}

		/// <summary>Makes the property object of this kind of descriptor holding the default value.</summary>
		protected virtual clsProperty CreateProperty(object defaultValue)
		{
			clsProperty p = defaultValue as clsProperty;
			if (p != null) return p;
			return new clsProperty(defaultValue);
		}

		/// <summary>The property object that holds the value.</summary>
		public virtual clsProperty objProperty
		{
			get { return objProp; }
			set { objProp = value; }
		}
		public int Index
		{
			get { return nIndex; }
			set { nIndex = value; }
		}
		public bool bReadOnly
		{
			get { return bRO; }
			set { bRO = value; }
		}
		/// <summary>Read-only while the application runs (the property can only be read by actions).</summary>
		public bool bRuntimeReadOnly
		{
			get { return bRunRO || bRO; }
			set { bRunRO = value; }
		}
		/// <summary>Shown when several performers are selected together.</summary>
		public bool CommonProperty
		{
			get { return bCommon; }
			set { bCommon = value; }
		}
		/// <summary>enumPropAttributes flags.</summary>
		public uint nAttributes
		{
			get { return nAttr; }
			set { nAttr = value; }
		}

		public void SetOwner(IPerformer p1)
		{
			if (objProp != null) objProp.owner = p1;
		}

		/// <summary>A copy of the descriptor with a copy of its property.</summary>
		public virtual object Clone()
		{
			clsPropertyDesc d = (clsPropertyDesc)this.MemberwiseClone();
			if (objProp != null) d.objProp = objProp.Clone2();
			return d;
		}
		public virtual clsPropertyDesc Clone2()
		{
			return (clsPropertyDesc)Clone();
		}

		/// <summary>
		/// Lets a descriptor edit its value in a dialog of its own (page, performer, file ...) when
		/// the property window asks for it. Returns true when the value was changed. A plain
		/// descriptor has no dialog.
		/// </summary>
		public virtual bool EditValue(IWin32Window owner)
		{
			return false;
		}
		/// <summary>True when EditValue shows a dialog (the property window then offers a button).</summary>
		public virtual bool HasEditor
		{
			get { return false; }
		}
		/// <summary>The values to choose from in the property window, or null for free input.</summary>
		public virtual object[] GetChoices()
		{
			if (objProp == null) return null;
			Type t = objProp.ValueType;
			if (t == null) return null;
			if (t == typeof(bool)) return new object[] { false, true };
			if (t.IsEnum)
			{
				// a value with several names (0 of enumSecurityTypes) is offered once
				System.Collections.ArrayList r = new System.Collections.ArrayList();
				foreach (object v in Enum.GetValues(t))
					if (!r.Contains(v)) r.Add(v);
				return r.ToArray();
			}
			return null;
		}

		/// <summary>The descriptor stands for its property where a property object is needed.</summary>
		public static implicit operator clsProperty(clsPropertyDesc desc)
		{
			return desc == null ? null : desc.objProperty;
		}
	}
}
