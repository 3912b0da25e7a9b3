/*
 * Answers permission questions about the logged-on user held in objUser, which several methods
 * fill by prompting for a login, and switches the form between design and run mode. SetDesignMode
 * is the central path: it swaps hot keys, closes or restores design windows, starts or stops the
 * monitor process and its timers, sets the window style through setOpacity, and reads the licence
 * and registration state through findActivePage and its helpers. Design-window state is saved by
 * saveDesignStates before run mode and restored by restoreDesignState after it, so the two must
 * stay paired. The methods share the form's fields and are meant to run on the UI thread, apart
 * from the timer callbacks they schedule.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using WindowsUtility;

using System.Runtime;
using System.Threading;

using System.Text;
using System.Security.Cryptography;
using System.Net.Security;
using System.Net.Sockets;

namespace EP {
	internal partial class frmMain : System.Windows.Forms.Form {
		#region  For check Project Permissions
		/// <summary>
		/// Gives 0 when no user is logged on or the user has no project permission list, so a
		/// caller can loop from 0 to this count and then use HasAdminPrjPermission and
		/// PrjPermissionPrjID, which index the list without checks.
		/// </summary>
		public int PrjPermissionCount {
			get {
				if((objUser != null) && (objUser.prjPermissions != null))
					return(objUser.prjPermissions.Length);
				else return 0;
			}
		}

		/// <summary>
		/// Tests the lowest bit of the project entry's AccRights, the same bit this file treats as
		/// the admin right at application level. Needs a logged-on user and an index below
		/// PrjPermissionCount.
		/// </summary>
		public bool HasAdminPrjPermission(int i) {
			return (objUser.prjPermissions[i].permissions.AccRights & 1) != 0;
		}

		public int PrjPermissionPrjID(int i) {
			return objUser.prjPermissions[i].prjID;
		}

		/// <summary>
		/// Gives -1 when no user is logged on; otherwise it passes on whatever objUser.isAdmin
		/// returns.
		/// </summary>
		public int FindOnePrjIDAsAdmin() {
			if(objUser != null) 
				return objUser.isAdmin();
			else return(-1);
		}

		public bool SameUser(int AccID) {
			if((objUser != null) && (objUser.AccID == AccID)) return(true);
			return(false);
		}

		/// <summary>
		/// Rereads the account only when the changed account is the one logged on, so edits to
		/// one's own rights take effect at once while changes to other accounts are ignored.
		/// </summary>
		public void CheckUserChange(int AccID) {
			if((objUser != null) && (objUser.AccID == AccID)) {
				objUser = objPrj.ReadUser(AccID, true);
			}
		}

		/// <summary>
		/// A change to the current user's group reloads the current user by its own account id,
		/// because group rights feed into the user's rights.
		/// </summary>
		public void CheckUserChangeByGroup(int GroupID) {
			if((objUser != null) && (objUser.GroupID == GroupID)) {
				objUser = objPrj.ReadUser(objUser.AccID, true);
			}
		}

		/// <summary>
		/// The answer comes from coverAllPrjs for the given ids, not from the logged-on user's
		/// rights. A logged-on user is only a precondition, and without one the result is false.
		/// </summary>
		public bool IsUserAdmin(int AccID, int GroupID) {
			bool bAns = false;
			if(objUser != null) {
				bAns = objPrj.coverAllPrjs(AccID,GroupID);
			}
			return bAns;
		}

		public bool IsAppAdmin() {
			bool bAns = false;
			if((objUser != null) && ((objUser.permissions.AccRights & 1) != 0)) {
				bAns = true;
			}
			return bAns;
		}

		public bool isPrjDesiner(int prjID) {
			return (objUser != null) && objUser.isPrjDesiner(prjID);
		}

		/// <summary>
		/// Order of checks: with no user and login set, a login is prompted; the application admin
		/// bit grants at once; otherwise each project entry with the admin bit counts if its id
		/// matches or if objPrj.IsChild says prjID lies under it. Example: admin on project 2 and
		/// IsChild(2, 5) true gives true for project 5. With login false and nobody logged on, the
		/// result is false.
		/// </summary>
		public bool IsPrjAdmin(int prjID, bool login) {
			bool bAns = false;
			if(objUser == null) {
				if(login) {
					objUser = objPrj.login("A project administrator is needed to carry out the operation.", (Form)null);
				}
			}
			if(objUser != null) {
				if((objUser.permissions.AccRights & 1) != 0) {
					bAns = true;
				} else {
					if((objUser.prjPermissions != null)) {
						for(int i = 0; i < objUser.prjPermissions.Length; ++i) {
							if((objUser.prjPermissions[i].permissions.AccRights & 1) != 0) {
								if(objUser.prjPermissions[i].prjID == prjID) {
									bAns = true;
									break;
								} else {
									if(objPrj.IsChild(objUser.prjPermissions[i].prjID, prjID)) {
										bAns = true;
										break;
									}
								}
							}
						}
					}
				}
			}
			return bAns;
		}

		/// <summary>
		/// With security disabled at application level every permission is granted, even with
		/// nobody logged on. Otherwise the user decides, and no user means false.
		/// </summary>
		public bool hasPermissions(int PrjID, int pageTemplateID, enumPermission permission) {
			// If up to application level, all - true
			if(objApp.security == EPControl.enumSecurityTypes.DisabledSetting)
				return (true);

			bool bRet = false;
			if(objUser != null) {
				bRet = objUser.hasPermissions(PrjID,pageTemplateID,permission);
			}
			return(bRet);
		}

		/// <summary>
		/// A PrjID of zero or less asks for application-level admin rights; a positive id is passed
		/// to IsPrjAdmin, which takes no lock.
		/// </summary>
		public bool HasAdminPermission(int PrjID, bool login, Form dlgOwner) {
			// If app down to page - true
			if (objApp.security == EPControl.enumSecurityTypes.DisabledSetting)
				return (true);

			bool bAns = false;

			// The login prompt and the read of objUser run under a monitor on this form, so two
			// callers cannot run this check at the same time.
			if (PrjID <= 0) {
				System.Threading.Monitor.Enter(this);
				try {
					if (objUser == null) {
						if (login)
							objUser = objPrj.login("An administrator is needed to carry out the operation", dlgOwner);
					}
					if (objUser != null) {
						bAns = (objUser.permissions.AccRights & 1) != 0;
					}
				} finally {
					System.Threading.Monitor.Exit(this);
				}
			} else {
				bAns = IsPrjAdmin(PrjID, login);
			}
			return bAns;
		}

		/// <summary>
		/// Outside the disabled-security case, configuration rights come from CanDoConfig on the
		/// logged-on user, and no user gives false.
		/// </summary>
		public bool HasAppPermission() {
			// If app down to page - true
			if (objApp.security == EPControl.enumSecurityTypes.DisabledSetting)
				return (true);

			if (objUser == null) return false;
			return (objUser.CanDoConfig());
		}

		/// <summary>
		/// A sender that is not a page is treated as permitted.
		/// </summary>
		public bool hasPagePermission(object sender) {
			EPControl.EPForm page = sender as EPControl.EPForm;
            if (page == null) return true;
			return (HasPagePermission(page));
		}

		/// <summary>
		/// The page's security setting picks the right needed: disabled gives true; UseApps gives
		/// true in run mode and needs Designer in design mode; Active needs Viewer in run mode and
		/// Designer in design mode; any other value gives true. The Admin start value is replaced
		/// on every path that reaches the check.
		/// </summary>
		public bool HasPagePermission(EPControl.EPForm page) {
			
			
			bool bAns = false;
			enumPermission permission = enumPermission.Admin;
			if (page.security == EPControl.enumSecurityTypes.DisabledSetting)
				return (true);

			if (page.security == EPControl.enumSecurityTypes.UseApps) {
				if (EPControl.clsAppGlobals.RunMode )
					return (true);
				permission = enumPermission.Designer;
			} else if (page.security == EPControl.enumSecurityTypes.Active) {
				if (EPControl.clsAppGlobals.RunMode )
					permission = enumPermission.Viewer;
				else
					permission = enumPermission.Designer;
			} else
				return (true);

			// Only in run mode is a missing user prompted to log on; in design mode with nobody
			// logged on the page is refused.
			if ((objUser == null) && EPControl.clsAppGlobals.RunMode ) {
				string text = objUIText.GetText(clsUIep.objMainMsg, (ushort)31);
				objUser = objPrj.login(text, (Form)null);
			}

			if (objUser != null) {
				bAns = objUser.hasPermissions(page.PrjID, page.PageTemplateID, permission);
			}
			return bAns;
		}

		/// <summary>
		/// Runs in design mode only. A page without permission is made read-only and, if it has a
		/// designer, leaves design mode. A permitted page is made editable; one flagged
		/// bOpenForDesign but without a designer re-enters design mode with the configured grid. A
		/// permitted page with no designer and no flag is left as it is.
		/// </summary>
		private void onRsetPagePropReadOnlyBySec(EPControl.EPForm page) {
			if (!EPControl.clsAppGlobals.RunMode ) {
				bool bReadOnly = !EPControl.clsAppGlobals.CheckPagePermission(page);
				if (bReadOnly) {
					clsEPFormDesigner epDesign = clsEPDesigner.Designer.GetPageDesigner(page);
					if (epDesign != null) {
						page.setPropertyReadOnly(bReadOnly);
						clsEPDesigner.Designer.QuitDesignMode(page);
					}
					return;
				} else {
					clsEPFormDesigner epDesign = clsEPDesigner.Designer.GetPageDesigner(page);
					if (epDesign == null) {
						if (page.bOpenForDesign) {
							clsEPDesigner.Designer.EnterDesignMode(page,
								new EPControl.NotifyFramework(OnPageMove), objConfig.objFormGrid);
							page.setPropertyReadOnly(bReadOnly);
							return;
						}
					} else {
						page.setPropertyReadOnly(bReadOnly);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Applies the security-based read-only state to the application first, then to every page
		/// in the ring; call it after the logged-on user changes.
		/// </summary>
		public void RetPropertyReadOnlyBySecurity() {
			objApp.RetPropertyReadOnlyBySecurity();
			objPageRing.ActOnAllPages(new EPControl.fnPageWork(onRsetPagePropReadOnlyBySec));
		}

		/// <summary>
		/// Picks one of the v strings by byVersion, and any value not listed falls back to v0.
		/// </summary>
		private static string VersionLic {
			get {
				switch (byVersion) {
					case 3: return v1;
					case 6: return v2;
					case 8: return v3;
					case 9: return v4;
					case 18: return v5;
					default: return v0;
				}
			}
		}

		/// <summary>
		/// Empties the ring, then reopens the saved page ids from last to first, so the first saved
		/// page is opened last. Pages that fail to open or are already disposed are skipped. The
		/// list is cleared afterwards, so a second call reopens nothing. FinishDBDesign calls this
		/// after PrepareDBDesign cleared the pages.
		/// </summary>
		public void restoreDesignPages() {
			objPageRing.ClearPages();
			if (anDesignPages != null) {
			    lock (anDesignPages) {
					for (int i = anDesignPages.Length - 1; i >= 0; i--) {
					var page = this.OpenShowPage(anDesignPages[i]);
					    
					    if (page != null && !page.IsDisposed) {
							page.bOpenForDesign = true;
							EPControl.clsAppGlobals.ShowNonModule( page);
						}
					}
					anDesignPages = null;
				}
			}
		}
		
		/// <summary>
		/// The given project loses its original-app flag only when findActivePage reports true.
		/// </summary>
		public void restoreDesignItems(clsPrjDB prj) {
			if (findActivePage()) {
				prj.RemoveOriginalAppFlag();
			}
		}

		/// <summary>
		/// The base project is created on the given project only when the form's own project is the
		/// original application.
		/// </summary>
		public void restoreDesignActions(clsPrjDB prj) {			
			if (objPrj.IsOriginalApp()) {
				prj.CreateBasePrj0( objWin);
			}
		}	

		/// <summary>
		/// In run-only builds both findAppActivePages and findActivePages must hold, and only this
		/// path can go on to the record scan below. In other builds the result of findActivePages
		/// is returned directly.
		/// </summary>
		private bool findActivePage() {
			bool bAns;
			if (EPControl.clsAppGlobals.bRunOnly) {
				if (findAppActivePages())
					bAns = findActivePages();
				else
					bAns = false;
			} else
				return findActivePages();
			if (!bAns && objPrj.GetDBVersion() > 1.1) {
				EPControl.ObjectRec[] recs = objPrj.GetObjectRecs();
				if (recs != null) {
					int nCount = recs.Length;
					// A single null record is taken as a plain project database and counts as
					// active.
					if (nCount == 1 && recs[0] == null)	//PrjDB
						return true;
					
					// Validated records that pass CheckRecData are removed by shifting later
					// entries down one place; nCount and i are lowered so the shifted entry is
					// checked next. Example: [A, B, C] with A passing becomes [B, C, C] with
					// nCount 2, and B is checked next. Validated records that fail have their data
					// reset to 0, and unvalidated records stay.
					for (int i = 0; i < nCount; i++) {
						if (recs[i].RegStatus == EPControl.enumLicRegStatus.Validated) { // License
							EPControl.ObjectRec rec = recs[i];
							int k = 0;
							if (rec.CheckRecData(out k)) {
								for (int j = i + 1; j < nCount; j++) {
									recs[j - 1] = recs[j];
								}
								nCount--;
								i--;
							} else {
								recs[i].SetData(0);
							}
						}
					}
					
					// Each record left whose CheckTime is true is written back to the project file
					// before the dialog shows all remaining records; any dialog result other than
					// OK marks the page as active.
					if (nCount > 0) {
						for (int i = 0; i < nCount; i++) {
							if (recs[i].CheckTime()) {	// pass release time
								SaveObjRec(recs[i]);
							}
						}
						dlgLic3 lic2 = new dlgLic3();
						lic2.LoadData(recs, nCount);
						if (EPControl.clsAppGlobals.ShowModule(lic2) != DialogResult.OK)
							bAns = true;
					} 
				}  
			}
			return bAns;
		}

		/// <summary>
		/// The read-only bit is cleared only for the write. Restoring it sets the attributes to
		/// ReadOnly alone, so any other attribute the file had is not put back.
		/// </summary>
		public void SaveObjRec(EPControl.ObjectRec obj) {
			System.IO.FileInfo fi = new System.IO.FileInfo(sPrjFile);
			bool bRes = (((int)fi.Attributes & 0x01) != 0);
			if (bRes) fi.Attributes = System.IO.FileAttributes.Normal;
			objPrj.SetAppData2(obj.Data, obj.OwnerID, obj.AppID);
			if (bRes) fi.Attributes = System.IO.FileAttributes.ReadOnly;
		}
		
		/// <summary>
		/// Works like findActivePages, but on the project's ActionCount cast to a byte. True when
		/// the value is below 3, below 6 with a database in use, or, for any value other than 8 and
		/// 18, when the app is a kiosk. Example: 9 with a kiosk app gives true; 18 with a kiosk app
		/// gives false.
		/// </summary>
		private bool findAppActivePages() {
			byte version = (byte)objPrj.ActionCount();
			if (version < 3) return true;
			if (version < 6 && objConfig.bUseDatabase)
				return true;
            if (version != 8 && version != 18)
				if (objApp.AppType == enumAppTypes.Kiosk)
					return true;
			return false;
		}

		/// <summary>
		/// The same thresholds as findAppActivePages applied to byVersion, and an unregistered copy
		/// (bRegOK false) is always true.
		/// </summary>
		private bool findActivePages() {
			if (!bRegOK) return true;
			if (byVersion < 6 && objConfig.bUseDatabase)
				return true;
            if (byVersion != 8 && byVersion != 18)
				if (objApp.AppType == enumAppTypes.Kiosk)
					return true;
			return false;
		}
		
		/// <summary>
		/// Writes slot 44, so the array needs at least 45 entries. The original application gets
		/// byVersion and any other project gets the fixed value 102.
		/// </summary>
		public void ActionCount( ref byte[] actionList) {
			if (objPrj.IsOriginalApp()) {
				actionList[44] = byVersion;
			} else {
				actionList[44] = 102;
			}
		}

		/// <summary>
		/// Unvalidated records are kept and compacted to the front, in the same way findActivePage
		/// removes entries. Example: with 3 unvalidated records and a dialog nRet of 1, run mode
		/// starts the ads timer with nMax 1, locks App_IsPrjDataCheck and returns 1. With DB
		/// version 1.1 or lower, or no records, it returns 0 without a dialog.
		/// </summary>
		public int ShowUnreg() {
			int nReg = 0;
			if (objPrj.GetDBVersion() > 1.1) {
				EPControl.ObjectRec[] recs = objPrj.GetObjectRecs();
				if (recs != null) {
					nReg = recs.Length;
					for (int i = 0; i < nReg; i++) {
						if (recs[i].RegStatus != EPControl.enumLicRegStatus.Validated) {
							for (int j = i + 1; j < nReg; j++) {
								recs[j - 1] = recs[j];
							}
							nReg--;
							i--;
						}
					}
					if (nReg > 0) {
						dlgUnregLics dUnreg = new dlgUnregLics();
						dUnreg.LoadData(recs, nReg);
						EPControl.clsAppGlobals.ShowModule(dUnreg);
						if (EPControl.clsAppGlobals.RunMode ) {
							int nRemain = dUnreg.nRet;
							if (nReg > nRemain) {
								frmAds.nMax = 1;
								tmAds.Enabled = true;
								((EPControl.IProperties)objApp)[(int)EPControl.enumAppProps.App_IsPrjDataCheck].bReadOnly = true;
							}
						}
						nReg = dUnreg.nRet;
					}
				}
			}
			return nReg;
		}

        /// <summary>
        /// When upload or crash detection is on, this window's handle is handed over and, if no
        /// monitor window is known yet, monitor.exe next to the executable is started with the
        /// quoted project file. Otherwise the health timer is stopped and any known monitor window
        /// gets WM_CLOSE.
        /// </summary>
        public void StartScreenUpload() {
		    
		    clsScreenUpload objScreenUpload = new clsScreenUpload();
		    int hWnd = objScreenUpload.hWnd;
		    
		    if (objScreenUpload.Start || objScreenUpload.CrashDetect) {
		        objScreenUpload.hWndScreen = this.Handle.ToInt32();
				bool bOK = true;
				if (hWnd == 0) {
					string sPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
					string sFile = WinUtil.MakePath(sPath) + "monitor.exe";
					
					int i = WinUtil.spawn(this.Handle, sFile, "\"" + sPrjFile + "\"", sPath);
					// A spawn result of 32 or less is logged and no timers are set. On success
					// messages are pumped three times before hWnd is read again.
					if (i <= 32) {
						string sMsg = "Error starting monitor. code=" + i.ToString() + "\r\n";
						sMsg += sFile;
						sMsg += "\r\n";
						sMsg += sPrjFile;
						logError(sMsg, null);
						bOK = false;
					} else {
						System.Windows.Forms.Application.DoEvents();
						System.Windows.Forms.Application.DoEvents();
						System.Windows.Forms.Application.DoEvents();
						hWnd = objScreenUpload.hWnd;
					}
				}
				if (bOK) {
					if (EPControl.clsAppGlobals.DeviceMonitorCount > 0) {
						// Interval is in minutes; for example 5 gives 5 * 60 * 1000 = 300000 ms
						// for both the first call and the period.
						long nInteval = objScreenUpload.Interval *60 * 1000;
						tmHealthMonitor = new System.Threading.Timer(onHealthMonitor, null, nInteval, nInteval);
					} else {
						removeHealthMonitorTimer();
					}
					if (objScreenUpload.CrashDetect) {
						// The crash check runs every 60000 ms, starting one minute after this
						// call.
						tmCrashMonitor = new System.Threading.Timer(onCrashMonitor, null, 60 * 1000, 60 * 1000);
					} else {
						removeCrashMonitorTimer();
					}
				}
			} else {
				removeHealthMonitorTimer();
				if (hWnd != 0) {
					WindowsUtility.WinUtil.PostMessage((IntPtr)hWnd, WindowsUtility.WinUtil.WM_CLOSE, 0, 0);
					objScreenUpload.hWnd = 0;
				}
			}
		}
		/// <summary>
		/// Setting both times to Infinite stops further callbacks; errors are ignored and the
		/// reference is dropped either way.
		/// </summary>
		private void removeHealthMonitorTimer() {
			if(tmHealthMonitor != null) {
				try {
					tmHealthMonitor.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
				} catch {}
				tmHealthMonitor = null;
			}
		}
		private void removeCrashMonitorTimer() {
			if(tmCrashMonitor != null) {
				try {
					tmCrashMonitor.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
				} catch {}
				tmCrashMonitor = null;
			}
		}

		/// <summary>
		/// Design mode only. The Alt+W id, when not yet set, is taken as one below the F2 id. The
		/// success flags prevent registering a key twice, and a failed F1 registration is reported
		/// to the user.
		/// </summary>
		private void setDesignHotKeys() {
			if (EPControl.clsAppGlobals.RunMode ) return;
			createF1key();
			if (!bWsuccess) {
				if (nHotkeyW == 0)
					nHotkeyW = nHotkeyF2 - 1;
				bWsuccess = EPControl.NativeWIN32.RegisterHotKey(Handle, nHotkeyW, EPControl.NativeWIN32.KeyModifiers.Alt, Keys.W);
			}
		
			if (!bF1success) {
				bF1success= EPControl.NativeWIN32.RegisterHotKey(Handle, nHotkeyF1, EPControl.NativeWIN32.KeyModifiers.None, Keys.F1);
				if (!bF1success) {
					EPControl.clsAppGlobals.MsgBox(null, objUIText.GetText(clsUIep.objMainMsg, 13), 
						"Application - F1", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Keys are unregistered only if their flags show a successful registration, and the flags
		/// are reset so setDesignHotKeys can register them again.
		/// </summary>
		private void removeDesignHotKeys() {
			if (bF1success) {
				bF1success= false;
				EPControl.NativeWIN32.UnregisterHotKey(Handle, nHotkeyF1);
			}
			if (bWsuccess) {
				bWsuccess= false;
				EPControl.NativeWIN32.UnregisterHotKey(Handle, nHotkeyW);
			}
		}

		/// <summary>
		/// Before run mode, records the designer window states, minimises the tutorial and closes
		/// the reference window, remembering in bHasTutorial and bHasRef that each was open so
		/// restoreDesignState can bring it back. A disposed debugger is dropped.
		/// </summary>
		private void saveDesignStates() {
			GetWindowsStates(objDesignerStates);
			bHasTutorial = (objTutorial != null);
			if (bHasTutorial)
				bHasTutorial = !(objTutorial.IsDisposed);
			if (bHasTutorial)
				objTutorial.WindowState = FormWindowState.Minimized;
		
			bHasRef = (objRef != null);
			if (bHasRef)
				bHasRef = !(objRef.IsDisposed);

			if (bHasRef) {
				objRef.Close();
				objRef = null;
			}
			if ((objDebugger != null) && objDebugger.IsDisposed) objDebugger = null;
		}

		/// <summary>
		/// Only in design mode are the recorded windows reopened; a debugger disposed in the
		/// meantime is dropped instead of shown.
		/// </summary>
		private void restoreDesignState() {
			if (!EPControl.clsAppGlobals.RunMode ) {
				clsEPDesignTools.RestoreWindowsStates(objDesignerStates);
				if (bHasTutorial) Tutorial(null, null);
				if (bHasRef) showReference(null);
				if (objDebugger != null) {
					if (!objDebugger.IsDisposed) {
						objDebugger.Show();
					} else objDebugger = null;
				}
			}
		}

		/// <summary>
		/// The flag's first character picks the mode: "S" restores, anything else saves; the rest
		/// is the key prefix under DesignUsages. Example: "SProps" reads Props_Left, Props_Top and
		/// so on. Returns true whenever form and flag are non-null, even for a one-character flag
		/// that does nothing.
		/// </summary>
		private bool setFormBounds(Form form, ref object flag) {
			if (flag != null) {
				if (form != null) {
					string sFlag = flag.ToString();
					if (sFlag.Length > 1) {
						string sMode = sFlag.Substring(0, 1);
						sFlag = sFlag.Substring(1);
						clsAppReg areg = new clsAppReg("DesignUsages");
						if (sMode == "S") // restore size and pos
						{
							int nLeft = areg.GetRegValueInt(sFlag + "_Left");
							int nTop = areg.GetRegValueInt(sFlag + "_Top");
							int nWidth = areg.GetRegValueInt(sFlag + "_Width");
							int nHeight = areg.GetRegValueInt(sFlag + "_Height");
							// The saved bounds are used only if both sizes exceed 10 and part of
							// the window stays on the primary screen: a width of 400 allows Left
							// down to -400, and -401 is rejected.
							if ((nWidth > 10) && (nHeight > 10) && (nLeft >= -nWidth) && (nLeft < Screen.PrimaryScreen.Bounds.Width)
								&& (nTop >= -nHeight) && (nTop < Screen.PrimaryScreen.Bounds.Height)) {
								form.Location = new System.Drawing.Point(nLeft, nTop);
								form.Size = new System.Drawing.Size(nWidth, nHeight);
								form.AutoScale = false; // a saved size is not scaled again when shown
							}
							EPControl.IAutoSettings ias = form as EPControl.IAutoSettings;
							if (ias != null) {
								try {
									// Extra form settings are stored as BinaryFormatter bytes;
									// read or deserialise errors are ignored and leave the form's
									// own settings.
									byte[] data = areg.GetRegValueBytes(sFlag + "_settings");
									MemoryStream fs = new MemoryStream(data);
									IFormatter format = new BinaryFormatter();
									object set = format.Deserialize(fs);
									ias.AutoSettings(ref set, false);
								} catch {}
							}
						} else {	// save size and pos
							int left = form.Location.X;
							areg.SetRegValue(sFlag + "_Left", left);
							int top = form.Location.Y;
							areg.SetRegValue(sFlag + "_Top", top);
							int width = form.Size.Width;
							areg.SetRegValue(sFlag + "_Width", width);
							int height = form.Size.Height;
							areg.SetRegValue(sFlag + "_Height", height);

							EPControl.IAutoSettings ias = form as EPControl.IAutoSettings;
							if (ias != null) {
								try {
									object set = null;
									ias.AutoSettings(ref set, true);
									if (set != null) {
										IFormatter format = new BinaryFormatter();
										Stream fs = new MemoryStream();
										format.Serialize(fs, set);
										fs.Close();
										byte[] data = (fs as MemoryStream).ToArray();
										areg.SetRegValue(sFlag + "_settings", data);
									}
								} catch {}
							}
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Expects RunMode to be set already and branches on it. bSettingMode stays true until the
		/// end. Run mode saves design state, swaps hot keys, closes design windows, sets logging,
		/// the delta timer and the monitor; design mode stops kiosk mode, timers and the monitor,
		/// and unless starting reloads types and the main app object.
		/// </summary>
		public void SetDesignMode(bool bStarting) {
			
			// Set Design and Run Mode
			EPControl.clsAppGlobals.bKiosk = false;
			bSettingMode = true;
			objApp.CloseJet();
			((EPControl.IPerformer)objApp).OnModeChange(EPControl.clsAppGlobals.RunMode);
			if (EPControl.clsAppGlobals.RunMode ) {
				saveDesignStates();
				removeDesignHotKeys();
				setupRuntimeHotkeys();
				// clearDesignWindows also calls LogOnOff when a user is logged on.
				clearDesignWindows();	// member variables are changed.
				logActs = EPControl.clsProperty.ToBool(((EPControl.IProperties)objApp)[(int)EPControl.enumAppProps.App_LogActions].objProperty.getCoreValue());
				if (logActs)
					objApp.OpenLog();
				else
					objApp.CloseLog();
				tmDeltaReceiver.Enabled = objDeltaReceiver.IsParameterOK() && objDeltaReceiver.Schedule.bStart;
                if (tmDeltaReceiver.Enabled) {
					clsAppReg areg = new clsAppReg("Debug");
					clsDeltaReceiver.Debug = areg.GetRegValueBool("AllowDelta");
				}

				StartScreenUpload();
			} // if RunMode
			else {
				bReturnToDesign = true;
				EPControl.clsAppGlobals.bOnStartedFired = true;
				tmKiosk.Enabled = false;
				if(objApp != null) {
					objApp.CloseLog();
				}
				setDesignHotKeys();
				removeRuntimeHotkeys();
			
				removeHealthMonitorTimer();
				if (objApp.AppType == enumAppTypes.Kiosk)
					WinUtil.Exitkiosk();

				clsScreenUpload objScreenUpload = new clsScreenUpload();
				int hWnd = objScreenUpload.hWnd;
				if (hWnd != 0) {
					WindowsUtility.WinUtil.PostMessage((IntPtr)hWnd, WindowsUtility.WinUtil.WM_CLOSE, 0, 0);
					objScreenUpload.hWnd = 0;
				}
				tmDeltaReceiver.Enabled = false;
			
		
				if (!bStarting) {
					objApp.CloseTrace();
					
					LoadTypes();	// user may create new pages
					objPrj.LoadMainAppObject(objApp.AppType, true);
					
				}
			}
			objPageRing.ClearPages();
			// Run mode and closing leave no design windows; design mode shows frmDesignMain,
			// creating it once and owning it by this form.
			if (EPControl.clsAppGlobals.RunMode  || bClosing) {
				clearDesignWindows();
			} else {
				EPControl.clsAppGlobals.bKiosk = false;
				if (objDesignMain == null) {
					objDesignMain = new frmDesignMain();
					objDesignMain.TopLevel = true;
					objDesignMain.Owner = this;
				}
				objDesignMain.Show();
				objDesignMain.SetSizes();
				bDesignMainHidden = false;
			}
			if (!bClosing) {
				if (objPrj != null) {
					setOpacity();
					bool bActivePage = findActivePage();
				
					if (EPControl.clsAppGlobals.RunMode ) {
						bSettingMode = false;
						// bOnStartedFired is false only while the start event fires, then set back
						// to true before moving to project 1.
						EPControl.clsAppGlobals.bOnStartedFired = false;

						objApp.FireStartEnd(true);

						EPControl.clsAppGlobals.bOnStartedFired = true;
						objPrj.gotoPrj(1);
						tmAds.Enabled = bActivePage;
						if (bActivePage)
							((EPControl.IProperties)objApp)[(int)EPControl.enumAppProps.App_IsPrjDataCheck].objProperty.setProperty("");
						if (objApp.AppType == enumAppTypes.Kiosk) {
							WinUtil.Enterkiosk();
							tmKiosk.Enabled = true;
						}
					}
					else {
						tmAds.Enabled = false;
						if (objApp.AppType == enumAppTypes.Kiosk) {
							tmKiosk.Enabled = false;
							WinUtil.Exitkiosk();
						}
						restoreDesignState();
					}
					// Not allowed to change
					((EPControl.IProperties)objApp)[(int)EPControl.enumAppProps.App_IsPrjDataCheck].bReadOnly = bActivePage;
				}
			} else if ((objApp != null) && (objApp.AppType == enumAppTypes.Kiosk)) {
				tmKiosk.Enabled = false;
				WinUtil.Exitkiosk();
			}
			// OK to change modes
			bSettingMode = false;
		}

		/// <summary>
		/// Reads a serialised clsTimeLimit from a fixed file in the system directory. With no file,
		/// a new record is written and false returned. If not yet expired, a date more than 30 days
		/// past tl.dt marks it expired, rewrites it and gives true; within 30 days gives false.
		/// Already expired, or any read error, leaves true.
		/// </summary>
		private bool checkActivePage() {
			bool bNeedActive = true;
			StringBuilder sb = new StringBuilder(300);
			WindowsUtility.WinUtil.GetSystemDirectory(sb, 300);
			string AddinFile = WindowsUtility.WinUtil.MakePath(sb.ToString()) + "sys32info.dll";
			if (File.Exists(AddinFile)) {
				try {
					FileStream fs = new FileStream(AddinFile, FileMode.Open, FileAccess.Read);
					IFormatter format = new BinaryFormatter();
					clsTimeLimit tl = (clsTimeLimit)format.Deserialize(fs);
					fs.Close();
					if (!tl.bExpired) {
						if (DateTime.Now > tl.dt.AddDays(30)) {
							tl.bExpired = true;
							File.Delete(AddinFile);
							fs = new FileStream(AddinFile, FileMode.OpenOrCreate, FileAccess.Write);
							format = new BinaryFormatter();
							format.Serialize(fs, tl);
							fs.Close();
						} else
							bNeedActive = false;
					}
				} catch {
				}
			} else {
				try {
					clsTimeLimit tl = new clsTimeLimit();
					FileStream fs = new FileStream(AddinFile, FileMode.OpenOrCreate, FileAccess.Write);
					IFormatter format = new BinaryFormatter();
					format.Serialize(fs, tl);
					fs.Close();
				} catch {
				}
				bNeedActive = false;
			}
			return bNeedActive;
		}

		/// <summary>
		/// nMode 1 shows the form borderless and maximised; nMode 2 shrinks it to a 1 by 1 tool
		/// window at the origin; 0 leaves it alone. Without a background in run mode the form is
		/// hidden instead.
		/// </summary>
		private void setOpacity() {
			int nMode = 0;
			if (objApp.UseBackGround) {
				this.FormBorderStyle = FormBorderStyle.None;
				if (EPControl.clsAppGlobals.RunMode ) {
					this.KeyPreview = true;
					this.Opacity = 1.0;
					nMode = 1;
				} else if (objApp.bCoverDesktop) {
					this.Opacity = 1.0;
					nMode = 1;
				} else
					nMode = 2;
			} else {
				if (EPControl.clsAppGlobals.RunMode) {
					this.KeyPreview = false;
					this.Hide();
				} else if (objApp.bCoverDesktop) {
					this.Opacity = 1.0;
					nMode = 1;
				} else
					nMode = 2;
			}
			if (nMode == 1) {
				this.FormBorderStyle = FormBorderStyle.None;
				Show();
				this.WindowState = FormWindowState.Maximized;
			} else if (nMode == 2) {
				this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				Show();
				this.WindowState = FormWindowState.Normal;
				this.Left = 0;
				this.Top = 0;
				this.Size = new Size(1, 1);
			}
		}

		/// <summary>
		/// Closes each tool window that is not yet disposed and drops its reference. Maps are kept
		/// while bMapDebug is set.
		/// </summary>
		private void clearDesignWindows() {
			if (objLib != null) {
				if (!(objLib.IsDisposed))
					objLib.Close();
				objLib = null;
			}
			if (prjExplorer != null) {
				if (!(prjExplorer.IsDisposed))
					prjExplorer.Close();
				prjExplorer = null;
			}
			if (objTasks != null) {
				if (!(objTasks.IsDisposed))
					objTasks.Close();
				objTasks = null;
			}
			if (!bMapDebug ) {
				if (objMap != null) {
					if (!(objMap.IsDisposed))
						objMap.Close();
					objMap = null;
				}
				if (pageMaps != null) {
					for (int i = 0; i < pageMaps.Length; ++i) {
						if (pageMaps[i] != null) {
							if (!(pageMaps[i].IsDisposed))
								pageMaps[i].Close();
							pageMaps[i] = null;
						}
					}
					pageMaps = null;
				}
			}
			if (objDesignMain != null) {
				if (!(objDesignMain.IsDisposed))
					objDesignMain.Close();
				objDesignMain = null;
			}
			if (objUser != null)
				LogOnOff(null, null);
			clsEPDesignTools.closePropertyWindow();

			CloseToolbox();
			if (objRef != null) {
				if (objRef.IsDisposed)
					objRef = null;
			}
			if (objRef != null) {
				objRef.Close();
				objRef = null;
			}
		}
		
		/// <summary>
		/// Hides the maps without closing them, and drops references to maps that are already
		/// disposed.
		/// </summary>
		public void HideMaps() {
			if (objMap != null) {
				if (!(objMap.IsDisposed))
					objMap.Hide();
				else
					objMap = null;
			}
			if (pageMaps != null) {
				for (int i = 0; i < pageMaps.Length; ++i) {
					if (pageMaps[i] != null) {
						if (!(pageMaps[i].IsDisposed))
							pageMaps[i].Hide();
						else
							pageMaps[i] = null;
					}
				}
			}
		}
		#endregion
	}	// public class
}		// namespace
