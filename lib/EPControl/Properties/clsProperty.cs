// clsProperty: one property value of a performer, page, project or action parameter. It keeps the
// value and its type, converts values typed in the property window to that type, copies itself and
// is saved with BinaryFormatter (the owner is not saved; it is set again when the value is bound).
using System;
using System.Collections;
using System.Globalization;

namespace EPControl
{
	[Serializable]
	public class clsProperty : ICloneable
	{
		/// <summary>The value itself.</summary>
		protected object objValue = null;
		/// <summary>The type the value keeps; null while no typed value was given.</summary>
		protected Type tpValue = null;
		[NonSerialized]
		protected IPerformer objOwner = null;

		public clsProperty()
		{
		}
		public clsProperty(object oValue)
		{
			setTypeAndValue(oValue);
		}

		#region owner
		/// <summary>The performer the value belongs to (not saved).</summary>
		public virtual IPerformer owner
		{
			get { return objOwner; }
			set { objOwner = value; }
		}
		#endregion

		#region value
		/// <summary>The value as the property window and the performers use it.</summary>
		public virtual object getValue()
		{
			return objValue;
		}
		/// <summary>The plain value underneath (for a plain property the value itself).</summary>
		public virtual object getCoreValue()
		{
			return getValue();
		}
		/// <summary>
		/// The value for one key of a multi-valued property: the key is the index of a list or
		/// the key of a dictionary. A null key, or a single value, gives the whole core value.
		/// </summary>
		public virtual object getCoreValue(object key)
		{
			object v = getCoreValue();
			if (key == null) return v;
			if (this is IPropertyIndexer) return PropertyIndexer.Resolve(this, key);
			return PropertyIndexer.Resolve(v, key);
		}
		/// <summary>
		/// Stores a value, converted to the property's type when it has one. A value that cannot be
		/// converted to that type is refused and the value held is kept.
		/// </summary>
		public virtual void setProperty(object oValue)
		{
			if (oValue == null || tpValue == null)
			{
				objValue = oValue;
				if (tpValue == null && oValue != null) tpValue = oValue.GetType();
				return;
			}
			object conv;
			if (TryConvert(oValue, tpValue, out conv))
			{
				objValue = conv;
			}
		}
		/// <summary>Stores a value and takes its type as the property's type.</summary>
		public virtual void setTypeAndValue(object oValue)
		{
			objValue = oValue;
			if (oValue != null) tpValue = oValue.GetType();
		}
		/// <summary>The type of the value (the declared one, else that of the value held).</summary>
		public virtual Type ValueType
		{
			get
			{
				if (tpValue != null) return tpValue;
				object v = getCoreValue();
				return v == null ? null : v.GetType();
			}
		}
		/// <summary>True when a value of type t can be stored in this property as it is or converted.</summary>
		public virtual bool IsCompatible(Type t)
		{
			if (t == null) return false;
			Type tp = ValueType;
			if (tp == null) return true;
			if (tp.IsAssignableFrom(t)) return true;
			if (tp == typeof(string)) return true;
			bool bNumT = IsNumeric(t), bNumTp = IsNumeric(tp);
			if (bNumT && bNumTp) return true;
			if (tp.IsEnum && (bNumT || t == typeof(string))) return true;
			if (t.IsEnum && bNumTp) return true;
			if (tp == typeof(bool) && (bNumT || t == typeof(string))) return true;
			return false;
		}
		#endregion

		#region multiple values
		/// <summary>The items of a multi-valued property: a dictionary or a list (null for a single value).</summary>
		protected virtual object GetItems()
		{
			IPropertyIndexer ix = this as IPropertyIndexer;
			if (ix == null) ix = getCoreValue() as IPropertyIndexer;
			if (ix != null)
			{
				ix.OnLoad();
				return ix.ValueCollection;
			}
			object v = getCoreValue();
			if (v is string) return null;
			if (v is IDictionary || v is IList) return v;
			return null;
		}
		private static object ItemValue(object v)
		{
			ValueAttr a = v as ValueAttr;
			return a != null ? a.Value : v;
		}
		/// <summary>True when the value holds several items (a list, a dictionary or indexed values).</summary>
		public virtual bool IsMultipleValued()
		{
			return GetItems() != null;
		}
		/// <summary>The first item of a multi-valued property; false when it has none.</summary>
		public virtual bool GetFirstItem(ref object index, ref object val)
		{
			object v = GetItems();
			IDictionary dic = v as IDictionary;
			if (dic != null)
			{
				foreach (DictionaryEntry de in dic)
				{
					index = de.Key;
					val = ItemValue(de.Value);
					return true;
				}
				return false;
			}
			IList list = v as IList;
			if (list != null && list.Count > 0)
			{
				index = 0;
				val = list[0];
				return true;
			}
			return false;
		}
		/// <summary>The item after index; false when index was the last one.</summary>
		public virtual bool GetNextItem(object index, out object index2, out object val)
		{
			index2 = null;
			val = null;
			object v = GetItems();
			IDictionary dic = v as IDictionary;
			if (dic != null)
			{
				bool bFound = false;
				foreach (DictionaryEntry de in dic)
				{
					if (bFound)
					{
						index2 = de.Key;
						val = ItemValue(de.Value);
						return true;
					}
					if (object.Equals(de.Key, index)) bFound = true;
				}
				return false;
			}
			IList list = v as IList;
			if (list != null)
			{
				int n = ToInt(index) + 1;
				if (n > 0 && n < list.Count)
				{
					index2 = n;
					val = list[n];
					return true;
				}
			}
			return false;
		}
		#endregion

		#region copies
		/// <summary>A copy that does not share the value (a cloneable value is cloned as well).</summary>
		public virtual object Clone()
		{
			clsProperty p = (clsProperty)this.MemberwiseClone();
			ICloneable c = objValue as ICloneable;
			if (c != null && !(objValue is string))
				p.objValue = c.Clone();
			return p;
		}
		public virtual clsProperty Clone2()
		{
			return (clsProperty)Clone();
		}
		#endregion

		#region display
		/// <summary>The value as the property window shows it.</summary>
		public virtual string ToDispString()
		{
			return ToString(getValue());
		}
		public override string ToString()
		{
			return ToDispString();
		}
		#endregion

		#region conversions
		/// <summary>A number from a value of any kind: 0 for null, DBNull or text that is no number.</summary>
		public static int ToInt(object rv)
		{
			if (rv == null || rv is DBNull) return 0;
			clsProperty p = rv as clsProperty;
			if (p != null) return ToInt(p.getCoreValue());
			if (rv is int) return (int)rv;
			if (rv is bool) return ((bool)rv) ? 1 : 0;
			if (rv is Enum) return Convert.ToInt32(rv, CultureInfo.InvariantCulture);
			string s = rv as string;
			if (s != null)
			{
				s = s.Trim();
				int n;
				if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return n;
				double d;
				if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
					&& d >= int.MinValue && d <= int.MaxValue) return Convert.ToInt32(d);
				if (string.Compare(s, "true", true) == 0) return 1;
				return 0;
			}
			try
			{
				return Convert.ToInt32(rv, CultureInfo.InvariantCulture);
			}
			catch
			{
				return 0;
			}
		}
		/// <summary>A flag from a value of any kind: numbers are true when not 0, text when "true",
		/// "yes", "y", "on" or a number other than 0.</summary>
		public static bool ToBool(object rv)
		{
			if (rv == null || rv is DBNull) return false;
			clsProperty p = rv as clsProperty;
			if (p != null) return ToBool(p.getCoreValue());
			if (rv is bool) return (bool)rv;
			string s = rv as string;
			if (s != null)
			{
				s = s.Trim().ToLower(CultureInfo.InvariantCulture);
				if (s == "true" || s == "yes" || s == "y" || s == "on") return true;
				return ToInt(s) != 0;
			}
			if (IsNumeric(rv.GetType()) || rv is Enum)
			{
				return Convert.ToDouble(rv, CultureInfo.InvariantCulture) != 0;
			}
			return true;
		}
		/// <summary>A text from a value of any kind: "" for null and DBNull.</summary>
		public static string ToString(object p1)
		{
			if (p1 == null || p1 is DBNull) return "";
			clsProperty p = p1 as clsProperty;
			if (p != null) return p.ToDispString();
			string s = p1 as string;
			if (s != null) return s;
			IFormattable f = p1 as IFormattable;
			if (f != null && !(p1 is Enum)) return f.ToString(null, CultureInfo.CurrentCulture);
			return p1.ToString();
		}

		protected static bool IsNumeric(Type t)
		{
			switch (Type.GetTypeCode(t))
			{
				case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return !t.IsEnum;
			}
			return false;
		}
		/// <summary>Converts a value to a type: numbers, flags, enums (by name or number), text.</summary>
		public static bool TryConvert(object oValue, Type tp, out object result)
		{
			result = oValue;
			if (oValue == null || tp == null) return true;
			if (tp.IsInstanceOfType(oValue)) return true;
			clsProperty p = oValue as clsProperty;
			if (p != null) return TryConvert(p.getCoreValue(), tp, out result);
			try
			{
				if (tp == typeof(string))
				{
					result = ToString(oValue);
					return true;
				}
				if (tp == typeof(bool))
				{
					result = ToBool(oValue);
					return true;
				}
				if (tp.IsEnum)
				{
					string s = oValue as string;
					if (s != null)
					{
						result = Enum.Parse(tp, s.Trim(), true);
						return true;
					}
					if (IsNumeric(oValue.GetType()) || oValue is Enum)
					{
						result = Enum.ToObject(tp, Convert.ToInt64(oValue, CultureInfo.InvariantCulture));
						return true;
					}
					return false;
				}
				if (IsNumeric(tp))
				{
					string s = oValue as string;
					if (s != null)
					{
						s = s.Trim();
						if (s.Length == 0) return false;
						result = Convert.ChangeType(s, tp, CultureInfo.CurrentCulture);
						return true;
					}
					if (oValue is bool)
					{
						result = Convert.ChangeType(((bool)oValue) ? 1 : 0, tp, CultureInfo.InvariantCulture);
						return true;
					}
					if (IsNumeric(oValue.GetType()) || oValue is Enum)
					{
						result = Convert.ChangeType(oValue, tp, CultureInfo.InvariantCulture);
						return true;
					}
					return false;
				}
				if (oValue is IConvertible && typeof(IConvertible).IsAssignableFrom(tp))
				{
					result = Convert.ChangeType(oValue, tp, CultureInfo.CurrentCulture);
					return true;
				}
				System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(tp);
				if (tc != null && tc.CanConvertFrom(oValue.GetType()))
				{
					result = tc.ConvertFrom(null, CultureInfo.CurrentCulture, oValue);
					return true;
				}
			}
			catch
			{
			}
			result = oValue;
			return false;
		}
		#endregion
	}
}
