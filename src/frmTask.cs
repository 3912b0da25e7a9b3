/*
 * Edits one task's action list: a condition in the logic control, a THEN list bound to table
 * ActionList in dataGrid1, and an ELSE list bound to ActionList2 in dataGrid2. Start loads the
 * task, fills both grids through loadTask, and shows the form modally; the task ID sits in the
 * static edit list only while the form is open. Each button handler writes to the store first
 * (objLib when set, otherwise the main form's project) and then changes the DataSet rows, so the
 * grid updates without a reload. bIsElse picks which list the buttons act on. Finish checks and
 * saves the name, description and condition.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using EPControl;

namespace EP {
	/// <summary>
	/// Summary description for frmTask.
	/// </summary>
	public class frmTask : System.Windows.Forms.Form, IUIText
	{
		/// <summary>
		/// Shared by every instance; holds the IDs of tasks whose form is open, and is null rather
		/// than empty when none are. Duplicates are kept: a task opened twice appears twice, and
		/// RemoveTaskID drops only one copy, so TaskInEdit stays true until both forms close.
		/// </summary>
		protected static int[] EditTasks = null;
		/// <summary>
		/// Grows the array by copying it into one that is a slot longer, then puts the new ID last;
		/// for example {5, 9} plus 7 gives {5, 9, 7}.
		/// </summary>
		protected static void AddTaskID(int tid)
		{
			if (EditTasks == null)
			{
				EditTasks = new int[1];
				EditTasks[0] = tid;
			}
			else
			{
				int l = EditTasks.Length;
				int[] tt = new int[l+1];
				for (int i=0; i<l; i++)
					tt[i] = EditTasks[i];
				EditTasks = tt;
				EditTasks[l] = tid;
			}
		}
		/// <summary>
		/// Removes only the first match by copying the other entries into an array one shorter; for
		/// example, removing 9 from {5, 9, 7} gives {5, 7}. Removing the last entry resets the
		/// array to null, and an ID that is not in the list leaves it unchanged.
		/// </summary>
		protected static void RemoveTaskID(int tid)
		{
			if (EditTasks != null)
			{
				int l = EditTasks.Length;
				for (int j=0; j<l; j++)
				{
					if (EditTasks[j] == tid)
					{
						if (l == 1)
							EditTasks = null;
						else
						{
							int[] tt = new int[l-1];
							for (int i=0; i<l; i++)
							{
								if (i < j)
									tt[i] = EditTasks[i];
								else if (i > j)
									tt[i-1] = EditTasks[i];
							}
							EditTasks = tt;
						}
						break;
					}
				}
			}
		}
		/// <summary>
		/// Linear scan; a null array means no task is open.
		/// </summary>
		public static bool TaskInEdit(int tid)
		{
			if (EditTasks == null)
				return false;

			int l = EditTasks.Length;
			for (int i=0; i<l; i++)
			{
				if (EditTasks[i] == tid)
					return true;
			}
			return false;
		}

		#region Windows Form Designer generated code
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btNew;
		private System.Windows.Forms.Button btDel;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Button btClose;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds the THEN table ActionList and the ELSE table ActionList2. loadTask replaces it
		/// each time it runs.
		/// </summary>
		private DataSet ds = null;
		/// <summary>
		/// Start rethrows this after the modal form returns, if it is set.
		/// </summary>
		private System.Exception excp = null;
		private System.Windows.Forms.Button btUP;
		private System.Windows.Forms.Button btDown;
		private System.Windows.Forms.Button btEdit;
		private System.Windows.Forms.Button btCopyFrom;
		private System.Windows.Forms.Button btReplace;

		/// <summary>
		/// The task being edited, set by Start; the handlers use it without a null check.
		/// </summary>
		public clsTask objTask = null;
		private EPControl.LogicExpCtrl ctrlLogic;
		private System.Windows.Forms.DataGrid dataGrid2;
		private System.Windows.Forms.PictureBox picIcon;
		private System.Windows.Forms.Label lblElse;
		private System.Windows.Forms.PictureBox picElse1;
		private System.Windows.Forms.PictureBox picElse2;
		private System.Windows.Forms.Label lblIF;
		private System.Windows.Forms.Label lblTHEN;
		private System.Windows.Forms.Label lblSep;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtDesc;

		/// <summary>
		/// Passed to LocateAction so the picker can preselect an action; a nested form opened from
		/// btEdit gets 0.
		/// </summary>
		int nPrjID = 0;
		/// <summary>
		/// Filled by SetupMultiUI in the constructor; SubsetName, Count and DefaultText read it.
		/// </summary>
		private string[] txtUI = null;
		/// <summary>
		/// Message texts; the constructor sets defaults for indices 0 to 2, where 0 is the caption
		/// and 1 and 2 are the name errors.
		/// </summary>
		clsUIMessages objMsg = new clsUIMessages((ushort)3,0,"System",0x0541,"Task");

		/// <summary>
		/// Added into every ID that TextID returns.
		/// </summary>
		const ushort nSubsetID = 0x0532;

		public frmTask()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			objMsg.SetDefault((ushort)0, "Task");
			objMsg.SetDefault((ushort)1, "The task name is in use");
			objMsg.SetDefault((ushort)2, "The task name cannot be empty");
			// The table styles must exist before loadTask binds the grids, so that they apply when
			// the tables with matching names are bound.
			setupGrid(dataGrid1, "");
			setupGrid(dataGrid2, "2");

			frmMain.objUIText.SetupMultiUI(this, ref txtUI);
		}
		/// <summary>
		/// When set, every read and write goes to this library item instead of the main form's
		/// project.
		/// </summary>
		public LibItemData objLib = null;
		/// <summary>
		/// False works on the THEN list (dataGrid1); true works on the ELSE list (dataGrid2). Set
		/// by the picElse clicks.
		/// </summary>
		private bool bIsElse = false;

		/// <summary>
		/// The style maps to "ActionList" plus the suffix, so it applies only to the table with
		/// that name. The column order matches the query columns ActionID, IsTask, ActionName and
		/// ActionOrder, and the handlers read rows by that position (dr[0] to dr[3]). Only the name
		/// column is visible. Its width comes from dataGrid1 for both grids.
		/// </summary>
		private void setupGrid(System.Windows.Forms.DataGrid dg, string g)
		{
			DataGridTableStyle ts = new DataGridTableStyle();
			ts.MappingName = "ActionList"+g;

			DataGridTextBoxColumn cs = new DataGridTextBoxColumn();
			cs.MappingName = "ActionID";
			cs.HeaderText = "ID";
			cs.Width = 0;
			ts.GridColumnStyles.Add(cs);

			cs = new DataGridTextBoxColumn();
			cs.MappingName = "IsTask";
			cs.HeaderText = "L";
			cs.Width = 0;
			ts.GridColumnStyles.Add(cs);

			cs = new DataGridTextBoxColumn();
			cs.MappingName = "ActionName";
			cs.HeaderText = "Action name";
			cs.Width = dataGrid1.Width*2;
			ts.GridColumnStyles.Add(cs);

			cs = new DataGridTextBoxColumn();
			cs.MappingName = "ActionOrder";
			cs.HeaderText = "ActionOrder";
			cs.Width = 0;
			ts.GridColumnStyles.Add(cs);

			dg.TableStyles.Add(ts);
			// Index 0 is the style just added, since this is the only style each grid gets.
			dg.TableStyles[0].ColumnHeadersVisible = false;
			dg.TableStyles[0].GridColumnStyles[0].Width = 0;
			dg.TableStyles[0].GridColumnStyles[1].Width = 0;
			dg.TableStyles[0].GridColumnStyles[3].Width = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmTask));
			this.btClose = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.btNew = new System.Windows.Forms.Button();
			this.btDel = new System.Windows.Forms.Button();
			this.btUP = new System.Windows.Forms.Button();
			this.btDown = new System.Windows.Forms.Button();
			this.btEdit = new System.Windows.Forms.Button();
			this.btCopyFrom = new System.Windows.Forms.Button();
			this.btReplace = new System.Windows.Forms.Button();
			this.ctrlLogic = new EPControl.LogicExpCtrl();
			this.dataGrid2 = new System.Windows.Forms.DataGrid();
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.lblElse = new System.Windows.Forms.Label();
			this.picElse1 = new System.Windows.Forms.PictureBox();
			this.picElse2 = new System.Windows.Forms.PictureBox();
			this.lblIF = new System.Windows.Forms.Label();
			this.lblTHEN = new System.Windows.Forms.Label();
			this.lblSep = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtDesc = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid2)).BeginInit();
			this.SuspendLayout();
			// 
			// btClose
			// 
			this.btClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btClose.Location = new System.Drawing.Point(416, 408);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(80, 40);
			this.btClose.TabIndex = 5;
			this.btClose.Text = "Finish";
			this.btClose.Click += new System.EventHandler(this.btClose_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 16);
			this.label1.TabIndex = 1;
			this.label1.Tag = "2";
			this.label1.Text = "Action list name:";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(200, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(152, 24);
			this.label2.TabIndex = 3;
			this.label2.Tag = "1";
			this.label2.Text = "Action list builder";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(120, 64);
			this.txtName.MaxLength = 50;
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(280, 20);
			this.txtName.TabIndex = 2;
			this.txtName.Text = "";
			// 
			// dataGrid1
			// 
			this.dataGrid1.AllowSorting = false;
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.ColumnHeadersVisible = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(48, 192);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.PreferredColumnWidth = 300;
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.RowHeaderWidth = 25;
			this.dataGrid1.Size = new System.Drawing.Size(352, 288);
			this.dataGrid1.TabIndex = 6;
			// 
			// btNew
			// 
			this.btNew.Location = new System.Drawing.Point(416, 232);
			this.btNew.Name = "btNew";
			this.btNew.Size = new System.Drawing.Size(80, 24);
			this.btNew.TabIndex = 5;
			this.btNew.Text = "Add";
			this.btNew.Click += new System.EventHandler(this.btNew_Click);
			// 
			// btDel
			// 
			this.btDel.Location = new System.Drawing.Point(416, 280);
			this.btDel.Name = "btDel";
			this.btDel.Size = new System.Drawing.Size(80, 24);
			this.btDel.TabIndex = 5;
			this.btDel.Text = "Delete";
			this.btDel.Click += new System.EventHandler(this.btDel_Click);
			// 
			// btUP
			// 
			this.btUP.Image = ((System.Drawing.Image)(resources.GetObject("btUP.Image")));
			this.btUP.Location = new System.Drawing.Point(416, 344);
			this.btUP.Name = "btUP";
			this.btUP.Size = new System.Drawing.Size(80, 24);
			this.btUP.TabIndex = 9;
			this.btUP.Click += new System.EventHandler(this.btUP_Click);
			// 
			// btDown
			// 
			this.btDown.Image = ((System.Drawing.Image)(resources.GetObject("btDown.Image")));
			this.btDown.Location = new System.Drawing.Point(416, 376);
			this.btDown.Name = "btDown";
			this.btDown.Size = new System.Drawing.Size(80, 24);
			this.btDown.TabIndex = 9;
			this.btDown.Click += new System.EventHandler(this.btDown_Click);
			// 
			// btEdit
			// 
			this.btEdit.Location = new System.Drawing.Point(416, 312);
			this.btEdit.Name = "btEdit";
			this.btEdit.Size = new System.Drawing.Size(80, 24);
			this.btEdit.TabIndex = 5;
			this.btEdit.Text = "Edit";
			this.btEdit.Click += new System.EventHandler(this.btEdit_Click);
			// 
			// btCopyFrom
			// 
			this.btCopyFrom.Location = new System.Drawing.Point(416, 200);
			this.btCopyFrom.Name = "btCopyFrom";
			this.btCopyFrom.Size = new System.Drawing.Size(80, 24);
			this.btCopyFrom.TabIndex = 10;
			this.btCopyFrom.Tag = "3";
			this.btCopyFrom.Text = "Copy from...";
			this.btCopyFrom.Click += new System.EventHandler(this.btCopyFrom_Click);
			// 
			// btReplace
			// 
			this.btReplace.Location = new System.Drawing.Point(416, 256);
			this.btReplace.Name = "btReplace";
			this.btReplace.Size = new System.Drawing.Size(80, 24);
			this.btReplace.TabIndex = 11;
			this.btReplace.Tag = "4";
			this.btReplace.Text = "Replace";
			this.btReplace.Click += new System.EventHandler(this.btReplace_Click);
			// 
			// ctrlLogic
			// 
			this.ctrlLogic.Changed = false;
			this.ctrlLogic.Location = new System.Drawing.Point(50, 136);
			this.ctrlLogic.LogicExp = ((EPControl.BoolValue)(resources.GetObject("ctrlLogic.LogicExp")));
			this.ctrlLogic.Name = "ctrlLogic";
			this.ctrlLogic.Size = new System.Drawing.Size(350, 48);
			this.ctrlLogic.TabIndex = 33;
			// 
			// dataGrid2
			// 
			this.dataGrid2.AllowSorting = false;
			this.dataGrid2.CaptionVisible = false;
			this.dataGrid2.ColumnHeadersVisible = false;
			this.dataGrid2.DataMember = "";
			this.dataGrid2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid2.Location = new System.Drawing.Point(48, 520);
			this.dataGrid2.Name = "dataGrid2";
			this.dataGrid2.ReadOnly = true;
			this.dataGrid2.Size = new System.Drawing.Size(352, 8);
			this.dataGrid2.TabIndex = 39;
			// 
			// picIcon
			// 
			this.picIcon.Image = ((System.Drawing.Image)(resources.GetObject("picIcon.Image")));
			this.picIcon.Location = new System.Drawing.Point(40, 16);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(34, 37);
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picIcon.TabIndex = 0;
			this.picIcon.TabStop = false;
			// 
			// lblElse
			// 
			this.lblElse.AutoSize = true;
			this.lblElse.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblElse.Location = new System.Drawing.Point(16, 488);
			this.lblElse.Name = "lblElse";
			this.lblElse.Size = new System.Drawing.Size(64, 27);
			this.lblElse.TabIndex = 36;
			this.lblElse.Text = "ELSE";
			// 
			// picElse1
			// 
			this.picElse1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picElse1.Image = ((System.Drawing.Image)(resources.GetObject("picElse1.Image")));
			this.picElse1.Location = new System.Drawing.Point(24, 512);
			this.picElse1.Name = "picElse1";
			this.picElse1.Size = new System.Drawing.Size(16, 16);
			this.picElse1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picElse1.TabIndex = 43;
			this.picElse1.TabStop = false;
			this.picElse1.Click += new System.EventHandler(this.picMinus_Click);
			// 
			// picElse2
			// 
			this.picElse2.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picElse2.Image = ((System.Drawing.Image)(resources.GetObject("picElse2.Image")));
			this.picElse2.Location = new System.Drawing.Point(24, 168);
			this.picElse2.Name = "picElse2";
			this.picElse2.Size = new System.Drawing.Size(16, 16);
			this.picElse2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picElse2.TabIndex = 44;
			this.picElse2.TabStop = false;
			this.picElse2.Visible = false;
			this.picElse2.Click += new System.EventHandler(this.picPlus_Click);
			// 
			// lblIF
			// 
			this.lblIF.AutoSize = true;
			this.lblIF.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblIF.ForeColor = System.Drawing.Color.Red;
			this.lblIF.Location = new System.Drawing.Point(16, 136);
			this.lblIF.Name = "lblIF";
			this.lblIF.Size = new System.Drawing.Size(35, 27);
			this.lblIF.TabIndex = 34;
			this.lblIF.Text = "IF(";
			// 
			// lblTHEN
			// 
			this.lblTHEN.AutoSize = true;
			this.lblTHEN.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTHEN.ForeColor = System.Drawing.Color.Red;
			this.lblTHEN.Location = new System.Drawing.Point(400, 136);
			this.lblTHEN.Name = "lblTHEN";
			this.lblTHEN.Size = new System.Drawing.Size(76, 27);
			this.lblTHEN.TabIndex = 35;
			this.lblTHEN.Text = ")THEN";
			// 
			// lblSep
			// 
			this.lblSep.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblSep.Cursor = System.Windows.Forms.Cursors.HSplit;
			this.lblSep.Location = new System.Drawing.Point(88, 496);
			this.lblSep.Name = "lblSep";
			this.lblSep.Size = new System.Drawing.Size(312, 16);
			this.lblSep.TabIndex = 65;
			this.lblSep.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblSep_MouseMove);
			this.lblSep.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblSep_MouseDown);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 66;
			this.label3.Tag = "5";
			this.label3.Text = "Description:";
			// 
			// txtDesc
			// 
			this.txtDesc.Location = new System.Drawing.Point(120, 88);
			this.txtDesc.Multiline = true;
			this.txtDesc.Name = "txtDesc";
			this.txtDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDesc.Size = new System.Drawing.Size(280, 40);
			this.txtDesc.TabIndex = 67;
			this.txtDesc.Text = "";
			// 
			// frmTask
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(514, 534);
			this.Controls.Add(this.txtDesc);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lblSep);
			this.Controls.Add(this.picElse2);
			this.Controls.Add(this.picElse1);
			this.Controls.Add(this.dataGrid2);
			this.Controls.Add(this.lblElse);
			this.Controls.Add(this.lblTHEN);
			this.Controls.Add(this.lblIF);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.btReplace);
			this.Controls.Add(this.btCopyFrom);
			this.Controls.Add(this.btEdit);
			this.Controls.Add(this.btDown);
			this.Controls.Add(this.btUP);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.btDel);
			this.Controls.Add(this.btNew);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.picIcon);
			this.Controls.Add(this.ctrlLogic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmTask";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Action list";
			this.Resize += new System.EventHandler(this.frmTask_Resize);
			// laid out again once shown: Mono scales the controls to the font after the first Resize
			this.Load += new System.EventHandler(this.frmTask_Resize);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmTask_MouseDown);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid2)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
		/// <summary>
		/// IsTask values come from the query or are stored by the handlers as short -1 or 0; this
		/// turns them into a bool.
		/// </summary>
		protected bool S2B(Object v)
		{
			return clsProperty.ToBool(v);
		}

		/// <summary>
		/// Checks the name first. An empty name, or a rename the store refuses (the "name in use"
		/// message), shows a message and leaves the form open with nothing saved. Only after that
		/// are the condition, action name, description and controller saved and the form closed
		/// with OK.
		/// </summary>
		private void btClose_Click(object sender, System.EventArgs e)
		{
			string name = txtName.Text.Trim();
			if (name.Length > 0)
			{
				// CompareTo is an exact comparison, so a change in letter case alone still counts
				// as a rename.
				if (name.CompareTo(objTask.sTaskName) != 0)
				{
					bool rt = false;
					if (objLib != null)
						rt = objLib.ChangeTaskName(objTask.nTaskID, name);
					else
						rt = frmMain.objMainForm.objPrj.ChangeTaskName(objTask.nTaskID, name);
					if (rt)
						objTask.sTaskName = name;
					else
					{
						clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, (ushort)0x01), frmMain.objUIText.GetText(objMsg,(ushort)0x00));
						return;
					}
				}
			}
			else
			{
				clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, (ushort)0x02), frmMain.objUIText.GetText(objMsg,(ushort)0x00));
				return;
			}
			// The condition is put into objTask first, so UpdateTaskController below stores the
			// edited expression.
			objTask.SetEnabler( ctrlLogic.LogicExp );

			if (objLib != null)
			{
				objLib.UpdateActionName(objTask.nTaskID, objTask.sTaskName, false);
				objLib.SetTaskDesc(objTask.nTaskID, txtDesc.Text.Trim());
				objLib.UpdateTaskController(objTask);
			}
			else
			{
				frmMain.objMainForm.UpdateActionName(objTask.nTaskID, objTask.sTaskName, false);
				frmMain.objMainForm.objPrj.SetTaskDesc(objTask.nTaskID, txtDesc.Text.Trim());
				frmMain.objMainForm.objPrj.UpdateTaskController(objTask);
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Rebuilds the DataSet and rebinds both grids. The handlers call it to resync after a
		/// failed or outside change.
		/// </summary>
		private void loadTask()
		{
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
					ds.Tables[0].Rows.Clear();

			}
			dataGrid1.DataBindings.Clear();
			ds = new DataSet("ActionList");
			if (objLib == null)
			{
				string dbpw = "DB_PASSWORD";
				// Opens an OLE DB connection to the project file named by frmMain.sPrjFile.
				string strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Password=\"\";User ID=Admin;Data Source=";
				strConn += frmMain.sPrjFile;
				strConn += ";Mode=ReadWrite;Extended Properties=\"\";Jet OLEDB:System database=\"\";Jet OLEDB:Registry Path=\"\";Jet OLEDB:Database Password=";
				strConn += dbpw;
				strConn += @";Jet OLEDB:Engine Type=5;Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Global Bulk Transactions=1;Jet OLEDB:New Database Password="""";Jet OLEDB:Create System Database=False;Jet OLEDB:Encrypt Database=False;Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False";

				OleDbConnection myConnection = new OleDbConnection(strConn);
				myConnection.Open();

				// Runs before the queries so that the rows read reflect the project after its task
				// cleanup.
				frmMain.objMainForm.objPrj.CleanUpTasks();

				// A sub-task is stored as a negative ActionID, so the join uses -ActionID to match
				// Tasks.TaskID. When no action has that ID, IsTask is true and the name comes from
				// Tasks; for example, ActionID -12 shows task 12's name.
				string myCommandString = @"SELECT TaskActions.ActionID, IsNull(Actions.ActionID) AS IsTask,IIF(IsNull(Actions.ActionID),Tasks.TaskName,Actions.ActionName) AS ActionName,TaskActions.ActionOrder FROM Actions RIGHT JOIN (TaskActions LEFT JOIN Tasks ON -TaskActions.ActionID=Tasks.TaskID) ON Actions.ActionID=TaskActions.ActionID WHERE TaskActions.TaskID=";
				myCommandString += objTask.nTaskID.ToString();
				myCommandString += @" ORDER BY TaskActions.ActionOrder";
				OleDbCommand myCommand1 = new OleDbCommand(myCommandString, myConnection);
				OleDbDataAdapter cmd = new OleDbDataAdapter(myCommand1);
				cmd.Fill(ds, "ActionList");

				// The same query on table TaskActions2 fills the ELSE list.
				myCommandString = @"SELECT TaskActions.ActionID, IsNull(Actions.ActionID) AS IsTask,IIF(IsNull(Actions.ActionID),Tasks.TaskName,Actions.ActionName) AS ActionName,TaskActions.ActionOrder FROM Actions RIGHT JOIN (TaskActions2 AS TaskActions LEFT JOIN Tasks ON -TaskActions.ActionID=Tasks.TaskID) ON Actions.ActionID=TaskActions.ActionID WHERE TaskActions.TaskID=";
				myCommandString += objTask.nTaskID.ToString();
				myCommandString += @" ORDER BY TaskActions.ActionOrder";
				myCommand1 = new OleDbCommand(myCommandString, myConnection);
				cmd = new OleDbDataAdapter(myCommand1);
				cmd.Fill(ds, "ActionList2");

				myConnection.Close();
			}
			else
			{
				objLib.FillTaskActions(ds, objTask.nTaskID);
			}
			dataGrid1.SetDataBinding(ds, "ActionList");
			dataGrid1.CaptionText = "Action list";
			// Row 0 must exist for GetCellBounds. The name column is widened to run from its left
			// edge to the grid's right edge.
			if (dataGrid1.CurrentRowIndex >= 0 && ds.Tables["ActionList"].Rows.Count > 0)
			{
				dataGrid1.TableStyles[0].GridColumnStyles[2].Width = dataGrid1.Width - dataGrid1.GetCellBounds(0, 2).Left;
			}

			dataGrid2.SetDataBinding(ds, "ActionList2");
			dataGrid2.CaptionText = "Action list";
			if (dataGrid2.CurrentRowIndex >= 0 && ds.Tables["ActionList2"].Rows.Count > 0)
				dataGrid2.TableStyles[0].GridColumnStyles[2].Width = dataGrid2.Width - dataGrid2.GetCellBounds(0, 2).Left;
		}

		/// <summary>
		/// A taskID of 0 first creates a task through frmNewTask. A result that is not positive, or
		/// a task that fails to load, returns false without showing the form. Returns true only
		/// when the form closes with OK.
		/// </summary>
		public bool Start(int taskID, int prjID, Form owner)
		{
			nPrjID = prjID;
			if (taskID == 0)
			{
				// Add new task
				frmNewTask objDlg = new frmNewTask();
				objDlg.objLib = objLib;
				taskID = objDlg.Start(nPrjID, owner);
			}
			if (taskID > 0)
			{
				if (objLib != null)
					objTask = objLib.GetTask(taskID, false);
				else
					objTask = frmMain.objMainForm.objPrj.LoadTask(null, taskID);

				if (objTask != null)
				{
					txtName.Text = objTask.sTaskName;
					if (objLib == null)
						txtDesc.Text = frmMain.objMainForm.objPrj.GetTaskDesc(taskID);
					else
						txtDesc.Text = objLib.GetTaskDesc(taskID);
					ctrlLogic.LogicExp = objTask.GetController();
					loadTask();
					// The ID is in the edit list only while the modal form runs. This includes
					// nested forms opened from btEdit.
					AddTaskID(taskID);
					DialogResult rt = clsAppGlobals.ShowModule(this, owner);
					RemoveTaskID(taskID);
					if (excp != null)
						throw excp;

					if (rt == DialogResult.OK)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Opens the picker with the current row preselected, then adds each choice to the store
		/// and appends a matching row.
		/// </summary>
		private void btNew_Click(object sender, System.EventArgs e)
		{
			try
			{
				frmTasks objDlg = new frmTasks();
				objDlg.objLib = objLib;
				objDlg.dlgUsage = enumTaskSelect.ACTION_AND_TASK;
				objDlg.loadData();
				if (bIsElse)
				{
					if (dataGrid2.CurrentRowIndex >= 0 && dataGrid2.CurrentRowIndex < ds.Tables["ActionList2"].Rows.Count)
					{
						DataRow dr = ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
						int id = (int)(dr[0]);
						bool lk = S2B(dr[1]);
						// Sub-task rows hold negative IDs, so the ID is negated back before it is
						// located.
						if (lk)
							objDlg.LocateTask(-id);
						else
							objDlg.LocateAction(nPrjID, id);
					}
				}
				else
				{
					if (dataGrid1.CurrentRowIndex >= 0 && dataGrid1.CurrentRowIndex < ds.Tables["ActionList"].Rows.Count)
					{
						DataRow dr = ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
						int id = (int)(dr[0]);
						bool lk = S2B(dr[1]);
						if (lk)
							objDlg.LocateTask(-id);
						else
							objDlg.LocateAction(nPrjID, id);
					}
				}
				objDlg.Start(this);
				// If the picker returned a single choice in nRetID instead of a list, it is
				// wrapped in a one-element list. Whether it is a task is read from dlgUsage after
				// the dialog closes.
				if (objDlg.objRets == null)
				{
					if (objDlg.nRetID != 0)
					{
						objDlg.objRets = new TaskActSelect[1];
						objDlg.objRets[0] = new TaskActSelect();
						objDlg.objRets[0].ActID = objDlg.nRetID;
						objDlg.objRets[0].Name = objDlg.sRetName;
						objDlg.objRets[0].IsTask = (objDlg.dlgUsage == enumTaskSelect.TASK);
					}
				}
				if (objDlg.objRets != null)
				{
					for (int n=0; n<objDlg.objRets.Length; n++)
					{
						int number;
						// The returned value is the new entry's order number; it goes into column
						// 3 and is used later by delete, move and replace.
						if (objLib != null)
							number = objLib.AddAction2task(objTask.nTaskID, objDlg.objRets[n].ActID, objDlg.objRets[n].IsTask, bIsElse);
						else
							number = frmMain.objMainForm.objPrj.AddAction2task(objTask.nTaskID, objDlg.objRets[n].ActID, objDlg.objRets[n].IsTask, bIsElse);

						string name = objDlg.objRets[n].Name;

						DataRow nd = null;
						if (bIsElse)
							nd = ds.Tables["ActionList2"].NewRow();
						else
							nd = ds.Tables["ActionList"].NewRow();
						nd.BeginEdit();
						// Built the same way the query builds rows: picking task 12 gives ActionID
						// -12 and IsTask -1; an action keeps its positive ID and IsTask 0.
						if (objDlg.objRets[n].IsTask)
						{
							nd[0] = -1 * objDlg.objRets[n].ActID;
							nd[1] = (short)(-1);
						}
						else
						{
							nd[0] = objDlg.objRets[n].ActID;
							nd[1] = (short)0;
						}
						nd[2] = name;
						nd[3] = number;
						nd.EndEdit();
						if (bIsElse)
							ds.Tables["ActionList2"].Rows.Add(nd);
						else
							ds.Tables["ActionList"].Rows.Add(nd);
					}
				}
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		/// <summary>
		/// Deletes the current row from the store, passing both its ID and its order value, then
		/// removes the row from the table.
		/// </summary>
		private void btDel_Click(object sender, System.EventArgs e)
		{
			try
			{
				bool bValid;
				if (bIsElse)
					bValid = (dataGrid2.CurrentRowIndex >= 0);
				else
					bValid = (dataGrid1.CurrentRowIndex >= 0);

				if (bValid)
				{
					DataRow dr;
					if (bIsElse)
						dr = ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
					else
						dr = ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];

					int id = (int)(dr[0]);
					int seq = (int)(dr[3]);
					if (objLib != null)
						objLib.DelActionFromtask(objTask.nTaskID, id, seq, bIsElse);
					else
						frmMain.objMainForm.objPrj.DelActionFromtask(objTask.nTaskID, id, seq, bIsElse);
					if (bIsElse)
						ds.Tables["ActionList2"].Rows.Remove(dr);
					else
						ds.Tables["ActionList"].Rows.Remove(dr);
				}
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		/// <summary>
		/// Needs a current row above row 0. Only the ID, IsTask and name values are swapped; each
		/// row keeps its ActionOrder. For example, with rows (A, 1) and (B, 2) and row 1 current,
		/// the rows become (B, 1) and (A, 2) and the cursor moves to row 0.
		/// </summary>
		private void btUP_Click(object sender, System.EventArgs e)
		{
			bool ok;
			if (bIsElse)
				ok = (dataGrid2.CurrentRowIndex > 0 && dataGrid2.CurrentRowIndex < ds.Tables["ActionList2"].Rows.Count);
			else
				ok = (dataGrid1.CurrentRowIndex > 0 && dataGrid1.CurrentRowIndex < ds.Tables["ActionList"].Rows.Count);
			if (ok)
			{
				int id1, id2, seq1, seq2;
				string name1, name2;
				bool lk1, lk2;
				DataRow dr1;
				if (bIsElse)
					dr1 = ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
				else
					dr1 = ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
				id1 = (int)(dr1[0]);
				lk1 = S2B(dr1[1]);
				name1 = (string)(dr1[2]);
				seq1 = (int)(dr1[3]);

				DataRow dr2;
				if (bIsElse)
					dr2 = ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex - 1];
				else
					dr2 = ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex - 1];
				id2 = (int)(dr2[0]);
				lk2 = S2B(dr2[1]);
				name2 = (string)(dr2[2]);
				seq2 = (int)(dr2[3]);

				if (objLib != null)
					ok = objLib.SwitchActions(objTask.nTaskID, id1, seq1, id2, seq2, bIsElse);
				else
					ok = frmMain.objMainForm.objPrj.SwitchActions(objTask.nTaskID, id1, seq1, id2, seq2, bIsElse);
				// If the store refuses the swap, a message is shown and the list is reloaded
				// instead of being changed locally.
				if (ok)
				{
					dr2.BeginEdit();
					dr2[0] = id1;
					if (lk1) dr2[1] = (short)(-1); else dr2[1] = (short)0;
					dr2[2] = name1;
					dr2.EndEdit();
					if (bIsElse)
						dr1 = ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
					else
						dr1 = ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
					dr1.BeginEdit();
					dr1[0] = id2;
					if (lk2) dr1[1] = (short)(-1); else dr1[1] = (short)0;
					dr1[2] = name2;
					dr1.EndEdit();
					if (bIsElse)
						dataGrid2.CurrentRowIndex -= 1;
					else
						dataGrid1.CurrentRowIndex -= 1;
				}
				else
				{
					clsAppGlobals.MsgBox("This action has been deleted.");
					loadTask();
				}
			}	
		}

		/// <summary>
		/// Same as btUP_Click, but with the next row, so the current row must not be the last one.
		/// </summary>
		private void btDown_Click(object sender, System.EventArgs e)
		{
			bool ok;
			if (bIsElse)
				ok = (dataGrid2.CurrentRowIndex >= 0 && dataGrid2.CurrentRowIndex < ds.Tables["ActionList2"].Rows.Count - 1);
			else
				ok = (dataGrid1.CurrentRowIndex >= 0 && dataGrid1.CurrentRowIndex < ds.Tables["ActionList"].Rows.Count - 1);
			if (ok)
			{
				int id1, id2, seq1, seq2;
				string name1, name2;
				bool lk1, lk2;
				DataRow dr1;
				if (bIsElse)
					dr1 = ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
				else
					dr1 = ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
				id1 = (int)(dr1[0]);
				lk1 = S2B(dr1[1]);
				name1 = (string)(dr1[2]);
				seq1 = (int)(dr1[3]);

				DataRow dr2;
				if (bIsElse)
					dr2 = ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex + 1];
				else
					dr2 = ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex + 1];
				id2 = (int)(dr2[0]);
				lk2 = S2B(dr2[1]);
				name2 = (string)(dr2[2]);
				seq2 = (int)(dr2[3]);

				if (objLib != null)
					ok = objLib.SwitchActions(objTask.nTaskID, id1, seq1, id2, seq2, bIsElse);
				else
					ok = frmMain.objMainForm.objPrj.SwitchActions(objTask.nTaskID, id1, seq1, id2, seq2, bIsElse);
				if (ok)
				{
					dr2.BeginEdit();
					dr2[0] = id1;
					if (lk1) dr2[1] = (short)(-1); else dr2[1] = (short)0;
					dr2[2] = name1;
					dr2.EndEdit();
					if (bIsElse)
						dr1 = ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
					else
						dr1 = ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
					dr1.BeginEdit();
					dr1[0] = id2;
					if (lk2) dr1[1] = (short)(-1); else dr1[1] = (short)0;
					dr1[2] = name2;
					dr1.EndEdit();
					if (bIsElse)
						dataGrid2.CurrentRowIndex += 1;
					else
						dataGrid1.CurrentRowIndex += 1;
				}
				else
				{
					clsAppGlobals.MsgBox("This action has been deleted.");
					loadTask();
				}
			}	
		}


		/// <summary>
		/// A task row opens a nested frmTask on the positive task ID and copies back a changed
		/// name. An action row opens the action editor, copies the name back on OK, and reloads the
		/// list otherwise.
		/// </summary>
		private void btEdit_Click(object sender, System.EventArgs e)
		{
			try
			{
				bool bValid;
				if (bIsElse)
					bValid = (dataGrid2.CurrentRowIndex >= 0);
				else
					bValid = (dataGrid1.CurrentRowIndex >= 0);

				if (bValid)
				{
					DataRow dr;
					if (bIsElse)
						dr = ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
					else
						dr = ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
					int id = (int)(dr[0]);
					bool lk = S2B(dr[1]);
					string name = (string)(dr[2]);
					if (lk)
					{
						// The stored ID is negative for tasks; the check skips values that do not
						// turn positive.
						id = -id;
						if (id > 0)
						{
							frmTask objDlg = new frmTask();
							objDlg.objLib = objLib;
							if (objDlg.Start(id, 0, this))
							{
								if (objDlg.objTask != null && name != objDlg.objTask.sTaskName)
								{
									dr.BeginEdit();
									dr[2] = objDlg.objTask.sTaskName;
									dr.EndEdit();
								}
							}
						}
					}
					else
					{
						clsAction objAct=null;
						EPControl.EPSTDEventArgs objEvt=null;
						if (objLib != null)
							objAct = objLib.GetAction(id);
						else
							objAct = frmMain.objMainForm.objPrj.LoadAction(null, id);
						objEvt = null;
						frmActPerformer objDlg = new frmActPerformer();
						objDlg.objLib = objLib;
						objDlg.NameSet();
						if (objDlg.Start(objAct, objEvt, this))
						{
							dr.BeginEdit();
							dr[2] = objDlg.objAct.sName;
							dr.EndEdit();
						}
						else
						{
							loadTask();
						}
					}
				}
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		/// <summary>
		/// Appends every THEN item of the chosen task to this task's THEN list, then every ELSE
		/// item to its ELSE list; existing entries stay. An nMethodID of -100 marks an item as a
		/// sub-task. The rows are not built here, so loadTask reloads both lists.
		/// </summary>
		private void btCopyFrom_Click(object sender, System.EventArgs e)
		{
			frmTasks objDlg = new frmTasks();
			objDlg.dlgUsage = enumTaskSelect.TASK;
			objDlg.objLib = objLib;
			objDlg.loadData();
			objDlg.Start(this);
			if (objDlg.nRetID != 0)
			{
				clsTask devt=null;
				if (objLib != null)
					devt = objLib.GetTask(objDlg.nRetID, false);
				else
					devt = frmMain.objMainForm.objPrj.LoadRootTask(objDlg.nRetID);
				if (devt != null)
				{
					for (int i=0; i<devt.Count1; i++)
					{
						if (objLib != null)
							objLib.AddAction2task(objTask.nTaskID, devt[i,false].nID, (devt[i,false].nMethodID==-100), false);
						else
							frmMain.objMainForm.objPrj.AddAction2task(objTask.nTaskID, devt[i,false].nID, (devt[i,false].nMethodID==-100), false);
					}
					for (int i=0; i<devt.Count2; i++)
					{
						if (objLib != null)
							objLib.AddAction2task(objTask.nTaskID, devt[i,true].nID, (devt[i,true].nMethodID==-100), true);
						else
							frmMain.objMainForm.objPrj.AddAction2task(objTask.nTaskID, devt[i,true].nID, (devt[i,true].nMethodID==-100), true);
					}
					loadTask();
				}
			}	
		}

		/// <summary>
		/// Lets the user pick a replacement for the current row, with the old entry preselected. A
		/// chosen task is stored as a negative ID, matching the row format. The row keeps its
		/// ActionOrder, and only ID, IsTask and name change.
		/// </summary>
		private void btReplace_Click(object sender, System.EventArgs e)
		{
			try
			{
				bool bValid;
				if (bIsElse)
					bValid = (dataGrid2.CurrentRowIndex >= 0);
				else
					bValid = (dataGrid1.CurrentRowIndex >= 0);

				if (bValid)
				{
					DataRow dr;
					if (bIsElse)
						dr = ds.Tables["ActionList2"].Rows[dataGrid2.CurrentRowIndex];
					else
						dr = ds.Tables["ActionList"].Rows[dataGrid1.CurrentRowIndex];
					int id = (int)(dr[0]);
					bool lk = S2B(dr[1]);
					int seq = (int)(dr[3]);

					frmTasks objDlg = new frmTasks();
					objDlg.objLib = objLib;
					objDlg.dlgUsage = enumTaskSelect.ACTION_AND_TASK;
					objDlg.loadData();
					if (lk)
						objDlg.LocateTask(-id);
					else
						objDlg.LocateAction(nPrjID, id);
					objDlg.Start(this);
					if (objDlg.nRetID != 0)
					{
						lk = (objDlg.dlgUsage == enumTaskSelect.TASK);
						int retid = objDlg.nRetID;
						if (lk)
							retid = -retid;
						
						if (objLib != null)
							bValid = objLib.ReplaceAction(objTask.nTaskID, seq, id, retid, bIsElse);
						else
							bValid = frmMain.objMainForm.objPrj.ReplaceAction(objTask.nTaskID, seq, id, retid, bIsElse);
						if (bValid)
						{
							dr.BeginEdit();
							dr[0] = retid;
							if (lk) dr[1] = (short)(-1); else dr[1] = (short)0;
							dr[2] = objDlg.sRetName;
							dr.EndEdit();
						}
					}
				}
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		/// <summary>
		/// A right-click outside run mode, when UI text is editable, opens the text-editing menu
		/// for this form's texts and its messages.
		/// </summary>
		private void frmTask_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!EPControl.clsAppGlobals.RunMode)
			{
				if (e.Button == System.Windows.Forms.MouseButtons.Right)
					if (!frmMain.objUIText.ReadOnly)
					{
						ContextMenu cm = frmMain.objUIText.CreateUIMenu(new IUIText[] {this, objMsg}, this);
						cm.Show(this, new Point(e.X, e.Y));
					}
			}
		}
		#region IUIText Members

		/// <summary>
		/// The form and its message set are the two text sources edited for this screen.
		/// </summary>
		public IUIText[] GetAllUI()
		{
			return new IUIText[] {this, objMsg};
		}

		/// <summary>
		/// Skipped once the form is disposed. The four button captions come from the shared button
		/// texts at the given indices; the remaining texts are set by objUIText.SetUIText.
		/// </summary>
		public void SetUIText(object sender, System.EventArgs e)
		{
			if (!IsDisposed)
			{
				this.Text = frmMain.objUIText.GetText(this, (ushort)0);
				this.btClose.Text = frmMain.objUIText.GetText(ep.objButtons, (ushort)3);
				this.btNew.Text = frmMain.objUIText.GetText(ep.objButtons, (ushort)7);
				this.btDel.Text = frmMain.objUIText.GetText(ep.objButtons, (ushort)2);
				this.btEdit.Text = frmMain.objUIText.GetText(ep.objButtons, (ushort)1);
				frmMain.objUIText.SetUIText(this);
			}
		}

		/// <summary>
		/// These members depend on txtUI having been filled by the constructor.
		/// </summary>
		public string SubsetName
		{
			get
			{
				return txtUI[0];
			}
		}

		public string CategoryName
		{
			get
			{
				return "System";
			}
		}

		public ushort Count
		{
			get
			{
				return (ushort)(txtUI.Length);
			}
		}

		public ushort CategoryID
		{
			get
			{
				return 0;
			}
		}

		public ushort SubsetID
		{
			get
			{
				return nSubsetID;
			}
		}

		/// <summary>
		/// index must be below Count.
		/// </summary>
		public string DefaultText(ushort index)
		{
			return txtUI[index];
		}

		/// <summary>
		/// The category is 0, so the ID is index plus 0x0532; for example, index 2 gives 0x0534.
		/// </summary>
		public ushort TextID(ushort index)
		{
			return (ushort)(((IUIText)this).CategoryID + index + ((IUIText)this).SubsetID);
		}

		#endregion

		/// <summary>
		/// Wired to picElse1; switches the form to editing the ELSE list.
		/// </summary>
		private void picMinus_Click(object sender, System.EventArgs e)
		{
			this.bIsElse = true;
			setupUI();
		}

		/// <summary>
		/// Wired to picElse2; switches back to the THEN list.
		/// </summary>
		private void picPlus_Click(object sender, System.EventArgs e)
		{
			this.bIsElse = false;
			setupUI();
		}
		private void picMinus2_Click(object sender, System.EventArgs e)
		{
			this.bIsElse = false;
			setupUI();
		}

		private void picPlus2_Click(object sender, System.EventArgs e)
		{
			this.bIsElse = true;
			setupUI();
		}

		/// <summary>
		/// Lays out the form for the active list and marks it in red. In ELSE mode dataGrid1
		/// shrinks to 8 px and dataGrid2 fills down to 2 px above the bottom. In THEN mode, with a
		/// client height of 534, lblElse.Top is 484, picElse1 is at 508, the separator at 492,
		/// dataGrid2 starts at 516 with a height of 8, and dataGrid1's height is 484-8-192 = 284.
		/// </summary>
		private void setupUI()
		{
			if (bIsElse)
			{
				this.dataGrid1.Height = 8;
				this.lblElse.Top = dataGrid1.Top + dataGrid1.Height;
				this.dataGrid2.Top = lblElse.Top + lblElse.Height;
				this.dataGrid2.Height = ClientSize.Height - dataGrid2.Top - 2;

				this.lblSep.Top = lblElse.Top + 8;
				
				this.picElse1.Visible = false;
				this.picElse2.Visible = true;
				this.lblElse.ForeColor = Color.Red;
				this.lblIF.ForeColor = Color.Black;
				this.lblTHEN.ForeColor = Color.Black;
			}
			else
			{
				this.lblElse.Top = ClientSize.Height - 50;
				this.picElse1.Top = lblElse.Top + 24;
				this.lblSep.Top = lblElse.Top + 8;
				this.dataGrid2.Top = lblElse.Top + 32;

				this.dataGrid1.Height = lblElse.Top - 8 - dataGrid1.Top;
				this.dataGrid2.Height = 8;

				this.picElse1.Visible = true;
				this.picElse2.Visible = false;
				this.lblElse.ForeColor = Color.Black;
				this.lblIF.ForeColor = Color.Red;
				this.lblTHEN.ForeColor = Color.Red;
			}
		}
		/// <summary>
		/// The mouse Y inside the separator when the drag started, so the drag moves by the offset
		/// from that point.
		/// </summary>
		int y0 = 0;
		private void lblSep_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			y0 = e.Y;
		}

		/// <summary>
		/// Moves the separator with the pointer, staying more than 30 px below dataGrid1's top and
		/// more than 40 px above the bottom. For example, with top 496, y0 25 and e.Y 5, nY is 476:
		/// dataGrid1's height becomes 268, lblElse moves to 468, dataGrid2 starts at 500 and, with
		/// a client height of 534, gets a height of 28. bIsElse does not change.
		/// </summary>
		private void lblSep_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				int nY = lblSep.Top + e.Y - y0;
				if (nY > dataGrid1.Top + 30 && nY < ClientSize.Height - 40)
				{
					this.lblSep.Top = nY;
					dataGrid1.Height = nY - dataGrid1.Top - 16;
					this.lblElse.Top = nY - 8;
					this.picElse1.Top = nY + 16;
					this.dataGrid2.Top = nY + 24;
					if ((ClientSize.Height - dataGrid2.Top - 6) > 5)
						dataGrid2.Height = ClientSize.Height - dataGrid2.Top - 6;
				}
			}
		}

		/// <summary>
		/// Also runs on Load. Above a client width of 496, the buttons are aligned 8 px from the
		/// right edge and the grids are 142 px narrower than the client area; for example, a width
		/// of 600 puts the buttons at 512, makes the grids 458 wide and the separator 418.
		/// dataGrid2 is stretched to 8 px above the bottom only when there is more than 50 px below
		/// its top.
		/// </summary>
		private void frmTask_Resize(object sender, System.EventArgs e)
		{
			if (ClientSize.Width > 496)
			{
				btCopyFrom.Left = ClientSize.Width - btCopyFrom.Width - 8;
				btNew.Left = btCopyFrom.Left;
				btReplace.Left = btCopyFrom.Left;
				btDel.Left = btCopyFrom.Left;
				btEdit.Left = btCopyFrom.Left;
				btUP.Left = btCopyFrom.Left;
				btDown.Left = btCopyFrom.Left;
				btClose.Left = btCopyFrom.Left;
				
				dataGrid1.Width = ClientSize.Width - 142;
				lblSep.Width = dataGrid1.Width - 40;
				dataGrid2.Width = dataGrid1.Width;
			}
			if (ClientSize.Height > dataGrid2.Top + 50)
			{
				if ((ClientSize.Height - dataGrid2.Top - 8) > 10)
					dataGrid2.Height = ClientSize.Height - dataGrid2.Top - 8;
			}
		}

	}
}
