// frmTasks: the action-list window (Project > Action lists, non-modal) and the action / action-list
// picker (modal, through Start). The tree on the left shows the projects with their action groups and
// the "Action lists" / "Actions" folders (clsObjNodeType.loadTaskExplorer); the list on the right shows
// the lists or actions of the selected folder. dlgUsage says on entry what may be picked and on return
// what was picked (a list or an action).
using System;
using System.Collections;
using System.Drawing;
using System.Data.OleDb;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class frmTasks : System.Windows.Forms.Form
	{
		/// <summary>
		/// The handler picked last for an event; LocateDefault positions on it.
		/// </summary>
		public static int nLastHandlerID = 0;
		/// <summary>
		/// Pairs with nLastHandlerID: true when the last pick was an action list, so LocateDefault
		/// calls LocateTask instead of LocateAction.
		/// </summary>
		public static bool bLastIsTask = false;

		public enumTaskSelect dlgUsage = enumTaskSelect.Tasks;
		/// <summary>
		/// When set, lists and actions come from this library item instead of the project database.
		/// Group creation, deletion and the step preview are then off.
		/// </summary>
		public LibItemData objLib = null;
		public int nRetID = 0;
		public string sRetName = "";
		/// <summary>
		/// Filled by pick only when more than one item is picked; a single pick leaves it null and
		/// is read from nRetID and sRetName.
		/// </summary>
		public TaskActSelect[] objRets = null;

		/// <summary>
		/// Set by Start. It turns double-click from editing into picking and stops the step
		/// preview.
		/// </summary>
		private bool bDialog = false;
		/// <summary>
		/// In the action-list window, the steps (IF / THEN / ELSE, conditions, breakpoints) of the
		/// selected list, shown by an embedded task map under the list.
		/// </summary>
		private frmMapTask objMapTask = null;
		/// <summary>
		/// Actions whose PageID and ComponentID equal this ID's PageID and ControlID are shown in
		/// bold.
		/// </summary>
		private clsPerformerID objPerformerID = null;
		private System.Windows.Forms.TreeView tvList;
		private System.Windows.Forms.ListView lvItems;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colKind;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btNewList;
		private System.Windows.Forms.Button btNewGroup;
		private System.Windows.Forms.Button btEdit;
		private System.Windows.Forms.Button btDelete;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Messages 0 to 14 of this window; their default texts are set in the constructor.
		/// </summary>
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(15, 0, "System", 7200, "Action lists");

		/// <summary>
		/// Defaults are registered before the first GetText call on objMsg. OK and Cancel take the
		/// shared form texts 2 and 3.
		/// </summary>
		public frmTasks()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Action lists");
			objMsg.SetDefault(1, "Select an action or action list");
			objMsg.SetDefault(2, "Name");
			objMsg.SetDefault(3, "Kind");
			objMsg.SetDefault(4, "Action list");
			objMsg.SetDefault(5, "Action");
			objMsg.SetDefault(6, "New list");
			objMsg.SetDefault(7, "New group");
			objMsg.SetDefault(8, "Edit");
			objMsg.SetDefault(9, "Delete");
			objMsg.SetDefault(10, "Delete the selected item?");
			objMsg.SetDefault(11, "Group name");
			objMsg.SetDefault(12, "The group name exists or the group is not empty");
			objMsg.SetDefault(13, "Nothing is selected");
			objMsg.SetDefault(14, "The action list is used by an event or by another list and cannot be deleted");
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			colName.Text = frmMain.objUIText.GetText(objMsg, 2);
			colKind.Text = frmMain.objUIText.GetText(objMsg, 3);
			btNewList.Text = frmMain.objUIText.GetText(objMsg, 6);
			btNewGroup.Text = frmMain.objUIText.GetText(objMsg, 7);
			btEdit.Text = frmMain.objUIText.GetText(objMsg, 8);
			btDelete.Text = frmMain.objUIText.GetText(objMsg, 9);
			btOK.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 2);
			btCancel.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 3);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Docked controls are laid out in reverse order of adding: pnlButtons takes the bottom,
		/// tvList the left, splitter1 sits beside it and lvItems fills the rest. OK and Cancel stay
		/// hidden until Start.
		/// </summary>
		private void InitializeComponent()
		{
			this.tvList = new System.Windows.Forms.TreeView();
			this.lvItems = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colKind = new System.Windows.Forms.ColumnHeader();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btNewList = new System.Windows.Forms.Button();
			this.btNewGroup = new System.Windows.Forms.Button();
			this.btEdit = new System.Windows.Forms.Button();
			this.btDelete = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			//
			// tvList
			//
			this.tvList.Dock = System.Windows.Forms.DockStyle.Left;
			this.tvList.HideSelection = false;
			this.tvList.Name = "tvList";
			this.tvList.Size = new System.Drawing.Size(200, 320);
			this.tvList.TabIndex = 0;
			this.tvList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvList_AfterSelect);
			//
			// splitter1
			//
			this.splitter1.Location = new System.Drawing.Point(200, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 320);
			//
			// lvItems
			//
			this.lvItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colName, this.colKind });
			this.lvItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvItems.FullRowSelect = true;
			this.lvItems.HideSelection = false;
			this.lvItems.MultiSelect = false;
			this.lvItems.Name = "lvItems";
			this.lvItems.TabIndex = 1;
			this.lvItems.View = System.Windows.Forms.View.Details;
			this.lvItems.DoubleClick += new System.EventHandler(this.lvItems_DoubleClick);
			this.lvItems.SelectedIndexChanged += new System.EventHandler(this.lvItems_SelectedIndexChanged);
			this.colName.Width = 180;
			this.colKind.Width = 90;
			//
			// pnlButtons
			//
			this.pnlButtons.Controls.Add(this.btNewList);
			this.pnlButtons.Controls.Add(this.btNewGroup);
			this.pnlButtons.Controls.Add(this.btEdit);
			this.pnlButtons.Controls.Add(this.btDelete);
			this.pnlButtons.Controls.Add(this.btOK);
			this.pnlButtons.Controls.Add(this.btCancel);
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(520, 36);
			this.btNewList.Location = new System.Drawing.Point(4, 6);
			this.btNewList.Size = new System.Drawing.Size(76, 24);
			this.btNewList.Name = "btNewList";
			this.btNewList.Click += new System.EventHandler(this.btNewList_Click);
			this.btNewGroup.Location = new System.Drawing.Point(84, 6);
			this.btNewGroup.Size = new System.Drawing.Size(76, 24);
			this.btNewGroup.Name = "btNewGroup";
			this.btNewGroup.Click += new System.EventHandler(this.btNewGroup_Click);
			this.btEdit.Location = new System.Drawing.Point(164, 6);
			this.btEdit.Size = new System.Drawing.Size(64, 24);
			this.btEdit.Name = "btEdit";
			this.btEdit.Click += new System.EventHandler(this.btEdit_Click);
			this.btDelete.Location = new System.Drawing.Point(232, 6);
			this.btDelete.Size = new System.Drawing.Size(64, 24);
			this.btDelete.Name = "btDelete";
			this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
			this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btOK.Location = new System.Drawing.Point(380, 6);
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.Name = "btOK";
			this.btOK.Visible = false;
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(450, 6);
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.Name = "btCancel";
			this.btCancel.Visible = false;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			//
			// frmTasks
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(520, 356);
			this.Controls.Add(this.lvItems);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.tvList);
			this.Controls.Add(this.pnlButtons);
			this.Name = "frmTasks";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Action lists";
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region what may be picked
		/// <summary>
		/// Usages that accept only action lists.
		/// </summary>
		private bool OnlyTasks
		{
			// SelectTask, TASK and onlyTask accept lists only: the tree is then loaded with the
			// onlyTask filter and pick skips actions.
			get
			{
				return dlgUsage == enumTaskSelect.SelectTask || dlgUsage == enumTaskSelect.TASK
					|| dlgUsage == enumTaskSelect.onlyTask;
			}
		}
		private bool OnlyActions
		{
			// Only onlyAction limits the window to actions.
			get { return dlgUsage == enumTaskSelect.onlyAction; }
		}
		private bool MultiPick
		{
			// Usages for which Start allows several rows to be selected.
			get
			{
				return dlgUsage == enumTaskSelect.MultiTaskOrAction || dlgUsage == enumTaskSelect.ACTForMap
					|| dlgUsage == enumTaskSelect.ACTION_AND_TASK || dlgUsage == enumTaskSelect.Tasks;
			}
		}
		/// <summary>
		/// The usage that tells the caller a list (not an action) was picked, for each entry usage.
		/// </summary>
		private enumTaskSelect TaskPickedUsage(enumTaskSelect usage)
		{
			// A list picked in a window opened with ACTION_AND_TASK returns TASK; usages not
			// listed, such as SelectTask, come back unchanged.
			switch (usage)
			{
				case enumTaskSelect.Tasks: return enumTaskSelect.Select;
				case enumTaskSelect.TaskUnknown: return enumTaskSelect.TaskTask;
				case enumTaskSelect.ACTForMap: return enumTaskSelect.TASKForMap;
				case enumTaskSelect.ACTION_AND_TASK: return enumTaskSelect.TASK;
				case enumTaskSelect.MultiTaskOrAction: return enumTaskSelect.SelectTask;
			}
			return usage;
		}
		private enumTaskSelect ActionPickedUsage(enumTaskSelect usage)
		{
			// Only TaskUnknown becomes TaskAction; every other usage is returned as it was.
			if (usage == enumTaskSelect.TaskUnknown)
				return enumTaskSelect.TaskAction;
			return usage;
		}
		#endregion

		#region loading
		/// <summary>
		/// Rebuilds the tree from objLib or from the project with the filter of the current usage
		/// and empties the item list; items come back when a folder is selected. Group creation is
		/// enabled only without a library.
		/// </summary>
		public void loadData()
		{
			enumTaskSelect filter = enumTaskSelect.Tasks;
			if (OnlyTasks)
				filter = enumTaskSelect.onlyTask;
			else if (OnlyActions)
				filter = enumTaskSelect.onlyAction;
			tvList.BeginUpdate();
			tvList.Nodes.Clear();
			lvItems.Items.Clear();
			clsObjNodeType.loadTaskExplorer(objLib, tvList.Nodes, filter);
			tvList.EndUpdate();
			btNewGroup.Enabled = (objLib == null);
		}

		public void SetPerformerID(clsPerformerID id)
		{
			objPerformerID = id;
		}

		/// <summary>
		/// Returns folder data only for a list or action folder node. A project or group node, or
		/// no selection, gives null with isTaskList false.
		/// </summary>
		private clsActionNode SelectedFolder(out bool isTaskList)
		{
			isTaskList = false;
			if (tvList.SelectedNode == null)
				return null;
			clsObjNodeType t = tvList.SelectedNode.Tag as clsObjNodeType;
			if (t == null)
				return null;
			isTaskList = (t.type == enumObjNodeTypes.TASKLIST);
			if (t.type == enumObjNodeTypes.TASKLIST || t.type == enumObjNodeTypes.ACTIONLIST)
				return t.data as clsActionNode;
			return null;
		}

		/// <summary>
		/// Walks up from the selected node. A group node returns its group. A list or action folder
		/// inside a group returns a new clsActGroup holding only that GroupID. Folders with GroupID
		/// 0 pass upward, and reaching the root gives null.
		/// </summary>
		private clsActGroup SelectedGroup()
		{
			TreeNode nd = tvList.SelectedNode;
			while (nd != null)
			{
				clsObjNodeType t = nd.Tag as clsObjNodeType;
				if (t != null && t.type == enumObjNodeTypes.ACTIONGROUP)
					return t.data as clsActGroup;
				if (t != null && (t.type == enumObjNodeTypes.TASKLIST || t.type == enumObjNodeTypes.ACTIONLIST))
				{
					clsActionNode an = t.data as clsActionNode;
					if (an != null && an.GroupID != 0)
					{
						clsActGroup g = new clsActGroup();
						g.GroupID = an.GroupID;
						return g;
					}
				}
				nd = nd.Parent;
			}
			return null;
		}

		private void tvList_AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				// Errors while filling go to NotifyException instead of leaving the event.
				fillItems();
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		/// <summary>
		/// Connection to the application file for the reads the project class has no method for.
		/// </summary>
		private static OleDbConnection OpenPrj()
		{
			string dbpw = "<db-password>";
			// The caller owns the opened connection and must close it, as fillItems does in its
			// finally block.
			OleDbConnection cn = new OleDbConnection(
				"Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + frmMain.sPrjFile
				+ ";Jet OLEDB:Database Password=" + dbpw);
			cn.Open();
			return cn;
		}

		/// <summary>
		/// The lists or actions of a folder: all of the project when the folder is the project's own
		/// (GroupID 0), else those of the group. Project 0 stands for every project.
		/// </summary>
		private void fillItems()
		{
			lvItems.BeginUpdate();
			lvItems.Items.Clear();
			bool isTaskList;
			clsActionNode folder = SelectedFolder(out isTaskList);
			if (folder != null)
			{
				// Library items are listed in full; the folder's group and project are not
				// applied.
				if (objLib != null)
				{
					if (isTaskList)
					{
						if (objLib.Tasks != null)
							foreach (TaskRec tr in objLib.Tasks)
								addItem(tr.TaskID, tr.TaskName, true, false);
					}
					else if (objLib.Actions != null)
					{
						foreach (clsAction act in objLib.Actions)
							addItem(act.nID, act.sName, false, false);
					}
				}
				else
				{
					string sql;
					if (isTaskList)
					{
						// The two zero columns keep the list query four columns wide like the
						// action query; columns 2 and 3 are read only for actions.
						sql = "SELECT Tasks.TaskID, Tasks.TaskName, 0, 0 FROM Tasks";
						if (folder.GroupID != 0)
							sql += " INNER JOIN TaskGroup ON Tasks.TaskID=TaskGroup.TaskID WHERE TaskGroup.GroupID=?";
					}
					else
					{
						sql = "SELECT Actions.ActionID, Actions.ActionName, Actions.PageID, Actions.ComponentID FROM Actions";
						if (folder.GroupID != 0)
							sql += " INNER JOIN ActGroup ON Actions.ActionID=ActGroup.ActionID WHERE ActGroup.GroupID=?";
					}
					if (folder.PrjID != 0)
					{
						// For lists in group 4 of project 2 the query ends: FROM Tasks INNER JOIN
						// TaskGroup ON Tasks.TaskID=TaskGroup.TaskID WHERE TaskGroup.GroupID=? AND
						// Tasks.PrjID=? ORDER BY Tasks.TaskName.
						sql += (folder.GroupID != 0) ? " AND " : " WHERE ";
						sql += isTaskList ? "Tasks.PrjID=?" : "Actions.PrjID=?";
					}
					sql += isTaskList ? " ORDER BY Tasks.TaskName" : " ORDER BY Actions.ActionName";
					OleDbConnection cn = OpenPrj();
					try
					{
						OleDbCommand cmd = new OleDbCommand(sql, cn);
						// OleDb parameters are positional, so GroupID is added before PrjID to
						// match the order of the placeholders.
						if (folder.GroupID != 0)
							cmd.Parameters.Add(new OleDbParameter("GroupID", folder.GroupID));
						if (folder.PrjID != 0)
							cmd.Parameters.Add(new OleDbParameter("PrjID", folder.PrjID));
						OleDbDataReader dr = cmd.ExecuteReader();
						while (dr.Read())
						{
							bool mine = false;
							if (!isTaskList && objPerformerID != null)
							{
								// An action is bold when it belongs to the same page and control
								// as objPerformerID.
								mine = clsADODB.safeRecInt32(dr, 2) == objPerformerID.PageID
									&& clsADODB.safeRecInt32(dr, 3) == objPerformerID.ControlID;
							}
							addItem(clsADODB.safeRecInt32(dr, 0), clsADODB.safeRecString(dr, 1), isTaskList, mine);
						}
						dr.Close();
					}
					finally
					{
						cn.Close();
					}
				}
			}
			// EndUpdate also runs when no folder is selected, leaving the list empty.
			lvItems.EndUpdate();
		}

		private void addItem(int id, string name, bool isTask, bool bold)
		{
			ListViewItem it = new ListViewItem(name);
			// The Kind column shows message 4 for a list and 5 for an action. The tag carries the
			// ID, kind and name that pick, edit, delete and Locate read back.
			it.SubItems.Add(frmMain.objUIText.GetText(objMsg, isTask ? 4 : 5));
			TaskActSelect sel = new TaskActSelect();
			sel.ActID = id;
			sel.IsTask = isTask;
			sel.Name = name;
			it.Tag = sel;
			if (bold)
				it.Font = new Font(lvItems.Font, FontStyle.Bold);
			lvItems.Items.Add(it);
		}
		#endregion

		#region locating
		/// <summary>
		/// Selects the project folder (lists or actions) of project prjID and the item id in it.
		/// </summary>
		private void Locate(int prjID, int id, bool isTask)
		{
			TreeNode folder = findFolder(tvList.Nodes, prjID, isTask);
			// Falls back to the folder of project 0 when the project has no folder in the tree.
			if (folder == null)
				folder = findFolder(tvList.Nodes, 0, isTask);
			if (folder == null)
				return;
			tvList.SelectedNode = folder;
			folder.EnsureVisible();
			// fillItems runs explicitly because AfterSelect does not fire when the folder was
			// already selected.
			fillItems();
			foreach (ListViewItem it in lvItems.Items)
			{
				TaskActSelect sel = (TaskActSelect)it.Tag;
				if (sel.ActID == id && sel.IsTask == isTask)
				{
					it.Selected = true;
					it.Focused = true;
					it.EnsureVisible();
					break;
				}
			}
		}

		/// <summary>
		/// Only folders with GroupID 0 match, and group nodes are not searched into; the search is
		/// depth first and returns the first match.
		/// </summary>
		private static TreeNode findFolder(TreeNodeCollection nodes, int prjID, bool isTask)
		{
			foreach (TreeNode nd in nodes)
			{
				clsObjNodeType t = nd.Tag as clsObjNodeType;
				if (t != null && t.type == (isTask ? enumObjNodeTypes.TASKLIST : enumObjNodeTypes.ACTIONLIST))
				{
					clsActionNode an = t.data as clsActionNode;
					if (an != null && an.GroupID == 0 && an.PrjID == prjID)
						return nd;
				}
				if (t != null && t.type == enumObjNodeTypes.ACTIONGROUP)
					continue;
				TreeNode r = findFolder(nd.Nodes, prjID, isTask);
				if (r != null)
					return r;
			}
			return null;
		}

		public void LocateTask(int nTaskID)
		{
			// With a library, the library's ItemID stands as the project; otherwise the list's own
			// project is looked up.
			int prj = 0;
			if (objLib == null)
				prj = frmMain.objMainForm.objPrj.GetTaskPrj(nTaskID);
			else
				prj = objLib.ItemID;
			Locate(prj, nTaskID, true);
		}

		/// <summary>
		/// nPrjID below 1 means the action's own project is looked up.
		/// </summary>
		public void LocateAction(int nPrjID, int nID)
		{
			// The project comes from, in order: the library's ItemID; the looked-up project when
			// nPrjID is below 1; the action's own project when that is positive; else nPrjID.
			int prj = nPrjID;
			if (objLib != null)
				prj = objLib.ItemID;
			else if (prj < 1)
				prj = frmMain.objMainForm.objPrj.GetActionPrj(nID);
			else
			{
				int own = frmMain.objMainForm.objPrj.GetActionPrj(nID);
				if (own > 0)
					prj = own;
			}
			Locate(prj, nID, false);
		}

		/// <summary>
		/// Positions on the handler picked last, or on the first folder.
		/// </summary>
		public void LocateDefault()
		{
			// The last pick is used only without a library. Otherwise the project-0 folder of
			// lists is selected, or of actions when only actions are allowed, and the selection
			// fills the list through AfterSelect.
			if (nLastHandlerID != 0 && objLib == null)
			{
				if (bLastIsTask)
					LocateTask(nLastHandlerID);
				else
					LocateAction(-1, nLastHandlerID);
			}
			else
			{
				TreeNode folder = findFolder(tvList.Nodes, 0, !OnlyActions);
				if (folder != null)
					tvList.SelectedNode = folder;
			}
		}
		#endregion

		#region picker
		/// <summary>
		/// Shows the window as a modal picker. The pick is read from nRetID, sRetName, objRets and
		/// dlgUsage afterwards.
		/// </summary>
		public void Start(Form caller)
		{
			// Earlier results are cleared, so a window closed without a pick returns 0 and an
			// empty name.
			bDialog = true;
			nRetID = 0;
			sRetName = "";
			objRets = null;
			btOK.Visible = true;
			btCancel.Visible = true;
			this.AcceptButton = btOK;
			this.CancelButton = btCancel;
			lvItems.MultiSelect = MultiPick;
			this.Text = frmMain.objUIText.GetText(objMsg, 1);
			clsAppGlobals.ShowModule(this, caller);
		}

		private bool pick()
		{
			ArrayList picked = new ArrayList();
			foreach (ListViewItem it in lvItems.Items)
			{
				if (!it.Selected)
					continue;
				TaskActSelect sel = (TaskActSelect)it.Tag;
				// Items of the wrong kind for the usage count as not selected. When nothing
				// remains, message 13 is shown and the window stays open.
				if (sel.IsTask && OnlyActions)
					continue;
				if (!sel.IsTask && OnlyTasks)
					continue;
				picked.Add(sel);
			}
			if (picked.Count == 0)
			{
				clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 13), this.Text);
				return false;
			}
			TaskActSelect first = (TaskActSelect)picked[0];
			nRetID = first.ActID;
			sRetName = first.Name;
			if (picked.Count > 1)
				objRets = (TaskActSelect[])picked.ToArray(typeof(TaskActSelect));
			// The returned usage follows the kind of the first picked item only.
			dlgUsage = first.IsTask ? TaskPickedUsage(dlgUsage) : ActionPickedUsage(dlgUsage);
			return true;
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			// The window closes with OK only when pick found at least one valid item.
			if (pick())
			{
				this.DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			// sRetName and dlgUsage keep their values.
			nRetID = 0;
			objRets = null;
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void lvItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Preview happens only in the non-modal project window: when the first selected
				// item is a list, its steps are loaded into the embedded map.
				if (bDialog || objLib != null || lvItems.SelectedItems.Count == 0)
					return;
				TaskActSelect sel = (TaskActSelect)lvItems.SelectedItems[0].Tag;
				if (!sel.IsTask)
					return;
				clsTask task = frmMain.objMainForm.objPrj.LoadTask(null, sel.ActID);
				if (task == null)
					return;
				if (objMapTask == null || objMapTask.IsDisposed)
				{
					// The map is created once, as a child control docked at the bottom with half
					// the client height.
					objMapTask = new frmMapTask();
					objMapTask.TopLevel = false;
					objMapTask.Dock = DockStyle.Bottom;
					objMapTask.Height = this.ClientSize.Height / 2;
					this.Controls.Add(objMapTask);
					objMapTask.BringToFront();
					// Bringing lvItems in front after the map makes the filling list dock last, so
					// it takes only the space the map leaves.
					lvItems.BringToFront();
					objMapTask.Show();
				}
				// Old nodes are cleared so steps of the previously selected list do not remain.
				objMapTask.Tree.Nodes.Clear();
				objMapTask.LoadTask(task);
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		private void lvItems_DoubleClick(object sender, EventArgs e)
		{
			if (bDialog)
				btOK_Click(sender, e);
			else
				btEdit_Click(sender, e);
		}
		#endregion

		#region the action-list window
		/// <summary>
		/// A new list of the selected project: frmTask.Start with ID 0 asks its name (frmNewTask), then
		/// edits it. It joins the selected group.
		/// </summary>
		private void btNewList_Click(object sender, EventArgs e)
		{
			try
			{
				bool isTaskList;
				clsActionNode folder = SelectedFolder(out isTaskList);
				// The new list goes to the selected folder's project, else to the library item's,
				// else to 0.
				int prjID = (folder != null) ? folder.PrjID : 0;
				if (prjID == 0 && objLib != null)
					prjID = objLib.ItemID;
				frmTask frm = new frmTask();
				frm.objLib = objLib;
				frm.Start(0, prjID, this);
				// the new list joins the selected group
				if (frm.objTask != null && folder != null && folder.GroupID != 0 && objLib == null)
					frmMain.objMainForm.objPrj.AddTaskToGroup(frm.objTask.nTaskID, folder.GroupID);
				// Refilled so the new list appears.
				refreshSelection();
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		private void refreshSelection()
		{
			fillItems();
		}

		private void btNewGroup_Click(object sender, EventArgs e)
		{
			try
			{
				if (objLib != null)
					return;
				string name = "";
				// A cancelled input leaves everything unchanged.
				if (!dlgInputBox.GetUserInput(this, frmMain.objUIText.GetText(objMsg, 11), null, true, false, ref name, false))
					return;
				// The new group goes under the group found above the selection, or at top level
				// when there is none.
				clsActGroup parent = SelectedGroup();
				// Blank names and names refused by CheckNewActGroupName both show message 12; the
				// name is stored trimmed.
				if (name.Trim().Length == 0 || !frmMain.objMainForm.objPrj.CheckNewActGroupName(parent, name))
				{
					clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 12), this.Text);
					return;
				}
				frmMain.objMainForm.objPrj.CreateActGroup(parent, name.Trim());
				// The whole tree is reloaded, so the current selection is lost.
				loadData();
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		private void btEdit_Click(object sender, EventArgs e)
		{
			try
			{
				if (lvItems.SelectedItems.Count == 0)
					return;
				TaskActSelect sel = (TaskActSelect)lvItems.SelectedItems[0].Tag;
				bool isTaskList;
				clsActionNode folder = SelectedFolder(out isTaskList);
				int prjID = (folder != null) ? folder.PrjID : 0;
				// The folder's prjID is used only for lists; actions are opened by ID alone.
				if (sel.IsTask)
				{
					frmTask frm = new frmTask();
					frm.objLib = objLib;
					frm.Start(sel.ActID, prjID, this);
					// An open step preview is reloaded after the list editor closes.
					if (objMapTask != null && !objMapTask.IsDisposed)
						objMapTask.Reload();
				}
				else
				{
					clsAction act;
					if (objLib != null)
						act = objLib.GetAction(sel.ActID);
					else
						act = frmMain.objMainForm.objPrj.LoadAction(null, sel.ActID);
					frmActPerformer dlg = new frmActPerformer();
					dlg.objLib = objLib;
					dlg.NameSet();
					// Only a confirmed edit of a project action whose name changed goes through
					// UpdateActionName, so other places showing the name follow it.
					if (dlg.Start(act, null, this) && objLib == null && act.sName != dlg.objAct.sName)
						frmMain.objMainForm.UpdateActionName(act.nID, dlg.objAct.sName, true);
				}
				refreshSelection();
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		/// <summary>
		/// Deletes the selected list or action, or an empty group when a group node is selected.
		/// </summary>
		private void btDelete_Click(object sender, EventArgs e)
		{
			try
			{
				if (objLib != null)
					return;
				// A selected item takes precedence over a selected group node.
				if (lvItems.SelectedItems.Count > 0)
				{
					TaskActSelect sel = (TaskActSelect)lvItems.SelectedItems[0].Tag;
					// Only lists are checked for use: a list referenced by an event or by another
					// list is refused with message 14.
					if (sel.IsTask && (frmMain.objMainForm.objPrj.GetEventsByAction(sel.ActID, true) != null
						|| frmMain.objMainForm.objPrj.GetTasksByAction(sel.ActID, true) != null))
					{
						clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 14), this.Text);
						return;
					}
					if (clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 10) + "\r\n" + sel.Name,
						this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
						return;
					if (sel.IsTask)
					{
						frmMain.objMainForm.objPrj.DelTask(sel.ActID);
						// CleanUpTasks runs after every list deletion.
						frmMain.objMainForm.objPrj.CleanUpTasks();
					}
					else
					{
						frmMain.objMainForm.objPrj.DelAction(sel.ActID);
					}
					refreshSelection();
				}
				else if (tvList.SelectedNode != null)
				{
					clsObjNodeType t = tvList.SelectedNode.Tag as clsObjNodeType;
					clsActGroup g = (t != null && t.type == enumObjNodeTypes.ACTIONGROUP) ? t.data as clsActGroup : null;
					if (g == null)
						return;
					// DelCheckActGroup decides whether the group may go. A refusal shows message
					// 12, the same text used for a bad new group name.
					if (!frmMain.objMainForm.objPrj.DelCheckActGroup(g))
					{
						clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 12), this.Text);
						return;
					}
					if (clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 10) + "\r\n" + g.GroupName,
						this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
						return;
					frmMain.objMainForm.objPrj.DeleteActGroup(g);
					// The tree is reloaded so the removed group node disappears.
					loadData();
				}
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		/// <summary>
		/// A new action made while the window is open joins the group selected in it.
		/// </summary>
		public void AddActionToGroup(int nID)
		{
			// With a library, or with no group above the selection, the action stays ungrouped;
			// the list is refilled in every case.
			clsActGroup g = SelectedGroup();
			if (g != null && objLib == null)
				frmMain.objMainForm.objPrj.AddActionToGroup(nID, g.GroupID);
			fillItems();
		}

		/// <summary>
		/// A project was added under ParentID: its folders are added under the parent's node.
		/// </summary>
		public void ReloadPrj(int ParentID, clsPrj objPrj)
		{
			// If the parent project is not in the tree, the whole tree is reloaded instead.
			TreeNode parent = findPrj(tvList.Nodes, ParentID);
			if (parent == null)
			{
				loadData();
				return;
			}
			// Folders are added only if the project is not already under the parent. They go into
			// the collection holding the parent node, which is the root collection when the parent
			// is top level.
			if (findPrj(parent.Nodes, objPrj.nPrjID) == null)
			{
				enumTaskSelect filter = OnlyTasks ? enumTaskSelect.onlyTask : (OnlyActions ? enumTaskSelect.onlyAction : enumTaskSelect.Tasks);
				clsObjNodeType.loadPrjTaskNodes(parent.Parent == null ? tvList.Nodes : parent.Parent.Nodes, objPrj, filter);
			}
		}

		public void changePrjname(int PrjID, string newName)
		{
			renamePrj(tvList.Nodes, PrjID, newName);
		}

		/// <summary>
		/// The recursion continues after a match, so every node of the project is renamed. Its text
		/// becomes menu text 16, " - " and the new name, and the node's clsPrj gets the new name
		/// too.
		/// </summary>
		private void renamePrj(TreeNodeCollection nodes, int PrjID, string newName)
		{
			foreach (TreeNode nd in nodes)
			{
				clsObjNodeType t = nd.Tag as clsObjNodeType;
				if (t != null && t.type == enumObjNodeTypes.PRJ)
				{
					clsPrj p = t.data as clsPrj;
					if (p != null && p.nPrjID == PrjID)
					{
						p.sPrjName = newName;
						nd.Text = clsAppGlobals.objUIText.GetText(frmMain.objUIMenu, 16) + " - " + newName;
					}
				}
				renamePrj(nd.Nodes, PrjID, newName);
			}
		}

		/// <summary>
		/// Depth-first search that returns the first project node with PrjID, or null.
		/// </summary>
		private static TreeNode findPrj(TreeNodeCollection nodes, int PrjID)
		{
			foreach (TreeNode nd in nodes)
			{
				clsObjNodeType t = nd.Tag as clsObjNodeType;
				if (t != null && t.type == enumObjNodeTypes.PRJ)
				{
					clsPrj p = t.data as clsPrj;
					if (p != null && p.nPrjID == PrjID)
						return nd;
				}
				TreeNode r = findPrj(nd.Nodes, PrjID);
				if (r != null)
					return r;
			}
			return null;
		}
		#endregion
	}
}
