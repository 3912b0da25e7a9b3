// BoolValue: the condition (IF) of a task or an action. It is a list of comparisons joined by AND
// and OR (AND binds first); each side of a comparison is a property value (a clsProperty, e.g. a
// performer property picked in the editor, read at the moment the condition is evaluated) or a
// constant. LogicExp compares two values; LogicCondition is one comparison.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace EPControl
{
	/// <summary>One comparison of a condition: [join] left operator right.</summary>
	[Serializable]
	public class LogicCondition : ICloneable
	{
		/// <summary>How this comparison joins the ones before it (not used for the first).</summary>
		public enumLogicJoin Join = enumLogicJoin.And;
		/// <summary>Left value: a clsProperty (read when evaluated) or a constant.</summary>
		public object Left = null;
		public enumLogicType2 Operator = enumLogicType2.eEQ;
		/// <summary>Right value: a clsProperty (read when evaluated) or a constant.</summary>
		public object Right = null;

		public LogicCondition()
		{
		}
		public LogicCondition(enumLogicJoin join, object left, enumLogicType2 op, object right)
		{
			Join = join;
			Left = left;
			Operator = op;
			Right = right;
		}

		/// <summary>The comparison with the values its operands have now.</summary>
		public bool Evaluate()
		{
			return LogicExp.Compare(LogicExp.GetOperandValue(Left), Operator, LogicExp.GetOperandValue(Right));
		}

		public object Clone()
		{
			LogicCondition c = (LogicCondition)MemberwiseClone();
			c.Left = cloneOperand(Left);
			c.Right = cloneOperand(Right);
			return c;
		}
		private static object cloneOperand(object o)
		{
			clsProperty p = o as clsProperty;
			if (p != null) return p.Clone();
			return o;
		}

		public override string ToString()
		{
			string s = LogicExp.OperandText(Left) + " " + LogicExp.OperatorText(Operator);
			if (Operator != enumLogicType2.eEmpty && Operator != enumLogicType2.eNotEmpty)
				s += " " + LogicExp.OperandText(Right);
			return s;
		}
	}

	/// <summary>The condition of a task or an action.</summary>
	[Serializable]
	public class BoolValue : ICloneable
	{
		protected ArrayList conditions = new ArrayList();

		public BoolValue()
		{
		}

		#region conditions
		public int Count
		{
			get { return conditions.Count; }
		}
		public LogicCondition this[int i]
		{
			get { return (i >= 0 && i < conditions.Count) ? (LogicCondition)conditions[i] : null; }
		}
		public void Add(LogicCondition c)
		{
			if (c != null) conditions.Add(c);
		}
		/// <summary>Adds a comparison joined to the ones before it.</summary>
		public void Add(enumLogicJoin join, object left, enumLogicType2 op, object right)
		{
			conditions.Add(new LogicCondition(join, left, op, right));
		}
		public void Replace(int i, LogicCondition c)
		{
			if (c != null && i >= 0 && i < conditions.Count) conditions[i] = c;
		}
		public void RemoveAt(int i)
		{
			if (i >= 0 && i < conditions.Count) conditions.RemoveAt(i);
		}
		#endregion

		/// <summary>
		/// The condition's value now: the comparisons joined by AND form groups, the groups are
		/// joined by OR. A condition without comparisons holds.
		/// </summary>
		public bool Evaluate()
		{
			if (conditions.Count == 0) return true;
			bool bResult = false;
			bool bGroup = true;
			for (int i = 0; i < conditions.Count; i++)
			{
				LogicCondition c = (LogicCondition)conditions[i];
				if (i > 0 && c.Join == enumLogicJoin.Or)
				{
					bResult = bResult || bGroup;
					bGroup = true;
				}
				if (bGroup)
					bGroup = c.Evaluate();
			}
			return bResult || bGroup;
		}

		/// <summary>The condition with the current values of its operands and its result, for the trace.</summary>
		public string DebugInfo()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < conditions.Count; i++)
			{
				LogicCondition c = (LogicCondition)conditions[i];
				if (i > 0) sb.Append(c.Join == enumLogicJoin.Or ? " OR " : " AND ");
				sb.Append("(");
				sb.Append(LogicExp.OperandText(c.Left));
				sb.Append("[");
				sb.Append(LogicExp.ValueText(LogicExp.GetOperandValue(c.Left)));
				sb.Append("] ");
				sb.Append(LogicExp.OperatorText(c.Operator));
				if (c.Operator != enumLogicType2.eEmpty && c.Operator != enumLogicType2.eNotEmpty)
				{
					sb.Append(" ");
					sb.Append(LogicExp.OperandText(c.Right));
					sb.Append("[");
					sb.Append(LogicExp.ValueText(LogicExp.GetOperandValue(c.Right)));
					sb.Append("]");
				}
				sb.Append(")");
			}
			sb.Append(" = ");
			sb.Append(Evaluate() ? "True" : "False");
			return sb.ToString();
		}

		/// <summary>The condition as the map and the task lists show it.</summary>
		public override string ToString()
		{
			if (conditions.Count == 0) return "True";
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < conditions.Count; i++)
			{
				LogicCondition c = (LogicCondition)conditions[i];
				if (i > 0) sb.Append(c.Join == enumLogicJoin.Or ? " OR " : " AND ");
				sb.Append(c.ToString());
			}
			return sb.ToString();
		}

		public object Clone()
		{
			BoolValue b = new BoolValue();
			for (int i = 0; i < conditions.Count; i++)
				b.conditions.Add(((LogicCondition)conditions[i]).Clone());
			return b;
		}

		#region storage
		/// <summary>The condition as stored in the project (null or empty bytes: no condition).</summary>
		public static byte[] ToBytes(BoolValue b)
		{
			if (b == null || b.Count == 0) return new byte[0];
			MemoryStream ms = new MemoryStream();
			new BinaryFormatter().Serialize(ms, b);
			return ms.ToArray();
		}
		/// <summary>Reads a stored condition; null for none or for data that is not a condition.</summary>
		public static BoolValue FromBytes(byte[] bs)
		{
			if (bs == null || bs.Length == 0) return null;
			try
			{
				MemoryStream ms = new MemoryStream(bs);
				BoolValue b = new BinaryFormatter().Deserialize(ms) as BoolValue;
				if (b != null && b.Count == 0) return null;
				return b;
			}
			catch (Exception err)
			{
				clsAppGlobals.NotifyException(null, err);
				return null;
			}
		}
		#endregion
	}

	/// <summary>Comparison of two values, as conditions and the selection dialogs use it.</summary>
	public static class LogicExp
	{
		/// <summary>
		/// Compares two values. Equal objects are equal; numbers (and texts holding numbers) are
		/// compared as numbers, booleans as booleans, dates as dates, anything else as text.
		/// </summary>
		public static bool Compare(object AdditionalID, enumLogicType2 eEQ, object AdditionalID3)
		{
			object a = AdditionalID;
			object b = AdditionalID3;
			switch (eEQ)
			{
				case enumLogicType2.eEmpty:
					return isEmpty(a);
				case enumLogicType2.eNotEmpty:
					return !isEmpty(a);
				case enumLogicType2.eContains:
					if (a == null || b == null) return false;
					return valueString(a).IndexOf(valueString(b), StringComparison.Ordinal) >= 0;
			}
			int n;
			if (a is DBNull) a = null;
			if (b is DBNull) b = null;
			if (a == null || b == null)
			{
				if (a == null && b == null) n = 0;
				else
				{
					// a missing value is equal to nothing and cannot be ordered
					if (eEQ == enumLogicType2.eNE) return true;
					return false;
				}
			}
			else if (a.Equals(b) || b.Equals(a))
			{
				n = 0;
			}
			else
			{
				double da, db;
				if (a is bool || b is bool)
				{
					n = clsProperty.ToBool(a).CompareTo(clsProperty.ToBool(b));
				}
				else if (toNumber(a, out da) && toNumber(b, out db))
				{
					n = da.CompareTo(db);
				}
				else if (a is DateTime || b is DateTime)
				{
					DateTime ta, tb;
					if (toDate(a, out ta) && toDate(b, out tb)) n = ta.CompareTo(tb);
					else n = string.CompareOrdinal(valueString(a), valueString(b));
				}
				else
				{
					n = string.CompareOrdinal(valueString(a), valueString(b));
				}
			}
			switch (eEQ)
			{
				case enumLogicType2.eEQ: return n == 0;
				case enumLogicType2.eNE: return n != 0;
				case enumLogicType2.eGT: return n > 0;
				case enumLogicType2.eGE: return n >= 0;
				case enumLogicType2.eLT: return n < 0;
				case enumLogicType2.eLE: return n <= 0;
			}
			return false;
		}

		/// <summary>The value of an operand now: a property's core value, or the constant itself.</summary>
		public static object GetOperandValue(object operand)
		{
			// a performer property is looked up again first: its page may have been loaded or
			// reloaded since the last evaluation; a performer that cannot be read gives null
			clsPropPerformerProp pp = operand as clsPropPerformerProp;
			if (pp != null)
				return pp.DataReady() ? pp.getCoreValue() : null;
			clsProperty p = operand as clsProperty;
			if (p != null) return p.getCoreValue();
			return operand;
		}

		/// <summary>How an operand is shown: a property by its display text, a text constant in quotes.</summary>
		public static string OperandText(object operand)
		{
			clsProperty p = operand as clsProperty;
			if (p != null) return p.ToDispString();
			if (operand is string) return "\"" + (string)operand + "\"";
			return ValueText(operand);
		}

		public static string ValueText(object v)
		{
			if (v == null || v is DBNull) return "null";
			return valueString(v);
		}

		public static string OperatorText(enumLogicType2 op)
		{
			switch (op)
			{
				case enumLogicType2.eEQ: return "=";
				case enumLogicType2.eNE: return "<>";
				case enumLogicType2.eGT: return ">";
				case enumLogicType2.eGE: return ">=";
				case enumLogicType2.eLT: return "<";
				case enumLogicType2.eLE: return "<=";
				case enumLogicType2.eContains: return "contains";
				case enumLogicType2.eEmpty: return "is empty";
				case enumLogicType2.eNotEmpty: return "is not empty";
			}
			return op.ToString();
		}

		private static bool isEmpty(object a)
		{
			if (a == null || a is DBNull) return true;
			string s = a as string;
			return s != null && s.Length == 0;
		}
		private static string valueString(object v)
		{
			IFormattable f = v as IFormattable;
			if (f != null) return f.ToString(null, CultureInfo.InvariantCulture);
			return v.ToString();
		}
		private static bool toNumber(object v, out double d)
		{
			d = 0;
			if (v is string)
				return double.TryParse(((string)v).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
			if (v is IConvertible && !(v is bool) && !(v is DateTime) && !(v is char))
			{
				TypeCode tc = ((IConvertible)v).GetTypeCode();
				if (tc >= TypeCode.SByte && tc <= TypeCode.Decimal)
				{
					d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
					return true;
				}
			}
			if (v is Enum)
			{
				d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}
		private static bool toDate(object v, out DateTime t)
		{
			if (v is DateTime) { t = (DateTime)v; return true; }
			return DateTime.TryParse(valueString(v), CultureInfo.InvariantCulture, DateTimeStyles.None, out t);
		}
	}
}
