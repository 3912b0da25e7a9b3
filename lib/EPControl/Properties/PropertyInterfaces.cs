// Small property types: the interfaces a property object can offer (child properties, indexed
// values, an extra selection step), the attribute flags, the property indexes of the application
// object, the design property indexes of controls, a language choice and a value attribute.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// A property whose core value is a child performer with properties of its own; choosing such a
	/// property for an action goes on into the child's properties (SubProperty).
	/// </summary>
	public interface IChildProperty
	{
	}

	/// <summary>A property (or value) made of indexed sub-values, shown as a branch in the trees.</summary>
	public interface IPropertyIndexer
	{
		/// <summary>Key -> value (a value may be a ValueAttr or another IPropertyIndexer).</summary>
		Hashtable ValueCollection { get; }
		/// <summary>True when the sub-values are properties that can be read and set.</summary>
		bool AsProperty { get; }
		/// <summary>Called before ValueCollection is read so the owner can fill the values.</summary>
		void OnLoad();
		/// <summary>The icon (enumProjectIcons of the program) of the sub-values.</summary>
		int IconType { get; }
	}

	/// <summary>A descriptor that needs an extra selection (an index) when chosen for an action.</summary>
	public interface IExtraPropertyAttr
	{
		/// <summary>Shows the selection; the chosen index becomes the property's value. False on cancel.</summary>
		bool SelectIndex(Form p1);
	}

	/// <summary>Flags of clsPropertyDesc.nAttributes.</summary>
	[Flags]
	public enum enumPropAttributes : uint
	{
		EnumPropAttribNone = 0,
		/// <summary>No performer property may be chosen as the value of this parameter.</summary>
		EnumPropAttribNotAllowSubProp = 1
	}

	/// <summary>Property indexes of the application object that the program reads by name.</summary>
	public enum enumProperties : byte
	{
		et_Security = 8,
		et_Active = 4
	}

	/// <summary>Design properties of every control, in their property order (Left .. Height are the bounds).</summary>
	public enum enumDesignProperties
	{
		Name = 0,
		Left = 1,
		Top = 2,
		Width = 3,
		Height = 4
	}

	/// <summary>One choice of a selection property (e.g. a language in use): name, value and image.</summary>
	[Serializable]
	public struct stPropertySelection
	{
		public string sName;
		public object Value;
		public Image Attributes;
		public override string ToString()
		{
			return sName == null ? "" : sName;
		}
	}

	/// <summary>A sub-value of an IPropertyIndexer with its own text, icon and write permission.</summary>
	[Serializable]
	public class ValueAttr
	{
		protected object objValue;
		protected string sText;
		protected int nIconType;
		protected bool bCanWrite;

		public ValueAttr(object value, string text, int iconType, bool canWrite)
		{
			objValue = value;
			sText = text;
			nIconType = iconType;
			bCanWrite = canWrite;
		}
		public object Value { get { return objValue; } }
		public string Text { get { return sText == null ? clsProperty.ToString(objValue) : sText; } }
		public int IconType { get { return nIconType; } }
		public bool CanWrite { get { return bCanWrite; } }
		public override string ToString()
		{
			return Text;
		}
	}

	/// <summary>
	/// The key of one entry of an indexed property, chained to the key of the level above (Parent),
	/// so a nested entry carries its whole key path.
	/// </summary>
	[Serializable]
	public class PropertyIndexer
	{
		public object AdditionalID = null;
		public object Parent = null;

		public PropertyIndexer()
		{
		}
		public PropertyIndexer(object key, object parent)
		{
			AdditionalID = key;
			Parent = parent;
		}
		/// <summary>Finds the value of a key path in a (nested) indexed value: the parent path first.</summary>
		public static object Resolve(object root, object key)
		{
			PropertyIndexer pi = key as PropertyIndexer;
			if (pi == null) return GetItem(root, key);
			object v = pi.Parent == null ? root : Resolve(root, pi.Parent);
			return GetItem(v, pi.AdditionalID);
		}
		/// <summary>One item of an indexed value (dictionary, indexer's collection or list).</summary>
		public static object GetItem(object container, object key)
		{
			if (container == null || key == null) return container;
			ValueAttr va = container as ValueAttr;
			if (va != null) container = va.Value;
			IPropertyIndexer ix = container as IPropertyIndexer;
			if (ix != null)
			{
				ix.OnLoad();
				Hashtable h = ix.ValueCollection;
				if (h != null && h.Contains(key))
				{
					object r = h[key];
					ValueAttr a = r as ValueAttr;
					return a != null ? a.Value : r;
				}
				return null;
			}
			IDictionary dic = container as IDictionary;
			if (dic != null) return dic.Contains(key) ? dic[key] : null;
			IList list = container as IList;
			if (list != null && !(container is string))
			{
				int n = clsProperty.ToInt(key);
				return n >= 0 && n < list.Count ? list[n] : null;
			}
			return container;
		}
		public override bool Equals(object obj)
		{
			PropertyIndexer o = obj as PropertyIndexer;
			if (o == null) return false;
			return object.Equals(AdditionalID, o.AdditionalID) && object.Equals(Parent, o.Parent);
		}
		public override int GetHashCode()
		{
			return (AdditionalID == null ? 0 : AdditionalID.GetHashCode()) ^ (Parent == null ? 0 : Parent.GetHashCode() * 31);
		}
		public override string ToString()
		{
			string s = clsProperty.ToString(AdditionalID);
			return Parent == null ? s : clsProperty.ToString(Parent) + "." + s;
		}
	}
}
