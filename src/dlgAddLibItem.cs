// dlgAddLibItem: adds what was copied with Edit|Copy (performers of a page, or pages) to a library
// as a new item, together with the actions and action lists their events run and the event
// handlers themselves, and links it to the selected category.
using System;
using System.Collections;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgAddLibItem : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.TextBox txtDesc;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The dialog's own message table; indices 0 to 5 get defaults below.
		/// </summary>
		private clsUIMessages objMsg = new clsUIMessages(7, 0, "System", 7140, "Add library item");

		/// <summary>
		/// Set by LoadData; OnLoad closes the dialog with Cancel when it is still null or empty.
		/// </summary>
		private PerformerSaver objData = null;
		/// <summary>
		/// 0 or less means no category, and addItemRow then writes no CatLib link.
		/// </summary>
		private int nCatID = 0;
		private string sDBFile = "";

		public dlgAddLibItem()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Add library item");
			objMsg.SetDefault(1, "Item name");
			objMsg.SetDefault(2, "Description");
			objMsg.SetDefault(3, "The item name cannot be empty.");
			objMsg.SetDefault(4, "The item name is already used in this library.");
			objMsg.SetDefault(5, "Use 'Edit|Copy' menu to specify library item.");
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblName.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.lblDesc.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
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
		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblDesc = new System.Windows.Forms.Label();
			this.txtDesc = new System.Windows.Forms.TextBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblName
			//
			this.lblName.Location = new System.Drawing.Point(8, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(336, 16);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Item name";
			//
			// txtName
			//
			this.txtName.Location = new System.Drawing.Point(8, 26);
			this.txtName.MaxLength = 50;
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(336, 20);
			this.txtName.TabIndex = 1;
			//
			// lblDesc
			//
			this.lblDesc.Location = new System.Drawing.Point(8, 54);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(336, 16);
			this.lblDesc.TabIndex = 2;
			this.lblDesc.Text = "Description";
			//
			// txtDesc
			//
			this.txtDesc.Location = new System.Drawing.Point(8, 72);
			this.txtDesc.Multiline = true;
			this.txtDesc.Name = "txtDesc";
			this.txtDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDesc.Size = new System.Drawing.Size(336, 80);
			this.txtDesc.TabIndex = 3;
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(188, 162);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 4;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// btCancel
			//
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(269, 162);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 5;
			this.btCancel.Text = "Cancel";
			//
			// dlgAddLibItem
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(352, 194);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.txtDesc);
			this.Controls.Add(this.lblDesc);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgAddLibItem";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add library item";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// data: the performers copied with Edit|Copy (null when nothing was copied); catID: the
		/// category the item goes in (0 for the library root); dbFile: the library file.
		/// </summary>
		public void LoadData(PerformerSaver data, int catID, string dbFile)
		{
			objData = data;
			nCatID = catID;
			sDBFile = dbFile;
			// The name box starts with the instance name of the first copied performer, when there
			// is one; the user may change it.
			IPerformer[] ps = (data == null) ? null : data.GetPerformers();
			if (ps != null && ps.Length > 0 && ps[0] != null)
				txtName.Text = ps[0].InstanceName;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Checked here rather than in LoadData because LoadData runs before the dialog is
			// shown; setting Cancel and closing in OnLoad makes ShowDialog return Cancel.
			if (objData == null || objData.Count == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 5), this.Text);
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			}
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			// Trimmed, so a name of only spaces counts as empty and is rejected.
			string sName = txtName.Text.Trim();
			if (sName.Length == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 3), this.Text);
				return;
			}
			try
			{
				LibItemData item = new LibItemData();
				item.dbFile = sDBFile;
				// The ID stays 0 for the duplicate check; the real ID is assigned only after the
				// check passes.
				item.ItemID = 0;
				item.ItemName = sName;
				item.ItemDesc = txtDesc.Text;
				if (LibDist.NameDuplicate(item))
				{
					clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 4), this.Text);
					return;
				}
				// Performers first, then collectLogic adds the event records, actions and action
				// lists found for them.
				item.Performers = objData.GetPerformers();
				collectLogic(item);
				LibDist.UpgradeDB(sDBFile);
				ADODB db = new ADODB(sDBFile);
				// The next ID is the largest existing one plus one, for example 8 when the largest
				// is 7; a result of 0 or less is treated as an empty table and becomes 1.
				int nID = db.Get1Int32("SELECT Max(ItemID)+1 FROM Library");
				if (nID <= 0)
					nID = 1;
				item.ItemID = nID;
				// The Library row and any CatLib link are inserted before the contents are saved.
				addItemRow(item);
				// LibDist.Save writes the performers, the actions, the action lists and the event
				// handlers into the new row.
				LibDist.Save(item);
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch (Exception err)
			{
				// Any failure is reported and the dialog stays open, so the user can change the
				// name or cancel.
				clsAppGlobals.NotifyException(this, err);
			}
		}

		/// <summary>
		/// The new Library row and, inside a category, its CatLib link.
		/// </summary>
		private void addItemRow(LibItemData item)
		{
			OleDbConnection cn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Password=\"\";User ID=Admin;Data Source=" + sDBFile + ";Mode=ReadWrite");
			cn.Open();
			try
			{
				OleDbCommand cmd = cn.CreateCommand();
				// OleDb binds ? placeholders by position, not by name, so the parameters below
				// must be added in the order of the column list.
				cmd.CommandText = "INSERT INTO Library (ItemID,ItemName,ItemDescription,ItemType) VALUES (?,?,?,?)";
				cmd.Parameters.Add(new OleDbParameter("@ItemID", OleDbType.Integer)).Value = item.ItemID;
				cmd.Parameters.Add(new OleDbParameter("@ItemName", OleDbType.VarWChar)).Value = item.ItemName;
				cmd.Parameters.Add(new OleDbParameter("@ItemDescription", OleDbType.VarWChar)).Value = item.ItemDesc;
				cmd.Parameters.Add(new OleDbParameter("@ItemType", OleDbType.Integer)).Value = 0;
				cmd.ExecuteNonQuery();
				// Items placed at the library root get no CatLib row.
				if (nCatID > 0)
				{
					cmd = cn.CreateCommand();
					cmd.CommandText = "INSERT INTO CatLib (CatID,ItemID) VALUES (?,?)";
					cmd.Parameters.Add(new OleDbParameter("@CatID", OleDbType.Integer)).Value = nCatID;
					cmd.Parameters.Add(new OleDbParameter("@ItemID", OleDbType.Integer)).Value = item.ItemID;
					cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				// Closed in finally, so a failed insert does not leave the connection open.
				cn.Close();
			}
		}

		#region collecting the logic of the copied performers
		/// <summary>
		/// Keyed by action ID and task ID, so each action or list is added to the item once,
		/// however many events or lists run it; htTasks also stops the recursion when lists call
		/// each other.
		/// </summary>
		private Hashtable htActions = new Hashtable();
		private Hashtable htTasks = new Hashtable();

		/// <summary>
		/// Finds, in the open application, the event handlers of every copied performer (and of
		/// the performers on a copied page) and the actions and action lists they run, and the
		/// actions made on the performers' methods.
		/// </summary>
		private void collectLogic(LibItemData item)
		{
			frmMain main = frmMain.objMainForm;
			// With no project open nothing is collected, and the item is saved with its performers
			// alone.
			if (main == null || main.objPrj == null || item.Performers == null)
				return;
			clsPrjDB prj = main.objPrj;
			clsADODB db = new clsADODB(frmMain.sPrjFile, "Admin", "<db-password>");
			for (int i = 0; i < item.Performers.Length; i++)
			{
				IPerformer p = item.Performers[i];
				if (p == null)
					continue;
				// A copied page is looked up by its own ID with performer ID 0, then every
				// performer on it; any other performer uses the page it was copied from,
				// objData.PageID.
				EPForm page = p as EPForm;
				if (page != null)
				{
					collectPerformer(item, prj, db, page.ID, 0);
					collectChildren(item, prj, db, page.ID, page);
				}
				else
				{
					collectPerformer(item, prj, db, objData.PageID, p.ID);
					Control c = p as Control;
					if (c != null)
						collectChildren(item, prj, db, objData.PageID, c);
				}
			}
		}

		private void collectChildren(LibItemData item, clsPrjDB prj, clsADODB db, int pageID, Control parent)
		{
			EPForm page = parent.FindForm() as EPForm;
			for (int i = 0; i < parent.Controls.Count; i++)
			{
				IPerformer p = parent.Controls[i] as IPerformer;
				// Controls that are not performers themselves are matched through the page's
				// Children list.
				if (p == null && page != null)
					p = Performer.Performer.FindPerformerByObject(page.Children, parent.Controls[i]);
				if (p != null)
				{
					collectPerformer(item, prj, db, pageID, p.ID);
				}
				// Recursion goes into every child whether or not it was a performer, so performers
				// nested in containers are also found.
				collectChildren(item, prj, db, pageID, parent.Controls[i]);
			}
		}

		private void collectPerformer(LibItemData item, clsPrjDB prj, clsADODB db, int pageID, int ctrlID)
		{
			// Each event mapping is recorded, and its target is collected as an action when
			// IsAction is set, otherwise as an action list through addTask.
			EventMap[] maps = prj.GetEventMaps(pageID, ctrlID);
			if (maps != null)
			{
				for (int i = 0; i < maps.Length; i++)
				{
					item.AddEventRec(maps[i]);
					if (maps[i].IsAction)
						addAction(item, prj, maps[i].TaskID);
					else
						addTask(item, prj, db, maps[i].TaskID);
				}
			}
			// Actions defined on this performer's methods are added too, skipping any already
			// collected through an event.
			clsAction[] acts = prj.GetActions(pageID, ctrlID);
			if (acts != null)
			{
				for (int i = 0; i < acts.Length; i++)
				{
					if (acts[i] != null && !htActions.ContainsKey(acts[i].nID))
					{
						htActions[acts[i].nID] = acts[i];
						item.AddAction(acts[i]);
					}
				}
			}
		}

		private void addAction(LibItemData item, clsPrjDB prj, int nActID)
		{
			// IDs of 0 or less, and actions already collected, are skipped.
			if (nActID <= 0 || htActions.ContainsKey(nActID))
				return;
			clsAction act = prj.LoadAction(null, nActID);
			if (act != null)
			{
				htActions[nActID] = act;
				item.AddAction(act);
			}
		}

		/// <summary>
		/// A task with its IF and ELSE lists; a called task (negative ID in a list) is added too.
		/// </summary>
		private void addTask(LibItemData item, clsPrjDB prj, clsADODB db, int nTaskID)
		{
			if (nTaskID <= 0 || htTasks.ContainsKey(nTaskID))
				return;
			// Marked before reading, so a list that calls itself, or two lists that call each
			// other, stop at the second visit instead of recursing forever.
			htTasks[nTaskID] = nTaskID;
			clsRec rec = db.GetRecords("SELECT TaskID,TaskName,[Enabled] FROM Tasks WHERE TaskID=" + nTaskID.ToString());
			// When the task row is missing, its lists are still read and added.
			if (rec.dr.Read())
			{
				TaskRec trec = new TaskRec();
				trec.TaskID = clsADODB.safeRecInt32(rec.dr, 0);
				trec.TaskName = clsADODB.safeRecString(rec.dr, 1);
				trec.ReadController(clsADODB.GetBytes(rec.dr, 2));
				item.AddTaskRec(trec);
			}
			rec.Close();
			ArrayList list = new ArrayList();
			// The IF list, then the ELSE list, both appended to the same list in ActionOrder.
			readTaskActions(db, "TaskActions", nTaskID, false, list);
			readTaskActions(db, "TaskActions2", nTaskID, true, list);
			for (int i = 0; i < list.Count; i++)
			{
				TaskActionRec ta = (TaskActionRec)list[i];
				item.AddTaskActionRec(ta);
				// A negative ID names a called action list: -12 collects task 12. A positive ID is
				// an action, and addAction skips 0.
				if (ta.ActionID < 0)
					addTask(item, prj, db, -ta.ActionID);
				else
					addAction(item, prj, ta.ActionID);
			}
		}

		private void readTaskActions(clsADODB db, string sTable, int nTaskID, bool bElse, ArrayList list)
		{
			clsRec rec;
			try
			{
				// Rows come sorted by ActionOrder, and each is marked IF or ELSE from bElse.
				rec = db.GetRecords("SELECT TaskID,ActionID,ActionOrder FROM " + sTable + " WHERE TaskID=" + nTaskID.ToString() + " ORDER BY ActionOrder");
			}
			catch
			{
				// an application without ELSE lists has no TaskActions2 table
				return;
			}
			while (rec.dr.Read())
			{
				TaskActionRec ta = new TaskActionRec();
				ta.TaskID = clsADODB.safeRecInt32(rec.dr, 0);
				ta.ActionID = clsADODB.safeRecInt32(rec.dr, 1);
				ta.Order = clsADODB.safeRecInt32(rec.dr, 2);
				ta.IsElse = bElse;
				list.Add(ta);
			}
			rec.Close();
		}
		#endregion
	}
}
