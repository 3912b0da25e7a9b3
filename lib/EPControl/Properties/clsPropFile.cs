// File properties: a file name (one a language: MultiLangString, or a plain text), a list of files
// (clsFileList), and the client settings of a performer (values each client machine keeps, whose
// files are distributed with the application). Stored file names may be relative to the
// application's folder or point into a folder the application was in before; GetFilePath finds
// the file.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EPControl
{
	/// <summary>A file property: the value is a file name, or one a language (MultiLangString).</summary>
	[Serializable]
	public class clsPropFile : clsProperty
	{
		private static bool bSavingPage = false;
		private static string[] previousFolders = null;

		public clsPropFile()
		{
			objValue = "";
			tpValue = typeof(string);
		}
		public clsPropFile(object value) : this()
		{
			if (value != null) setTypeAndValue(value);
		}

		/// <summary>Set while a page is written: file names in the application's folder are then stored relative to it.</summary>
		public static bool bSaving
		{
			get { return bSavingPage; }
			set { bSavingPage = value; }
		}
		/// <summary>Folders the application's files were in before (from the project).</summary>
		public static string[] PreviousFolders
		{
			get { return previousFolders; }
			set { previousFolders = value; }
		}

		/// <summary>
		/// The full path of a stored file name: a relative name is looked for in the application's
		/// folder, then in the previous folders (by relative name, then by file name); a name that
		/// is found nowhere comes back as its path in the application's folder (or as it is when
		/// rooted). Windows separators are turned into this system's.
		/// </summary>
		public static string GetFilePath(string s)
		{
			if (s == null) return "";
			s = s.Trim();
			if (s.Length == 0) return "";
			if (Path.DirectorySeparatorChar != '\\') s = s.Replace('\\', Path.DirectorySeparatorChar);
			bool bRooted = Path.IsPathRooted(s);
			if (bRooted && File.Exists(s)) return s;
			string sApp = clsAppGlobals.sAppFolder;
			if (!bRooted && !string.IsNullOrEmpty(sApp))
			{
				string f = Path.Combine(sApp, s);
				if (File.Exists(f)) return f;
			}
			string sName = Path.GetFileName(s);
			if (previousFolders != null)
			{
				foreach (string d0 in previousFolders)
				{
					if (string.IsNullOrEmpty(d0)) continue;
					string d = Path.DirectorySeparatorChar != '\\' ? d0.Replace('\\', Path.DirectorySeparatorChar) : d0;
					if (!bRooted)
					{
						string f = Path.Combine(d, s);
						if (File.Exists(f)) return f;
					}
					if (sName.Length > 0)
					{
						string f = Path.Combine(d, sName);
						if (File.Exists(f)) return f;
					}
				}
			}
			if (bRooted && !string.IsNullOrEmpty(sApp) && sName.Length > 0)
			{
				// A rooted name from another machine: the file may have come along into the application's folder.
				string f = Path.Combine(sApp, sName);
				if (File.Exists(f)) return f;
			}
			if (!bRooted && !string.IsNullOrEmpty(sApp)) return Path.Combine(sApp, s);
			return s;
		}
		/// <summary>The name to store for a file: relative when it lies in the application's folder.</summary>
		public static string GetStoredPath(string s)
		{
			if (string.IsNullOrEmpty(s)) return s == null ? "" : s;
			string sApp = clsAppGlobals.sAppFolder;
			if (string.IsNullOrEmpty(sApp) || !Path.IsPathRooted(s)) return s;
			string full = Path.GetFullPath(s);
			string app = Path.GetFullPath(sApp).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (full.StartsWith(app, StringComparison.OrdinalIgnoreCase)) return full.Substring(app.Length);
			return s;
		}

		[OnSerializing]
		private void OnSerializingFile(StreamingContext context)
		{
			if (!bSavingPage) return;
			string s = objValue as string;
			if (s != null)
			{
				objValue = GetStoredPath(s);
				return;
			}
			MultiLangString m = objValue as MultiLangString;
			if (m != null && m.Strings != null)
			{
				ListDictionary l = new ListDictionary();
				foreach (DictionaryEntry de in m.Strings)
					l.Add(de.Key, de.Value is string ? GetStoredPath((string)de.Value) : de.Value);
				objValue = new MultiLangString(l);
			}
		}

		/// <summary>The file names, one a language (a plain name is given under language 0).</summary>
		public MultiLangString GetFiles()
		{
			MultiLangString m = objValue as MultiLangString;
			if (m != null) return m;
			ListDictionary l = new ListDictionary();
			l.Add(0, objValue == null ? "" : ToString(objValue));
			return new MultiLangString(l);
		}
		/// <summary>Stores new file names (a plain name stays plain when one name is given).</summary>
		public void SetFiles(MultiLangString strs)
		{
			if (strs == null) return;
			if (!(objValue is MultiLangString) && strs.Strings != null && strs.Strings.Count == 1)
			{
				foreach (DictionaryEntry de in strs.Strings)
				{
					objValue = ToString(de.Value);
				}
				return;
			}
			objValue = strs;
		}
		/// <summary>The full path of the file (see GetFilePath).</summary>
		public override object getCoreValue()
		{
			string s = objValue as string;
			if (s != null) return s;
			return objValue;
		}
		public override bool IsCompatible(Type t)
		{
			return t == typeof(string) || t == typeof(MultiLangString);
		}
		public override void setProperty(object oValue)
		{
			if (oValue is MultiLangString) objValue = oValue;
			else objValue = oValue == null ? "" : ToString(oValue);
		}
		public override void setTypeAndValue(object oValue)
		{
			setProperty(oValue);
		}
		public override bool IsMultipleValued()
		{
			return false;
		}
	}

	/// <summary>Descriptor of a file property; the file is chosen in the open-file dialog.</summary>
	[Serializable]
	public class clsPropFileDesc : clsPropertyDesc
	{
		/// <summary>The filter of the open-file dialog.</summary>
		public string sFilter = "";

		public clsPropFileDesc(int index, bool bReadOnly, object defaultValue) : base(index, bReadOnly, defaultValue)
		{
		}
		public clsPropFileDesc(int index, bool bReadOnly, object defaultValue, string filter) : base(index, bReadOnly, defaultValue)
		{
			sFilter = filter == null ? "" : filter;
		}
		protected override clsProperty CreateProperty(object defaultValue)
		{
			return new clsPropFile(defaultValue);
		}
		public override bool HasEditor
		{
			get { return true; }
		}
		public override bool EditValue(IWin32Window owner)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				if (sFilter.Length > 0) dlg.Filter = sFilter;
				string s = clsPropFile.GetFilePath(clsProperty.ToString(objProperty.getCoreValue()));
				if (s.Length > 0)
				{
					try
					{
						dlg.InitialDirectory = Path.GetDirectoryName(s);
						dlg.FileName = Path.GetFileName(s);
					}
					catch
					{
					}
				}
				if (dlg.ShowDialog(owner) == DialogResult.OK)
				{
					objProperty.setProperty(dlg.FileName);
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>A list of files (clsFileList).</summary>
	[Serializable]
	public class clsPropFileList : clsProperty
	{
		public clsPropFileList()
		{
			objValue = new clsFileList();
			tpValue = typeof(clsFileList);
		}
		/// <summary>The file list a value holds; an empty list for anything else.</summary>
		public static clsFileList ToFileList(object p1)
		{
			clsFileList l = p1 as clsFileList;
			return l != null ? l : new clsFileList();
		}
		public override bool IsMultipleValued()
		{
			return false;
		}
	}

	[Serializable]
	public class clsPropFileListDesc : clsPropertyDesc
	{
		public clsPropFileListDesc(int index, bool bReadOnly, object defaultValue) : base(index, bReadOnly, defaultValue)
		{
		}
		protected override clsProperty CreateProperty(object defaultValue)
		{
			clsPropFileList p = new clsPropFileList();
			if (defaultValue is clsFileList) p.setTypeAndValue(defaultValue);
			return p;
		}
	}

	/// <summary>
	/// The client settings of a performer: named values (a file name, a path, a text) that each
	/// client machine keeps for itself. The project stores the descriptor under ID (its AppData
	/// record); LoadSettings/SaveSettings read and write the values this machine keeps, in the
	/// registry (Software\EP\&lt;application&gt;\ClientSettings\&lt;ID&gt;). Its files are distributed
	/// with the application.
	/// </summary>
	[Serializable]
	public class PropClientSettingsDesc : clsPropertyDesc, IFileDistribute
	{
		/// <summary>The ID of the record the project keeps it in (above 100; 0 while not stored).</summary>
		public int ID = 0;
		/// <summary>The performer and property the settings belong to.</summary>
		public clsPerformerProp objID = new clsPerformerProp();

		public PropClientSettingsDesc(int index, bool bReadOnly, object defaultValue) : base(index, bReadOnly, defaultValue)
		{
			objID.PropertyID = index;
		}
		protected override clsProperty CreateProperty(object defaultValue)
		{
			ListDictionary l = new ListDictionary();
			IDictionary d = defaultValue as IDictionary;
			if (d != null)
			{
				foreach (DictionaryEntry de in d) l.Add(de.Key, de.Value);
			}
			return new clsProperty(l);
		}
		/// <summary>The named values.</summary>
		public ListDictionary Settings
		{
			get
			{
				ListDictionary l = objProperty == null ? null : objProperty.getCoreValue() as ListDictionary;
				if (l == null)
				{
					l = new ListDictionary();
					if (objProperty == null) objProperty = new clsProperty(l);
					else objProperty.setTypeAndValue(l);
				}
				return l;
			}
		}

		private string RegKey
		{
			get
			{
				string sApp = clsAppGlobals.sAppName;
				if (string.IsNullOrEmpty(sApp)) sApp = "Application";
				return "Software\\EP\\" + sApp + "\\ClientSettings\\" + ID.ToString();
			}
		}
		/// <summary>Takes the values this client machine keeps over the stored ones.</summary>
		public void LoadSettings()
		{
			if (ID <= 0) return;
			RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKey);
			if (key == null) return;
			try
			{
				ListDictionary l = Settings;
				foreach (string sName in key.GetValueNames())
				{
					l[sName] = key.GetValue(sName);
				}
			}
			finally
			{
				key.Close();
			}
		}
		/// <summary>Writes the values as this client machine's own.</summary>
		public void SaveSettings()
		{
			if (ID <= 0) return;
			RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey);
			try
			{
				foreach (DictionaryEntry de in Settings)
				{
					if (de.Value != null) key.SetValue(clsProperty.ToString(de.Key), clsProperty.ToString(de.Value));
				}
			}
			finally
			{
				key.Close();
			}
		}
		/// <summary>
		/// Binds the settings to property Index of owner and has the project keep them (the
		/// program's OnSaveClientSettings), so changed values stay with the owner.
		/// </summary>
		public void Preserve(IPerformer owner, int Index)
		{
			if (owner != null)
			{
				int nPageID = owner.ParentID, nCtrlID = owner.ID;
				if (clsAppGlobals.ParsePerformerID != null)
				{
					try { clsAppGlobals.ParsePerformerID(owner, out nPageID, out nCtrlID); }
					catch { }
				}
				objID.PageID = nPageID;
				objID.PerformerID = nCtrlID;
				if (objProperty != null) objProperty.owner = owner;
			}
			objID.PropertyID = Index;
			nIndex = Index;
			if (clsAppGlobals.OnSaveClientSettings != null) clsAppGlobals.OnSaveClientSettings(this);
		}

		#region IFileDistribute
		/// <summary>The values that name an existing file.</summary>
		public ListDictionary GetFiles()
		{
			ListDictionary l = new ListDictionary();
			foreach (DictionaryEntry de in Settings)
			{
				string s = de.Value as string;
				if (!string.IsNullOrEmpty(s) && File.Exists(clsPropFile.GetFilePath(s))) l.Add(de.Key, s);
			}
			return l.Count > 0 ? l : null;
		}
		/// <summary>Stores the new name of a distributed file.</summary>
		public void SetFile(DictionaryEntry entry, string sFolder1)
		{
			Settings[entry.Key] = entry.Value;
		}
		public object FileOwner()
		{
			return objProperty == null ? null : objProperty.owner;
		}
		#endregion
	}
}
