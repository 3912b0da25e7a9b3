// frmMain: the handlers the main window hands to the shared runtime and hooks to its
// menus and timers that the other files do not hold: database connections, screen saver, design
// bar, kiosk timer, map windows, UI language, performer references, minimize, unhandled errors.
namespace EP
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Net;
	using System.Reflection;
	using System.Text;
	using System.Windows.Forms;
	using EPControl;
	using WindowsUtility;

	partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// The key the project's connection passwords are stored with (clsPrjDB.SaveConnectionStrings).
		/// </summary>
		private const string KEY_DBPASS = "<encryption-key>";

		#region database connections
		/// <summary>
		/// Fills objConn from the project's connection with objConn.ConnectionID (clsAppGlobals
		/// .LoadConnectionString). In run mode the copy kept in the registry of this computer
		/// overrides the stored strings, as for GetDBConnections. False when there is no such
		/// connection.
		/// </summary>
		public bool LoadConnectionString(EPConnectionString objConn)
		{
			if (objConn == null || objPrj == null)
				return false;
			bool bFound = false;
			clsRec objRec = objPrj.GetConnectionString(objConn.ConnectionID);
			try
			{
				if (objRec.dr.Read())
				{
					ReadConnectionString(objRec, objConn);
					bFound = true;
				}
			}
			finally
			{
				objRec.Close();
			}
			if (bFound && clsAppGlobals.RunMode)
			{
				RegDataSource objSource = new RegDataSource(objConn);
				objSource.GetConnectionString();
			}
			return bFound;
		}

		/// <summary>
		/// Reads one connection from the rows of GetAllConnectionStrings/GetConnectionString. The
		/// reader must stand on the connection's first row: its name, type, default string and
		/// passwords; each row also carries one language's string and passwords. Rows are read
		/// until one of another connection comes: true means the reader stands on that row (read
		/// already), false that the rows are used up.
		/// </summary>
		public bool ReadConnectionString(clsRec rec, EPConnectionString conn)
		{
			System.Data.OleDb.OleDbDataReader dr = rec.dr;
			int nID = clsADODB.safeRecInt32(dr, 0);
			conn.ConnectionID = nID;
			conn.Name = clsADODB.safeRecString(dr, 1);
			conn.ServerType = clsADODB.safeRecInt32(dr, 2);
			conn.SetString(0, clsADODB.safeRecString(dr, 3));
			conn.SetUserPass(0, decryptPass(clsADODB.safeRecString(dr, 4)));
			conn.SetDBPass(0, decryptPass(clsADODB.safeRecString(dr, 5)));
			while (true)
			{
				if (!dr.IsDBNull(6))
				{
					int nLang = clsADODB.safeRecInt32(dr, 6);
					if (nLang != 0)
					{
						conn.SetString(nLang, clsADODB.safeRecString(dr, 7));
						conn.SetUserPass(nLang, decryptPass(clsADODB.safeRecString(dr, 8)));
						conn.SetDBPass(nLang, decryptPass(clsADODB.safeRecString(dr, 9)));
					}
				}
				if (!dr.Read())
					return false;
				if (clsADODB.safeRecInt32(dr, 0) != nID)
					return true;
			}
		}

		private static string decryptPass(string s)
		{
			if (s == null || s.Length == 0)
				return "";
			StringBuilder sb = new StringBuilder(60);
			WinUtil.DecryptString(KEY_DBPASS, s, sb);
			return sb.ToString();
		}

		/// <summary>
		/// The connection dialog for a performer's connection (clsAppGlobals.ShowDialogConnectionString).
		/// On OK the edited connection is copied into objConn, stored in the project (design mode)
		/// and in the registry copies of this computer, as the project explorer does.
		/// </summary>
		public bool ShowDialogConnectionString(Form frmOwner, EPConnectionString objConn)
		{
			if (objConn == null)
				return false;
			dlgDBConnection dlgData = new dlgDBConnection();
			dlgData.LoadData(objConn);
			bool bOK = false;
			if (clsAppGlobals.ShowModule(dlgData, frmOwner) == DialogResult.OK && dlgData.objRet != null)
			{
				EPConnectionString ret = dlgData.objRet;
				if (!clsAppGlobals.RunMode && objPrj != null)
				{
					objPrj.SaveConnectionStrings(ret);
				}
				RegDataSource rds = new RegDataSource(ret);
				rds.SaveConnectionString();
				RegDataSourceBackup rdsb = new RegDataSourceBackup(ret);
				rdsb.SaveConnectionString();
				if (ret != objConn)
				{
					copyConnection(ret, objConn);
				}
				bOK = true;
			}
			dlgData.Dispose();
			return bOK;
		}

		private static void copyConnection(EPConnectionString src, EPConnectionString dst)
		{
			dst.ConnectionID = src.ConnectionID;
			dst.Name = src.Name;
			dst.ServerType = src.ServerType;
			dst.AllowTop = src.AllowTop;
			dst.Delimeter = src.Delimeter;
			IEnumerator en = src.GetStrings();
			while (en.MoveNext())
			{
				DictionaryEntry de = (DictionaryEntry)en.Current;
				int id = (int)de.Key;
				dst.SetString(id, (string)de.Value);
				dst.SetUserPass(id, src.GetUserPass(id));
				dst.SetDBPass(id, src.GetDBPass(id));
			}
		}
		#endregion

		#region screen saver
		private bool bScreenSaver = false;
		/// <summary>
		/// A page becomes (bOn) or stops being the screen saver of the running application
		/// (clsAppGlobals.SetupScreenSaver): while it shows, the mouse pointer is hidden and the
		/// desktop is locked as for a kiosk.
		/// </summary>
		public void SetupScreenSaver(bool bOn)
		{
			if (bOn)
			{
				if (!bScreenSaver)
				{
					bScreenSaver = true;
					WinUtil.ShowCursor(false);
					WinUtil.Enterkiosk();
				}
			}
			else
			{
				ExitScreenSaver();
			}
		}

		/// <summary>
		/// The screen saver ends (clsAppGlobals.ExitScreenSaver): the pointer comes back, and the
		/// desktop is unlocked unless the application is a kiosk application.
		/// </summary>
		public void ExitScreenSaver()
		{
			if (!bScreenSaver)
				return;
			bScreenSaver = false;
			WinUtil.ShowCursor(true);
			if (objApp == null || objApp.AppType != enumAppTypes.Kiosk || !clsAppGlobals.RunMode)
			{
				WinUtil.Exitkiosk();
			}
		}
		#endregion

		#region design bar
		/// <summary>
		/// Brings the design bar back (clsAppGlobals.ShowMainDesignWindow), creating it when it
		/// was closed, as SetDesignMode does. Nothing happens in run mode.
		/// </summary>
		private bool showMainDesignWin(object sender)
		{
			if (clsAppGlobals.RunMode || bClosing)
				return false;
			if (objDesignMain == null || objDesignMain.IsDisposed)
			{
				objDesignMain = new frmDesignMain();
				objDesignMain.TopLevel = true;
				objDesignMain.Owner = this;
			}
			bDesignMainHidden = false;
			objDesignMain.Show();
			objDesignMain.SetSizes();
			objDesignMain.BringToFront();
			return true;
		}

		/// <summary>Minimize on the page menus: the whole application is minimized.</summary>
		private void onMinimizeApp(object sender, EventArgs e)
		{
			this.WindowState = FormWindowState.Minimized;
		}
		#endregion

		#region kiosk
		/// <summary>
		/// Every few seconds while a kiosk application runs: the desktop lock is put back in case
		/// the shell took it, and the current page is kept in front. The timer stops itself once
		/// the application is no longer a running kiosk.
		/// </summary>
		private void tmKiosk_Tick(object sender, EventArgs e)
		{
			if (bClosing || objApp == null || !clsAppGlobals.RunMode || objApp.AppType != enumAppTypes.Kiosk)
			{
				tmKiosk.Enabled = false;
				return;
			}
			WinUtil.Enterkiosk();
			EPForm page = objPageRing.GetCurPage();
			if (page != null && !page.IsDisposed && page.Visible)
			{
				page.BringToFront();
			}
			else if (this.Visible)
			{
				this.BringToFront();
			}
		}
		#endregion

		#region page maps
		/// <summary>
		/// A page map window closed: its slot in pageMaps is freed (ShowPageMap reuses empty slots).
		/// </summary>
		private void map_Closed(object sender, EventArgs e)
		{
			if (pageMaps == null)
				return;
			for (int i = 0; i < pageMaps.Length; i++)
			{
				if (pageMaps[i] == sender)
				{
					pageMaps[i] = null;
				}
			}
		}
		#endregion

		#region UI language
		/// <summary>
		/// UI Language when the licence fixes the language (nLang not 0): the licence's language is
		/// put back in force and the user is told it cannot be chosen.
		/// </summary>
		private void menuSubItem_Click(object sender, EventArgs e)
		{
			if (nLang == 0)
			{
				UISelLanguage(sender, e);
				return;
			}
			objUIText.SetLanguageID(nLang);
			if (objApp != null)
			{
				objApp.nUILangID = nLang;
			}
			clsAppGlobals.MsgBox(this, "The user interface language is set by the licence of this copy.", "UI Language");
		}
		#endregion

		#region performer references
		/// <summary>
		/// Writes the performer reference pages that Help and F1 open (ref\&lt;language&gt;\&lt;type
		/// name&gt;.html beside the program): one page per performer type of the loaded assemblies
		/// (and the application and page), listing its properties, methods and events with their
		/// descriptions, and the index page PerformerRef.html. Type names are read in the default
		/// texts, as F1 does to find the page.
		/// </summary>
		private void createPerformerReference(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			int nCount = 0;
			string sFolder = Path.Combine(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "ref"), objUIText.GetLangCode());
			try
			{
				Directory.CreateDirectory(sFolder);
				ArrayList types = new ArrayList();
				types.Add(typeof(clsApp));
				types.Add(typeof(EPForm));
				Assembly[] ab = AppDomain.CurrentDomain.GetAssemblies();
				for (int i = 0; i < ab.Length; i++)
				{
					Type[] tps;
					try
					{
						tps = ab[i].GetExportedTypes();
					}
					catch
					{
						continue;
					}
					for (int j = 0; j < tps.Length; j++)
					{
						Type t = tps[j];
						if (t.IsClass && !t.IsAbstract && typeof(IPerformer).IsAssignableFrom(t)
							&& t.GetConstructor(Type.EmptyTypes) != null && !types.Contains(t))
						{
							types.Add(t);
						}
					}
				}
				SortedList index = new SortedList();
				for (int i = 0; i < types.Count; i++)
				{
					IPerformer p = null;
					try
					{
						p = Activator.CreateInstance((Type)types[i]) as IPerformer;
					}
					catch
					{
					}
					if (p == null)
						continue;
					string sName;
					clsUIText.UseDefault = true;
					try
					{
						sName = p.StaticTypeName;
					}
					finally
					{
						clsUIText.UseDefault = false;
					}
					if (sName == null || sName.Length == 0 || index.ContainsKey(sName))
						continue;
					string sFile = sName;
					foreach (char c in Path.GetInvalidFileNameChars())
						sFile = sFile.Replace(c, '_');
					File.WriteAllText(Path.Combine(sFolder, sFile + ".html"), performerReference(p, sName), Encoding.UTF8);
					index.Add(sName, sFile);
					nCount++;
					Control ctrl = p as Control;
					if (ctrl != null)
						ctrl.Dispose();
				}
				StringBuilder sb = new StringBuilder();
				sb.Append("<html><head><meta charset=\"utf-8\"><title>Performer references</title></head><body>\r\n");
				sb.Append("<h1>Performer references</h1>\r\n<ul>\r\n");
				foreach (DictionaryEntry de in index)
				{
					sb.Append("<li><a href=\"" + WebUtility.HtmlEncode(Uri.EscapeDataString((string)de.Value)) + ".html\">"
						+ WebUtility.HtmlEncode((string)de.Key) + "</a></li>\r\n");
				}
				sb.Append("</ul>\r\n</body></html>\r\n");
				File.WriteAllText(Path.Combine(sFolder, "PerformerRef.html"), sb.ToString(), Encoding.UTF8);
				this.Cursor = Cursors.Default;
				clsAppGlobals.MsgBox(this, nCount.ToString() + " performer references written to " + sFolder, "Create performer references");
			}
			catch (Exception ex)
			{
				this.Cursor = Cursors.Default;
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		private static string performerReference(IPerformer p, string sName)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(sName) + "</title></head><body>\r\n");
			sb.Append("<h1>" + WebUtility.HtmlEncode(sName) + "</h1>\r\n");
			sb.Append("<p>" + WebUtility.HtmlEncode(p.StaticDescription) + "</p>\r\n");
			sb.Append("<h2>Properties</h2>\r\n<table border=\"1\">\r\n");
			for (int i = 0; i < p.Count; i++)
			{
				sb.Append("<tr><td>" + WebUtility.HtmlEncode(p.GetPropertyName(i)) + "</td><td>"
					+ WebUtility.HtmlEncode(p.GetPropertyDesc(i)) + "</td></tr>\r\n");
			}
			sb.Append("</table>\r\n<h2>Methods</h2>\r\n<table border=\"1\">\r\n");
			for (int i = 0; i < p.getMethodCount(); i++)
			{
				clsMethod m = p.getMethod(i);
				if (m == null)
					continue;
				string sParams = "";
				for (int k = 0; k < m.ParamCount; k++)
				{
					if (k > 0)
						sParams += ", ";
					sParams += m.GetParameterName(k);
				}
				sb.Append("<tr><td>" + WebUtility.HtmlEncode(m.MethodName + "(" + sParams + ")") + "</td><td>"
					+ WebUtility.HtmlEncode(m.MethodDesc) + "</td></tr>\r\n");
			}
			sb.Append("</table>\r\n<h2>Events</h2>\r\n<table border=\"1\">\r\n");
			for (int i = 0; i < p.getEventCount(); i++)
			{
				IEvent ev = p.getEventByIndex(i);
				if (ev == null)
					continue;
				sb.Append("<tr><td>" + WebUtility.HtmlEncode(p.getEventNameByID(ev.ID)) + "</td><td>"
					+ WebUtility.HtmlEncode(p.getEventDescByID(ev.ID)) + "</td></tr>\r\n");
			}
			sb.Append("</table>\r\n</body></html>\r\n");
			return sb.ToString();
		}
		#endregion

		#region unhandled errors
		/// <summary>
		/// Any exception no handler caught, on any thread, is logged like a start-up error.
		/// </summary>
		private static void currentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			string sErr = "\r\n***********************************\r\n";
			Exception ex = e.ExceptionObject as Exception;
			if (ex != null)
			{
				sErr += ex.Message + "\r\n" + ex.StackTrace;
			}
			else if (e.ExceptionObject != null)
			{
				sErr += e.ExceptionObject.ToString();
			}
			logError(sErr, null);
		}
		#endregion
	}
}
