// dlgTraceConfig: Runtime settings > Debug trace: which traced actions write their trace while the
// application runs (the application's trace settings, TraceList).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Shows one checkable row per TraceLog in objTraces. LoadData must run before the buttons are
	/// used, since their handlers index objTraces directly.
	/// </summary>
	public class dlgTraceConfig : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.CheckedListBox lstTraces;
		private System.Windows.Forms.Button btRemove;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(5, 0, "System", 7420, "Debug trace");

		public dlgTraceConfig()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Debug trace");
			objMsg.SetDefault(1, "Actions traced while the application runs (checked: on):");
			objMsg.SetDefault(2, "Remove");
			// {0} is the action's number, used when no name can be read for it.
			objMsg.SetDefault(3, "Action {0}");
			// {0} is the action name and {1} is the TraceLog's Count.
			objMsg.SetDefault(4, "{0} ({1} performers)");
			SetUIText();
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
			this.lblInfo = new System.Windows.Forms.Label();
			this.lstTraces = new System.Windows.Forms.CheckedListBox();
			this.btRemove = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblInfo
			//
			this.lblInfo.Location = new System.Drawing.Point(8, 8);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(360, 32);
			this.lblInfo.TabIndex = 0;
			this.lblInfo.Text = "Actions traced while the application runs (checked: on):";
			//
			// lstTraces
			//
			this.lstTraces.Location = new System.Drawing.Point(8, 42);
			this.lstTraces.Name = "lstTraces";
			this.lstTraces.Size = new System.Drawing.Size(360, 154);
			this.lstTraces.TabIndex = 1;
			this.lstTraces.CheckOnClick = true;
			//
			// btRemove
			//
			this.btRemove.Location = new System.Drawing.Point(8, 204);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new System.Drawing.Size(75, 23);
			this.btRemove.TabIndex = 2;
			this.btRemove.Text = "Remove";
			this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(212, 204);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// btCancel
			//
			this.btCancel.Location = new System.Drawing.Point(293, 204);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgTraceConfig
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(376, 236);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btRemove);
			this.Controls.Add(this.lstTraces);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgTraceConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Debug trace";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Row i of lstTraces always stands for objTraces[i], because LoadData adds rows in list
		/// order and btRemove_Click removes from both at the same index.
		/// </summary>
		private TraceList objTraces = null;

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btRemove.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
		}

		/// <summary>Reads the application's trace settings (which actions write a trace).</summary>
		public void LoadData()
		{
			objTraces = null;
			clsPrjDB prj = (frmMain.objMainForm == null) ? null : frmMain.objMainForm.objPrj;
			if (prj != null)
				objTraces = prj.ReadTraceConfig();
			// With no project, or when ReadTraceConfig returns null, an empty TraceList is used,
			// so the list shows no rows instead of failing.
			if (objTraces == null)
				objTraces = new TraceList();
			lstTraces.Items.Clear();
			for (int i = 0; i < objTraces.Count; i++)
			{
				TraceLog t = objTraces[i];
				string sName = "";
				// A failing name lookup is ignored and the row falls back to the numbered label,
				// so ActionID 12 shows as "Action 12".
				try
				{
					if (prj != null)
						sName = prj.GetTaskActionName(t.ActionID, false);
				}
				catch
				{
				}
				if (sName == null || sName.Length == 0)
					sName = string.Format(clsAppGlobals.objUIText.GetText(objMsg, 3), t.ActionID);
				// The second argument sets the row's first check state from t.Enabled.
				lstTraces.Items.Add(string.Format(clsAppGlobals.objUIText.GetText(objMsg, 4), sName, t.Count), t.Enabled);
			}
		}

		private void btRemove_Click(object sender, System.EventArgs e)
		{
			int i = lstTraces.SelectedIndex;
			if (i < 0)
				return;
			// Deleting by ActionID from objTraces and by index from the list keeps the two
			// aligned. Nothing is stored until OK.
			objTraces.Delete(objTraces[i].ActionID);
			lstTraces.Items.RemoveAt(i);
		}

		/// <summary>Stores the on/off state and the removals in the application.</summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			// Only the Enabled flags are copied back, matched by position, and the loop stops at
			// the shorter of the two lists.
			for (int i = 0; i < objTraces.Count && i < lstTraces.Items.Count; i++)
			{
				objTraces[i].Enabled = lstTraces.GetItemChecked(i);
			}
			try
			{
				if (frmMain.objMainForm != null && frmMain.objMainForm.objPrj != null)
					frmMain.objMainForm.objPrj.SaveTraceConfig(objTraces);
			}
			catch (Exception err)
			{
				clsAppGlobals.NotifyException(this, err);
				// When saving fails, the dialog stays open with the changes, so the user can retry
				// or cancel.
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
