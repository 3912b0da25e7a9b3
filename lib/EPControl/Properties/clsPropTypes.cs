// The property kinds with a value of their own type and their descriptors: page, actions,
// security, language, run data, event data, cursor and font. A descriptor makes its property
// object and, where the value is chosen in a dialog, opens that dialog (through the program's
// request callbacks in clsAppGlobals for pages and actions).
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace EPControl
{
	#region page
	/// <summary>A page (or page template) reference: the value is the page ID; sPageName its name.</summary>
	[Serializable]
	public class clsPropPage : clsProperty
	{
		public string sPageName = "";

		public clsPropPage()
		{
			objValue = 0;
			tpValue = typeof(int);
		}
		public override bool IsMultipleValued()
		{
			return false;
		}
		public override string ToDispString()
		{
			int n = ToInt(objValue);
			if (!string.IsNullOrEmpty(sPageName)) return sPageName;
			if (n > 0 && clsAppGlobals.GetPageNameByInstanceID != null)
			{
				try { return clsAppGlobals.GetPageNameByInstanceID(n); }
				catch { }
			}
			return n > 0 ? n.ToString() : "";
		}
	}

	/// <summary>Descriptor of a page property; bTemplate chooses among page templates instead of pages.</summary>
	[Serializable]
	public class clsPropPageDesc : clsPropertyDesc
	{
		public bool bTemplate = false;

		public clsPropPageDesc(int index, bool bReadOnly, object defaultValue) : base(index, bReadOnly, defaultValue)
		{
		}
		protected override clsProperty CreateProperty(object defaultValue)
		{
			clsPropPage p = new clsPropPage();
			if (defaultValue != null) p.setProperty(defaultValue);
			return p;
		}
		public override bool HasEditor
		{
			get { return true; }
		}
		/// <summary>Lets the user pick the page; the program's dialog sets ID and name.</summary>
		public override bool EditValue(IWin32Window owner)
		{
			if (clsAppGlobals.RequestPage == null) return false;
			object ret = null;
			return clsAppGlobals.RequestPage(owner as Form, this, ref ret);
		}
	}
	#endregion

	#region actions
	/// <summary>A property whose value is an action or task (clsPerformerActions) chosen by the user.</summary>
	[Serializable]
	public class clsPropActions : clsProperty
	{
		protected enumTaskSelect eUsage = enumTaskSelect.TaskUnknown;

		public clsPropActions()
		{
			tpValue = typeof(clsPerformerActions);
		}
		public clsPropActions(enumTaskSelect usage) : this()
		{
			eUsage = usage;
		}
		/// <summary>What the task chooser offers (actions, tasks or both).</summary>
		public enumTaskSelect usage
		{
			get { return eUsage; }
			set { eUsage = value; }
		}
		public override bool IsMultipleValued()
		{
			return false;
		}
		public override string ToDispString()
		{
			clsPerformerActions a = objValue as clsPerformerActions;
			if (a == null) return "";
			return a.name == null ? a.ActionID.ToString() : clsProperty.ToString(a.name);
		}
	}

	[Serializable]
	public class clsPropActionsDesc : clsPropertyDesc
	{
		protected enumTaskSelect eUsage = enumTaskSelect.TaskUnknown;

		public clsPropActionsDesc(int index, bool bReadOnly, enumTaskSelect usage) : base(index, bReadOnly, null)
		{
			eUsage = usage;
			clsPropActions p = objProperty as clsPropActions;
			if (p != null) p.usage = usage;
		}
		protected override clsProperty CreateProperty(object defaultValue)
		{
			clsPropActions p = new clsPropActions(eUsage);
			if (defaultValue != null) p.setTypeAndValue(defaultValue);
			return p;
		}
		public override bool HasEditor
		{
			get { return true; }
		}
		/// <summary>Lets the user pick the action or task (the program's task chooser).</summary>
		public override bool EditValue(IWin32Window owner)
		{
			if (clsAppGlobals.RequestActions == null) return false;
			object ret = null;
			if (clsAppGlobals.RequestActions(owner as Form, this, ref ret))
			{
				objProperty.setTypeAndValue(ret);
				return true;
			}
			return false;
		}
	}
	#endregion

	#region security
	/// <summary>The security setting of a project, application or page (enumSecurityTypes).</summary>
	[Serializable]
	public class clsPropSecurity : clsProperty
	{
		public clsPropSecurity()
		{
			objValue = enumSecurityTypes.notSecured;
			tpValue = typeof(enumSecurityTypes);
		}
		/// <summary>The security setting a stored value stands for (a number or the enum; null: not secured).</summary>
		public static enumSecurityTypes ToSecurityType(ValueType objVal)
		{
			if (objVal == null) return enumSecurityTypes.notSecured;
			if (objVal is enumSecurityTypes) return (enumSecurityTypes)objVal;
			return (enumSecurityTypes)ToInt(objVal);
		}
		public override bool IsMultipleValued()
		{
			return false;
		}
	}

	[Serializable]
	public class clsPropSecurityDesc : clsPropertyDesc
	{
		public clsPropSecurityDesc(int index, bool bReadOnly, object defaultValue) : base(index, bReadOnly, defaultValue)
		{
		}
		protected override clsProperty CreateProperty(object defaultValue)
		{
			clsPropSecurity p = new clsPropSecurity();
			if (defaultValue != null) p.setProperty(defaultValue);
			return p;
		}
	}
	#endregion

	#region language
	/// <summary>
	/// Descriptor of a language property: the value is the ID of one of the application's languages
	/// in use (languageSels, filled by the program from the project).
	/// </summary>
	[Serializable]
	public class clsPropLanguageDesc : clsPropertyDesc
	{
		private static stPropertySelection[] sels = null;
		private static int nCurrentLangID = 0;

		public clsPropLanguageDesc(int index, bool bReadOnly, object defaultValue) : base(index, bReadOnly, defaultValue)
		{
		}
		protected override clsProperty CreateProperty(object defaultValue)
		{
			clsProperty p = new clsProperty(0);
			if (defaultValue != null) p.setProperty(defaultValue);
			return p;
		}
		/// <summary>The languages in use of the application.</summary>
		public static stPropertySelection[] languageSels
		{
			get { return sels; }
			set { sels = value; }
		}
		public static int LanguageCount
		{
			get { return sels == null ? 0 : sels.Length; }
		}
		/// <summary>The ID of the language the application currently shows.</summary>
		public static int CurrentLangID
		{
			get { return nCurrentLangID; }
			set { nCurrentLangID = value; }
		}
		/// <summary>The current language; the first language in use when the current one is not among them.</summary>
		public static stPropertySelection GetCurrentLang()
		{
			if (sels == null || sels.Length == 0) return new stPropertySelection();
			foreach (stPropertySelection s in sels)
			{
				if (ToLangID(s.Value) == nCurrentLangID) return s;
			}
			return sels[0];
		}
		private static int ToLangID(object v)
		{
			return clsProperty.ToInt(v);
		}
		/// <summary>The language IDs in use to choose from.</summary>
		public override object[] GetChoices()
		{
			if (sels == null) return null;
			object[] r = new object[sels.Length];
			for (int i = 0; i < sels.Length; i++) r[i] = ToLangID(sels[i].Value);
			return r;
		}
	}
	#endregion

	#region run data
	/// <summary>One named item of run data of the application.</summary>
	[Serializable]
	public class clsRunData
	{
		protected string sName;
		protected object objData;

		public clsRunData(string sDataName, object data)
		{
			sName = sDataName;
			objData = data;
		}
		public string sDataName
		{
			get { return sName; }
		}
		public object data
		{
			get { return objData; }
			set { objData = value; }
		}
		public override string ToString()
		{
			return sName;
		}
	}

	/// <summary>The run data of the application: named items (clsRunData[]).</summary>
	[Serializable]
	public class clsPropRunData : clsProperty
	{
		public clsPropRunData()
		{
			objValue = new clsRunData[0];
			tpValue = typeof(clsRunData[]);
		}
		/// <summary>Sets the item with that name (its value replaced), or adds it.</summary>
		public void SetRunData(string p1, object p2)
		{
			clsRunData[] items = objValue as clsRunData[];
			if (items == null) items = new clsRunData[0];
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] != null && string.Compare(items[i].sDataName, p1, true) == 0)
				{
					items[i].data = p2;
					return;
				}
			}
			clsRunData[] n = new clsRunData[items.Length + 1];
			items.CopyTo(n, 0);
			n[items.Length] = new clsRunData(p1, p2);
			objValue = n;
		}
		/// <summary>The value of the item with that name, or null.</summary>
		public object GetRunData(string p1)
		{
			clsRunData[] items = objValue as clsRunData[];
			if (items == null) return null;
			foreach (clsRunData r in items)
			{
				if (r != null && string.Compare(r.sDataName, p1, true) == 0) return r.data;
			}
			return null;
		}
		/// <summary>By name (a text key) or position (a number).</summary>
		public override object getCoreValue(object key)
		{
			if (key is string) return GetRunData((string)key);
			clsRunData[] items = objValue as clsRunData[];
			if (key == null || items == null) return objValue;
			int n = ToInt(key);
			return n >= 0 && n < items.Length && items[n] != null ? items[n].data : null;
		}
		public override object Clone()
		{
			clsPropRunData p = (clsPropRunData)this.MemberwiseClone();
			clsRunData[] items = objValue as clsRunData[];
			if (items != null)
			{
				clsRunData[] n = new clsRunData[items.Length];
				for (int i = 0; i < items.Length; i++)
					n[i] = items[i] == null ? null : new clsRunData(items[i].sDataName, items[i].data);
				p.objValue = n;
			}
			return p;
		}
		public override string ToDispString()
		{
			clsRunData[] items = objValue as clsRunData[];
			if (items == null) return "";
			string[] names = new string[items.Length];
			for (int i = 0; i < items.Length; i++) names[i] = items[i] == null ? "" : items[i].sDataName;
			return string.Join(";", names);
		}
	}
	#endregion

	#region event data
	/// <summary>
	/// An action parameter that takes a parameter of the event that fired the action: the value is
	/// the index of the event parameter.
	/// </summary>
	[Serializable]
	public class clsPropEventData : clsProperty
	{
		public clsPropEventData()
		{
			objValue = 0;
			tpValue = typeof(int);
		}
		public clsPropEventData(int nIndex)
		{
			objValue = nIndex;
			tpValue = typeof(int);
		}
		/// <summary>The index of the event parameter.</summary>
		public int ToInt32()
		{
			return ToInt(objValue);
		}
		public override bool IsMultipleValued()
		{
			return false;
		}
	}
	#endregion

	#region cursor
	/// <summary>
	/// A mouse cursor. The value is kept as the name of one of the standard cursors (so it can be
	/// saved); the core value is the Cursor itself.
	/// </summary>
	[Serializable]
	public class clsPropCursor : clsProperty
	{
		public clsPropCursor()
		{
			objValue = "Default";
			tpValue = typeof(string);
		}
		public static string CursorName(Cursor c)
		{
			if (c == null) return "Default";
			foreach (PropertyInfo pi in typeof(Cursors).GetProperties(BindingFlags.Public | BindingFlags.Static))
			{
				if (pi.PropertyType == typeof(Cursor) && object.Equals(pi.GetValue(null, null), c)) return pi.Name;
			}
			return "Default";
		}
		public static Cursor ToCursor(string sName)
		{
			if (!string.IsNullOrEmpty(sName))
			{
				PropertyInfo pi = typeof(Cursors).GetProperty(sName, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
				if (pi != null && pi.PropertyType == typeof(Cursor)) return (Cursor)pi.GetValue(null, null);
			}
			return Cursors.Default;
		}
		public override object getCoreValue()
		{
			return ToCursor(objValue as string);
		}
		public override void setProperty(object oValue)
		{
			Cursor c = oValue as Cursor;
			if (c != null)
			{
				objValue = CursorName(c);
				return;
			}
			if (oValue == null) return;
			// A name that is no standard cursor is refused and the cursor held is kept.
			PropertyInfo pi = typeof(Cursors).GetProperty(ToString(oValue).Trim(), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
			if (pi != null && pi.PropertyType == typeof(Cursor)) objValue = pi.Name;
		}
		public override void setTypeAndValue(object oValue)
		{
			setProperty(oValue);
		}
		public override bool IsCompatible(Type t)
		{
			return t == typeof(string) || typeof(Cursor).IsAssignableFrom(t);
		}
		public override bool IsMultipleValued()
		{
			return false;
		}
	}

	[Serializable]
	public class clsPropCursorDesc : clsPropertyDesc
	{
		public clsPropCursorDesc() : base(0, false, null)
		{
		}
		public clsPropCursorDesc(int index, bool bReadOnly, object defaultValue) : base(index, bReadOnly, defaultValue)
		{
		}
		protected override clsProperty CreateProperty(object defaultValue)
		{
			clsPropCursor p = new clsPropCursor();
			if (defaultValue != null) p.setProperty(defaultValue);
			return p;
		}
		/// <summary>The names of the standard cursors.</summary>
		public override object[] GetChoices()
		{
			System.Collections.ArrayList a = new System.Collections.ArrayList();
			foreach (PropertyInfo pi in typeof(Cursors).GetProperties(BindingFlags.Public | BindingFlags.Static))
			{
				if (pi.PropertyType == typeof(Cursor)) a.Add(pi.Name);
			}
			return a.ToArray();
		}
	}
	#endregion

	#region font
	/// <summary>Descriptor of a font property; the font is chosen in the font dialog.</summary>
	[Serializable]
	public class clsPropFontDesc : clsPropertyDesc
	{
		public clsPropFontDesc() : base(0, false, Control.DefaultFont)
		{
		}
		public clsPropFontDesc(int index, bool bReadOnly, object defaultValue)
			: base(index, bReadOnly, defaultValue == null ? Control.DefaultFont : defaultValue)
		{
		}
		public override bool HasEditor
		{
			get { return true; }
		}
		public override bool EditValue(IWin32Window owner)
		{
			using (FontDialog dlg = new FontDialog())
			{
				Font f = objProperty.getCoreValue() as Font;
				if (f != null) dlg.Font = f;
				if (dlg.ShowDialog(owner) == DialogResult.OK)
				{
					objProperty.setTypeAndValue(dlg.Font);
					return true;
				}
			}
			return false;
		}
	}
	#endregion
}
