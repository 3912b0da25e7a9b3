/*
 * Switches the main form between design and run mode, and runs deferred work on timer1: a caller
 * sets byTmFunc and enables timer1, and timer1_Tick disables the timer and dispatches on that
 * code. The shared flags are bLoading, which guards a toggle until case 1 runs; bExiting, which
 * stops findPerformer from opening pages during shutdown; and bReturnToDesign, which makes case 0
 * go back to design instead of exiting. The form also attaches and removes event handlers on
 * performers, validates renames, and loads DLL assemblies and registers their types. Further
 * timers show ads, receive and apply delta updates, delete directories and post monitor messages.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Web.UI;
using System.Reflection;
using System.Threading;
using EPControl;
using WindowsUtility;

namespace EP
{
	internal partial class frmMain : System.Windows.Forms.Form
	{
		#region App
		/// <summary>
		/// Decides e.bCancel by the kind of sender. A page is checked by the project against its
		/// page names, and a project by the project's own name check, which shows its own message
		/// and returns. A top-level performer (ParentID 0) is checked by the app, and a child
		/// performer by its parent page in the page ring. When the sender is a page or a performer,
		/// a refusal shows the shared "name in use" message.
		/// </summary>
		private void checkNewName(object sender, NameEventArgs e, Form dlgOwner)
		{
			EPForm objForm = sender as EPForm;
			// The flag is cleared first, so a sender of any other type, or a child whose parent
			// page is not in the ring, has its new name accepted.
			e.bCancel = false;
			if(objForm == null) 
			{
				if (sender is clsApp)
					return;
				clsPrj objPrj = sender as clsPrj;
				if (objPrj != null) 
				{
					// The local objPrj shadows the field, so "this." is needed to reach the
					// project that owns the name table.
					if (!this.objPrj.CheckPrjNewName(objPrj.nPrjID, e.sNewName))
					{
						e.bCancel = true;
						clsAppGlobals.MsgBox(dlgOwner, objUIText.GetText(clsUIep.objMainMsg, 19), objUIText.GetText(clsUIep.objMainMsg, 20));
					}
					return;
				}
				IPerformer objChild = sender as IPerformer;
				if (objChild != null) 
				{
					if(objChild.ParentID == 0)
						e.bCancel = !objApp.CheckNewChildName(objChild, e.sNewName);
					else 
					{
						EPForm objParent = objPageRing.FindPageByID(objChild.ParentID);
						if (objParent != null)
							e.bCancel = !objParent.CheckNewChildName(objChild, e.sNewName);
					}
				}
			}
			else 
			{
				e.bCancel = !objPrj.CanChangeToNewPageName(objForm.ID, e.sNewName);
			}
			if (e.bCancel) 
			{
				clsAppGlobals.MsgBox(dlgOwner, objUIText.GetText(clsUIep.objMainMsg, 34), objUIText.GetText(clsUIep.objMainMsg, 33));
			}
		}
		#endregion

		#region Design Run
        /// <summary>
        /// With ALLOW_ALL security, design is always allowed. Otherwise the current user and user
        /// list are dropped and LogOnOff is called, so a session from earlier does not carry over.
        /// Design is allowed only if LogOnOff leaves a user set and isDesigner returns zero or
        /// more.
        /// </summary>
        private bool canDesign()
        {
			ValueType objVal = (ValueType)((IProperties)objApp)[(byte)enumProperties.et_Security].objProperty.getCoreValue();
			enumSecurityTypes secType = clsPropSecurity.ToSecurityType(objVal);
			if (secType != enumSecurityTypes.ALLOW_ALL)
			{
				bool bValid = false;
				if (objUser != null)
				{
					objUser = null;
					if (objUserList != null)
					{
						objUserList.Close();
						objUserList = null;
					}
				}
				// objUser is non-null after this call only if LogOnOff assigns it.
				LogOnOff(null, null);
				if(objUser != null)
				{
                    int retVal = objUser.isDesigner();
                    bValid = retVal >= 0;
				}
				return bValid;
			}
			return true;
        }
		/// <summary>
		/// In run-only mode, or in run mode without design rights, the form never enters design. It
		/// schedules a delta update, then either shows the current page again or exits. Otherwise
		/// the switch is done under a lock, and the last steps are handed to timer1 case 1 after
		/// 500 ms.
		/// </summary>
		public void toggleDesignRun()
		{
			if (clsAppGlobals.bRunOnly || (clsAppGlobals.RunMode && !this.canDesign())){
				this.OnScheduleDeltaUpdate(null, null);
				if (clsAppGlobals.bRunOnly)
				{
					EPForm objCurPage = objPageRing.GetCurPage();
					if (objCurPage != null && !objCurPage.IsDisposed) 
						objCurPage.Show();
					else
						Application.Exit();
				}
				else
					Application.Exit();
				return;
			}
			lock(this)
			{
				// bLoading is cleared only by timer1_Tick case 1, so a second toggle that arrives
				// before that tick is ignored.
				if (bLoading)
					return;
				bLoading = true;
				bChangingRunDesignState = true;

				clsAppGlobals.CloseAllDialog();
			
				// Pages are cleared in both directions. Case 1 later restores the design pages, or
				// resumeRun opens the run pages.
				objPageRing.ClearPages();
				timer1.Interval = 500;

				if (clsAppGlobals.RunMode)
				{
					// Leaving run mode: the app's start/end event is fired with false, map
					// debugging is reset, and the main map and every non-null page map get
					// OnAppClose.
					objApp.FireStartEnd(false);
					clsAppGlobals.RunMode = false;
					bMapDebug = false;
					frmMap.ResetDebugState();
					SetDesignMode(false);
					if (objMap != null)
						objMap.OnAppClose();
					if (pageMaps != null) 
					{
						for(int i=0; i<pageMaps.Length; i++) 
						{
							if (pageMaps[i] != null) 
								pageMaps[i].OnAppClose();
						}
					}
				}
				else 
				{
					// When the run later ends and timer1 reaches case 0, this flag sends the app
					// back to design instead of exiting.
					bReturnToDesign = true;
					resumeRun();
				}
				// Code 1 makes the next timer1 tick finish the switch: it clears bLoading, and in
				// design mode it restores the pages.
				byTmFunc = 1;
				timer1.Enabled = true;
				bChangingRunDesignState = false;
			}
		}
        #endregion

        #region global key handler
        /// <summary>
        /// The override does not call the base method, so the form's KeyUp event is not raised.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
        }
        #endregion

        #region ApplyDelta
        /// <summary>
        /// Code 3 makes the next timer1 tick show the modal shutdown dialog. The delay is whatever
        /// interval timer1 last had.
        /// </summary>
        public void ScheduleFailureShutdown()
        {
            byTmFunc = 3;
            timer1.Enabled = true;
        }

        /// <summary>
        /// Code 6 makes the next timer1 tick call ReStart.
        /// </summary>
        public void ScheduleRestart()
        {
            byTmFunc = 6;
            timer1.Enabled = true;
        }

        /// <summary>
        /// Does nothing outside run mode. bExiting is held true while 100 rounds of queued messages
        /// are pumped, so handlers that run now see an exit in progress; findPerformer, for one,
        /// opens no pages. The flag is then cleared before the toggle.
        /// </summary>
        public void EnterDesign()
        {
            if (clsAppGlobals.RunMode)
            {
                bExiting = true;
                for (int i = 0; i < 100; i++)
                    Application.DoEvents();
                bExiting = false;
                toggleDesignRun();
            }
        }

        /// <summary>
        /// timer1 acts as a one-shot dispatcher: it disables itself first, so each scheduled code
        /// runs once. Codes 8 and 2 exit (8 passes this form as sender), 3 shows the shutdown
        /// dialog, 6 restarts, 7 and 0 end a run, and 1 finishes a design/run toggle. Any other
        /// value does nothing.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            switch (byTmFunc)
            {
                case 8:
                    ExitApp(this, new EventArgs());
                    break;
                case 2:
                    ExitApp(null, null);
                    break;
                case 3:
                    {
                        dlgShutdown objDlg = new dlgShutdown();
                        clsAppGlobals.ShowModule(objDlg, this);
                        objDlg.Dispose();
                    }
                    break;
                case 6:
                    ReStart();
                    break;
                case 7:
			        // Code 7 ends the run only when every page is hidden. If one is still visible,
			        // the exit is called off by clearing bExiting.
			        if (!objPageRing.AllHidden()) 
			        {
				        bExiting = false;
				        break;
			        }
                    goto case 0;
				case 0:
					// Ending a run: if the run was started from design, go back to design. A kiosk
					// app asks first, and on refusal shows the home page again, or reopens the
					// project file if no project is loaded. Any other app exits.
					if (bReturnToDesign) 
					{
						EnterDesign();
						break;
					}
					else if (objApp.AppType == enumAppTypes.Kiosk) 
					{
						dlgAskKiskExit objDlg = new dlgAskKiskExit();
						if (clsAppGlobals.ShowModule(objDlg) == DialogResult.OK) 
						{
							ExitApp(null, null);
							break;
						}
						else 
						{
							bExiting = false;
							if (objPrj != null) 
								OpenShowPage(objPrj.HomePageID);
							else if (!OpenApp(sPrjFile, true, false)) 
							{
								clsAppGlobals.NotifyException(this, new Exception("Re-start project failed"));
							}
							break;
						}
					}
					ExitApp(null, null);
					break;
				case 1:
					// Second half of toggleDesignRun. Clearing bLoading lets the next toggle
					// through. In design mode, if restoring leaves the page ring empty (start
					// index below 0), the project's home page is opened.
					if(this.Visible) 
					{
						this.KeyPreview = true;
						this.Refresh();
					}
					bLoading = false;
					if (!clsAppGlobals.RunMode) 
					{
						restoreDesignPages();
						if (objPageRing.getStartIndex() < 0) 
						{
							OpenShowPage(objPrj.objPrj.nHomePageID);
						}
					}
					break;
            }
        }
        #endregion

        #region Handlers
        /// <summary>
        /// Returns "InstanceName.EventName", or an empty string if no performer matches. bCreate is
        /// true, so a page that is not open may be opened to find it.
        /// </summary>
        public string GetEventName(int PageID, int CtrlID, int EventID)
		{
			IPerformer objTmp = findPerformer(PageID, CtrlID, true, false);
			if (objTmp != null) 
				return objTmp.InstanceName + '.' + objTmp.getEventNameByID(EventID);
			return "";
		}

		/// <summary>
		/// PageID 0 with ctrlID 0 is the app itself. PageID -1 means ctrlID is really a page ID.
		/// Any other negative ID returns null. A page is looked up in the open pages, then the load
		/// buffer, then the last loaded page if it is that page, and is opened only when bCreate is
		/// set and the app is not exiting.
		/// </summary>
		public IPerformer findPerformer(int PageID, int ctrlID, bool bCreate, bool bShow)
		{
			if (PageID == 0 && ctrlID == 0) 
				return objApp;

			// While a library item is edited, every lookup except (0, 0) goes to it, with the IDs
			// still raw and before the -1 remapping.
			if (objLibItem != null)
				return objLibItem.findPerformer(PageID, ctrlID, bCreate, bShow);

			if (PageID == -1) 
			{
				// For example, (-1, 12) becomes (12, 0), which returns page 12 itself. (-1, 0)
				// becomes (0, 0) and returns the app in the branch below.
				PageID = ctrlID;
				ctrlID = 0;
			}

			if (PageID < 0 || ctrlID < 0)
				return null;

            IPerformer objPerformer = null;
            
            if (PageID == 0)
            {
                if (ctrlID == 0)
                    objPerformer = objApp;
                else
                {
                    // The app's top-level controls are scanned in order. A direct ID match wins,
                    // and otherwise each container child is searched through
                    // ObjData.GetChildPerformer. The first hit ends the scan.
                    for (int i = 0; i < objApp.ControlCount; i++)
                    {
                        if (objApp.GetChild(i).ID == ctrlID)
                        {
                            objPerformer = objApp.GetChild(i);
                            break;
                        }
                        IPerformerParent objParent = objApp.GetChild(i) as IPerformerParent;
                        if (objParent != null)
                        {
                            objPerformer = ObjData.GetChildPerformer(objParent, ctrlID);
                            if (objPerformer != null)
                                break;
                        }
                    }
                }
            }
            else
            {
                EPForm objPage = objPageRing.FindPageByID(PageID);
                if (objPage == null)
                    objPage = clsAppGlobals.pageLoadBuffer.GetPage(PageID);
                if (objPage == null && objPrj.LastLoadedPage != null && objPrj.LastLoadedPage.ID == PageID)
                    objPage = objPrj.LastLoadedPage;
                if (objPage == null)
                {
                    if (bCreate && !bExiting)
                        objPage = OpenShowPage(PageID, bShow);
                }
                if (objPage != null)
                {
                    if (ctrlID == 0)
                        objPerformer = objPage;
                    else
                    {
                        // A registered dialog hook gets the first chance at a control ID. The
                        // page's own components are searched only if the hook returns null.
                        if (clsAppGlobals.onDlgFindPerformer != null)
                        {
                            objPerformer = clsAppGlobals.onDlgFindPerformer(PageID, ctrlID, bCreate, bShow);
                        }
                        if (objPerformer == null)
                        {
                            objPerformer = objPage.FindComponentByID(ctrlID);
                        }
                    }
                }
            }
            return objPerformer;
		}

		public void ResetTopMost()
		{
		}

		/// <summary>
		/// Opens the task picker, with the event's current action or task preselected, and applies
		/// the choice when nRetID is not zero. An IEvent2 keeps the choice on the event itself. Any
		/// other event saves the handler to the project or the library item, reloads the handlers
		/// of the affected owners, and then makes sure ev holds the new task. Returns true only
		/// when a choice was applied. Any exception is logged, and false is returned.
		/// </summary>
		private bool SelectEventHandler(IPerformer p, IEvent ev)
		{
			bool bRet = false;
			try
			{
				int nPageID, nCtrlID;
				ParsePerformerID(p, out nPageID, out nCtrlID);
			
				frmTasks dlg = new frmTasks();
				dlg.dlgUsage = enumTaskSelect.TaskUnknown;
				dlg.objLib = this.objLibItem;
				dlg.loadData();

				bool bLocated = false;
				clsEPBaseEvent obj = ev.getBaseEvent();
                clsTask objTask = obj.getTask();
                if (objTask != null)
                {
                    // A task with ID 0 that holds entries stands for a single action, so the
                    // picker is set to that action's project and ID. Otherwise it is set to the
                    // task.
                    if (objTask.Count1 > 0 || objTask.Count2 > 0)
                    {
                        if (objTask.nTaskID == 0)
                        {
                            dlg.LocateAction(objTask.objActions[0].PrjID, objTask.objActions[0].nID);
                            bLocated = true;
                        }
                        else
                        {
                            dlg.LocateTask(objTask.nTaskID);
                            bLocated = true;
                        }
                    }
                }

                if (!bLocated)
                {
                    dlg.LocateDefault();
                }
				dlg.Start(this);
				if (dlg.nRetID != 0) 
				{
					bool bLastIsAction = dlg.dlgUsage == enumTaskSelect.TaskAction;
					int nEventID = ev.ID;
					int nNewTaskID = dlg.nRetID;
                    // The last choice is remembered for the next picker only when a project, not a
                    // library item, is edited.
                    if (objLibItem == null)
                    {
                        frmTasks.nLastHandlerID = nNewTaskID;
                    }
					p.Changed = true;
					IEvent2 evTmp = ev as IEvent2;
					if (evTmp != null) 
					{
						evTmp.IsAction = bLastIsAction;
						evTmp.ActionTaskID = nNewTaskID;
						ev.getBaseEvent().setTask(this.objPrj.LoadEventHandler(evTmp.IsAction, evTmp.ActionTaskID));
                        if (objLibItem == null)
                        {
                            frmTasks.bLastIsTask = dlg.dlgUsage != enumTaskSelect.TaskAction;
                        }
					}
					else 
					{
						if (dlg.dlgUsage == enumTaskSelect.TaskAction) 
						{
                            if (objLibItem == null)
                            {
                                if (!objPrj.CheckActionID(nNewTaskID))
                                    throw new Exception("Invalid ActionID:" + nNewTaskID.ToString());
                                frmTasks.bLastIsTask = false;
                            }
							clsPerformerCollect coll = p as clsPerformerCollect;
							// For a collection, each member whose page ID is not 0 and control ID
							// is not negative is saved under its own event ID, which findEventID
							// maps from the shared event.
							if (coll != null) 
							{
								for (int i = 0; i < coll.Count; i++) 
								{
                                    ParsePerformerID(coll[i], out nPageID, out nCtrlID);
									if (nPageID != 0 && nCtrlID >= 0) 
									{
										int nSence = coll.findEventID(i, nEventID);
                                        if (objLibItem == null)
                                        {
                                            objPrj.SaveEventHandler(nPageID, nCtrlID, nSence, nNewTaskID, (int)enumTask.Action);
                                        }
                                        else
                                        {
                                            objLibItem.SaveEventHandler(nPageID, nCtrlID, nSence, nNewTaskID, (byte)enumTask.Action);
                                        }
									}
								}
                                clsAction objAction = null;
                                if (objLibItem == null)
                                {
                                    objAction = objPrj.LoadAction(null, nNewTaskID);
                                }
                                else
                                    objAction = objLibItem.GetAction(nNewTaskID);

                                if (objAction != null)
                                {
                                    // The action is wrapped in a one-action task with ID -1, so
                                    // the collection can show its name for the event.
                                    clsTask newTask = new clsTask();
                                    newTask.nTaskID = -1;
                                    newTask.objActions = new clsAction[1];
                                    newTask.objActions[0] = objAction;
                                    newTask.sTaskName = objAction.sName;
                                    coll.SetEventTaskName(nEventID, newTask);
                                }
							}
							else
                            {
                                // A single performer is saved under ev.ID, with the IDs parsed at
                                // the start.
                                if (objLibItem == null)
                                {
                                    objPrj.SaveEventHandler(nPageID, nCtrlID, nEventID, nNewTaskID, (int)enumTask.Action);
                                }
                                else
                                {
                                    objLibItem.SaveEventHandler(nPageID, nCtrlID, nEventID, nNewTaskID, (byte)enumTask.Action);
                                }
                            }
						}
						else if (dlg.dlgUsage == enumTaskSelect.TaskTask) 
						{
                            if (objLibItem == null)
                            {
                                if (!objPrj.CheckTaskID(nNewTaskID))
                                    throw new Exception("Invalid TaskID:" + nNewTaskID.ToString());
                                frmTasks.bLastIsTask = true;
                            }
							clsPerformerCollect coll = p as clsPerformerCollect;
							if (coll != null) 
							{
								for (int i = 0; i < coll.Count; i++) 
								{
                                    ParsePerformerID(coll[i], out nPageID, out nCtrlID);
									if (nPageID != 0 && nCtrlID >= 0) 
									{
										int nSence = coll.findEventID(i, nEventID);
                                        if (objLibItem == null)
                                        {
                                            objPrj.SaveEventHandler(nPageID, nCtrlID, nSence, nNewTaskID, (int)enumTask.SubTask);
                                        }
                                        else
                                        {
                                            objLibItem.SaveEventHandler(nPageID, nCtrlID, nSence, nNewTaskID, (byte)enumTask.SubTask);
                                        }
                                    }
								}
                                clsTask newTask = null;
                                if (objLibItem == null)
                                {
                                    newTask = objPrj.LoadRootTask(nNewTaskID);
                                }
                                else
                                    newTask = objLibItem.GetTask(nNewTaskID, false);

                                if (newTask != null)
                                {
                                    coll.SetEventTaskName(nEventID, newTask);
                                }
							}
							else
                            {
                                if (objLibItem == null)
                                {
                                    objPrj.SaveEventHandler(nPageID, nCtrlID, nEventID, nNewTaskID, (int)enumTask.SubTask);
                                }
                                else
                                {
                                    objLibItem.SaveEventHandler(nPageID, nCtrlID, nEventID, nNewTaskID, (byte)enumTask.SubTask);
                                }
                            }
                        }

                        // Open instances are reloaded so they run the new handler: the app when
                        // the page ID is 0, otherwise every open page built from the same
                        // template.
                        if (objLibItem == null)
                        {
                            if (nPageID == 0)
                                objPrj.LoadPageEventHandlers(objApp);
                            else
                                objPageRing.ActOnPageTemplate(objPrj.GetPageTemplateID(nPageID), new fnPageWork(LoadPageEventhandler));
                        }
                        else
                        {
                            objLibItem.ReloadEventHandler(nPageID);
                        }
						// After the reload, ev may already hold the choice. For example, if action
						// 42 was picked and the reloaded task has Count1 1 with objActions[0].nID
						// 42, nothing more is set. Otherwise the handler is loaded and set on ev
						// directly.
						bool bActSame = false;
						if (ev.hasHandler()) 
						{
							clsTask obj2 = ev.getBaseEvent().getTask();
							if (bLastIsAction) 
							{
								if (obj2.Count1 == 1 && obj2.objActions[0].nID == nNewTaskID) 
									bActSame = true;
							}
							else 
							{
								if (obj2.nTaskID == nNewTaskID) 
									bActSame = true;
							}
						}
						if (!bActSame)
                        {
                            if (objLibItem == null)
                            {
                                ev.getBaseEvent().setTask(objPrj.LoadEventHandler(bLastIsAction, nNewTaskID));
                            }
                            else
                            {
                                ev.getBaseEvent().setTask(objLibItem.GetTask(nNewTaskID, bLastIsAction));
                            }
                        }
					}
					bRet = true;
				}
                ResetTopMost();
			}
			catch(Exception ex)
			{
				string msg = "\r\n***********************************\r\n";
				msg += ex.Message + "\r\n" + ex.StackTrace;
								
				logError(msg, this);
			}
			return bRet;
		}

		/// <summary>
		/// Removes a handler. For a collection, each qualifying member's stored handler is deleted
		/// under its mapped event ID and its event task is cleared, and then the collection's shown
		/// name is cleared. For one performer, an IEvent2 just has ActionTaskID set to 0, and any
		/// other event has its project record deleted. In every case ev's task is cleared and p is
		/// marked changed. Always returns true.
		/// </summary>
		private bool DeleteEventHandler(IPerformer p, IEvent ev)
		{
			bool bRet = true;
			int nPageID, nCtrlID;
			int nEventID = ev.ID;
			clsPerformerCollect coll = p as clsPerformerCollect;
			if (coll != null) 
			{
				for (int i=0; i<coll.Count; i++) 
				{
                    ParsePerformerID(coll[i], out nPageID, out nCtrlID);
                    if (nPageID != 0 && nCtrlID >= 0)
                    {
						int nSence = coll.findEventID(i, nEventID);
                        objPrj.DeleteEventHandler(nPageID, nCtrlID, nSence);
						IEvent objEv = coll[i].getEventByID(nSence);
						if (objEv != null)
							objEv.getBaseEvent().setTask(null);
					}
				}
				coll.SetEventTaskName(nEventID, null);
			} 
			else 
			{
				ParsePerformerID(p, out nPageID, out nCtrlID);
				IEvent2 objEvent2 = ev as IEvent2;
				if (objEvent2 == null)
                    objPrj.DeleteEventHandler(nPageID, nCtrlID, nEventID);
				else
					objEvent2.ActionTaskID = 0;
			}
			ev.getBaseEvent().setTask(null);
			p.Changed = true;
			return bRet;
		}

		/// <summary>
		/// Applies a renamed action or task to the app and then to each page in the ring, following
		/// getNextIndex until it returns a negative index.
		/// </summary>
		public void UpdateActionName(int TaskID, string name, bool bIsAction)
		{
			clsAppGlobals.UpdateActionName(objApp, TaskID, name, bIsAction);
			int i = objPageRing.getStartIndex();
			while(i >= 0) 
			{
				EPForm objForm = objPageRing.getPageByIndex(i);
				if (objForm != null) 
				{
					clsAppGlobals.UpdateActionName(objForm, TaskID, name, bIsAction);
				}
				i = objPageRing.getNextIndex(i);
			}
		}

		/// <summary>
		/// Each assembly is stored in the project first, so its register gets the new record ID
		/// before the set is merged into the loaded assemblies.
		/// </summary>
		public void OnSaveAssemblies(clsTypeAssembly[] objAssemblies)
		{
			for(int i=0; i<objAssemblies.Length; i++) 
			{
				int nLibID = objPrj.InsertAssembly(objAssemblies[i].Filename, 1);
				objAssemblies[i].AssemblyReg.AssemblyID = nLibID;
				objPrj.InsertInterface(nLibID, objAssemblies[i].InterfaceName());
			}
			objLoadables.MergeAssemblies(objAssemblies);
		}

		/// <summary>
		/// Drops the assembly from the project, from the loaded set and from every loadable-type
		/// registry.
		/// </summary>
		public void OnRemoveAssembly(int AssemblyID)
		{
			objPrj.RemoveAssembly(AssemblyID);
			objLoadables.removeAssembly(AssemblyID);
			if (loadableTypes != null) 
			{
				for(int i=0; i<loadableTypes.Length; i++) 
					loadableTypes[i].RemoveAssembly(AssemblyID);
			}
		}

        /// <summary>
        /// Returns null if assembly not refered to, otherwise an array of "PageName" or "Application".
        /// </summary>
        public string[] OnCheckAssemblyUsed(clsTypeAssembly objFile, dlgDelType dlg)
        {
            string[] sRet = null;
            if(objLoadables != null) 
            {
                int nIdx = objLoadables.FindAssemblyByID(objFile.AssemblyID); 
                if(nIdx >= 0) 
                {
                    clsAssemblyReg objReg = objLoadables[nIdx];
                    // While this hook is set, the loading of any performer that comes from the
                    // assembly calls FlagUsage, which sets bAssemblyUsed. The flag is reset before
                    // each object is loaded, so each check stands alone. If the assembly ID is not
                    // among the loaded ones, null is returned and no dialog is shown.
                    clsAppGlobals.OnLoadableLoad = new fnOnAssemblyUsed(objReg.FlagUsage);

                    objReg.bAssemblyUsed = false;
                    objPrj.LoadAppObject();
                    if (objReg.bAssemblyUsed) 
                    {
                        sRet = new string[1];
                        sRet[0] = "Application";
                    }

                    EPForm objForm;
                    int nTotalPages = objPrj.GetPageCount();
                    if (nTotalPages > 0) 
                    {
                        // Progress runs from 1/n up to 1. With 4 pages it reports 0.25, 0.5, 0.75
                        // and 1.0.
                        double perc = 1.0 / nTotalPages;
                        int i = 1;
                        clsRec objRec = objPrj.GetAllPageIDs();
                        while(objRec.dr.Read()) 
                        {
                            dlg.SetCheckingProgress(i*perc);
                            objReg.bAssemblyUsed = false;
                            // Read from the application file: an open page is created anew, so its
                            // performers report their DLL.
                            objForm = objPrj.LoadPageTemplateObject(objRec.dr.GetInt32(0));
                            // Event handlers are loaded only when the template alone did not flag
                            // the DLL, since one hit is enough for the page.
                            if (!objReg.bAssemblyUsed)
                                objPrj.LoadPageEventHandlers(objForm);
                            if (objReg.bAssemblyUsed)
                            {
                                int nIdx2;
                                if (sRet == null) 
                                {
                                    sRet = new string[1];
                                    nIdx2 = 0;
                                }
                                else 
                                {
                                    // The result grows by one slot for each hit, by copying into a
                                    // new array.
                                    nIdx2 = sRet.Length;
                                    string[] sTmp = new string[nIdx2 + 1];
                                    for(int j=0; j<nIdx2; j++) 
                                    {
                                        sTmp[j] = sRet[j];
                                    }
                                    sRet = sTmp;
                                }
                                sRet[nIdx2] = objForm.InstanceName;
                            }
                            i++;
                        }
                        objRec.Close();
                    }
                    // The hook is cleared again, so later loads are not counted.
                    clsAppGlobals.OnLoadableLoad = null;
                }
            }
            // The pages and the application that use the DLL are shown to the user.
            if (sRet != null)
            {
                dlgPerformerUsage dlgUsage = new dlgPerformerUsage();
                dlgUsage.setFileName(objFile.Filename);
                for (int k = 0; k < sRet.Length; k++)
                    dlgUsage.AddItem(sRet[k]);
                clsAppGlobals.ShowModule(dlgUsage, dlg);
                dlgUsage.Dispose();
            }
            return sRet;
        }
		#endregion

        #region Assemblies

        private void LoadAssembly(string path)
        {
            // Only files whose extension is reported as "dll" are tried.
            if (clsFileUtil.GetFileExt(path) != "dll")
                return;
            // Paths are made absolute so the same file is registered under one
            // spelling.
            path = Path.GetFullPath(path);
            try
            {
                clsAssemblyReg assemblyReg = new clsAssemblyReg(1, path, 1);
                // A file counts only if an assembly was loaded from it. It is then stored in the
                // project, and the record ID returned is kept on its register.
                if (assemblyReg.LoadedAssembly != null)
                {
                    int nLibID = objPrj.InsertAssembly(path, 1);
                    assemblyReg.AssemblyID = nLibID;
                    objLoadables.AppendAssembly(assemblyReg);
                }
            }
            catch (System.BadImageFormatException)
            { // ignore native dll
            }
            catch
            { // ignore non-assembly dll
            }
        }

        private void LoadAssemblies()
        {
            // The set is rebuilt: first every DLL in the application's base directory, with queued
            // messages pumped between files, then the project's recorded DLLs whose IDs were not
            // loaded from that directory.
            objLoadables = new clsAssemblies();
            string[] fNames = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll");
            for (int i = 0; i < fNames.Length; i++)
            {
                LoadAssembly(fNames[i]);
                Application.DoEvents();
            }
            // The DLLs of performer types added to the application (Project > Performer types)
            // from elsewhere.
            System.Collections.ArrayList added = new System.Collections.ArrayList();
            // The paths are collected and the reader is closed before loading, so InsertAssembly
            // inside LoadAssembly does not run while this record is open. A path that ResolvePath
            // returns as null is skipped.
            clsRec objRec = objPrj.LoadAssemblies();
            while (objRec.dr.Read())
            {
                if (objLoadables.FindAssemblyByID(objRec.dr.GetInt32(0)) < 0)
                    added.Add(clsAssemblyReg.ResolvePath(objRec.dr.GetString(1)));
            }
            objRec.Close();
            foreach (string sFile in added)
            {
                if (sFile != null)
                    LoadAssembly(sFile);
            }
        }

        /// <summary>
        /// Runs in two passes over the loaded assemblies. The first registers each loadable
        /// interface found, and throws if registration leaves loadableTypes null or returns an
        /// index outside it. The second offers every exported concrete class not named EPForm to
        /// each registry's CheckAddType. A failure there is reported per type and does not stop the
        /// loop. An assembly whose exported types cannot be read is skipped. Returns true, or
        /// throws.
        /// </summary>
        public bool LoadAssemblies(object param1)
        {
            int i;
            LoadAssemblies();
            if (objLoadables != null)
            {
                for (i = 0; i < objLoadables.Count; i++)
                {
                    int nTypeIdx;
                    clsTypes[] xTypes = objLoadables[i].FindLoadableInterface();
					if (xTypes != null)
					{
						for (int j = 0; j < xTypes.Length; j++)
						{
							nTypeIdx = OnRegisterTypes(xTypes[j]);
							if (loadableTypes == null) throw new Exception("Registering types failed");
							if (nTypeIdx < 0 || nTypeIdx >= loadableTypes.Length)
								throw new Exception("idx mismatch loadableTypes");
						}
					}
                }
            }
            if (loadableTypes == null)
                throw new Exception("extended interface is null");
            if (objLoadables != null)
            {
                for (i = 0; i < objLoadables.Count; i++)
                {
                    Assembly objAssembly = objLoadables[i].LoadedAssembly;
                    if (objAssembly != null)
                    {
					    Type[] exTypes;
					    try
					    {
						    exTypes = objAssembly.GetExportedTypes();
					    }
					    catch { exTypes = null; }

					    if(exTypes != null) 
					    {
						    for(int j=0; j<exTypes.Length; j++) 
						    {
							    if(exTypes[j].IsClass && !exTypes[j].IsAbstract && exTypes[j].Name.CompareTo("EPForm") != 0) 
							    {
								    for(int k=0; k<loadableTypes.Length; k++) 
								    {
									    try 
									    {
										    loadableTypes[k].CheckAddType(exTypes[j], objLoadables[i]);
									    }
									    catch(Exception ex) 
									    {
										    clsAppGlobals.NotifyException(this, ex);
									    }
								    }
							    }
						    }
					    }
                    }
                }
            }
            clsToolList.AddTypes();
			clsToolList.dlgReport = null;
            return true;
        }
        #endregion

        #region Check failedFile
		/// <summary>
		/// Treats sender's text as a file path and compares the file's last write time with the
		/// time stored under the file's name, without extension, in the "TypeFiles" registry
		/// values. Returns true and stores the new time only if the file is newer. Returns false
		/// for a null sender or an unchanged file. Returns true if an exception is reported.
		/// </summary>
		private bool onCheckFailedFile(object sender)
		{
			bool bRet = true;
			if (sender == null)
			{
				return false;
			}
			try 
			{
				WindowsUtility.WinUtilEP objWinUtil = new WindowsUtility.WinUtilEP("TypeFiles");
				string s = sender.ToString();
				string sName = System.IO.Path.GetFileNameWithoutExtension(s);
				System.IO.FileInfo objFile = new System.IO.FileInfo(s);
			
				DateTime dtSave = objWinUtil.GetRegValueDateTime(sName);
				if (dtSave >= objFile.LastWriteTime) 
				{
					bRet = false;
				}
				else 
				{
					// The write time is also compared truncated to whole seconds. For example, a
					// stored 10:15:30.000 against a file time of 10:15:30.450 fails the first test
					// but passes this one, so the file still counts as unchanged.
					DateTime miniDt = new DateTime(objFile.LastWriteTime.Year,objFile.LastWriteTime.Month,
						objFile.LastWriteTime.Day,
						objFile.LastWriteTime.Hour,
						objFile.LastWriteTime.Minute,
						objFile.LastWriteTime.Second);
					if (dtSave >= miniDt) 
					{
						bRet = false;
					}
					else 
					{
						objWinUtil.SetRegValue(sName, objFile.LastWriteTime);
					}
				}
			}
			catch(Exception ex)
			{
				clsAppGlobals.NotifyException(sender, ex);
			}
			return bRet;
		}
        #endregion

		#region screen saver ads
		private void tmAds_Tick(object sender, System.EventArgs e)
		{
			// Acts only on every fifth tick.
			nAdsTmCount ++;
			if (nAdsTmCount < 5)
				return;
			nAdsTmCount = 0;
			// Once the ads have run (nMax above 0), a run-only app shuts down; otherwise the
			// cursor is shown again and the form switches back toward design. Before that, the ads
			// form is kept open, and is created again if it was disposed.
			if (frmAds.nMax > 0) 
			{
				if (clsAppGlobals.bRunOnly) 
				{
					clsAppGlobals.CloseAllDialog();
					shutdownApp(this);	// ExitApp on timer1, once the closed dialogs have left their modal loops
					return;
				}
				WinUtil.ShowCursor(true);
				this.toggleDesignRun();
			}
			else 
			{
				if (objAds != null && objAds.IsDisposed)
					objAds = null;
				if (objAds == null) 
				{
					objAds = new frmAds();
					objAds.TopLevel = true;
					objAds.Show();
				}
			}
		}
        #endregion

		#region Delta Update
		private void tmDeltaReceiver_Tick(object sender, System.EventArgs e)
		{
			string s;
			int nRet;
			// On success the applied count is logged, and a count above 0 schedules the user
			// prompt. On failure the message is logged. An nRet of -1 schedules the shutdown
			// dialog through timer1 code 3; any other failure shows the message with 10000 passed
			// to frmInfo.ShowMessage. "u" gives the universal sortable date-time text.
			if (objDeltaReceiver.CheckReceive(out nRet, out s)) 
			{
				string szMsg = System.DateTime.Now.ToString("u") + " delta update applied:" + nRet.ToString();
                WinUtil.WriteLog(szMsg);
				if (nRet > 0) 
					this.ScheduleApplyDelta();
			}
			else 
			{
				string szMsg = System.DateTime.Now.ToString("u") + " delta update failed. " + s;
				WinUtil.WriteLog(szMsg);
				if (nRet == -1) 
				{
					this.ScheduleFailureShutdown();
				}
				else 
				{
					frmInfo.ShowMessage(szMsg, 10000);
				}
			}
		}
		#endregion

        #region delete dir thread
        /// <summary>
        /// Appends the directory to the static list by copying it into an array one slot longer. A
        /// one-shot threading timer is then created to call onDelDir after 1000 ms. Each call
        /// replaces the timer held in tmDelDir.
        /// </summary>
        public static void ScheduleDelDirs(string sDir)
        {
            int i;
            if (sDirsToDelete == null)
            {
                sDirsToDelete = new string[1];
                i = 0;
                sDirsToDelete[i] = sDir;
            }
            else
            {
                string[] sA;
                lock (sDirsToDelete)
                {
                    i = sDirsToDelete.Length;
                    sA = new string[i + 1];
                    for (int j = 0; j < i; j++)
                    {
                        sA[j] = sDirsToDelete[j];
                    }
                    sDirsToDelete = sA;
                    sDirsToDelete[i] = sDir;
                }
            }
			tmDelDir = new System.Threading.Timer(new TimerCallback(onDelDir), null, 1000, System.Threading.Timeout.Infinite);
        }

		/// <summary>
		/// Runs on a thread-pool thread. Each entry that is not blank is deleted with its contents
		/// and then blanked, so a retry skips the directories already removed. When all succeed,
		/// the list and the timer are dropped. On any failure, read-only attributes are removed
		/// from the entries still left and the deletion is tried again after 100 ms.
		/// </summary>
		private static void onDelDir(object state)
		{
			if (sDirsToDelete != null) 
			{
                lock (sDirsToDelete)
                {
                    bool bSuceed = true;
                    try
                    {
                        if (sDirsToDelete != null)
                        {
                            for (int i = 0; i < sDirsToDelete.Length; i++)
                            {
                                if (sDirsToDelete[i].Length > 0)
                                {
                                    Directory.Delete(sDirsToDelete[i], true);
                                    sDirsToDelete[i] = "";
                                }
                            }
                            sDirsToDelete = null;
                        }
                        tmDelDir = null;
                    }
                    catch
                    {
                        bSuceed = false;
                    }
                    if (!bSuceed)
                    {
                        try
                        {
                            for (int i = 0; i < sDirsToDelete.Length; i++)
                            {
                                if (sDirsToDelete[i].Length > 0)
                                {
                                    UtilFiles.RemoveReadOnly(sDirsToDelete[i]);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            clsAppGlobals.NotifyException(null, ex);
                        }
                        tmDelDir = new System.Threading.Timer(new TimerCallback(onDelDir), null, 100, System.Threading.Timeout.Infinite);
                    }
                }
            }
        }
        #endregion

		/// <summary>
		/// Posts WM_USER+3 to the window handle held by clsScreenUpload, without waiting for it to
		/// be handled.
		/// </summary>
		private static void onCrashMonitor(object state)
		{
			clsScreenUpload screenUpload = new clsScreenUpload();
			int hWnd = screenUpload.hWnd;
			WinUtil.PostMessage(new IntPtr(hWnd), WinUtil.WM_USER+3, 0, 0);
		}

		/// <summary>
		/// Posts WM_USER+101 to the same window, without waiting.
		/// </summary>
		public static void onConfigChange()
		{
			clsScreenUpload screenUpload = new clsScreenUpload();
			int hWnd = screenUpload.hWnd;
			WinUtil.PostMessage(new IntPtr(hWnd), WinUtil.WM_USER+101, 0, 0);
		}

		/// <summary>
		/// Builds one line per non-null device monitor, as "DeviceID - HealthInfo - time", and
		/// stores the text as the upload's device info. When there are no monitors, nothing is
		/// stored.
		/// </summary>
		private static void onHealthMonitor(object state)
		{
			clsScreenUpload screenUpload = new clsScreenUpload();
			
			int n = clsAppGlobals.DeviceMonitorCount;
			if (n > 0) 
			{
				IHealthMonitor obj;
				string szInfo = ""; 
				string szTmp;
				for(int i=0; i<n; i++) 
				{
					obj = clsAppGlobals.GetDeviceMonitor(i);
					if (obj != null) 
					{
						szTmp = obj.DeviceID() + " - " + obj.HealthInfo() + " - " + System.DateTime.Now.ToString("u") + "\r\n";
						szInfo += szTmp;
					}
					Application.DoEvents();
				}
				screenUpload.DevicesInfo = szInfo;
			}
		}

		/// <summary>
		/// Only enables the timer; the tick asks the user before anything is applied.
		/// </summary>
		public void ScheduleApplyDelta()
		{
			tmApplyDelta.Enabled = true;
		}

		/// <summary>
		/// param1 must be a clsDeltaReturn, or the cast throws. It receives the release count and
		/// the error text, and the return value is ProcessReleases' result.
		/// </summary>
		public static bool applyDelta(object param1)
		{
			bool bRet = false;
			int nCnt;
			string sErr;
			clsDeltaReceiver objDeltaReceiver = new clsDeltaReceiver();
			bRet = objDeltaReceiver.ProcessReleases(out nCnt, out sErr);
			clsDeltaReturn objTmp = (clsDeltaReturn)param1;
			objTmp.nCount = nCnt;
			objTmp.sErr = sErr;
			return bRet;
		}

		private void tmApplyDelta_Tick(object sender, System.EventArgs e)
		{
			tmApplyDelta.Enabled = false;
			// While a delta cannot be applied, the timer is enabled again, so the check repeats at
			// the current interval.
			if(this.bCannotApplyDelta)
			{
				tmApplyDelta.Enabled = true;
				return;
			}

			dlgAskApplyDelta objDlg = new dlgAskApplyDelta();
			if (clsAppGlobals.ShowModule(objDlg, this) == DialogResult.Yes) 
			{
				objDlg.Dispose();
				string sCommand, sDir;
				int nRet;
				string sVerbose;
				string sPara = this.Handle.ToInt32().ToString();
				// The command line is "/U<window handle>_<Active property>_<Y for kiosk, else N>_"
				// followed by the quoted project file. update.exe is started from the executable's
				// folder, with the project's folder as working directory.
				sCommand = "/U" + sPara + "_" + ((IProperties)objApp).getProperty((byte)enumProperties.et_Active, null).ToString() + "_";
				if (objApp.AppType == enumAppTypes.Kiosk)
					sCommand += "Y_\"";
				else 
					sCommand += "N_\"";
				sCommand += sPrjFile;
				sCommand += "\"";
				sDir = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
				sDir = WinUtil.MakePath(sDir) + "update.exe";
				nRet = WinUtil.ShellExecute(
					this.Handle,
					"open",
					sDir,
					sCommand,
					System.IO.Path.GetDirectoryName(sPrjFile),
					5);//SW_SHOW

				// ShellExecute returns a value of 32 or less on failure. Then the command is
				// logged and the app keeps running; otherwise the app exits so the updater can
				// take over.
				if (nRet <= 32) 
				{
					sVerbose = "Error restarting...\r\n";
					sVerbose += Application.ExecutablePath;
					sVerbose += "\r\n";
					sVerbose += sCommand;
					logError(sVerbose, this);
				}
				else 
				{
					ExitApp(null, null);
				}
			}
			else 
			{
				objDlg.Dispose();
				// When the user declines, the prompt returns every 60000 ms.
				tmApplyDelta.Interval = 60000;
				tmApplyDelta.Enabled = true;
			}
		}
    };
}
