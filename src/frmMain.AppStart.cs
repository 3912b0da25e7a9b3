/*
 * Starts the application by choosing a project file, creating it if needed, and opening it in
 * design or run mode. StartEPApp tries the stored path, then a most-recently-used list, then a
 * file dialog. It retries until a file opens or the user stops, using CreatePrj to copy a template
 * and OpenApp to load the project. OpenApp installs callbacks into the shared static
 * clsAppGlobals, loads UI text and opens the project; after a successful load it publishes project
 * delegates. clsAppGlobals.RunMode is the shared switch, set by arguments, read-only files,
 * canDesign and detection of another designer window. The remaining methods are event handlers
 * that refresh the explorer and page maps, build actions from method menus and route designer
 * keys.
 */
namespace EP {
	using System;
	using System.Windows.Forms;
	using System.Data;
	using System.Threading;
	using System.IO;
	using System.Data.OleDb;
	using Microsoft.Win32;
	using System.Diagnostics;
	using WindowsUtility;
	using System.ComponentModel;
	using EPControl;
	partial class frmMain : System.Windows.Forms.Form {
		/// <summary>
		/// Returns true only when the file exists, the project opens and loadPrj(1) succeeds.
		/// RunMode starts from bRun but can be forced true by a read-only file or by canDesign
		/// failing. Failures are shown in message boxes rather than thrown.
		/// </summary>
		private bool OpenApp(string sFile, bool bRun, bool bNew) {
			bool o = false;
			clsAppGlobals.RunMode = bRun;
			string msg;
			try {
				// Callbacks are installed before any file check, so code reached through
				// clsAppGlobals while the project opens finds its handlers in place.
				SetupEPControlInterface();
				FileInfo f = new FileInfo(sFile);
				if (f.Exists) {
					// A read-only project file is opened as run-only whatever bRun asks for.
					if ((f.Attributes & FileAttributes.ReadOnly) != 0) {
						clsAppGlobals.RunMode = true;
						clsAppGlobals.bRunOnly = true;
					}
					o = true;
				} else {
					msg = objUIText.GetText(clsUIep.objMainMsg,1);
					msg += sFile;
					clsAppGlobals.MsgBox(null,msg,objUIText.GetText(clsUIep.objMainMsg,2));
				}
			} catch(Exception e) {
				// The exception path leaves o false, so the whole open sequence below is skipped.
				msg = objUIText.GetText(clsUIep.objMainMsg,3);
				msg += sFile;
				msg += ". ";
				msg += e.Message;
				msg += ". \r\n";
				msg += e.StackTrace;
				clsAppGlobals.MsgBox(null,msg,objUIText.GetText(clsUIep.objMainMsg,2));
			}
			if(o) {
				//load UI text based on the Language specified by the project file .EP
				objUIText.CloseMainDB();
				openUIdb(false);
				if(nLang != 0) {
					objUIText.SetLanguageID(nLang);
				}
				//
				if(objPrj == null)
					objPrj = new clsPrjDB();
				initProject(sFile);
				//
				clsAppGlobals.NotifyAppStarting();
				// Open reports failure text through msg, which the else branch shows.
				o = objPrj.Open(sFile, out msg);
				if(o) {
					if(!clsAppGlobals.RunMode) {
						// A design request without design capability falls back to run mode
						// instead of failing.
						if(!canDesign()) {
							clsAppGlobals.RunMode = true;
						}
					}
					if(nLang != 0) {
						objApp.nUILangID = nLang;
					}
					// GetUILangID turns the requested ID into the one the UI text table will
					// actually use.
					objApp.nUILangID = objUIText.GetUILangID(objApp.nUILangID);
					if(!clsAppGlobals.RunMode) {
						// bNew only matters in design mode, so a new project opened for running
						// gets no base content.
						if(bNew) {
							objPrj.CreateBasePrj(objWin);
						}
						// The .ezp extension is associated with this executable every time a
						// project is opened for design.
						WinUtil.FileAssociate(".ezp","Limnor file",Application.ExecutablePath,"Limnor");
					}
				}
				else
					clsAppGlobals.MsgBox(null,msg, objUIText.GetText(clsUIep.objMainMsg,2));
			}
			// Defaults are loaded before loadPrj and are later published as
			// clsAppGlobals.DefaultsProvider.
			if(o) {
				DefaultObject = new PerformerDefaults();
				DefaultObject.LoadData();
				o=objPrj.loadPrj(1);
			}
			// In design mode the MRU entry is recorded with the outcome o, even when opening
			// failed.
			if(!clsAppGlobals.RunMode) {
				clsMRU.SetMRU(sFile,o);
				objRecentPages = new clsRecentPages();
			}
			// These delegates let code outside the form reach the open project. They are assigned
			// only after a successful load, so a failed open leaves any earlier ones in place.
			if(o) {
				clsPropFile.PreviousFolders=objPrj.GetPreviousFolders();
				clsAppGlobals.SetExitCode((string)objApp[4].objProperty.getValue());
				clsAppGlobals.GetActionTaskID = new fnDBgetActionTaskname(objPrj.GetTaskActionName);
				clsAppGlobals.GetPageNameByInstanceID = new fnGetnameByID(objPrj.GetPageNameByInstanceID);
				clsAppGlobals.OnGetLanuagesInUse = new fnGetLanuagesInUse(objPrj.getLanuagesInUse);
				clsPropLanguageDesc.languageSels = objPrj.getLanuagesInUse();
				clsAppGlobals.FillTaskByID = new fnFillTask(objPrj.LoadRootTask);
				clsAppGlobals.WriteTrace = new fnSingString(objApp.WriteTrace);
				clsAppGlobals.OnLoadEventHandler= new fnLoadEventHandler(LoadEventHandler);
				clsAppGlobals.OnSaveClientSettings = new fnSaveClientSetting(objPrj.SaveClientSetting);
				clsAppGlobals.DefaultsProvider = DefaultObject;
				if(!clsAppGlobals.RunMode) {
					LoadTypes();
				}
			}
			return o;
		}

		/// <summary>
		/// While a library item is being edited, handlers come from it instead of from the project.
		/// </summary>
		public clsTask LoadEventHandler(bool IsAction, int ID) {
			if(objLibItem != null) {
				return objLibItem.GetTask(ID, IsAction);
			}
			return objPrj.LoadEventHandler(IsAction, ID);
		}
		/// <summary>
		/// Returns false in every case; a disposed explorer is dropped from the field so it is
		/// never called.
		/// </summary>
		public bool OnPerformerNameChange(object sender) {
			IPerformer p = sender as IPerformer;
			if(p != null) {
				if(prjExplorer != null) {
					if(prjExplorer.IsDisposed) {
						prjExplorer = null;
					}
				}
				if(prjExplorer != null) {
					prjExplorer.MakeNameChange(p);
				}
			}
			return false;
		}
		/// <summary>
		/// A ParentID of -1 marks a page itself, so its own ID becomes pageID and nPerformerID 0
		/// means the whole page. For example, page 7 gives (7, 0), and control 12 on page 7 gives
		/// (7, 12).
		/// </summary>
		public bool OnSelectHandler(IPerformer sender, IEvent e) {
			int pageID = sender.ParentID;
			int nPerformerID = sender.ID;

			if(pageID == -1) {
				pageID = nPerformerID;
				nPerformerID = 0;//entire page selected
			}
			if(prjExplorer != null) {
				if(prjExplorer.IsDisposed) {
					prjExplorer = null;
				}
			}
			if(prjExplorer != null)
				prjExplorer.UpdateEvent(pageID, nPerformerID, e);
			// Page ID 0 is the application level, whose map is objMap. Otherwise only the first
			// page map with a matching MapPageID is reloaded.
			if(pageID == 0) {
				if(objMap != null)
					objMap.Reload();
			} else {
				if(pageMaps != null) {
					for(int i = 0; i < pageMaps.Length; i++) {
						if(pageMaps[i] != null) {
							if(pageMaps[i].MapPageID == pageID) {
								pageMaps[i].Reload();
								break;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Keeps the page ring's current page in step with the page being shown. Nothing changes
		/// when the ring has no current page, and the method always returns true.
		/// </summary>
		protected bool OnPageShow(object sender) {
			EPForm frm = sender as EPForm;
			if(frm != null) {
				EPForm ef = objPageRing.GetCurPage();
				if(ef != null) {
					if(ef.ID != frm.ID) {
						objPageRing.SetCurPage(frm.ID);
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Before a child is deleted, each of its description objects that is a
		/// PropClientSettingsDesc with an ID above 100 has its stored data removed from the
		/// project. IDs of 100 or less are left alone.
		/// </summary>
		protected void BeforeDeleteChild(EPForm frm, IPerformer item) {
			if(item != null) {
				PropClientSettingsDesc pd;
				int n = item.Count;
				int m;
				for(int p = 0; p < n; p++) {
					pd = item.GetDescObject(p) as PropClientSettingsDesc;
					if(pd != null) {
						m = pd.ID;
						if(m > 100) {
							objPrj.DeleteAppDate(m);
						}
					}
				}
			}
		}
		/// <summary>
		/// Runs the menu handler directly and returns whatever it left in item.objAct. That is null
		/// when the user cancelled or the name was rejected.
		/// </summary>
		public clsAction CreateAction(clsMethodMenuItem item) {
			OnCreateAction(item, null);
			return item.objAct;
		}
		protected void OnCreateAction(object sender, System.EventArgs e) {
			try {
				clsMethodMenuItem item = (clsMethodMenuItem)sender;
				// Cleared first so that every early return leaves null for CreateAction.
				item.objAct = null;
				clsAction act = new clsAction();
				// The proposed name is the owner's instance name, or "Application" for the app
				// object, plus the method name; for example "Form1.Show".
				if(item.p is clsApp) {
					act.sName = "Application." + item.p.getMethod(item.method.Index).MethodName;
				}
				else {
					act.sName = item.p.InstanceName + "." + item.p.getMethod(item.method.Index).MethodName;
				}
				if(dlgInputBox.GetUserInput(item.frmCaller, clsAppGlobals.objUIText.GetText(clsUIep.objMainMsg, 24), null, true, false, ref act.sName, false)) {
					// ID 0 marks the action as unsaved; SaveAction or the library branch below
					// supplies the real ID.
					ParsePerformerID(item.p, out act.nPageID, out act.nPerformerID);
					act.nID = 0;
					act.nMethodID = item.method.Index;
					if(item.objLib == null) {
						if(!objPrj.CheckNewActionName(act)) {
							clsAppGlobals.MsgBox(null, clsAppGlobals.objUIText.GetText(ep.objMenus, 13), clsAppGlobals.objUIText.GetText(ep.objMenus, 14));
							return;
						}
					} else {
						if(!item.objLib.CheckNewActionName(act)) {
							clsAppGlobals.MsgBox(null, clsAppGlobals.objUIText.GetText(ep.objMenus, 13), clsAppGlobals.objUIText.GetText(ep.objMenus, 14));
							return;
						}
					}
					//
					string sFromText = "";
					// sFromText labels the action's source for the parameter dialog. It is the
					// application when both IDs are 0, a page when only the performer ID is 0, and
					// otherwise the performer name.
					if(act.nPageID == 0 && act.nPerformerID == 0) {
						sFromText = "Application";
					} else if(act.nPerformerID == 0) {
						sFromText = "Page - ";
						sFromText += item.p.InstanceName;
					} else {
						sFromText = item.p.InstanceName;
					}
					DialogResult dr;
					string sMethodName = item.method.MethodName;
					if(item.method.ParamCount > 0) {
						clsMethodParams dlg = new clsMethodParams();
						dlg.setMethod(item.method);
						dlg.HookAction(act);
						// The performer gets the first chance to fill in parameters. OK keeps act,
						// Cancel or Abort drops the action, and any other result falls back to the
						// generic parameter dialog.
						dr = item.p.SetActionParameters(item.method, act);
						if(dr != DialogResult.OK) {
							if(dr == DialogResult.Cancel || dr == DialogResult.Abort)
								return;
							//
							frmActData frm = new frmActData();
							frm.objLib = item.objLib;
							if(frm.Start(dlg, null, sFromText, sMethodName, null) == DialogResult.OK) { //must select parameter
								// The dialog returns its own action object, which replaces act;
								// declining the dialog sets act to null so nothing is saved.
								act = frm.objAct;
							} else {
								act = null;
							}
						}
					}
					if(act != null) {
						// sFromText is reused here as the confirmation message.
						sFromText = clsAppGlobals.objUIText.GetText(clsUIep.objMainMsg, 25) + "\r\n" + act.sName;
						if(item.objLib == null) {
							// Project actions are saved to the project and added to the open tasks
							// window's group. Library actions take a new ID from the library file
							// instead.
							objPrj.SaveAction(act);
							if(objTasks != null) {
								if(!objTasks.IsDisposed) {
									objTasks.AddActionToGroup(act.nID);
								}
							}
						} else {
							act.nID = LibDist.GetNewActionID(item.objLib.dbFile);
							item.objLib.AddAction(act);
						}
						EPControl.frmMsg.ShowMsg(sFromText);
						item.objAct = act;
					}
				}
			} catch(Exception ex) {
				clsAppGlobals.NotifyException(this, ex);
			}
		}
		/// <summary>
		/// After the user picks handlers for an event, the same refresh as OnSelectHandler runs so
		/// the explorer and page maps show the change.
		/// </summary>
		protected void OnAssignActions(object sender, System.EventArgs e) {
			try {
				clsEventMenuItem item = (clsEventMenuItem)sender;
				if(SelectEventHandler(item.p, item.e)) {
					OnSelectHandler(item.p, item.e);
					EPControl.frmMsg.ShowMsg(clsAppGlobals.objUIText.GetText(clsUIep.objMainMsg, 26));
				}
			} catch(Exception ex) {
				clsAppGlobals.NotifyException(this, ex);
			}
		}
		/// <summary>
		/// Compares exact types, so a subclass of EPForm or clsApp falls into the last branch. A
		/// page gives (its ID, 0), the application (0, 0), and anything else (ParentID, ID).
		/// </summary>
		public void ParsePerformerID(IPerformer p, out int PageID, out int ctrlID) {
			Type t = p.GetType();
			if(t.Equals(typeof(EPForm))) {
				EPForm fm = p as EPForm;
				PageID = fm.ID;
				ctrlID = 0;
			} else if(t.Equals(typeof(clsApp))) {
				PageID = 0;
				ctrlID = 0;
			} else {
				PageID = p.ParentID;
				ctrlID = p.ID;
			}
		}
		/// <summary>
		/// Uses nLang when it is nonzero, otherwise the UI text default.
		/// </summary>
		public static void SetInitApp() {
			if(nLang != 0) {
				objApp.nUILangID = nLang;
			} else {
				objApp.nUILangID = objUIText.DefLang;
			}
		}
		/// <summary>
		/// Copies the template from the executable's folder over sFile, then checks that the copy
		/// exists, is not empty and is writable. bContinue false tells the caller to stop retrying.
		/// That happens when the template is missing or the copy fails these checks; a failed copy
		/// itself leaves bContinue true.
		/// </summary>
		private bool CreatePrj(string sFile, out bool bContinue) {
			bool o = false;
			string msg;
			string sFrom = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "EP.PRJ0");
			bContinue = true;
			if(WinUtil.FileExists(sFrom)) {
				try {
					FileInfo f = new FileInfo(sFrom);
					f.CopyTo(sFile, true);
					o = true;
				} catch(Exception e) {
					msg = objUIText.GetText(clsUIep.objMainMsg, 4);
					msg += e.Message;
					clsAppGlobals.MsgBox(null, msg, objUIText.GetText(clsUIep.objMainMsg, 5), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				if(o) {
					try {
						FileInfo zf = new FileInfo(sFile);
						if(zf.Exists) {
							if(zf.Length > 0) {
								if((zf.Attributes & FileAttributes.ReadOnly) != 0) {
									try {
										// The copied file can carry the read-only attribute, which
										// OpenApp would take as run-only, so it is cleared here.
										zf.Attributes = FileAttributes.Normal;
									} catch {
										clsAppGlobals.MsgBox(null, objUIText.GetText(clsUIep.objMainMsg, 6) + sFile, objUIText.GetText(clsUIep.objMainMsg, 7), MessageBoxButtons.OK, MessageBoxIcon.Error);
										o = false;
									}
								}
							} else {
								clsAppGlobals.MsgBox(null, objUIText.GetText(clsUIep.objMainMsg, 8) + sFile, objUIText.GetText(clsUIep.objMainMsg, 9), MessageBoxButtons.OK, MessageBoxIcon.Error);
								o = false;
							}
						} else {
							clsAppGlobals.MsgBox(null, objUIText.GetText(clsUIep.objMainMsg, 8) + sFile, objUIText.GetText(clsUIep.objMainMsg, 9), MessageBoxButtons.OK, MessageBoxIcon.Error);
							o = false;
						}
					} catch(Exception e) {
						clsAppGlobals.MsgBox(null, objUIText.GetText(clsUIep.objMainMsg, 10) + sFile + ". " + e.Message, objUIText.GetText(clsUIep.objMainMsg, 7), MessageBoxButtons.OK, MessageBoxIcon.Error);
						o = false;
					}
					if(!o) {
						bContinue = false; //no more try
					}
				}
			} else {
				msg = objUIText.GetText(clsUIep.objMainMsg, 11) + sFrom;
				bContinue = false; //no more try
				clsAppGlobals.MsgBox(null, msg, objUIText.GetText(clsUIep.objMainMsg, 5), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// A newly created project starts with an empty recent-pages list.
			if(o) {
				if(objRecentPages == null) {
					objRecentPages = new clsRecentPages();
				}
				objRecentPages.Clear();
			}
			return o;
		}
		/// <summary>
		/// Every path in the loop breaks, so the list is shown once per call. bMRUok false means no
		/// list could be read, and bContinue comes from the dialog when nothing was picked.
		/// </summary>
		private bool getFromURM(out string sFile, out bool bContinue, out bool bMRUok) {
			bool o = false;
			sFile = "";
			bContinue = true;
			bMRUok = true;
			while(!o) {
				string[] ss;
				string[] ids;
				if(!clsMRU.GetMRUList(out ss, out ids)) {
					bMRUok = false;
					break;
				}
				dlgMRU dlg = new dlgMRU();
				sFile = dlg.GetMRU(ss, ids, null);
				if(sFile.Length > 0) {
					o = true;
					break;
				} else {
					bContinue = dlg.bContinue;
					break;
				}
			}
			return o;
		}
		/// <summary>
		/// sFile keeps its previous value when the dialog is cancelled.
		/// </summary>
		private bool getFileFromDlg(ref string sFile) {
			dlgNewApp dlg = new dlgNewApp();
			if(clsAppGlobals.ShowModule(dlg, null) == DialogResult.OK) {
				sFile = dlg.sRet;
				dlg.Dispose();
				return true;
			}
			dlg.Dispose();
			return false;
		}
		/// <summary>
		/// nDo selects how the file is opened: 0 after a restart or an MRU pick, 1 for the stored
		/// path on a first start, and 2 for a file picked from the dialog.
		/// </summary>
		public bool StartEPApp(bool bRestart) {
			byte nDo = 1;
			bool o = false;
			bool bNew = false;
			bool bContinue = true;
			bool bMRUok = true;
			string sFile;
			sFile = sPrjFile;
			clsAppReg.sPrjFile = sFile;
			// For example, an existing stored path keeps nDo 1 on a first start but becomes 0 when
			// bRestart is set.
			if(sFile != null && sFile.Length > 0) {
				o = WinUtil.FileExists(sFile);
				if(bRestart) {
					nDo = 0;
				}
			}
			if(!o) {
				o = getFromURM(out sFile, out bContinue, out bMRUok);
				if(o) {
					nDo = 0;
				}
			}
			// bContinue false from the MRU dialog means the user chose to stop, so the file dialog
			// is skipped and o stays false.
			if(!o && bContinue) {
				//ask user to select file
				o = getFileFromDlg(ref sFile);
				nDo = 2;//open directly
			}
			// Each pass checks sFile, creates it from the template if it is missing or empty, and
			// opens it. On failure it picks another file; the loop ends on success or when no file
			// is chosen.
			while(o) {
				bool bRunMode = false;
				initProject(sFile);
				o = false;
				FileInfo fi;
				try {
					fi = new FileInfo(sFile);
					if(fi.Exists) {
						if(fi.Length > 0) {
							o = true;
							// A read-only file forces run mode and clears bReturnToDesign.
							if((fi.Attributes & FileAttributes.ReadOnly) != 0) {
								bReturnToDesign = false;
								bRunMode = true;
							}
						}
					}
				} catch {
				}
				if(o) {
					bNew = false;
				} else {
					bNew = true;
					o = CreatePrj(sFile, out bContinue);
				}
				if(o) {
					switch(nDo) {
						case 0:
							o = OpenApp(sFile, bRunMode, bNew);
							break;
						// On a first start an existing project opens for running. A pending update
						// file on the splash screen opens it for design instead, and a new project
						// opens for design with base content.
						case 1://check command line options
							bool bUpdate = false;
							if(objSplash != null) {
								if(!objSplash.IsDisposed && objSplash.sUpdateFile.Length > 0) {
									bUpdate = true;
									o = OpenApp(sFile, false, false);
								}
							}
							if(!bUpdate) {
								if(bNew) {
									o = OpenApp(sFile, false, true);
								} else {
									o = OpenApp(sFile, true, false);
								}
							}
							break;
						case 2://must open the file
							o = OpenApp(sFile, bRunMode, bNew);
							break;
					}
				}
				if(o) {
					break;
				}
				// Fallback after a failed open: from mode 0, another MRU pick and then the file
				// dialog; from the other modes, the file dialog directly. Once the dialog is used,
				// nDo becomes 2.
				switch(nDo) {
					case 0:
						if(bMRUok) {
							o = getFromURM(out sFile, out bContinue, out bMRUok);
							if(!o) {
								if(bContinue) {
									o = getFileFromDlg(ref sFile);
									nDo = 2;
								}
							}
						} else {
							o = getFileFromDlg(ref sFile);
							nDo = 2;
						}
						break;
					case 1:
						o = getFileFromDlg(ref sFile);
						nDo = 2;
						break;
					case 2:
						o = getFileFromDlg(ref sFile);
						nDo = 2;
						break;
				}
			}
			if(o) {
				// Item 3 of objApp is read as a boolean. When it is set, or in kiosk run mode, the
				// form is shown normally.
				bNew = (bool)clsProperty.ToBool(objApp[3].objProperty.getCoreValue());
				if(!bNew) {
					bNew = ((objApp.AppType == enumAppTypes.Kiosk) && clsAppGlobals.RunMode);
				}
				if(bNew || !clsAppGlobals.RunMode) {
					this.Show();
				} else {
					// Otherwise the form is shown and hidden once at 1 by 1 so its window exists
					// without being seen, then set to open maximized when shown later.
					this.WindowState = FormWindowState.Normal;
					Width = 1;
					Height = 1;
					this.Show();
					this.Hide();
					this.WindowState = FormWindowState.Maximized;
				}
				//
				createF1key();
				// If another designer window is running, a design start switches to run mode with
				// a notice and this instance becomes run-only. In that case F2 is not registered.
				if(DesignAppExists()) {
					if(!clsAppGlobals.RunMode) {
						toggleDesignRun();
						clsAppGlobals.MsgBox(null, objUIText.GetText(clsUIep.objMainMsg, 12), "Limnor application", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					clsAppGlobals.bRunOnly = true;
				} else {
					//
					bNew = true;
					// F2 is registered always in design mode, and in run mode unless the
					// application disables it. Registration is tried up to three times, 100 ms
					// apart.
					if(clsAppGlobals.RunMode) {
						bNew = !objApp.DisableF2;
					}
					if(bNew) {
						for(int k = 0; k < 3 && !bF2success; k++) {
							bF2success = NativeWIN32.RegisterHotKey(this.Handle, nHotkeyF2, NativeWIN32.KeyModifiers.None, Keys.F2);
							if(!bF2success) {
								Thread.Sleep(100);
							} else {
								break;
							}
						}
						if(!bF2success) {
							clsAppGlobals.MsgBox(null, objUIText.GetText(clsUIep.objMainMsg, 13), "Application", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					initProject(sFile);
				}
			}
			// Set whether or not a project was opened.
			bAppLoaded = true;
			//
			if(o) {
				if(!bRestart) {
					if(!clsAppGlobals.RunMode) {
						bShowTutorial = true;
						RegistryKey key;
						object rv;
						try {
							// Reads the tutorial flag from the local machine key. Registry errors
							// are ignored, keeping the default of true.
							key = Registry.LocalMachine.OpenSubKey("Software\\Ixnorel\\Limnor", false);
							if(key != null) {
								rv = key.GetValue("ShowTutorial");
								if(rv != null) {
									bShowTutorial = clsProperty.ToBool(rv);
								}
								key.Close();
							}

						} catch {
						}
					}
				}
			}
			if(o) {
				if(!bRestart) {
					if(!clsAppGlobals.RunMode) {
						RegistryKey key;
						object rv;
						int ver;
						try {
							// The key is opened for writing so the stored counter can be raised. A
							// value below 3 shows the notice once and writes 3, so later starts
							// skip it; errors such as lacking write access are swallowed.
							key = Registry.LocalMachine.OpenSubKey("Software\\Ixnorel\\Limnor", true);
							if(key != null) {
								ver = 0;
								rv = key.GetValue("TutorialVersion");
								if(rv != null) {
									ver = clsProperty.ToInt(rv);
								}
								if(ver < 3) {
									MessageBox.Show("A newer version of Tutorial can be downloaded from http://downloads.example/fullcd/LimnorTutorial.cab. After downloading the file, choose menu \"File|Install Tutorial\" to install it.", "New Tutorial");
									key.SetValue("TutorialVersion", 3);
								}
								key.Close();
							}
						} catch {
						}
					}
				}
				clsAppGlobals.NotifyAppStarting();
			}
			return o;
		}
		/// <summary>
		/// Hotkey IDs come from the tick count when unset and are clamped to the range 800 to
		/// Int32.MaxValue minus 60. F1 sits 2 below F2 and Escape 3 below, keeping the IDs distinct
		/// and positive; for example, a tick of 500 gives F2 800 and F1 798.
		/// </summary>
		private void createF1key() {
			if(nHotkeyF2 == 0) {
				nHotkeyF2 = (int)WinUtil.GetTickCount();
			}
			if(nHotkeyF2 < 800) {
				nHotkeyF2 = 800;
			} else if(nHotkeyF2 >= Int32.MaxValue - 60) {
				nHotkeyF2 = Int32.MaxValue - 60;
			}
			if(nHotkeyF1 == 0) {
				nHotkeyF1 = nHotkeyF2 - 2;
			}
		}
		/// <summary>
		/// nCodeLen records the exit code's length; only kiosk applications get an Escape hotkey
		/// ID.
		/// </summary>
		private void setupRuntimeHotkeys() {
			string sExit = objApp.ExitCode();
			nCodeLen = sExit.Length;
			if(objApp.AppType == enumAppTypes.Kiosk) {
				nHotkeyESC = nHotkeyF2 - 3;
			}
		}
		/// <summary>
		/// The registry stores a window handle. The method returns true if it names a live window
		/// other than this one with the same caption. Otherwise this form's handle is written as
		/// the new entry, and the key is created if absent.
		/// </summary>
		private bool DesignAppExists() {
			bool bRet = false;
			try {
				string sRegName = "DesignWin";
				RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Ixnorel\\Limnor\\Designer", true);
				if(key == null) {
					key = Registry.LocalMachine.CreateSubKey("Software\\Ixnorel\\Limnor\\Designer");
				} else {
					object rv = key.GetValue(sRegName);
					if(rv != null) {
						// The handle is stored as an int and rebuilt through IntPtr.
						int n = Convert.ToInt32(rv);
						IntPtr h = new IntPtr(n);
						if(WinUtil.IsWindow(h.ToInt32()) != 0) {
							//make sure the window is a different instance
							if(h != this.Handle) {
								//make sure the instance is EP
								WinUtil.STRINGBUFFER buf;
								WinUtil.GetWindowText(h, out buf, 256);
								string sCaption = buf.szText;
								if(sCaption.Length > 0) {
									if(sCaption == this.Text) {
										bRet = true;
									}
								}
							}
						}
					}
				}
				if(!bRet) {
					key.SetValue(sRegName, this.Handle);
				}
				key.Close();
			} catch(Exception ex) {
				clsAppGlobals.NotifyException(this, ex);
			}
			return bRet;
		}
		/// <summary>
		/// Restarts the executable with /f for the project, /u for the list file and /h for this
		/// window's handle, in the project folder, then exits. A spawn result of 32 or less is
		/// logged as a failure and the app keeps running.
		/// </summary>
		private void OnCopySysFiles(string sListFile) {
			if(!File.Exists(sListFile)) {
				throw new Exception("List file does not exist:" + sListFile);
			}
			//
			string sFile = "\"" + Application.ExecutablePath + "\"";
			string sParam = "/f\"";
			sParam += sPrjFile;
			sParam += "\" /u\"";
			sParam += sListFile;
			sParam += "\" /h";
			sParam += this.Handle.ToInt32().ToString();

			string dir = Path.GetDirectoryName(sPrjFile);
			int ret = WinUtil.spawn(this.Handle, sFile, sParam, dir);
			if(ret <= 32) {
				string sMsg = "Error re-start to copy system files. code=";
				sMsg += ret.ToString();
				logError(sMsg, null);
			} else {
				ExitApp(null, null);
			}
		}
		/// <summary>
		/// Returns true only when a live toolbox exists to uncover the form from.
		/// </summary>
		private bool onUncoverForm(object sender) {
			Form frm = sender as Form;
			if(frm != null) {
				if(objToolBox != null) {
					if(!objToolBox.IsDisposed) {
						EPControl.UtilForm.UncoverForm(frm, objToolBox);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Publishes form methods as static callbacks so other components can reach the main form;
		/// each call replaces the previous delegates.
		/// </summary>
		private void SetupEPControlInterface() {
			clsAppGlobals.OnSelectHandler = new SelectHandler(SelectEventHandler);
			clsAppGlobals.OnDeleteHandler = new SelectHandler(DeleteEventHandler);
			clsAppGlobals.OnControlChange = new NotifyFrameworkControlChange(OnControlAddDel);
			clsAppGlobals.BeforePageChange = new NotifyFramework(OnPageChanging);
			clsTask.OnExecuteTask = new fnExecuteTask(ExecuteTask);
			clsTask.OnExecuteAction = new fnExecuteAction(ExecuteAction);
			clsAppGlobals.OnRequestQuite = new NotifyFramework(shutdownApp);
			clsAppGlobals.RequestProperty = new fnRequestProperty(showSelectionDialogProperty);
			clsAppGlobals.RequestProperty2 = new fnSelectProperty(SelectionDialogProperty);
			clsAppGlobals.RequestFindPerformer = new fnFindPerformer(findPerformer);
			clsAppGlobals.RequestPage = new fnRequestPage(showSelectionDialogPage);
			clsAppGlobals.RequestPerformer = new fnRequestPerformer(showSelectionDialogPerformer);
			clsAppGlobals.RequestActions = new fnRequestActions(showSelectionDialogActions);
			clsAppGlobals.OnCheckAssemblyUsage = new fnCheckAssemblyUsed(OnCheckAssemblyUsed);
			clsAppGlobals.OnRemoveAssembly = new fnRemoveAssembly(OnRemoveAssembly);
			clsAppGlobals.OnSaveAssemblies = new fnOnSaveAssemblies(OnSaveAssemblies);
			clsAppGlobals.OnRegisterTypes = new fnRegistertypes(OnRegisterTypes);
			clsAppGlobals.OnCopySysFiles = new fnSingString(OnCopySysFiles);
			clsAppGlobals.OnHideAllNonUIWindow = new NotifyFramework(OnHideAllNonUIWindow);
			clsAppGlobals.OnPageActivate = new NotifyFramework(OnPageActivated);
			clsAppGlobals.OnEPFormResize = new fnOnEPFormResize(OnEPFormResize);
			clsAppGlobals.FindPageByHandle = new fnFindPageByHandle(FindPageByHandle);
			clsAppGlobals.OnShowPage = new fnIntNotify(OnShowPage);
			clsAppGlobals.AddPageToPageRing = new fnNotifyFramework(addPageToPageRing);
			clsAppGlobals.OnRequestMainForm = new fnGetSpecialFormByID(OnRequestMainForm);
			clsAppGlobals.OnDeleteComponent = new fnNotifyFramework(OnDeleteComponent);
			//
			clsAppGlobals.OnGetAction = new fnGetAction(SelectAction);
			clsAppGlobals.OnGetActions = new fnGetActions(SelectActions);
			clsAppGlobals.OnGetPerformers = new fnGetPerformers(SelectPerformers);
		}
		/// <summary>
		/// keyType 0 means key down and 1 means key up. Other values, and pages without a designer,
		/// are ignored.
		/// </summary>
		private void onSendDesignKey(object sender, EPForm page, int keyType, EPKeyEventArgs epArgs) {
			clsEPFormDesigner pd = clsEPDesigner.Designer.GetPageDesigner(page);
			if(pd != null) {
				if(keyType == 0) {
					pd.designKeyDown(sender, epArgs);
				} else if(keyType == 1) {
					pd.designKeyUp(sender, epArgs);
				}
			}
		}
		private bool onGetPropertyOnShow() {
			return clsEPDesignTools.PropertyOnShow;
		}
		/// <summary>
		/// Returns false when there is no property window or the sender is not a performer.
		/// </summary>
		private bool onShowPerformerInPropWindow(object sender) {
			IPerformer p = sender as IPerformer;
			if(p != null) {
				if(clsEPDesignTools.frmProperty != null) {
					clsEPDesignTools.frmProperty.showPerformer(p);
					clsEPDesignTools.frmProperty.BringToFront();
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// FindControlDesigner fills ctrlDesigner by ref when it finds the item's designer; only
		/// then is key-down handling disabled.
		/// </summary>
		private void onDisableKeyDown(EPForm page, IPerformer item) {
			if(page != null) {
				clsEPFormDesigner pd = clsEPDesigner.Designer.GetPageDesigner(page);
				if(pd != null) {
					clsEPDesigner pDesigner = pd;
					clsControlDesigner ctrlDesigner = null;
					if(pd.FindControlDesigner(item, ref pDesigner, ref ctrlDesigner)) {
						ctrlDesigner.DisableKeyDown();
					}
				}
			}
		}
	}//class frmMain
}//namespace EP
