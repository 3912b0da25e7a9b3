// clsAppGlobals: the settings shared by the program and the libraries (run/design mode, kiosk,
// application folder and name), the message boxes and dialog display, error reporting, and the
// callbacks through which the libraries reach the main window (frmMain fills them at start).
using System;
using System.Collections;
using System.Windows.Forms;

namespace EPControl
{
	public static class clsAppGlobals
	{
		#region settings
		/// <summary>The UI text table of the program. Until the UI text database is opened it holds
		/// a table without a database, which gives the default texts.</summary>
		public static clsUIText objUIText = new clsUIText();
		/// <summary>The main message texts of the program.</summary>
		public static IUIText objMainMsg = null;
		/// <summary>True while the application runs; false while it is designed.</summary>
		public static bool RunMode = false;
		/// <summary>True when the program may only run the application (no designing).</summary>
		public static bool bRunOnly = false;
		/// <summary>True while the application runs as a kiosk.</summary>
		public static bool bKiosk = false;
		/// <summary>True once the application's OnStarted event has been fired.</summary>
		public static bool bOnStartedFired = false;
		/// <summary>When true, property lists for actions use the runtime read-only flag of a
		/// property (what can be written while running) instead of its design read-only flag.</summary>
		public static bool bRuntimeReadOnlyProperty = true;
		/// <summary>The window that had the focus last (project explorer, library, a page).</summary>
		public static Form frmActive = null;
		/// <summary>The object last selected for editing (performer, page, application).</summary>
		public static object CurrentObject = null;
		/// <summary>The folder of the application file.</summary>
		public static string sAppFolder = "";
		/// <summary>The name of the application (its file name without extension).</summary>
		public static string sAppName = "";
		/// <summary>Gives design-time default property values of new performers.</summary>
		public static IDefaultsProvider DefaultsProvider = null;
		/// <summary>Pages being loaded, found by page ID while their performers deserialize.</summary>
		public static readonly clsPageLoadBuffer pageLoadBuffer = new clsPageLoadBuffer();
		/// <summary>The performer types of all loaded performer libraries.</summary>
		public static clsIPerformerTypes PerformerFactory
		{
			get { return clsIPerformerTypes.Factory; }
		}
		#endregion

		#region callbacks (filled by the main window)
		public static fnLoadConnectionString LoadConnectionString = null;
		public static fnGetPageByID GetPageByID = null;
		public static fnBoolNotify SetupScreenSaver = null;
		public static fnSimpleNotify ExitScreenSaver = null;
		public static fnFindPerformerID ParsePerformerID = null;
		public static EventHandler hfnOpenPropertyWindow = null;
		public static fnTranslate OnTranslate = null;
		public static CallFramework OnSetDeltaSchedule = null;
		public static EventHandler OnCreateAction = null;
		public static EventHandler OnAssignActions = null;
		public static fnAddPageMenus OnAddPageMenus = null;
		public static fnNotifyFramework BeforeDeleteChild = null;
		public static fnCreateMenu CreateMainMenu = null;
		public static fnCreatePerformerMenu CreatePerformerMenu = null;
		public static NotifyFramework OnHidePage = null;
		public static fnShowDialogConnectionString ShowDialogConnectionString = null;
		public static fnSingString WriteLog = null;
		public static CallFramework SetKioskMode = null;
		public static NotifyFramework OnPageShow = null;
		public static NotifyFramework CheckPagePermission = null;
		public static NotifyFramework ShowMainDesignWindow = null;
		public static SelectHandler OnSetHandler = null;
		public static NotifyFramework onPerformerNameChange = null;
		public static EventHandler DoCopy = null;
		public static EventHandler DoPaste = null;
		public static EventHandler OnShowPageMap = null;
		public static fnGetWindowsStates OnGetWindowsStates = null;
		public static fnGetWindowsStates OnRestoreWindowsStates = null;
		public static EventHandler OnPageLoadCompleted = null;
		public static fnShowSelectionDialog OnSetFormBounds = null;
		public static NotifyFramework OnUncoverForm = null;
		public static NotifyFramework ToolboxOnShow = null;
		public static NotifyFramework InDesignMode = null;
		public static NotifyFramework OnDesignPageClosing = null;
		public static CallFramework OnDesignPageStateChange = null;
		public static fnGetIntInfo GetNewPerformerID = null;
		public static fnGetIntInfo ClearControlSelection = null;
		public static fnSimpleNotify OnRefreshEvents = null;
		public static fnGetUIdesigner OnGetUIdesigner = null;
		public static fnNotifyFramework DisableKeyDown = null;
		public static NotifyFramework showPerformerInPropWindow = null;
		public static fnNotifyFramework Design_DeleteControl = null;
		public static fnGetBool OnGetPropertyOnShow = null;
		public static fnHookSimpleEvent OnAddAppMinimizeHandler = null;
		public static fnSimpleNotify ClosePropertyWindow = null;
		public static fnMakeControlRelation SetControlDesigner = null;
		public static fnSendDesignKey SendDesignKey = null;
		public static fnGetMethodActions GetActions = null;
		public static fnNotifyFrameworkByPage RequestSavePage = null;
		public static fnDBgetActionTaskname GetActionTaskID = null;
		public static fnGetnameByID GetPageNameByInstanceID = null;
		public static fnGetLanuagesInUse OnGetLanuagesInUse = null;
		public static fnFillTask FillTaskByID = null;
		public static fnSingString WriteTrace = null;
		public static fnLoadEventHandler OnLoadEventHandler = null;
		public static fnSaveClientSetting OnSaveClientSettings = null;
		public static SelectHandler OnSelectHandler = null;
		public static SelectHandler OnDeleteHandler = null;
		public static NotifyFrameworkControlChange OnControlChange = null;
		public static NotifyFramework BeforePageChange = null;
		public static NotifyFramework OnRequestQuite = null;
		public static fnRequestProperty RequestProperty = null;
		public static fnSelectProperty RequestProperty2 = null;
		public static fnFindPerformer RequestFindPerformer = null;
		public static fnRequestPage RequestPage = null;
		public static fnRequestPerformer RequestPerformer = null;
		public static fnRequestActions RequestActions = null;
		public static fnCheckAssemblyUsed OnCheckAssemblyUsage = null;
		public static fnRemoveAssembly OnRemoveAssembly = null;
		public static fnOnSaveAssemblies OnSaveAssemblies = null;
		public static fnRegistertypes OnRegisterTypes = null;
		public static fnSingString OnCopySysFiles = null;
		public static NotifyFramework OnHideAllNonUIWindow = null;
		public static NotifyFramework OnPageActivate = null;
		public static fnOnEPFormResize OnEPFormResize = null;
		public static fnFindPageByHandle FindPageByHandle = null;
		public static fnIntNotify OnShowPage = null;
		public static fnNotifyFramework AddPageToPageRing = null;
		public static fnGetSpecialFormByID OnRequestMainForm = null;
		public static fnNotifyFramework OnDeleteComponent = null;
		public static fnGetAction OnGetAction = null;
		public static fnGetActions OnGetActions = null;
		public static fnGetPerformers OnGetPerformers = null;
		public static NotifyInfo OnException = null;
		/// <summary>Set while an assembly's usage is checked; told of every assembly whose types load.</summary>
		public static fnOnAssemblyUsed OnLoadableLoad = null;
		/// <summary>A dialog that looks for performers of its own before the page's are searched.</summary>
		public static fnFindPerformer onDlgFindPerformer = null;
		#endregion

		#region private data
		private static string exitCode = "";
		private static ArrayList openDialogs = new ArrayList();
		private static ArrayList deviceMonitors = new ArrayList();
		#endregion

		#region exit code, device monitors, application start and close
		/// <summary>Stores the code that a user types to leave the running application (kiosk).</summary>
		public static void SetExitCode(string sExitCode)
		{
			exitCode = (sExitCode == null) ? "" : sExitCode;
		}
		/// <summary>The code set by SetExitCode ("" when none).</summary>
		public static string sExitCode
		{
			get { return exitCode; }
		}
		/// <summary>The number of device health monitors among the application's performers.</summary>
		public static int DeviceMonitorCount
		{
			get
			{
				lock(deviceMonitors)
				{
					return deviceMonitors.Count;
				}
			}
		}
		/// <summary>The device health monitor at index i, or null.</summary>
		public static IHealthMonitor GetDeviceMonitor(int i)
		{
			lock(deviceMonitors)
			{
				if(i >= 0 && i < deviceMonitors.Count)
					return deviceMonitors[i] as IHealthMonitor;
			}
			return null;
		}
		/// <summary>Registers a device health monitor (a performer watching a device).</summary>
		public static void AddDeviceMonitor(IHealthMonitor monitor)
		{
			if(monitor == null)
				return;
			lock(deviceMonitors)
			{
				if(!deviceMonitors.Contains(monitor))
					deviceMonitors.Add(monitor);
			}
		}
		/// <summary>Removes a device health monitor.</summary>
		public static void RemoveDeviceMonitor(IHealthMonitor monitor)
		{
			lock(deviceMonitors)
			{
				deviceMonitors.Remove(monitor);
			}
		}
		/// <summary>An application is being opened or started: pages left in the load buffer by an
		/// earlier load are dropped.</summary>
		public static void NotifyAppStarting()
		{
			pageLoadBuffer.Clear();
		}
		/// <summary>The application is closing: open dialogs are closed and what belonged to the
		/// application is cleared.</summary>
		public static void NotifyAppClosing()
		{
			CloseAllDialog();
			bOnStartedFired = false;
			CurrentObject = null;
			frmActive = null;
			pageLoadBuffer.Clear();
			lock(deviceMonitors)
			{
				deviceMonitors.Clear();
			}
		}
		#endregion

		#region message boxes
		public static void MsgBox(string sMsg)
		{
			MsgBox(null, sMsg, sAppName, MessageBoxButtons.OK, MessageBoxIcon.None);
		}
		public static void MsgBox(Form owner, string sMsg)
		{
			MsgBox(owner, sMsg, sAppName, MessageBoxButtons.OK, MessageBoxIcon.None);
		}
		public static void MsgBox(Form owner, string sMsg, string sCaption)
		{
			MsgBox(owner, sMsg, sCaption, MessageBoxButtons.OK, MessageBoxIcon.None);
		}
		public static DialogResult MsgBox(string sMsg, string sCaption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MsgBox(null, sMsg, sCaption, buttons, icon);
		}
		public static DialogResult MsgBox(Form owner, string sMsg, string sCaption, MessageBoxButtons buttons)
		{
			return MsgBox(owner, sMsg, sCaption, buttons, MessageBoxIcon.None);
		}
		/// <summary>Shows a message box; an owner that is gone or hidden is not used, so the box
		/// never ends up behind the windows of the program.</summary>
		public static DialogResult MsgBox(Form owner, string sMsg, string sCaption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			if(sMsg == null)
				sMsg = "";
			if(sCaption == null)
				sCaption = "";
			if(owner != null && (owner.IsDisposed || !owner.Visible))
				owner = null;
			if(owner == null)
				return MessageBox.Show(sMsg, sCaption, buttons, icon);
			return MessageBox.Show(owner, sMsg, sCaption, buttons, icon);
		}
		#endregion

		#region dialogs and windows
		public static DialogResult ShowModule(Form objDlg)
		{
			return ShowModule(objDlg, null);
		}
		/// <summary>Shows a dialog modally over owner. The dialog is recorded while it is open so that
		/// CloseAllDialog can close it when the program switches mode or exits.</summary>
		public static DialogResult ShowModule(Form objDlg, Form owner)
		{
			if(objDlg == null)
				return DialogResult.None;
			if(owner != null && (owner.IsDisposed || owner == objDlg || !owner.Visible))
				owner = null;
			if(owner == null && objDlg.StartPosition == FormStartPosition.CenterParent)
				objDlg.StartPosition = FormStartPosition.CenterScreen;
			if(owner != null && owner.TopMost)
				objDlg.TopMost = true;
			if(owner != null && objDlg.StartPosition == FormStartPosition.CenterParent)
			{
				// Centred on the owner but kept inside the owner's screen, as Windows places it
				// (Mono does not keep it there: over the 1x1 design-mode main window it lands off-screen).
				System.Drawing.Rectangle scr = Screen.FromControl(owner).WorkingArea;
				int x = owner.Left + (owner.Width - objDlg.Width) / 2;
				int y = owner.Top + (owner.Height - objDlg.Height) / 2;
				objDlg.StartPosition = FormStartPosition.Manual;
				objDlg.Location = new System.Drawing.Point(Math.Max(scr.Left, Math.Min(x, scr.Right - objDlg.Width)),
					Math.Max(scr.Top, Math.Min(y, scr.Bottom - objDlg.Height)));
			}
			lock(openDialogs)
			{
				openDialogs.Add(objDlg);
			}
			try
			{
				if(owner == null)
					return objDlg.ShowDialog();
				return objDlg.ShowDialog(owner);
			}
			finally
			{
				lock(openDialogs)
				{
					openDialogs.Remove(objDlg);
				}
			}
		}
		/// <summary>Shows a common dialog (file, folder, colour ...) modally over owner.</summary>
		public static DialogResult ShowModule(CommonDialog objDlg, Form owner)
		{
			if(objDlg == null)
				return DialogResult.None;
			if(owner != null && (owner.IsDisposed || !owner.Visible))
				owner = null;
			if(owner == null)
				return objDlg.ShowDialog();
			return objDlg.ShowDialog(owner);
		}
		/// <summary>Shows a window (page, tool window) without blocking; false when it can't be shown
		/// (it is gone or stays hidden).</summary>
		public static bool ShowNonModule(Form page)
		{
			if(page == null || page.IsDisposed)
				return false;
			if(!page.Visible)
				page.Show();
			return page.Visible;
		}
		/// <summary>Closes every dialog opened through ShowModule that is still open (answered Cancel),
		/// the last opened first; used before the program switches mode or exits.</summary>
		public static void CloseAllDialog()
		{
			object[] dlgs;
			lock(openDialogs)
			{
				dlgs = openDialogs.ToArray();
			}
			for(int i = dlgs.Length - 1; i >= 0; i--)
			{
				Form f = (Form)dlgs[i];
				if(!f.IsDisposed)
				{
					f.DialogResult = DialogResult.Cancel;
					f.Close();
				}
			}
		}
		#endregion

		#region performers
		/// <summary>The right-click menu of a performer while designing: its properties, actions created
		/// from its methods, actions assigned to its events, delete (evHandler, when it may be deleted),
		/// copy and paste on a page, the map of its page (nMapItem 0; 1 when shown in that map already),
		/// the translation of its texts (uiText) and the items the program adds for it.</summary>
		public static ContextMenu CreateComponentMenu(EventHandler evHandler, IUIText[] uiText, IPerformer performer, Form OwnerPage, int nMapItem)
		{
			ContextMenu menu = new ContextMenu();
			MenuItem mi;
			if(hfnOpenPropertyWindow != null)
			{
				mi = new MenuItem(objUIText.GetText(ep.objMenus, 4));
				mi.Click += hfnOpenPropertyWindow;
				menu.MenuItems.Add(mi);
			}
			if(performer != null)
			{
				int n = performer.getMethodCount();
				if(n > 0 && OnCreateAction != null)
				{
					MenuItem sub = new MenuItem(objUIText.GetText(ep.objMenus, 0));
					for(int i = 0; i < n; i++)
					{
						clsMethod method = performer.getMethod(i);
						if(method == null)
							continue;
						clsMethodMenuItem mm = new clsMethodMenuItem(method.MethodName);
						mm.p = performer;
						mm.method = method;
						mm.frmCaller = OwnerPage;
						mm.Click += OnCreateAction;
						sub.MenuItems.Add(mm);
					}
					menu.MenuItems.Add(sub);
				}
				n = performer.getEventCount();
				if(n > 0 && OnAssignActions != null)
				{
					MenuItem sub = new MenuItem(objUIText.GetText(ep.objMenus, 1));
					for(int i = 0; i < n; i++)
					{
						IEvent ev = performer.getEventByIndex(i);
						if(ev == null)
							continue;
						clsEventMenuItem em = new clsEventMenuItem(performer.getEventNameByID(ev.ID));
						em.p = performer;
						em.e = ev;
						em.frmCaller = OwnerPage;
						em.Click += OnAssignActions;
						sub.MenuItems.Add(em);
					}
					menu.MenuItems.Add(sub);
				}
			}
			if(evHandler != null)
			{
				mi = new MenuItem(objUIText.GetText(ep.objMenus, 5));
				mi.Click += evHandler;
				menu.MenuItems.Add(mi);
			}
			if(OwnerPage is EPForm)
			{
				if(DoCopy != null)
				{
					mi = new MenuItem(objUIText.GetText(ep.objMenus, 6));
					mi.Click += DoCopy;
					menu.MenuItems.Add(mi);
				}
				if(DoPaste != null)
				{
					mi = new MenuItem(objUIText.GetText(ep.objMenus, 7));
					mi.Click += DoPaste;
					menu.MenuItems.Add(mi);
				}
			}
			if(nMapItem == 0 && performer != null && OnShowPageMap != null)
			{
				int nPageID = (performer is EPForm) ? performer.ID : performer.ParentID;
				if(nPageID > 0)
				{
					MenuItemObject mo = new MenuItemObject(objUIText.GetText(ep.objMenus, 8));
					mo.data = nPageID;
					mo.Click += OnShowPageMap;
					menu.MenuItems.Add(mo);
				}
			}
			if(uiText != null && uiText.Length > 0 && !objUIText.ReadOnly)
			{
				menu.MenuItems.Add(new MenuItem("-"));
				menu.MenuItems.Add(objUIText.CreateUIMenuItem(uiText, OwnerPage));
			}
			if(CreatePerformerMenu != null && performer != null)
			{
				ContextMenu m = CreatePerformerMenu(menu, performer, OwnerPage);
				if(m != null)
					menu = m;
			}
			return menu;
		}
		/// <summary>Gives the new name to the task (bIsAction false) or action with ID TaskID wherever
		/// it is bound to an event of objApp or of the performers it holds, and wherever a bound task
		/// lists it.</summary>
		public static void UpdateActionName(IPerformer objApp, int TaskID, string name, bool bIsAction)
		{
			if(objApp == null)
				return;
			updateActionName(objApp, TaskID, name, bIsAction, new Hashtable());
		}
		private static void updateActionName(IPerformer p, int TaskID, string name, bool bIsAction, Hashtable visited)
		{
			if(visited.ContainsKey(p))
				return;
			visited[p] = true;
			int n = p.getEventCount();
			for(int i = 0; i < n; i++)
			{
				IEvent ev = p.getEventByIndex(i);
				if(ev == null)
					continue;
				clsEPBaseEvent be = ev.getBaseEvent();
				if(be != null)
					renameInTask(be.getTask(), TaskID, name, bIsAction, new Hashtable());
			}
			IPerformerParent parent = p as IPerformerParent;
			if(parent != null)
			{
				for(int i = 0; i < parent.ItemCount; i++)
				{
					IPerformer child = parent.Items(i, enumChildCreation.None);
					if(child != null)
						updateActionName(child, TaskID, name, bIsAction, visited);
				}
			}
			Control c = p as Control;
			if(c != null)
			{
				foreach(Control sub in c.Controls)
				{
					IPerformer child = sub as IPerformer;
					if(child != null)
						updateActionName(child, TaskID, name, bIsAction, visited);
				}
			}
		}
		private static void renameInTask(clsTask task, int TaskID, string name, bool bIsAction, Hashtable visited)
		{
			if(task == null || visited.ContainsKey(task))
				return;
			visited[task] = true;
			if(bIsAction)
			{
				// An action bound directly to an event is held by a task wrapper named after it.
				if(task.IsAction && task.ActionID == TaskID)
					task.sTaskName = name;
			}
			else if(!task.IsAction && task.nTaskID == TaskID)
			{
				task.sTaskName = name;
			}
			renameInActions(task.objActions, TaskID, name, bIsAction, visited);
			renameInActions(task.objActions2, TaskID, name, bIsAction, visited);
		}
		private static void renameInActions(clsAction[] actions, int TaskID, string name, bool bIsAction, Hashtable visited)
		{
			if(actions == null)
				return;
			for(int i = 0; i < actions.Length; i++)
			{
				clsAction a = actions[i];
				if(a == null)
					continue;
				if(bIsAction && a.nID == TaskID)
					a.sName = name;
				// An action that stands for a whole task or action list holds it in objTask.
				if(a.objTask != null)
					renameInTask(a.objTask, TaskID, name, bIsAction, visited);
			}
		}
		#endregion

		#region errors
		/// <summary>Reports an error: to the program's error handler (log and message) when there is
		/// one, otherwise in a message box.</summary>
		public static void NotifyException(object sender, Exception ex)
		{
			if(ex == null)
				return;
			string sInfo = ex.Message;
			Exception inner = ex.InnerException;
			while(inner != null)
			{
				sInfo += "\r\n" + inner.Message;
				inner = inner.InnerException;
			}
			string sMsgUser = sInfo;
			sInfo = "\r\n" + ((sender == null) ? "" : sender.GetType().FullName + ": ") + sInfo + "\r\n" + ex.StackTrace;
			if(OnException != null)
			{
				OnException(sender, sInfo, sMsgUser);
			}
			else
			{
				if(WriteLog != null)
				{
					try
					{
						WriteLog(sInfo);
					}
					catch
					{
					}
				}
				MsgBox(sender as Form, sMsgUser, sAppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion
	}
}
