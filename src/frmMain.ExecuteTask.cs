/*
 * Runs a task's actions when the program is in run mode, and also holds the main window's handlers
 * that open the tool windows and pages. ExecuteTask picks the task's IF or ELSE action list and
 * hands each action to the debug hook. It then finds the action's performer, binds event data and
 * group-relative owners into a clone of the action, and calls DO. Nested tasks recurse through
 * ExecuteTask. The shared nCallLevel counter rises by one for each nesting level and sets the
 * trace indents. OpenShowPage loads a page off-screen, checks permission, lays out its controls
 * and then starts it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EPControl;
namespace EP
{
	internal partial class frmMain : System.Windows.Forms.Form
	{
		#region ExecuteTask
		/// <summary>
		/// Under Mono the control whose click started the run keeps the mouse captured until its
		/// click handler returns; while an action is held at a breakpoint every click would go to
		/// it. The capture is released so the debugger's buttons and the other windows can be used.
		/// </summary>
		private static void releaseMouseCapture(System.Collections.IEnumerable controls)
		{
			// Recurses into every child collection, so a capture held by a deeply nested control
			// is released too; callers pass Application.OpenForms to cover every open form.
			foreach (Control c in controls)
			{
				if (c.Capture) c.Capture = false;
				releaseMouseCapture(c.Controls);
			}
		}
		/// <summary>
		/// Returns quietly for a null task, in setting mode, while exiting, or outside run mode.
		/// Any exception is reported through NotifyException rather than thrown to the caller.
		/// </summary>
		public void ExecuteTask(clsTask task,
			object sender,
			EPSTDEventArgs e,
			int nEventID,
			ActionNotify notifyInfo)
		{
			try
			{
				if (task == null)
				{
					return;
				}
				//setting mode does not execute any tasks
				if (bSettingMode)
				{
					return;
				}
				if (bExiting)
				{
					return;
				}
				//tasks only run in run mode
				if (!clsAppGlobals.RunMode)
				{
					return;
				}
				int i;
				int j;
				int k, n;

				clsAction[] methods = null;
				clsPropEventData propEvent;
				IPerformer performer;
				clsAction acd;
				bool bRes;
				string sIndent;
				bool lastMethod = false;
				// A missing event args object is replaced so that setting EventID and the later
				// getParameterCount calls still work; event-data parameters then find no values to
				// bind.
				if (e == null)
				{
					e = new EPSTDEventArgs();
				}
				e.EventID = nEventID;
				// nStartLevel is kept so that each restart of the loop below resets nCallLevel to
				// the level it had on entry.
				int nStartLevel = nCallLevel;
				int nDebugID = 0;
				// Only the outermost call, which has no parent notification, draws a debug ID. The
				// loop redraws until the value is nonzero, and only notifications without a parent
				// get this ID.
				if (notifyInfo == null)
				{
					Random rnd = new Random();
					nDebugID = rnd.Next(int.MaxValue);
					while (nDebugID == 0)
					{
						nDebugID = rnd.Next(int.MaxValue);
					}
				}
				// When the last action runs this same task, the loop goes round again instead of
				// recursing, so repeating a task does not deepen the call stack.
				bool bRestart = true;
				while (bRestart)
				{
					bRestart = false;
					nCallLevel = nStartLevel;
					if (objApp == null)
					{
						return;
					}
					// Enabled picks objActions, traced as the IF branch, or objActions2, traced as
					// the ELSE branch; the notifications receive the negated flag.
					bool bRunIf = task.Enabled;
					if (bRunIf)
					{
						methods = task.objActions;
					}
					else
					{
						methods = task.objActions2;
					}
					ActionNotify taskNotify = notifyInfo;
					if (objApp.UseDebug)
					{
						sIndent = "";
						string sFiredBy = "NULL";
						// One tab per call level; for example nCallLevel 2 gives two tabs before
						// "Task begin".
						for (k = 0; k < nCallLevel; k++)
						{
							sIndent += "\t";
						}
						IPerformer firer = sender as IPerformer;
						if (firer != null)
						{
							sFiredBy = firer.InstanceName;
							// The event name is added only for a nonnegative ID. An empty name
							// falls back to the numeric ID, and a null name leaves only the
							// instance name.
							if (nEventID >= 0)
							{
								string sEvent = firer.getEventNameByID(nEventID);
								if (sEvent != null)
								{
									if (sEvent.Length > 0)
									{
										sFiredBy = sFiredBy + " - " + sEvent;
									}
									else
									{
										sFiredBy = sFiredBy + " - event: " + nEventID.ToString();
									}
								}
							}
						}
						else
						{
							sFiredBy = sFiredBy + " event: " + nEventID.ToString();
						}
						objApp.WriteTrace(sIndent + "Task begin: " + task.sTaskName + " fired by: " + sFiredBy);
						if (bRunIf)
						{
							if (methods == null)
							{
								objApp.WriteTrace(sIndent + "\tRun IF - Action count=0");
							}
							else
							{
								objApp.WriteTrace(sIndent + "\tRun IF - Action count=" + methods.Length.ToString());
							}
						}
						else
						{
							if (methods == null)
							{
								objApp.WriteTrace(sIndent + "\tRun ELSE - Action count=0");
							}
							else
							{
								objApp.WriteTrace(sIndent + "\tRun ELSE - Action count=" + methods.Length.ToString());
							}
						}
						BoolValue taskCondition = task.GetController();
						if (taskCondition != null)
						{
							objApp.WriteTraceNoTime(sIndent + "\tTask Condition:" + taskCondition.DebugInfo());
						}
					}
					// The task-level breakpoint applies only to the outermost call of a non-action
					// task when a debug handler is attached. A false return from OnDebug keeps
					// messages pumping while Break stays set. If the debugger is back in DESIGN
					// state, the task is abandoned before any action runs and before nCallLevel is
					// raised.
					if (nCallLevel == 0 && OnDebug != null && !task.IsAction)
					{
						taskNotify = new ActionNotify(-1, !bRunIf, task, sender, nEventID, nCallLevel, notifyInfo, false);
						if (notifyInfo == null)
						{
							taskNotify.DebugID = nDebugID;
						}
						if (!OnDebug(taskNotify))
						{
							releaseMouseCapture(Application.OpenForms);
							while (taskNotify.Break)
							{
								Application.DoEvents();
							}
							if (frmMap.DebugState == enumMapDebugState.DESIGN)
							{
								return;
							}
							Application.DoEvents();
						}
					}
					// Raised before the actions run, so nested tasks and getActionIndent see the
					// deeper level. It is lowered once at the end, and the reset at the top of the
					// loop keeps restarts from piling it up.
					nCallLevel++;
					if (methods != null)
					{
						for (i = 0; i < methods.Length; i++)
						{
							if (methods[i].Skip)
							{
								continue;
							}
							// Each action that is not skipped gets its own notification, chained
							// to the task's. lastMethod is set only here, so OnDebugTaskFinish can
							// fire only when a debug handler exists and the final index was
							// reached.
							if (OnDebug != null)
							{
								lastMethod = (i == methods.Length - 1);
								ActionNotify actNotify = new ActionNotify(i, !bRunIf, task, sender, nEventID, nCallLevel, taskNotify, lastMethod);
								if (taskNotify == null)
								{
									actNotify.DebugID = nDebugID;
								}
								if (!OnDebug(actNotify))
								{
									releaseMouseCapture(Application.OpenForms);
									while (actNotify.Break)
									{
										Application.DoEvents();
									}
								}
								// The current debug ID is cleared when this notification is not on
								// a sub-thread and is marked as the last debug action.
								if (!actNotify.SubThread && actNotify.LastDebugAction)
								{
									frmMap.ResetCurDebugID();
								}
								// Returning to DESIGN state stops the remaining actions, but the
								// task-end trace and the level decrement below still run.
								if (frmMap.DebugState == enumMapDebugState.DESIGN)
								{
									break;
								}
								Application.DoEvents();
							}
							if (methods[i].nMethodID == -100)
							{
								//the action runs another task
								if (methods[i].objTask != null)
								{
									if (i == methods.Length - 1 && methods[i].objTask.nTaskID == task.nTaskID)
									{
										//the last action runs this task again
										bRestart = true;
										break;
									}
									// Any other nested task runs recursively with this
									// notification as its parent and shares sender, e and the
									// event ID; it starts at the already raised nCallLevel.
									ActionNotify subNotify = new ActionNotify(i, !bRunIf, task, sender, nEventID, nCallLevel, taskNotify, i == methods.Length - 1);
									if (taskNotify == null)
									{
										subNotify.DebugID = nDebugID;
									}
									ExecuteTask(methods[i].objTask, sender, e, nEventID, subNotify);
								}
								// Task-running actions never reach the performer lookup or DO.
								continue;
							}
							if (bExiting)
							{
								break;
							}
							bRes = true;
							// Parameter binding and owner forcing below work on this clone acd,
							// not on methods[i].
							acd = (clsAction)((ICloneable)methods[i]).Clone();
							if (acd.Enabled)
							{
								if (objApp != null && objApp.UseDebug)
								{
									BoolValue actCondition = acd.GetController();
									if (actCondition != null)
									{
										objApp.WriteTraceNoTime(getActionIndent() + "Action Condition:" + actCondition.DebugInfo());
									}
									if (objTrace != null)
									{
										objTrace.WriteLog(acd.nID, getActionIndent());
									}
								}
								// These flags are passed to findPerformer. For page ID -1, or a
								// positive page ID with performer ID 0, some method IDs turn off
								// showing the page (0, 18, or 1 with performer property 5 set
								// false) and one turns off loading it (21).
								bool bShowPage = true;
								bool bLoadPage = true;
								if (acd.nPageID == -1 || (acd.nPageID > 0 && acd.nPerformerID == 0))
								{
									if (acd.nMethodID == 0 || acd.nMethodID == 18)
									{
										bShowPage = false;
									}
									else if (acd.nMethodID == 21)
									{
										bLoadPage = false;
									}
									else if (acd.nMethodID == 1)
									{
										clsPerformerProp pp = acd.methodParams[0].getValue() as clsPerformerProp;
										if (pp != null && pp.PropertyID == 5 && !clsProperty.ToBool(acd.methodParams[1].getCoreValue()))
										{
											bShowPage = false;
										}
									}
								}
								// With no performer found, the action is skipped without a trace
								// line.
								performer = findPerformer(acd.nPageID, acd.nPerformerID, bLoadPage, bShowPage);
								if (performer != null)
								{
									if (logActs)
									{
										objApp.LogAct(sender, performer, methods[i].sName);
									}
									if (acd.methodParams != null)
									{
										// An event-data parameter takes the event argument at its
										// index. For example, a value of 1 with three event
										// parameters binds parameter 1; a value of 3 or below 0
										// leaves the parameter unchanged. A failure is reported
										// and the loop moves on to the next parameter.
										for (j = 0; j < acd.methodParams.Length; j++)
										{
											propEvent = acd.methodParams[j] as clsPropEventData;
											if (propEvent != null)
											{
												n = propEvent.ToInt32();
												if (n >= 0 && n < e.getParameterCount())
												{
													try
													{
														acd.methodParams[j].setTypeAndValue(e.getParameterByIndex(n).getCoreValue());
													}
													catch (Exception err)
													{
														clsAppGlobals.NotifyException(this, err);
													}
												}
											}
											else
											{
												// If a performer-property parameter reports data not
												// ready, binding stops and bRes stays false. The
												// action is then only traced as "Data not ready" and
												// is not performed.
												clsPropPerformerProp perfProp = acd.methodParams[j] as clsPropPerformerProp;
												if (perfProp != null)
												{
													bRes = perfProp.DataReady();
													if (!bRes)
													{
														break;
													}
													// A control owner inside a group is rebound to its
													// sibling instance. If the sender is in a group with
													// the same GroupID but another instance ID, the
													// control with the same ID is looked up in the
													// sender's group; otherwise the group's CurrentItem
													// is used. A failed lookup keeps the original owner.
													if (perfProp.Owner is Control)
													{
														IEPUIDesigner ownerGroup = perfProp.Owner.GroupOwner;
														if (ownerGroup != null)
														{
															bool bSameGroup = false;
															IPerformer senderPerformer = sender as IPerformer;
															if (senderPerformer != null)
															{
																IEPUIDesigner senderGroup = senderPerformer.GroupOwner;
																if (senderGroup != null && senderGroup.GroupID == ownerGroup.GroupID)
																{
																	bSameGroup = true;
																	if (((Iepid)senderGroup).ID != ((Iepid)ownerGroup).ID)
																	{
																		IPerformer p = FindControlInGroup(senderGroup, perfProp.Owner.ID);
																		if (p != null)
																		{
																			perfProp.ForceOwner(p);
																		}
																	}
																}
															}
															if (!bSameGroup)
															{
																IEPUIDesigner curItem = ownerGroup.CurrentItem;
																if (curItem != null && ((Iepid)curItem).ID != ((Iepid)ownerGroup).ID)
																{
																	IPerformer p = FindControlInGroup(curItem, perfProp.Owner.ID);
																	if (p != null)
																	{
																		perfProp.ForceOwner(p);
																	}
																}
															}
														}
													}
												}
											}
										}
									}
									try
									{
										// The trace is written before the action is performed, so
										// it appears even if DO throws.
										if (objApp != null && objApp.UseDebug)
										{
											sIndent = getActionIndent();
											objApp.WriteTrace(sIndent + "Action " + (i + 1).ToString() + ": " + acd.sName);
											clsMethod method = acd.Method;
											objApp.WriteTraceNoTime(sIndent + "  " + performer.InstanceName + "." + method.MethodName);
											if (!acd.Enabled)
											{
												objApp.WriteTraceNoTime(sIndent + "Disabled");
											}
											if (!bRes)
											{
												objApp.WriteTraceNoTime(sIndent + "Data not ready");
											}
											if (acd.methodParams != null)
											{
												for (n = 0; n < method.ParamCount; n++)
												{
													objApp.WriteTraceNoTime(sIndent + getParamTrace(acd, n));
												}
											}
										}
										if (bRes)
										{
											// The target performer is retargeted in the same way,
											// but only for GroupID above 0 and only to the
											// sender's own group instance.
											IEPUIDesigner targetGroup = performer.GroupOwner;
											if (targetGroup != null && targetGroup.GroupID > 0)
											{
												IPerformer firingPerformer = sender as IPerformer;
												if (firingPerformer != null)
												{
													IEPUIDesigner firingGroup = firingPerformer.GroupOwner;
													if (firingGroup != null && targetGroup.GroupID == firingGroup.GroupID)
													{
														IPerformer targetGroupPerformer = targetGroup as IPerformer;
														IPerformer firingGroupPerformer = firingGroup as IPerformer;
														if (targetGroupPerformer != null && firingGroupPerformer != null && targetGroupPerformer.ID != firingGroupPerformer.ID)
														{
															IPerformer p = FindControlInGroup(firingGroup, performer.ID);
															if (p != null)
															{
																performer = p;
															}
														}
													}
												}
											}
											// Page 0, performer 0 and method 23 end the action
											// list here without calling DO.
											if (acd.nPageID == 0 && acd.nPerformerID == 0 && acd.nMethodID == 23)
											{
												break;
											}
											performer.DO(acd, sender, e);
											// DO may start shutdown, so the remaining actions are
											// stopped.
											if (bExiting)
											{
												break;
											}
										}
									}
									catch (Exception err)
									{
										// An exception from one action is reported and the loop
										// continues with the next action.
										clsAppGlobals.NotifyException(this, err);
									}
								}
							}
							else if (objApp != null && objApp.UseDebug)
							{
								// A disabled action is only traced, including its condition and
								// parameters.
								sIndent = getActionIndent();
								objApp.WriteTrace(sIndent + "Action " + (i + 1).ToString() + ": " + acd.sName);
								clsMethod method = acd.Method;
								objApp.WriteTraceNoTime(sIndent + "  method:" + method.MethodName);
								objApp.WriteTraceNoTime(sIndent + "Disabled");
								BoolValue actCondition = acd.GetController();
								if (actCondition != null)
								{
									objApp.WriteTraceNoTime(sIndent + "Condition:" + actCondition.DebugInfo());
								}
								if (objTrace != null)
								{
									objTrace.WriteLog(acd.nID, sIndent);
								}
								if (acd.methodParams != null)
								{
									for (n = 0; n < method.ParamCount; n++)
									{
										objApp.WriteTraceNoTime(sIndent + getParamTrace(acd, n));
									}
								}
							}
						}
					}
				}
				// nCallLevel is lowered only when objApp still exists; the "Task end" indent uses
				// the restored level.
				if (objApp != null)
				{
					if (OnDebugTaskFinish != null)
					{
						if (lastMethod)
						{
							//current task is finished;
							OnDebugTaskFinish(task);
						}
					}
					nCallLevel--;
					if (objApp.UseDebug)
					{
						sIndent = "";
						for (k = 0; k < nCallLevel; k++)
						{
							sIndent += "\t";
						}
						objApp.WriteTrace(sIndent + "Task end: " + task.sTaskName);
					}
				}
			}
			catch (Exception err)
			{
				clsAppGlobals.NotifyException(this, err);
			}
		}
		/// <summary>
		/// Returns one tab at level 0 or 1 and nCallLevel tabs above that; for example, level 3
		/// gives three tabs. The actions of a top-level task, which run at level 1, are therefore
		/// indented one tab under its "Task begin" line.
		/// </summary>
		private string getActionIndent()
		{
			string sIndent = "\t";
			for (int k = 1; k < nCallLevel; k++)
			{
				sIndent += "\t";
			}
			return sIndent;
		}
		/// <summary>
		/// Produces text like "  p0:[desc]=value". A missing slot gives "NULL" and a null property
		/// or value gives "null"; these three cases end with CRLF, while the normal value path does
		/// not.
		/// </summary>
		private string getParamTrace(clsAction act, int index)
		{
			string s = "  p" + index.ToString() + ":[";
			if (act.methodParams == null || index >= act.methodParams.Length)
			{
				return s + "NULL]\r\n";
			}
			clsProperty prop = act.methodParams[index];
			if (prop == null)
			{
				return s + "null]\r\n";
			}
			s = s + prop.ToDispString() + "]=";
			object v = act.GetParameterValue(index);
			if (v == null)
			{
				return s + "null\r\n";
			}
			return s + v.ToString();
		}
		/// <summary>
		/// Scans SubItems in order and returns the first IPerformer whose ID matches. It returns
		/// null when SubItems is null or nothing matches.
		/// </summary>
		public IPerformer FindControlInGroup(IEPUIDesigner ctrl, int ctrlID)
		{
			System.Windows.Forms.Control[] subs = ctrl.SubItems;
			if (subs != null)
			{
				for (int k = 0; k < subs.Length; k++)
				{
					IPerformer p = subs[k] as IPerformer;
					if (p != null)
					{
						if (p.ID == ctrlID)
						{
							return p;
						}
					}
				}
			}
			return null;
		}
		
		#endregion
		/// <summary>
		/// All pages are saved before the dialog opens. Failures are logged with their stack trace,
		/// and the finally block restores the cursor on either path.
		/// </summary>
		public void AddPerformers(object sender, System.EventArgs e)
		{
			try
			{
				try
				{
					objPrj.SaveAllPages();
					this.Cursor = Cursors.WaitCursor;
					dlgPerformers dlg = new dlgPerformers();
					dlg.Start(clsAppGlobals.PerformerFactory, this);
				}
				catch (Exception err)
				{
					string sMsg = "\r\n***********************************\r\n";
					sMsg += err.Message + "\r\n" + err.StackTrace;
					logError(sMsg, this);
				}
			}
			finally
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}
		/// <summary>
		/// LoadData runs outside the try, so its exceptions propagate. The finally block refreshes
		/// the shared language selection list even when the dialog fails.
		/// </summary>
		public void AddLanguage(object sender, System.EventArgs e)
		{
			dlgLanguage dlg = new dlgLanguage();
			dlg.LoadData();
			try
			{
				dlg.Start(this);
			}
			catch (Exception err)
			{
				string sMsg = "\r\n***********************************\r\n";
				sMsg += err.Message + "\r\n" + err.StackTrace;
				logError(sMsg, this);
			}
			finally
			{
				EPControl.clsPropLanguageDesc.languageSels = objPrj.getLanuagesInUse();
			}
		}

		/// <summary>
		/// A missing or disposed tasks window is recreated and loaded after it is first shown. In
		/// every case the window is restored to normal size and brought forward.
		/// </summary>
		public void showTasks(object sender, System.EventArgs e)
		{
			if (objTasks == null || objTasks.IsDisposed)
			{
				objTasks = new frmTasks();

				objTasks.TopMost = false;
				objTasks.Parent = null;
				objTasks.TopLevel = true;

				objTasks.Owner = this;
				clsAppGlobals.ShowNonModule(objTasks);
				//force refreshing for transparent background
				objTasks.Width = objTasks.Width + 1;
				objTasks.Width = objTasks.Width - 1;
				objTasks.loadData();
			}
			objTasks.WindowState = System.Windows.Forms.FormWindowState.Normal;
			clsAppGlobals.ShowNonModule(objTasks);
			objTasks.BringToFront();
		}

		#region OpenPageMap
		/// <summary>
		/// Disposed entries in pageMaps are cleared and their slots recorded. An open map for the
		/// same page is restored and returned instead of creating a duplicate. A new map goes into
		/// the last free slot found; if there is none, the array grows by one, so two live maps
		/// give a length of 3 with the new map at index 2. map_Closed is attached only to newly
		/// created maps.
		/// </summary>
		public frmMapPage OpenPageMap(int pageID)
		{
			int i;
			int pagenulls = -1;
			int k = 0;
			frmMapPage map = null;
			if (pageMaps != null)
			{
				k = pageMaps.Length;
				for (i = 0; i < k; i++)
				{
					if (pageMaps[i] != null)
					{
						if (pageMaps[i].IsDisposed)
						{
							pageMaps[i] = null;
							// When several slots are free, the highest index wins.
							pagenulls = i;
						}
						else
						{
							if (pageMaps[i].MapPageID == pageID)
							{
								map = pageMaps[i];
								map.WindowState = FormWindowState.Normal;
								map.Show();
								map.BringToFront();
								return map;
							}
						}

					}
					else
					{
						pagenulls = i;
					}
				}
			}
			map = new frmMapPage();
			map.TopMost = false;
			map.Parent = null;
			map.TopLevel = true;
			map.Owner = this;
			if (pagenulls >= 0)
			{
				pageMaps[pagenulls] = map;
			}
			else
			{
				if (k == 0)
				{
					pageMaps = new frmMapPage[1];
				}
				else
				{
					frmMapPage[] ps = new frmMapPage[k + 1];
					for (i = 0; i < k; i++)
					{
						ps[i] = pageMaps[i];
					}
					pageMaps = ps;
				}
				pageMaps[k] = map;
			}
			clsAppGlobals.ShowNonModule(map);
			map.RestoreSize(pageID);
			map.loadData();
			map.ForceAdjustSize();
			map.Closed += new EventHandler(map_Closed);
			return map;
		}
		/// <summary>
		/// The menu data is either a MapObject carrying a PageID or a boxed page ID. A sender that
		/// is not a menu item is ignored.
		/// </summary>
		public void ShowPageMap(object sender, System.EventArgs e)
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				MenuItemObject mi = sender as MenuItemObject;
				if (mi != null)
				{
					int id = 0;
					if (mi.data is MapObject)
					{
						id = ((MapObject)(mi.data)).PageID;
					}
					else
					{
						id = (int)(mi.data);
					}
					OpenPageMap(id);
				}
				this.Cursor = Cursors.Default;
			}
			catch (Exception err)
			{
				clsAppGlobals.NotifyException(this, err);
			}
		}
		#endregion
		/// <summary>
		/// A disposed map reference is dropped so a fresh window is built, sized with
		/// RestoreSize(-1) and loaded.
		/// </summary>
		public void showMap(object sender, System.EventArgs e)
		{
			try
			{
				if (objMap != null)
				{
					if (objMap.IsDisposed)
					{
						objMap = null;
					}
				}
				if (objMap == null)
				{
					this.Cursor = Cursors.WaitCursor;
					objMap = new frmMap();

					objMap.TopMost = false;
					objMap.Parent = null;
					objMap.TopLevel = true;

					objMap.Owner = this;
					clsAppGlobals.ShowNonModule(objMap);
					objMap.RestoreSize(-1);
					objMap.loadData();
					objMap.ForceAdjustSize();
					this.Cursor = Cursors.Default;
				}
				else
				{
					objMap.WindowState = System.Windows.Forms.FormWindowState.Normal;
					clsAppGlobals.ShowNonModule(objMap);
				}
				objMap.BringToFront();
			}
			catch (Exception err)
			{
				clsAppGlobals.NotifyException(this, err);
			}
		}

		/// <summary>
		/// The list needs a logged-in user; if the login prompt returns none, nothing opens. The
		/// window is centred on the primary screen: for example, a screen 1920 wide and a form 600
		/// wide give Left 660.
		/// </summary>
		public void showUserList(object sender, System.EventArgs e)
		{
			try
			{
				if (objUserList == null)
				{
					if (objUser == null)
					{
						objUser = objPrj.login(objUIText.GetText(
							clsUIep.objMainMsg, 22),
							(Form)null);
					}
					if (objUser == null)
					{
						return;
					}
					this.Cursor = Cursors.WaitCursor;
					objUserList = new frmUserList();
					objUserList.Parent = null;
					objUserList.TopLevel = true;
					objUserList.Owner = this;
					objUserList.LoadUsers();
					clsAppGlobals.ShowNonModule(objUserList);
					objUserList.Left = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - objUserList.Width) / 2;
					objUserList.Top = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - objUserList.Height) / 2;
					objUserList.frmUserList_Resize(null, null);
					this.Cursor = Cursors.Default;
				}
				objUserList.WindowState = System.Windows.Forms.FormWindowState.Normal;
				clsAppGlobals.ShowNonModule(objUserList);
				objUserList.BringToFront();
			}
			catch (Exception err)
			{
				string sMsg = "\r\n***********************************\r\n";
				sMsg += err.Message + "\r\n" + err.StackTrace;
				logError(sMsg, null);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.timer1 = new System.Windows.Forms.Timer(components);
			this.tmAds = new System.Windows.Forms.Timer(components);
			this.tmDeltaReceiver = new System.Windows.Forms.Timer(components);
			this.tmApplyDelta = new System.Windows.Forms.Timer(components);
			this.tmKiosk = new System.Windows.Forms.Timer(components);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// tmAds
			// 
			this.tmAds.Interval = 6000;
			this.tmAds.Tick += new System.EventHandler(tmAds_Tick);
			// 
			// tmDeltaReceiver
			// 
			this.tmDeltaReceiver.Interval = 60000;
			this.tmDeltaReceiver.Tick += new System.EventHandler(this.tmDeltaReceiver_Tick);
			// 
			// tmApplyDelta
			// 
			this.tmApplyDelta.Interval = 1000;
			this.tmApplyDelta.Tick += new System.EventHandler(this.tmApplyDelta_Tick);
			// 
			// tmKiosk
			// 
			this.tmKiosk.Interval = 3000;
			this.tmKiosk.Tick += new System.EventHandler(tmKiosk_Tick);
			// 
			// frmMain
			// 
			this.AllowDrop = true;
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.CadetBlue;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(31, 18);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmMain";
			this.Text = "Limnor";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;

		}
		#endregion
		#region OpenShowPage

		/// <summary>
		/// Loads the page and also shows it.
		/// </summary>
		public EPForm OpenShowPage(int nPageID)
		{
			return OpenShowPage(nPageID, true);
		}

		/// <summary>
		/// Applies EPForm.setControlSize to each direct control. It then raises OnPropertyChange
		/// for property IDs 1 to 4 and OnMoveSize on each child performer that wraps a Control. The
		/// Changed flag is saved and restored around this, so the layout is not recorded as an
		/// edit.
		/// </summary>
		private void setPageControlSizes(EPForm page)
		{
			for (int i = 0; i < page.Controls.Count; i++)
			{
				EPForm.setControlSize(page.Controls[i]);
			}
			IPerformer[] children = page.Children;
			if (children != null)
			{
				for (int i = 0; i < children.Length; i++)
				{
					Performer.Performer ctrl = children[i] as Performer.Performer;
					if (ctrl != null)
					{
						Control c = ctrl.GetObject() as Control;
						if (c != null)
						{
							bool bCh;
							bool bChg = false;
							IProperties p = ctrl;
							if (p != null)
							{
								bCh = p.Changed;
								p.OnPropertyChange(1, null, ref bChg);
								p.OnPropertyChange(2, null, ref bChg);
								p.OnPropertyChange(3, null, ref bChg);
								p.OnPropertyChange(4, null, ref bChg);
								p.Changed = bCh;
								ctrl.OnMoveSize();
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Returns null before the started event has fired, while exiting, or with no project; page
		/// ID -1 returns the page ring's current page. Only a newly loaded page goes through
		/// layout, permission and start-up; a page that is already loaded is just shown when bShow
		/// is set.
		/// </summary>
		public EPForm OpenShowPage(int nPageID, bool bShow)
		{
			if (!clsAppGlobals.bOnStartedFired)
			{
				return null;
			}
			if (bExiting)
			{
				return null;
			}
			if (objPrj == null)
			{
				return null;
			}
			if (nPageID == -1)
			{
				return objPageRing.GetCurPage();
			}
			enumLoadPageSource src;
			EPForm form = objPrj.LoadPage(nPageID, out src);
			if (form != null)
			{
				if (src == enumLoadPageSource.NewLoading)
				{
					// This flag from descriptor 5 decides whether the page stays shown and is
					// brought to the front, or is hidden after layout.
					bool bShowMax = clsProperty.ToBool(((IProperties)(form)).GetDescObject(5).objProperty.getCoreValue());

					bool bCanOpen = true;
					if (clsAppGlobals.RunMode)
					{
						// Permission is checked only in run mode; in design mode the page always
						// opens and is pushed onto the recent pages list.
						bCanOpen = HasPagePermission(form);
					}
					form.bLoaded = false;
					// The form is placed just left of the screen while it is shown and laid out;
					// bLoaded stays false until layout ends.
					form.Left = -form.Width;
					if (!(clsAppGlobals.RunMode))
					{
						if (bCanOpen)
						{
							if (objRecentPages == null)
							{
								objRecentPages = new clsRecentPages();
							}
							objRecentPages.PushPageID(
								objPrj.GetPageTemplateID(form.ID), form.PageTemplateName);
						}
					}
					form.Show();
					Application.DoEvents();
					if (bCanOpen)
					{
						if (bShow)
						{
							if (bShowMax)
							{
								form.ClientSize = new Size(form.nWidth, form.nHeight);
								// In run mode the form keeps its off-screen X and takes only the
								// stored top.
								if (clsAppGlobals.RunMode)
								{
									form.Location = new Point(-form.Width, form.nTop);
								}
								else
								{
									form.Location = new Point(form.nLeft, form.nTop);
								}
								setPageControlSizes(form);
							}
						}
					}
					if (bShowMax && bShow && bCanOpen)
					{
						form.BringToFront();
					}
					else
					{
						// Every other case hides the form; a permitted page is still moved to its
						// stored position and laid out.
						form.Hide();
						if (bCanOpen)
						{
							form.ClientSize = new Size(form.nWidth, form.nHeight);
							form.Location = new Point(form.nLeft, form.nTop);
							setPageControlSizes(form);
						}
					}

					// Changed is cleared after the post-load steps so loading does not count as an
					// edit.
					form.bLoaded = true;
					form.OnDeserialize2();
					form.SetRansColor();
					form.Changed = false;
					if (clsAppGlobals.RunMode)
					{
						if (!bCanOpen)
						{
							//attempting to open unauthorized page
							form.Close();
						}
						else
						{
							form.OnBeforeShow();
							form.StartOnShow();
						}
					}
				}
				else
				{
					if (bShow)
					{
						clsAppGlobals.ShowNonModule(form);
					}
				}
			}
			return form;
		}
		#endregion
		/// <summary>
		/// Acts only in run mode for a kiosk-type application, and starts tmKiosk, which
		/// InitializeComponent sets to 3000 ms.
		/// </summary>
		public void SetKioskMode(Object sender, System.EventArgs e)
		{
			if (clsAppGlobals.RunMode)
			{
				if (objApp.AppType == enumAppTypes.Kiosk)
				{
					WindowsUtility.WinUtil.Enterkiosk();
					tmKiosk.Enabled = true;
				}
			}
		}
		/// <summary>
		/// The dialog is modal and is disposed once it returns.
		/// </summary>
		public void OnTranslate(clsUIMenuitem menuItem)
		{
			dlgUIText dlg = new dlgUIText();
			dlg.LoadAllData(menuItem.objUITexts);
			clsAppGlobals.ShowModule(dlg, menuItem.frmCaller);
			dlg.Dispose();
		}
		/// <summary>
		/// Works only in design mode. The design window is hidden when the page comes within 30
		/// pixels of the edge it is docked to. For example, with a right dock, a 1920-wide screen
		/// and a page at Left 1500 with Width 400, the gap is 20, so it hides. Otherwise a hidden
		/// design window is shown again.
		/// </summary>
		public bool OnPageMove(Object sender)
		{
			if (!clsAppGlobals.RunMode)
			{
				EPForm form = sender as EPForm;
				if (form == null)
				{
					return false;
				}
				bool bHideDesign = false;
				form.SaveDesignLocation();
				switch (objDesignMain.DockType)
				{
					case frmDesignMain.enumDockType.Left:
						if (form.Left < 30)
						{
							bHideDesign = true;
						}
						break;
					case frmDesignMain.enumDockType.Top:
						if (form.Top < 30)
						{
							bHideDesign = true;
						}
						break;
					case frmDesignMain.enumDockType.Right:
						if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - form.Left - form.Width < 30)
						{
							bHideDesign = true;
						}
						break;
					case frmDesignMain.enumDockType.Bottom:
						if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - form.Top - form.Height < 30)
						{
							bHideDesign = true;
						}
						break;
				}
				if (bHideDesign)
				{
					if (this.Opacity > 0)
					{
						hideDesignWindow();
					}
				}
				else
				{
					if (bDesignMainHidden)
					{
						bDesignMainHidden = false;
						if (objDesignMain != null)
						{
							objDesignMain.Show();
						}
					}
				}
			}
			
			// Returns false only in design mode when the sender is not an EPForm.
			return true;
		}
	}
}
