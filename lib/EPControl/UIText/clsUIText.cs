// clsUIText: the user-interface texts in the current UI language. The translations live in the UI text
// database epUI.mdb (tables UILanguages, UICategories, UISubsets, UITexts, UITranslations, see db/epUI.sql);
// a text without a translation, or any text while no database is open, is given in its default language.
// It also fills and relabels forms (SetupMultiUI, SetUIText), makes the translation menu and serves the
// translation dialog (languages, categories, subsets, texts).
using System;
using System.Collections;
using System.Data.OleDb;
using System.Globalization;
using System.Windows.Forms;

namespace EPControl
{
	public class clsUIText
	{
		/// <summary>The language of the default texts (English, United States).</summary>
		private const int DEFAULT_LANGUAGE = 1033;

		/// <summary>While true, GetText gives default texts only (e.g. names used as help references).</summary>
		public static bool UseDefault = false;
		/// <summary>When false, changing the language does not raise OnUILanguageChange.</summary>
		public bool bEnableEvent = true;
		/// <summary>Raised when the UI language or the translations change.</summary>
		public event EventHandler OnUILanguageChange;

		private string sDBFile = null;
		private bool bReadOnly = true;
		private OleDbConnection cnMain = null;
		private Hashtable connections = new Hashtable();
		private int nNextConnect = 1;
		private int nLangID;
		/// <summary>Translations of the current language: text ID (uint) to text.</summary>
		private Hashtable texts = new Hashtable();
		/// <summary>The languages of the database: language ID to clsLanguage.</summary>
		private Hashtable languages = new Hashtable();
		private bool bCancelFill = false;

		public clsUIText()
		{
			nLangID = GetMachineUILangID();
		}

		#region database
		/// <summary>Opens the UI text database at path (read-only when bReadOnly) and loads the
		/// translations of the current language. A database already open is closed first.</summary>
		public void Open(string path, bool bReadOnly)
		{
			CloseMainDB();
			OleDbConnection cn = new OleDbConnection(makeConnectionString(path, bReadOnly));
			cn.Open();
			cnMain = cn;
			sDBFile = path;
			this.bReadOnly = bReadOnly;
			loadLanguages();
			loadTexts();
		}
		/// <summary>Closes the database and every connection handed out; texts are then defaults.</summary>
		public void CloseMainDB()
		{
			foreach(OleDbConnection cn in connections.Values)
			{
				cn.Close();
			}
			connections.Clear();
			if(cnMain != null)
			{
				cnMain.Close();
				cnMain = null;
			}
			sDBFile = null;
			bReadOnly = true;
			texts.Clear();
			languages.Clear();
		}
		/// <summary>True while the UI text database is open.</summary>
		public bool DBOK
		{
			get { return cnMain != null; }
		}
		/// <summary>True when texts can't be written (no database, or opened read-only).</summary>
		public bool ReadOnly
		{
			get { return cnMain == null || bReadOnly; }
		}
		/// <summary>Opens another connection to the database (for a reader that stays open while
		/// another one reads); the number returned is given to the Load... methods and CloseConnect.</summary>
		public int GetNewConnect()
		{
			if(sDBFile == null)
				throw new InvalidOperationException("The UI text database is not open.");
			OleDbConnection cn = new OleDbConnection(makeConnectionString(sDBFile, bReadOnly));
			cn.Open();
			int id = nNextConnect++;
			connections[id] = cn;
			return id;
		}
		public void CloseConnect(int cn)
		{
			OleDbConnection c = connections[cn] as OleDbConnection;
			if(c != null)
			{
				c.Close();
				connections.Remove(cn);
			}
		}
		private static string makeConnectionString(string path, bool bReadOnly)
		{
			string s = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path;
			if(bReadOnly)
				s += ";Mode=Read";
			return s;
		}
		private OleDbConnection getConnect(int cn)
		{
			OleDbConnection c = connections[cn] as OleDbConnection;
			if(c == null)
				throw new ArgumentException("Connection " + cn.ToString() + " is not open.");
			return c;
		}
		private static OleDbCommand makeCommand(OleDbConnection cn, string sql, params object[] values)
		{
			OleDbCommand cmd = new OleDbCommand(sql, cn);
			for(int i = 0; i < values.Length; i++)
			{
				OleDbParameter p = new OleDbParameter();
				p.ParameterName = "p" + i.ToString();
				if(values[i] is string)
					p.OleDbType = OleDbType.VarWChar;
				else
					p.OleDbType = OleDbType.Integer;
				p.Value = values[i];
				cmd.Parameters.Add(p);
			}
			return cmd;
		}
		private static int execute(OleDbConnection cn, string sql, params object[] values)
		{
			using(OleDbCommand cmd = makeCommand(cn, sql, values))
			{
				return cmd.ExecuteNonQuery();
			}
		}
		private static bool exists(OleDbConnection cn, string sql, params object[] values)
		{
			using(OleDbCommand cmd = makeCommand(cn, sql, values))
			{
				using(OleDbDataReader r = cmd.ExecuteReader())
				{
					return r.Read();
				}
			}
		}
		private void loadLanguages()
		{
			languages.Clear();
			using(OleDbCommand cmd = makeCommand(cnMain, "SELECT LangID, LangCode, LangName, LangImage FROM UILanguages"))
			{
				using(OleDbDataReader r = cmd.ExecuteReader())
				{
					while(r.Read())
					{
						clsLanguage lang = readLanguage(r);
						languages[lang.LangID] = lang;
					}
				}
			}
		}
		/// <summary>Reads the translations of the current language into memory.</summary>
		private void loadTexts()
		{
			texts.Clear();
			if(cnMain == null)
				return;
			using(OleDbCommand cmd = makeCommand(cnMain, "SELECT TextID, UIText FROM UITranslations WHERE LangID=?", nLangID))
			{
				using(OleDbDataReader r = cmd.ExecuteReader())
				{
					while(r.Read())
					{
						if(!r.IsDBNull(1))
							texts[(uint)r.GetInt32(0)] = r.GetString(1);
					}
				}
			}
		}
		#endregion

		#region languages
		/// <summary>The UI language of the machine (its Windows language ID).</summary>
		public int GetMachineUILangID()
		{
			return CultureInfo.CurrentUICulture.LCID;
		}
		/// <summary>The language of the default texts.</summary>
		public int DefLang
		{
			get { return DEFAULT_LANGUAGE; }
		}
		/// <summary>The current UI language. Setting it loads its translations and, when events are
		/// enabled, tells the listeners.</summary>
		public int CurrentLangID
		{
			get { return nLangID; }
			set
			{
				nLangID = value;
				loadTexts();
				if(bEnableEvent && OnUILanguageChange != null)
					OnUILanguageChange(this, EventArgs.Empty);
			}
		}
		public void SetLanguageID(int nLang)
		{
			CurrentLangID = nLang;
		}
		/// <summary>The language the UI texts support for nUILangID: itself when the database has it,
		/// else a language of the database with the same primary language, else the default language.
		/// 0 stands for the machine's UI language.</summary>
		public int GetUILangID(int nUILangID)
		{
			if(nUILangID == 0)
				nUILangID = GetMachineUILangID();
			if(nUILangID == DEFAULT_LANGUAGE || languages.ContainsKey(nUILangID))
				return nUILangID;
			int primary = nUILangID & 0x3FF;
			foreach(clsLanguage lang in languages.Values)
			{
				if((lang.LangID & 0x3FF) == primary)
					return lang.LangID;
			}
			return DEFAULT_LANGUAGE;
		}
		/// <summary>The code of the current language (e.g. "en"), as the database gives it or else
		/// the two-letter ISO name of the language.</summary>
		public string GetLangCode()
		{
			clsLanguage lang = languages[nLangID] as clsLanguage;
			if(lang != null && lang.LangCode != null && lang.LangCode.Trim().Length > 0)
				return lang.LangCode.Trim();
			try
			{
				return new CultureInfo(nLangID).TwoLetterISOLanguageName;
			}
			catch(ArgumentException)
			{
				return "en";
			}
		}
		/// <summary>Adds a language to the UI text database, or changes the code, name and image of
		/// the language with the same ID.</summary>
		public void SaveLanguage(clsLanguage lang)
		{
			if(cnMain == null)
				throw new InvalidOperationException("The UI text database is not open.");
			execute(cnMain, "DELETE FROM UILanguages WHERE LangID=?", lang.LangID);
			using(OleDbCommand cmd = makeCommand(cnMain, "INSERT INTO UILanguages (LangID, LangCode, LangName, LangImage) VALUES (?, ?, ?, ?)", lang.LangID, lang.LangCode == null ? "" : lang.LangCode, lang.LangName == null ? "" : lang.LangName))
			{
				OleDbParameter p = new OleDbParameter();
				p.ParameterName = "p3";
				p.OleDbType = OleDbType.Binary;
				p.Value = (lang.ImageBytes == null) ? (object)DBNull.Value : lang.ImageBytes;
				cmd.Parameters.Add(p);
				cmd.ExecuteNonQuery();
			}
			loadLanguages();
		}
		/// <summary>Removes a language and its translations from the UI text database.</summary>
		public void DeleteLanguage(int LangID)
		{
			if(cnMain == null)
				throw new InvalidOperationException("The UI text database is not open.");
			execute(cnMain, "DELETE FROM UITranslations WHERE LangID=?", LangID);
			execute(cnMain, "DELETE FROM UILanguages WHERE LangID=?", LangID);
			loadLanguages();
			if(LangID == nLangID)
				loadTexts();
		}
		/// <summary>Reloads the translations (they may have been edited) and tells the listeners.</summary>
		public void FireLanguageChange()
		{
			loadTexts();
			if(bEnableEvent && OnUILanguageChange != null)
				OnUILanguageChange(this, EventArgs.Empty);
		}
		#endregion

		#region texts
		/// <summary>The text at index of objMsg in the current UI language: its translation when the
		/// database has one, else its default text.</summary>
		public string GetText(IUIText objMsg, int index)
		{
			if(objMsg == null)
				return "";
			string sDefault;
			try
			{
				sDefault = objMsg.DefaultText((ushort)index);
			}
			catch(IndexOutOfRangeException)
			{
				sDefault = null;
			}
			if(sDefault == null)
				sDefault = "";
			if(UseDefault || texts.Count == 0)
				return sDefault;
			string s = texts[(uint)objMsg.TextID((ushort)index)] as string;
			if(s == null || s.Length == 0)
				return sDefault;
			return s;
		}
		/// <summary>Stores the text of TextID in language LangID (an empty text removes the translation).</summary>
		public void SaveText(int LangID, uint TextID, string sText)
		{
			if(cnMain == null)
				throw new InvalidOperationException("The UI text database is not open.");
			if(sText == null)
				sText = "";
			execute(cnMain, "DELETE FROM UITranslations WHERE TextID=? AND LangID=?", (int)TextID, LangID);
			if(sText.Length > 0)
				execute(cnMain, "INSERT INTO UITranslations (TextID, LangID, UIText) VALUES (?, ?, ?)", (int)TextID, LangID, sText);
			if(LangID == nLangID)
			{
				if(sText.Length > 0)
					texts[TextID] = sText;
				else
					texts.Remove(TextID);
			}
		}
		/// <summary>Writes the categories, subsets and default texts of the text sets into the
		/// database, so that they can be translated. With bUpdate, default texts that changed in the
		/// program are updated too. Nothing is written while the database is read-only.</summary>
		public void CheckDefaultText(IUIText[] at, bool bUpdate)
		{
			if(at == null || ReadOnly)
				return;
			for(int i = 0; i < at.Length; i++)
			{
				IUIText t = at[i];
				if(t == null)
					continue;
				if(!exists(cnMain, "SELECT CategoryID FROM UICategories WHERE CategoryID=?", (int)t.CategoryID))
					execute(cnMain, "INSERT INTO UICategories (CategoryID, CategoryName) VALUES (?, ?)", (int)t.CategoryID, t.CategoryName == null ? "" : t.CategoryName);
				if(!exists(cnMain, "SELECT SubsetID FROM UISubsets WHERE CategoryID=? AND SubsetID=?", (int)t.CategoryID, (int)t.SubsetID))
					execute(cnMain, "INSERT INTO UISubsets (CategoryID, SubsetID, SubsetName) VALUES (?, ?, ?)", (int)t.CategoryID, (int)t.SubsetID, t.SubsetName == null ? "" : t.SubsetName);
				else if(bUpdate)
					execute(cnMain, "UPDATE UISubsets SET SubsetName=? WHERE CategoryID=? AND SubsetID=?", t.SubsetName == null ? "" : t.SubsetName, (int)t.CategoryID, (int)t.SubsetID);
				int n = t.Count;
				for(ushort k = 0; k < n; k++)
				{
					string sDefault = t.DefaultText(k);
					// An index without a default text is a gap in the set, not a text.
					if(sDefault == null || sDefault.Length == 0)
						continue;
					int id = t.TextID(k);
					if(!exists(cnMain, "SELECT TextID FROM UITexts WHERE TextID=?", id))
						execute(cnMain, "INSERT INTO UITexts (TextID, CategoryID, SubsetID, DefaultText) VALUES (?, ?, ?, ?)", id, (int)t.CategoryID, (int)t.SubsetID, sDefault);
					else if(bUpdate)
						execute(cnMain, "UPDATE UITexts SET CategoryID=?, SubsetID=?, DefaultText=? WHERE TextID=?", (int)t.CategoryID, (int)t.SubsetID, sDefault, id);
				}
			}
		}
		/// <summary>Gives every text without a translation in LangID its default text as translation,
		/// showing each text in txtDefault meanwhile; SetCancel stops it.</summary>
		public void FillByCopy(int LangID, TextBox txtDefault)
		{
			if(cnMain == null)
				throw new InvalidOperationException("The UI text database is not open.");
			bCancelFill = false;
			ArrayList ids = new ArrayList();
			ArrayList defaults = new ArrayList();
			using(OleDbCommand cmd = makeCommand(cnMain, "SELECT TextID, DefaultText FROM UITexts WHERE TextID NOT IN (SELECT TextID FROM UITranslations WHERE LangID=?) ORDER BY TextID", LangID))
			{
				using(OleDbDataReader r = cmd.ExecuteReader())
				{
					while(r.Read())
					{
						if(r.IsDBNull(1))
							continue;
						ids.Add((uint)r.GetInt32(0));
						defaults.Add(r.GetString(1));
					}
				}
			}
			for(int i = 0; i < ids.Count && !bCancelFill; i++)
			{
				if(txtDefault != null)
					txtDefault.Text = (string)defaults[i];
				SaveText(LangID, (uint)ids[i], (string)defaults[i]);
				Application.DoEvents();
			}
			if(txtDefault != null)
				txtDefault.Text = "";
		}
		/// <summary>Stops a FillByCopy that is running.</summary>
		public void SetCancel()
		{
			bCancelFill = true;
		}
		#endregion

		#region reading for the translation dialog
		public OleDbDataReader LoadAllLanguages(int cn)
		{
			return makeCommand(getConnect(cn), "SELECT LangID, LangCode, LangName, LangImage FROM UILanguages ORDER BY LangName").ExecuteReader();
		}
		public OleDbDataReader LoadCat(int cn)
		{
			return makeCommand(getConnect(cn), "SELECT CategoryID, CategoryName FROM UICategories ORDER BY CategoryName").ExecuteReader();
		}
		public OleDbDataReader LoadSubset(ushort CategoryID, int cn)
		{
			return makeCommand(getConnect(cn), "SELECT SubsetID, SubsetName FROM UISubsets WHERE CategoryID=? ORDER BY SubsetName", (int)CategoryID).ExecuteReader();
		}
		/// <summary>Rows: text ID, default text.</summary>
		public OleDbDataReader LoadDefaultText(ushort CategoryID, ushort SubsetID, int cn)
		{
			return makeCommand(getConnect(cn), "SELECT TextID, DefaultText FROM UITexts WHERE CategoryID=? AND SubsetID=? ORDER BY TextID", (int)CategoryID, (int)SubsetID).ExecuteReader();
		}
		/// <summary>Rows: language ID, translated text.</summary>
		public OleDbDataReader LoadMultiText(uint TextID, int cn)
		{
			return makeCommand(getConnect(cn), "SELECT LangID, UIText FROM UITranslations WHERE TextID=?", (int)TextID).ExecuteReader();
		}
		/// <summary>A language from a row of LoadAllLanguages.</summary>
		public static clsLanguage readLanguage(OleDbDataReader r)
		{
			clsLanguage lang = new clsLanguage();
			lang.LangID = r.GetInt32(0);
			lang.LangCode = r.IsDBNull(1) ? "" : r.GetString(1);
			lang.LangName = r.IsDBNull(2) ? "" : r.GetString(2);
			if(!r.IsDBNull(3))
				lang.LoadImage((byte[])r.GetValue(3));
			return lang;
		}
		/// <summary>A category from a row of LoadCat.</summary>
		public static clsUICategory ReadCat(OleDbDataReader r)
		{
			return new clsUICategory((ushort)r.GetInt32(0), r.IsDBNull(1) ? "" : r.GetString(1));
		}
		/// <summary>A subset from a row of LoadSubset.</summary>
		public static clsSubset ReadSubset(OleDbDataReader r)
		{
			return new clsSubset((ushort)r.GetInt32(0), r.IsDBNull(1) ? "" : r.GetString(1));
		}
		#endregion

		#region forms and menus
		/// <summary>Collects the default texts of a form that implements IUIText: txtUI[0] is its
		/// caption and txtUI[n] the text of each control whose Tag is "n". Then the form's texts are
		/// set in the current UI language.</summary>
		public void SetupMultiUI(IUIText objUI, ref string[] txtUI)
		{
			Control frm = objUI as Control;
			if(frm == null)
				throw new ArgumentException("The text set is not a form.");
			ArrayList tagged = new ArrayList();
			int nMax = 0;
			collectTagged(frm, tagged);
			foreach(Control c in tagged)
			{
				int n = tagIndex(c);
				if(n > nMax)
					nMax = n;
			}
			string[] a = new string[nMax + 1];
			a[0] = frm.Text;
			foreach(Control c in tagged)
			{
				a[tagIndex(c)] = c.Text;
			}
			txtUI = a;
			objUI.SetUIText(frm, EventArgs.Empty);
		}
		/// <summary>Sets the text of every control of frm whose Tag is "n" (n at least 1) to text n of
		/// frm's text set in the current UI language.</summary>
		public void SetUIText(Control frm)
		{
			IUIText objUI = frm as IUIText;
			if(objUI == null || frm.IsDisposed)
				return;
			ArrayList tagged = new ArrayList();
			collectTagged(frm, tagged);
			foreach(Control c in tagged)
			{
				c.Text = GetText(objUI, tagIndex(c));
			}
		}
		private static void collectTagged(Control parent, ArrayList list)
		{
			foreach(Control c in parent.Controls)
			{
				if(tagIndex(c) > 0)
					list.Add(c);
				if(c.Controls.Count > 0 && !(c is IUIText))
					collectTagged(c, list);
			}
		}
		/// <summary>The text index in the Tag of c, or -1.</summary>
		private static int tagIndex(Control c)
		{
			string s = c.Tag as string;
			int n;
			if(s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) && n > 0)
				return n;
			return -1;
		}
		/// <summary>The right-click menu of a window with the item that opens the translation of objs.</summary>
		public ContextMenu CreateUIMenu(IUIText[] objs, IUIText caller)
		{
			ContextMenu menu = new ContextMenu();
			menu.MenuItems.Add(CreateUIMenuItem(objs, caller as Form));
			return menu;
		}
		/// <summary>The menu item that opens the translation of allmenus for frmCaller.</summary>
		public clsUIMenuitem CreateUIMenuItem(IUIText[] allmenus, Form frmCaller)
		{
			return new clsUIMenuitem(GetText(ep.objMenus, 3), allmenus, frmCaller);
		}
		#endregion
	}
}
