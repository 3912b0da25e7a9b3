// LibItemData: one library item as the program works with it: its performers (controls, a page or several
// pages), its application performers (enablers), and the actions, tasks, task lists, event handlers and database
// connections that come with it. The item is edited in memory; the library file is written by the program.
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>
	/// A library item. Type 0 (enumLibItemType.PerformerLibraryItem) holds controls of one page, which is
	/// represented by ControlHolder (page ID 1); type 1 one page; type 2 several pages.
	/// </summary>
	public class LibItemData
	{
		/// <summary>The page ID the performers of a type 0 item are kept under.</summary>
		public const int HOLDERPAGEID = 1;

		#region fields
		private IPerformer[] objPerformers = null;
		private IPerformer objApplication = null;
		private IPerformer[] objEnablers = null;
		private int nItemType = 0;
		private int nItemID = 0;
		private string sItemName = "";
		private string sItemDesc = "";
		private string sDBFile = "";
		private ArrayList actions = new ArrayList();
		private ArrayList tasks = new ArrayList();
		private ArrayList taskActions = new ArrayList();
		private ArrayList events = new ArrayList();
		private ArrayList connections = new ArrayList();
		private Hashtable actionDescs = new Hashtable();
		private Hashtable taskDescs = new Hashtable();
		private EPForm frmHolder = null;
		/// <summary>The page the performers are being pasted onto (set by SetPageID).</summary>
		private int nPastePageID = HOLDERPAGEID;
		#endregion

		public LibItemData()
		{
		}

		#region item
		public int ItemID
		{
			get{return nItemID;}
			set{nItemID = value;}
		}
		/// <summary>0: controls of a page; 1: a page; 2: several pages (enumLibItemType).</summary>
		public int ItemType
		{
			get{return nItemType;}
			set{nItemType = value;}
		}
		public string ItemName
		{
			get{return sItemName;}
			set{sItemName = value == null ? "" : value;}
		}
		public string ItemDesc
		{
			get{return sItemDesc;}
			set{sItemDesc = value == null ? "" : value;}
		}
		/// <summary>The library file the item comes from.</summary>
		public string dbFile
		{
			get{return sDBFile;}
			set{sDBFile = value == null ? "" : value;}
		}
		/// <summary>The performers: controls (type 0) or pages.</summary>
		public IPerformer[] Performers
		{
			get{return objPerformers;}
			set
			{
				objPerformers = value;
				frmHolder = null;
			}
		}
		/// <summary>The application object of the item (holds the enablers).</summary>
		public IPerformer objApp
		{
			get{return objApplication;}
			set{objApplication = value;}
		}
		/// <summary>The application performers the item needs.</summary>
		public IPerformer[] Enablers
		{
			get{return objEnablers;}
			set{objEnablers = value;}
		}
		/// <summary>
		/// Type 0: the page that holds the item's performers (ID 1): the controls placed on it and the
		/// other performers as its children.
		/// </summary>
		public EPForm ControlHolder
		{
			get
			{
				if(frmHolder == null || frmHolder.IsDisposed)
				{
					frmHolder = new EPForm();
					frmHolder.ID = HOLDERPAGEID;
					frmHolder.InstanceName = sItemName;
					frmHolder.PageTemplateID = HOLDERPAGEID;
					frmHolder.PageTemplateName = sItemName;
					frmHolder.bLoading = true;
					if(objPerformers != null)
					{
						for(int i = 0; i < objPerformers.Length; i++)
						{
							IPerformer p = objPerformers[i];
							if(p == null)
								continue;
							Control c = p as Control;
							if(c != null)
							{
								if(c.Parent == null)
									frmHolder.Controls.Add(c);
							}
							else
								frmHolder.AddChildPerformer(p);
						}
					}
					frmHolder.bLoading = false;
					frmHolder.bDirty = false;
				}
				return frmHolder;
			}
		}
		/// <summary>The page of the item with that template that is designed, or null.</summary>
		public EPForm FindPageTemplateInDesign(int pageTemplateID)
		{
			if(nItemType == 0)
			{
				EPForm h = ControlHolder;
				return h.PageTemplateID == pageTemplateID ? h : null;
			}
			if(objPerformers == null)
				return null;
			for(int i = 0; i < objPerformers.Length; i++)
			{
				EPForm f = objPerformers[i] as EPForm;
				if(f != null && f.PageTemplateID == pageTemplateID)
					return f;
			}
			return null;
		}
		/// <summary>
		/// A performer of the item: page 0 is the application (control 0 itself, else an enabler);
		/// control 0 is the page itself. bShow shows the page found.
		/// </summary>
		public IPerformer findPerformer(int PageID, int ControlID, bool bCreate, bool bShow)
		{
			if(PageID == 0)
			{
				if(ControlID == 0)
					return objApplication;
				if(objEnablers != null)
				{
					for(int i = 0; i < objEnablers.Length; i++)
					{
						if(objEnablers[i] != null && objEnablers[i].ID == ControlID)
							return objEnablers[i];
					}
					for(int i = 0; i < objEnablers.Length; i++)
					{
						IPerformer c = ObjData.GetChildPerformer(objEnablers[i] as IPerformerParent, ControlID);
						if(c != null)
							return c;
					}
				}
				return ObjData.GetChildPerformer(objApplication as IPerformerParent, ControlID);
			}
			EPForm page = findPage(PageID);
			if(page == null)
				return null;
			if(bShow && !page.Visible)
				clsAppGlobals.ShowNonModule(page);
			if(ControlID == 0)
				return page;
			return page.FindComponentByID(ControlID);
		}
		private EPForm findPage(int PageID)
		{
			if(nItemType == 0)
				return (PageID == HOLDERPAGEID || PageID == nPastePageID) ? ControlHolder : null;
			if(objPerformers == null)
				return null;
			for(int i = 0; i < objPerformers.Length; i++)
			{
				EPForm f = objPerformers[i] as EPForm;
				if(f != null && f.ID == PageID)
					return f;
			}
			return null;
		}
		/// <summary>Every performer of the item (pages with their performers, the holder's performers, the enablers).</summary>
		private IPerformer[] allPerformers()
		{
			ArrayList list = new ArrayList();
			if(objApplication != null)
				list.Add(objApplication);
			if(objEnablers != null)
			{
				for(int i = 0; i < objEnablers.Length; i++)
				{
					if(objEnablers[i] != null)
						list.Add(objEnablers[i]);
				}
			}
			if(nItemType == 0)
				list.AddRange(ControlHolder.GetAllPerformers());
			else if(objPerformers != null)
			{
				for(int i = 0; i < objPerformers.Length; i++)
				{
					EPForm f = objPerformers[i] as EPForm;
					if(f != null)
					{
						list.Add(f);
						list.AddRange(f.GetAllPerformers());
					}
					else if(objPerformers[i] != null)
						list.Add(objPerformers[i]);
				}
			}
			return (IPerformer[])list.ToArray(typeof(IPerformer));
		}
		#endregion

		#region actions
		public clsAction[] Actions
		{
			get{return (clsAction[])actions.ToArray(typeof(clsAction));}
		}
		public IDictionary ActionDescriptions
		{
			get{return actionDescs;}
		}
		/// <summary>Adds an action (replacing one of the same ID).</summary>
		public void AddAction(clsAction act)
		{
			if(act == null)
				return;
			int n = indexOfAction(act.nID);
			if(n >= 0)
				actions[n] = act;
			else
				actions.Add(act);
		}
		public clsAction GetAction(int nID)
		{
			int n = indexOfAction(nID);
			return n < 0 ? null : (clsAction)actions[n];
		}
		/// <summary>Stores an edited action; a new one (ID 0 or below) gets the next free ID.</summary>
		public void SaveAction(clsAction objAct)
		{
			if(objAct == null)
				return;
			if(objAct.nID <= 0)
			{
				int nMax = 0;
				for(int i = 0; i < actions.Count; i++)
					nMax = Math.Max(nMax, ((clsAction)actions[i]).nID);
				objAct.nID = nMax + 1;
			}
			AddAction(objAct);
		}
		/// <summary>True when no other action of the item has the action's name (case ignored).</summary>
		public bool CheckNewActionName(clsAction objAct)
		{
			if(objAct == null || objAct.sName == null || objAct.sName.Trim().Length == 0)
				return false;
			for(int i = 0; i < actions.Count; i++)
			{
				clsAction a = (clsAction)actions[i];
				if(a != objAct && a.nID != objAct.nID && string.Compare(a.sName, objAct.sName.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
					return false;
			}
			return true;
		}
		public string GetActDesc(int nID)
		{
			object o = actionDescs[nID];
			return o == null ? "" : o.ToString();
		}
		public void SetActDesc(int nID, string sDesc)
		{
			actionDescs[nID] = sDesc == null ? "" : sDesc;
		}
		/// <summary>The actions that call method methodIndex of the performer (page pageID, control ControlID).</summary>
		public clsAction[] GetActions(int pageID, int ControlID, int methodIndex)
		{
			ArrayList list = new ArrayList();
			for(int i = 0; i < actions.Count; i++)
			{
				clsAction a = (clsAction)actions[i];
				if(a.nPageID == pageID && a.nPerformerID == ControlID && a.nMethodID == methodIndex)
					list.Add(a);
			}
			return (clsAction[])list.ToArray(typeof(clsAction));
		}
		public int GetActionCount(int pageID, int ControlID, int methodIndex)
		{
			return GetActions(pageID, ControlID, methodIndex).Length;
		}
		/// <summary>
		/// A task (bIsAction false) or an action (true) was renamed: the name is changed in the item and in
		/// the handlers bound to the performers' events.
		/// </summary>
		public void UpdateActionName(int nTaskID, string sTaskName, bool bIsAction)
		{
			if(bIsAction)
			{
				clsAction a = GetAction(nTaskID);
				if(a != null)
					a.sName = sTaskName;
			}
			else
			{
				TaskRec t = FindTaskRec(nTaskID);
				if(t != null)
					t.TaskName = sTaskName;
			}
			IPerformer[] ps = allPerformers();
			for(int i = 0; i < ps.Length; i++)
			{
				int n = ps[i].getEventCount();
				for(int j = 0; j < n; j++)
				{
					IEvent ev = ps[i].getEventByIndex(j);
					clsEPBaseEvent be = ev == null ? null : ev.getBaseEvent();
					clsTask t = be == null ? null : be.getTask();
					if(t == null)
						continue;
					if(bIsAction ? (t.IsAction && t.ActionID == nTaskID) : (!t.IsAction && t.nTaskID == nTaskID))
						t.sTaskName = sTaskName;
				}
			}
		}
		private int indexOfAction(int nID)
		{
			for(int i = 0; i < actions.Count; i++)
			{
				if(((clsAction)actions[i]).nID == nID)
					return i;
			}
			return -1;
		}
		#endregion

		#region tasks
		public TaskRec[] Tasks
		{
			get{return (TaskRec[])tasks.ToArray(typeof(TaskRec));}
		}
		public TaskActionRec[] TaskActions
		{
			get{return (TaskActionRec[])taskActions.ToArray(typeof(TaskActionRec));}
		}
		public IDictionary TaskDescriptions
		{
			get{return taskDescs;}
		}
		public void AddTaskRec(TaskRec trec)
		{
			if(trec != null)
				tasks.Add(trec);
		}
		public void AddTaskActionRec(TaskActionRec taRec)
		{
			if(taRec != null)
				taskActions.Add(taRec);
		}
		public TaskRec FindTaskRec(int nTaskID)
		{
			for(int i = 0; i < tasks.Count; i++)
			{
				if(((TaskRec)tasks[i]).TaskID == nTaskID)
					return (TaskRec)tasks[i];
			}
			return null;
		}
		/// <summary>True when no task of the item has the name (case ignored).</summary>
		public bool CheckNewTaskName(string name)
		{
			if(name == null || name.Trim().Length == 0)
				return false;
			for(int i = 0; i < tasks.Count; i++)
			{
				if(string.Compare(((TaskRec)tasks[i]).TaskName, name.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
					return false;
			}
			return true;
		}
		/// <summary>Adds a task; an ID of 0 or below gets the next free one. Returns the task's ID.</summary>
		public int CreateTask(int nTaskID, int nPrjID, string name)
		{
			if(nTaskID <= 0 || FindTaskRec(nTaskID) != null)
			{
				int nMax = 0;
				for(int i = 0; i < tasks.Count; i++)
					nMax = Math.Max(nMax, ((TaskRec)tasks[i]).TaskID);
				if(nTaskID <= nMax)
					nTaskID = nMax + 1;
			}
			TaskRec t = new TaskRec();
			t.TaskID = nTaskID;
			t.TaskName = name == null ? "" : name.Trim();
			tasks.Add(t);
			return nTaskID;
		}
		/// <summary>Renames a task; false when another task has the name.</summary>
		public bool ChangeTaskName(int nTaskID, string name)
		{
			TaskRec t = FindTaskRec(nTaskID);
			if(t == null || name == null || name.Trim().Length == 0)
				return false;
			for(int i = 0; i < tasks.Count; i++)
			{
				TaskRec o = (TaskRec)tasks[i];
				if(o != t && string.Compare(o.TaskName, name.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
					return false;
			}
			t.TaskName = name.Trim();
			return true;
		}
		public string GetTaskDesc(int TaskID)
		{
			object o = taskDescs[TaskID];
			return o == null ? "" : o.ToString();
		}
		public void SetTaskDesc(int nTaskID, string sDesc)
		{
			taskDescs[nTaskID] = sDesc == null ? "" : sDesc;
		}
		/// <summary>Stores the task's condition.</summary>
		public void UpdateTaskController(clsTask objTask)
		{
			if(objTask == null)
				return;
			TaskRec t = FindTaskRec(objTask.nTaskID);
			if(t != null)
				t.ReadController(objTask.WriteController());
		}
		/// <summary>
		/// The task with that ID and its IF and ELSE lists; with bLastIsAction, the action of that ID
		/// wrapped as a one-action task. Null when it is not in the item.
		/// </summary>
		public clsTask GetTask(int nRetID, bool bLastIsAction)
		{
			return getTask(nRetID, bLastIsAction, new Hashtable());
		}
		private clsTask getTask(int nRetID, bool bLastIsAction, Hashtable building)
		{
			if(bLastIsAction)
			{
				clsAction a = GetAction(nRetID);
				if(a == null)
					return null;
				clsTask w = new clsTask();
				w.nTaskID = 0;
				w.sTaskName = a.sName;
				w.objActions = new clsAction[]{a};
				a.objTask = w;
				return w;
			}
			TaskRec rec = FindTaskRec(nRetID);
			if(rec == null)
				return null;
			if(building.ContainsKey(nRetID))
				return (clsTask)building[nRetID];
			clsTask t = new clsTask();
			t.nTaskID = rec.TaskID;
			t.sTaskName = rec.TaskName;
			t.ReadController(rec.WriteController());
			building[nRetID] = t;
			t.objActions = taskList(t, nRetID, false, building);
			t.objActions2 = taskList(t, nRetID, true, building);
			return t;
		}
		private clsAction[] taskList(clsTask owner, int nTaskID, bool bIsElse, Hashtable building)
		{
			TaskActionRec[] recs = listRecs(nTaskID, bIsElse);
			ArrayList list = new ArrayList();
			for(int i = 0; i < recs.Length; i++)
			{
				if(recs[i].ActionID < 0)
				{
					// A called task is a list entry with method -100.
					clsTask sub = getTask(-recs[i].ActionID, false, building);
					clsAction a = new clsAction();
					a.nID = -recs[i].ActionID;
					a.nMethodID = -100;
					a.sName = sub == null ? "" : sub.sTaskName;
					a.objTask = sub;
					if(sub != null && sub != owner)
						sub.ParentTask = owner;
					list.Add(a);
				}
				else
				{
					clsAction a = GetAction(recs[i].ActionID);
					if(a != null)
						list.Add(a);
				}
			}
			return (clsAction[])list.ToArray(typeof(clsAction));
		}
		/// <summary>The rows of one list of a task, in their order.</summary>
		private TaskActionRec[] listRecs(int nTaskID, bool bIsElse)
		{
			ArrayList list = new ArrayList();
			for(int i = 0; i < taskActions.Count; i++)
			{
				TaskActionRec r = (TaskActionRec)taskActions[i];
				if(r.TaskID == nTaskID && r.IsElse == bIsElse)
					list.Add(r);
			}
			list.Sort(new orderComparer());
			return (TaskActionRec[])list.ToArray(typeof(TaskActionRec));
		}
		private class orderComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((TaskActionRec)x).Order.CompareTo(((TaskActionRec)y).Order);
			}
		}
		/// <summary>Appends an action (or, bIsTask, a called task) to a list of a task; returns its order number.</summary>
		public int AddAction2task(int nTaskID, int nID, bool bIsTask, bool bIsElse)
		{
			TaskActionRec[] recs = listRecs(nTaskID, bIsElse);
			int nOrder = recs.Length == 0 ? 1 : recs[recs.Length - 1].Order + 1;
			TaskActionRec r = new TaskActionRec();
			r.TaskID = nTaskID;
			r.ActionID = bIsTask ? -Math.Abs(nID) : nID;
			r.Order = nOrder;
			r.IsElse = bIsElse;
			taskActions.Add(r);
			return nOrder;
		}
		private TaskActionRec findRec(int nTaskID, int nID, int nOrder, bool bIsElse)
		{
			for(int i = 0; i < taskActions.Count; i++)
			{
				TaskActionRec r = (TaskActionRec)taskActions[i];
				if(r.TaskID == nTaskID && r.Order == nOrder && r.IsElse == bIsElse && (r.ActionID == nID || r.ActionID == -nID))
					return r;
			}
			return null;
		}
		public void DelActionFromtask(int nTaskID, int nID, int nOrder, bool bIsElse)
		{
			TaskActionRec r = findRec(nTaskID, nID, nOrder, bIsElse);
			if(r != null)
				taskActions.Remove(r);
		}
		/// <summary>Swaps two entries of a list of a task; false when one of them is not there.</summary>
		public bool SwitchActions(int nTaskID, int nID1, int nOrder1, int nID2, int nOrder2, bool bIsElse)
		{
			TaskActionRec r1 = findRec(nTaskID, nID1, nOrder1, bIsElse);
			TaskActionRec r2 = findRec(nTaskID, nID2, nOrder2, bIsElse);
			if(r1 == null || r2 == null)
				return false;
			int n = r1.Order;
			r1.Order = r2.Order;
			r2.Order = n;
			return true;
		}
		/// <summary>Puts action nActID in place of entry (nID, nOrder) of a list of a task; false when it is not there.</summary>
		public bool ReplaceAction(int nTaskID, int nOrder, int nID, int nActID, bool bIsElse)
		{
			TaskActionRec r = findRec(nTaskID, nID, nOrder, bIsElse);
			if(r == null)
				return false;
			r.ActionID = nActID;
			return true;
		}
		/// <summary>Fills tables ActionList (IF) and ActionList2 (ELSE) of ds: ActionID, IsTask, ActionName, ActionOrder.</summary>
		public void FillTaskActions(DataSet ds, int nTaskID)
		{
			fillList(ds, "ActionList", nTaskID, false);
			fillList(ds, "ActionList2", nTaskID, true);
		}
		private void fillList(DataSet ds, string sTable, int nTaskID, bool bIsElse)
		{
			DataTable tbl = ds.Tables[sTable];
			if(tbl == null)
			{
				tbl = new DataTable(sTable);
				tbl.Columns.Add("ActionID", typeof(int));
				tbl.Columns.Add("IsTask", typeof(bool));
				tbl.Columns.Add("ActionName", typeof(string));
				tbl.Columns.Add("ActionOrder", typeof(int));
				ds.Tables.Add(tbl);
			}
			else
				tbl.Rows.Clear();
			TaskActionRec[] recs = listRecs(nTaskID, bIsElse);
			for(int i = 0; i < recs.Length; i++)
			{
				bool bIsTask = recs[i].ActionID < 0;
				string sName = "";
				if(bIsTask)
				{
					TaskRec t = FindTaskRec(-recs[i].ActionID);
					if(t != null)
						sName = t.TaskName;
				}
				else
				{
					clsAction a = GetAction(recs[i].ActionID);
					if(a != null)
						sName = a.sName;
				}
				tbl.Rows.Add(new object[]{recs[i].ActionID, bIsTask, sName, recs[i].Order});
			}
		}
		/// <summary>The tasks whose lists hold the action (IsTask: the called task) ActionID.</summary>
		public ActionTaskHeader[] GetTasksByAction(int ActionID, bool IsTask)
		{
			ArrayList list = new ArrayList();
			Hashtable seen = new Hashtable();
			int nStored = IsTask ? -ActionID : ActionID;
			for(int i = 0; i < taskActions.Count; i++)
			{
				TaskActionRec r = (TaskActionRec)taskActions[i];
				if(r.ActionID != nStored || seen.ContainsKey(r.TaskID))
					continue;
				seen[r.TaskID] = true;
				ActionTaskHeader h = new ActionTaskHeader();
				h.TaskID = r.TaskID;
				h.ActionID = ActionID;
				h.IsAction = false;
				TaskRec t = FindTaskRec(r.TaskID);
				h.TaskName = t == null ? "" : t.TaskName;
				list.Add(h);
			}
			return (ActionTaskHeader[])list.ToArray(typeof(ActionTaskHeader));
		}
		#endregion

		#region event handlers
		public EventMap[] Events
		{
			get{return (EventMap[])events.ToArray(typeof(EventMap));}
		}
		public void AddEventRec(EventMap emap)
		{
			if(emap != null)
				events.Add(emap);
		}
		/// <summary>
		/// Binds a task or action (Action: enumTask) to an event of a performer of the item; an ID of 0 or
		/// below removes the handler.
		/// </summary>
		public void SaveEventHandler(int nPageID, int nCtrlID, int nEventID, int nNewTaskID, byte Action)
		{
			for(int i = events.Count - 1; i >= 0; i--)
			{
				EventMap m = (EventMap)events[i];
				if(m.PageID == nPageID && m.ControlID == nCtrlID && m.EventID == nEventID)
					events.RemoveAt(i);
			}
			if(nNewTaskID > 0)
			{
				EventMap m = new EventMap();
				m.PageID = nPageID;
				m.ControlID = nCtrlID;
				m.EventID = nEventID;
				m.TaskID = nNewTaskID;
				m.IsAction = (Action == (byte)enumTask.Action);
				events.Add(m);
			}
		}
		/// <summary>Binds the item's tasks and actions to the events of its performers.</summary>
		public void LoadEventHandlers()
		{
			bindHandlers(false, 0);
		}
		/// <summary>Binds the handlers of one page again (after they changed).</summary>
		public void ReloadEventHandler(int nPageID)
		{
			bindHandlers(true, nPageID);
		}
		private void bindHandlers(bool bOnePage, int nPageID)
		{
			if(bOnePage)
			{
				// The page's events lose their handlers first: a removed handler must not stay bound.
				EPForm page = nPageID == 0 ? null : findPage(nPageID);
				IPerformer[] ps = page != null ? page.GetAllPerformers() : new IPerformer[0];
				ArrayList all = new ArrayList(ps);
				if(page != null)
					all.Add(page);
				for(int i = 0; i < all.Count; i++)
				{
					IPerformer p = (IPerformer)all[i];
					for(int j = 0; j < p.getEventCount(); j++)
					{
						IEvent ev = p.getEventByIndex(j);
						if(ev != null && ev.getBaseEvent() != null && !(ev is IEvent2))
							ev.getBaseEvent().setTask(null);
					}
				}
			}
			for(int i = 0; i < events.Count; i++)
			{
				EventMap m = (EventMap)events[i];
				if(bOnePage && m.PageID != nPageID)
					continue;
				IPerformer p = findPerformer(m.PageID, m.ControlID, false, false);
				if(p == null)
					continue;
				IEvent ev = p.getEventByID(m.EventID);
				if(ev == null)
					continue;
				IEvent2 ev2 = ev as IEvent2;
				if(ev2 != null)
				{
					ev2.ActionTaskID = m.TaskID;
					ev2.IsAction = m.IsAction;
				}
				else if(ev.getBaseEvent() != null)
					ev.getBaseEvent().setTask(GetTask(m.TaskID, m.IsAction));
			}
		}
		/// <summary>The events the action (IsTask: the task) ActionID is bound to.</summary>
		public ActionEventHeader[] GetEventsByAction(int ActionID, bool IsTask)
		{
			ArrayList list = new ArrayList();
			for(int i = 0; i < events.Count; i++)
			{
				EventMap m = (EventMap)events[i];
				if(m.TaskID != ActionID || m.IsAction == IsTask)
					continue;
				ActionEventHeader h = new ActionEventHeader();
				h.ActionID = ActionID;
				h.PageID = m.PageID;
				h.ControlID = m.ControlID;
				h.EventID = m.EventID;
				IPerformer p = findPerformer(m.PageID, m.ControlID, false, false);
				h.EventName = p == null ? m.EventID.ToString() : p.InstanceName + "." + p.getEventNameByID(m.EventID);
				list.Add(h);
			}
			return (ActionEventHeader[])list.ToArray(typeof(ActionEventHeader));
		}
		#endregion

		#region database connections
		public EPConnectionString[] DBConnects
		{
			get{return (EPConnectionString[])connections.ToArray(typeof(EPConnectionString));}
		}
		/// <summary>The connections as bytes (as the library stores them).</summary>
		public byte[] SaveDBConnections()
		{
			return PerformerSaver.Serialize(DBConnects);
		}
		/// <summary>Reads the connections from bytes made by SaveDBConnections.</summary>
		public void LoadDBConnections(byte[] conns)
		{
			connections.Clear();
			EPConnectionString[] a = PerformerSaver.Deserialize(conns) as EPConnectionString[];
			if(a != null)
				connections.AddRange(a);
		}
		/// <summary>Gives the connection a new database file.</summary>
		public void SetDBFile(int ConnectionID, string sNewConn)
		{
			for(int i = 0; i < connections.Count; i++)
			{
				EPConnectionString c = (EPConnectionString)connections[i];
				if(c.ConnectionID == ConnectionID)
					c.SetDBFile(sNewConn);
			}
		}
		/// <summary>The connection got a new ID: the performers' connection properties follow it.</summary>
		public void AdjustConnectionID(int id, int id2)
		{
			IPerformer[] ps = allPerformers();
			for(int i = 0; i < ps.Length; i++)
			{
				IDataBinder db = ps[i] as IDataBinder;
				if(db != null && db.DatabaseConnection != null && db.DatabaseConnection.ConnectionID == id)
					db.DatabaseConnection.ConnectionID = id2;
				int n = ps[i].Count;
				for(int j = 0; j < n; j++)
				{
					try
					{
						EPConnectionString c = ps[i].getProperty(j, null) as EPConnectionString;
						if(c != null && c.ConnectionID == id)
							c.ConnectionID = id2;
					}
					catch(Exception)
					{
					}
				}
			}
		}
		#endregion

		#region IDs when the item is put into an application
		/// <summary>The item's page oldID is now page newID (actions, handlers, performers).</summary>
		public void SetPageID(int newID, int oldID)
		{
			nPastePageID = newID;
			if(newID == oldID)
				return;
			for(int i = 0; i < actions.Count; i++)
			{
				clsAction a = (clsAction)actions[i];
				if(a.nPageID == oldID)
					a.nPageID = newID;
			}
			for(int i = 0; i < events.Count; i++)
			{
				EventMap m = (EventMap)events[i];
				if(m.PageID == oldID)
					m.PageID = newID;
			}
		}
		/// <summary>Performer oldID of page pageID is now performer newID.</summary>
		public void SetControlID(int pageID, int oldID, int newID)
		{
			if(oldID == newID)
				return;
			for(int i = 0; i < actions.Count; i++)
			{
				clsAction a = (clsAction)actions[i];
				if(a.nPageID == pageID && a.nPerformerID == oldID)
					a.nPerformerID = newID;
			}
			for(int i = 0; i < events.Count; i++)
			{
				EventMap m = (EventMap)events[i];
				if(m.PageID == pageID && m.ControlID == oldID)
					m.ControlID = newID;
			}
		}
		/// <summary>A nested performer being pasted got a new ID (fnOnAdjustControlID handler).</summary>
		public void onAdjustControlID(int nNewID, int nOldID)
		{
			SetControlID(nPastePageID, nOldID, nNewID);
		}
		/// <summary>An application performer of the item (enabler) got a new ID.</summary>
		public void setSubObjPageID(IPerformer p, int id, int id2)
		{
			SetControlID(0, id, id2);
		}
		/// <summary>Action oldID is now action newID in the task lists and handlers.</summary>
		public void SetActionID(int oldID, int newID)
		{
			if(oldID == newID)
				return;
			for(int i = 0; i < taskActions.Count; i++)
			{
				TaskActionRec r = (TaskActionRec)taskActions[i];
				if(r.ActionID == oldID && oldID > 0)
					r.ActionID = newID;
			}
			for(int i = 0; i < events.Count; i++)
			{
				EventMap m = (EventMap)events[i];
				if(m.IsAction && m.TaskID == oldID)
					m.TaskID = newID;
			}
			object d = actionDescs[oldID];
			if(d != null)
			{
				actionDescs.Remove(oldID);
				actionDescs[newID] = d;
			}
		}
		/// <summary>Task oldID is now task newID (its list entries, calls from other tasks, handlers).</summary>
		public void SetTaskID(int oldID, int newID)
		{
			if(oldID == newID)
				return;
			for(int i = 0; i < taskActions.Count; i++)
			{
				TaskActionRec r = (TaskActionRec)taskActions[i];
				if(r.TaskID == oldID)
					r.TaskID = newID;
				if(r.ActionID == -oldID && oldID > 0)
					r.ActionID = -newID;
			}
			for(int i = 0; i < events.Count; i++)
			{
				EventMap m = (EventMap)events[i];
				if(!m.IsAction && m.TaskID == oldID)
					m.TaskID = newID;
			}
			object d = taskDescs[oldID];
			if(d != null)
			{
				taskDescs.Remove(oldID);
				taskDescs[newID] = d;
			}
		}
		/// <summary>
		/// Type 0: the performers of the item, and the actions and handlers that refer to their page,
		/// are put under the holder page (ID 1); the application (page 0) stays as it is.
		/// </summary>
		public void AdjustPageIDForType0()
		{
			if(nItemType != 0)
				return;
			for(int i = 0; i < actions.Count; i++)
			{
				clsAction a = (clsAction)actions[i];
				if(a.nPageID != 0)
					a.nPageID = HOLDERPAGEID;
			}
			for(int i = 0; i < events.Count; i++)
			{
				EventMap m = (EventMap)events[i];
				if(m.PageID != 0)
					m.PageID = HOLDERPAGEID;
			}
			if(objPerformers != null)
			{
				for(int i = 0; i < objPerformers.Length; i++)
				{
					if(objPerformers[i] != null)
						objPerformers[i].ParentID = HOLDERPAGEID;
				}
			}
			nPastePageID = HOLDERPAGEID;
		}
		#endregion
	}
}
