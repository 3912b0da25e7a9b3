// dlgConnect: the list of the application's database connections (Project > Databases, the explorer's
// DATABASES node, and the run-time settings). New and Edit open dlgDBConnection; a connection is stored
// in the application in design mode, and its registry copies on this computer always. Delete goes
// through dlgDelConnect, which refuses while a page's data uses the connection. EditOnly (run time)
// allows editing only; NoSelect shows the list for managing only (no pick).
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgConnect : System.Windows.Forms.Form
	{
		/// <summary>
		/// Blocks New and Delete in their handlers as well, because hiding the buttons alone does
		/// not stop a call to them.
		/// </summary>
		private bool bEditOnly = false;
		private System.Windows.Forms.ListBox lstConnections;
		private System.Windows.Forms.Button btNew;
		private System.Windows.Forms.Button btEdit;
		private System.Windows.Forms.Button btDelete;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btClose;
		private System.ComponentModel.Container components = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(5, 0, "System", 7360, "Database connections");

		public dlgConnect()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Database connections");
			objMsg.SetDefault(1, "New");
			objMsg.SetDefault(2, "Edit");
			objMsg.SetDefault(3, "Delete");
			objMsg.SetDefault(4, "Close");
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			btNew.Text = frmMain.objUIText.GetText(objMsg, 1);
			btEdit.Text = frmMain.objUIText.GetText(objMsg, 2);
			btDelete.Text = frmMain.objUIText.GetText(objMsg, 3);
			btClose.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 3);
			btOK.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 2);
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
		/// Double-clicking the list runs the Edit handler. OK and Close close the form through
		/// their DialogResult values, with no handler of their own.
		/// </summary>
		private void InitializeComponent()
		{
			this.lstConnections = new System.Windows.Forms.ListBox();
			this.btNew = new System.Windows.Forms.Button();
			this.btEdit = new System.Windows.Forms.Button();
			this.btDelete = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lstConnections.Location = new System.Drawing.Point(12, 12);
			this.lstConnections.Size = new System.Drawing.Size(260, 212);
			this.lstConnections.TabIndex = 0;
			this.lstConnections.DoubleClick += new System.EventHandler(this.btEdit_Click);
			this.btNew.Location = new System.Drawing.Point(284, 12);
			this.btNew.Size = new System.Drawing.Size(72, 24);
			this.btNew.TabIndex = 1;
			this.btNew.Click += new System.EventHandler(this.btNew_Click);
			this.btEdit.Location = new System.Drawing.Point(284, 42);
			this.btEdit.Size = new System.Drawing.Size(72, 24);
			this.btEdit.TabIndex = 2;
			this.btEdit.Click += new System.EventHandler(this.btEdit_Click);
			this.btDelete.Location = new System.Drawing.Point(284, 72);
			this.btDelete.Size = new System.Drawing.Size(72, 24);
			this.btDelete.TabIndex = 3;
			this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(284, 170);
			this.btOK.Size = new System.Drawing.Size(72, 24);
			this.btOK.TabIndex = 4;
			this.btOK.Text = "OK";
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btClose.Location = new System.Drawing.Point(284, 200);
			this.btClose.Size = new System.Drawing.Size(72, 24);
			this.btClose.TabIndex = 5;
			this.btClose.Text = "Close";
			this.CancelButton = this.btClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(368, 236);
			this.Controls.Add(this.lstConnections);
			this.Controls.Add(this.btNew);
			this.Controls.Add(this.btEdit);
			this.Controls.Add(this.btDelete);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgConnect";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The list is for managing the connections only; nothing is picked.
		/// </summary>
		public void NoSelect()
		{
			btOK.Visible = false;
			btClose.Text = frmMain.objUIText.GetText(objMsg, 4);
		}

		/// <summary>
		/// Only editing (run time, on this computer): no new connection, no deleting.
		/// </summary>
		public void EditOnly()
		{
			// The flag is set before NoSelect, so the OK button is hidden as well.
			bEditOnly = true;
			btNew.Visible = false;
			btDelete.Visible = false;
			NoSelect();
		}

		/// <summary>
		/// The constructor leaves the list empty, so callers must call this. Each item is an
		/// EPConnectionString object, and the handlers cast items back to that type.
		/// </summary>
		public void LoadConnections()
		{
			lstConnections.Items.Clear();
			EPConnectionString[] conns = frmMain.objMainForm.GetDBConnections();
			if (conns != null)
			{
				for (int i = 0; i < conns.Length; i++)
					lstConnections.Items.Add(conns[i]);
			}
			if (lstConnections.Items.Count > 0)
				lstConnections.SelectedIndex = 0;
		}

		/// <summary>
		/// Stores a connection: in the application (design mode only) and in the registry copies.
		/// </summary>
		private void save(EPConnectionString conn)
		{
			// In run mode the application itself is not changed, and only the two registry copies
			// on this computer are written.
			if (!clsAppGlobals.RunMode)
				frmMain.objMainForm.objPrj.SaveConnectionStrings(conn);
			// Two registry stores are written, RegDataSource and RegDataSourceBackup, and both get
			// the same connection.
			RegDataSource rds = new RegDataSource(conn);
			rds.SaveConnectionString();
			RegDataSourceBackup rdsb = new RegDataSourceBackup(conn);
			rdsb.SaveConnectionString();
		}

		private void btNew_Click(object sender, EventArgs e)
		{
			try
			{
				if (bEditOnly)
					return;
				dlgDBConnection dlg = new dlgDBConnection();
				// A new dialog starts from an empty EPConnectionString.
				dlg.LoadData(new EPConnectionString());
				// The connection is kept only when the result is OK and objRet is set.
				if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK && dlg.objRet != null)
				{
					save(dlg.objRet);
					// The first connection switches the configuration to using a database, marks
					// it dirty and saves it, so a later save does not drop the flag.
					if (frmMain.objConfig != null && !frmMain.objConfig.bUseDatabase)
					{
						frmMain.objConfig.bUseDatabase = true;
						frmMain.objConfig.bDirty = true;
						frmMain.objMainForm.objPrj.SaveConfig(frmMain.objConfig);
					}
					// Items.Add returns the new index, so the new connection becomes the
					// selection.
					lstConnections.SelectedIndex = lstConnections.Items.Add(dlg.objRet);
				}
				dlg.Dispose();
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
				// With nothing selected, both a double-click and the Edit button do nothing.
				int n = lstConnections.SelectedIndex;
				if (n < 0)
					return;
				dlgDBConnection dlg = new dlgDBConnection();
				dlg.LoadData((EPConnectionString)lstConnections.Items[n]);
				if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK && dlg.objRet != null)
				{
					save(dlg.objRet);
					// Assigning the edited object in place refreshes its text in the list and
					// keeps its position.
					lstConnections.Items[n] = dlg.objRet;
				}
				dlg.Dispose();
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		private void btDelete_Click(object sender, EventArgs e)
		{
			try
			{
				int n = lstConnections.SelectedIndex;
				// Edit-only mode and having nothing selected both make Delete do nothing.
				if (bEditOnly || n < 0)
					return;
				EPConnectionString conn = (EPConnectionString)lstConnections.Items[n];
				dlgDelConnect dlg = new dlgDelConnect();
				// dlgDelConnect gets only the connection's ID and decides from it whether deleting
				// is allowed.
				dlg.LoadData(conn.ConnectionID);
				if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
				{
					frmMain.objMainForm.objPrj.DeleteDbConnection(conn.ConnectionID);
					lstConnections.Items.RemoveAt(n);
					// Removing the last connection turns database use off in the configuration and
					// saves it, the opposite of the step in btNew_Click.
					if (lstConnections.Items.Count == 0 && frmMain.objConfig != null)
					{
						frmMain.objConfig.bUseDatabase = false;
						frmMain.objConfig.bDirty = true;
						frmMain.objMainForm.objPrj.SaveConfig(frmMain.objConfig);
					}
				}
				dlg.Dispose();
			}
			catch (Exception ex)
			{
				// Errors from any step, including the nested dialogs, are shown to the user and
				// are not passed on to the caller.
				clsAppGlobals.NotifyException(this, ex);
			}
		}
	}
}
