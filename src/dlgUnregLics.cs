// dlgUnregLics: Runtime settings > Remove licenses: the application's licences registered on this
// computer, of which the checked ones are withdrawn; nRet is how many remain.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// LoadData fills the list and sets nRet, btRemove_Click withdraws the checked rows and lowers
	/// nRet, and Close only ends the dialog with OK.
	/// </summary>
	public class dlgUnregLics : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.CheckedListBox lstLics;
		private System.Windows.Forms.Button btRemove;
		private System.Windows.Forms.Button btClose;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(6, 0, "System", 7620, "Remove licences");

		public dlgUnregLics()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Remove licences");
			objMsg.SetDefault(1, "Licences registered for this application on this computer. Check the ones to remove:");
			objMsg.SetDefault(2, "Remove");
			objMsg.SetDefault(3, "Close");
			objMsg.SetDefault(4, "Vendor {0}, application {1}");
			objMsg.SetDefault(5, "Remove the checked licences from this computer?");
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
			this.lstLics = new System.Windows.Forms.CheckedListBox();
			this.btRemove = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblInfo
			//
			this.lblInfo.Location = new System.Drawing.Point(8, 8);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(400, 32);
			this.lblInfo.TabIndex = 0;
			//
			// lstLics
			//
			this.lstLics.Location = new System.Drawing.Point(8, 42);
			this.lstLics.Name = "lstLics";
			this.lstLics.Size = new System.Drawing.Size(400, 108);
			this.lstLics.TabIndex = 1;
			this.lstLics.CheckOnClick = true;
			//
			// btRemove
			//
			this.btRemove.Location = new System.Drawing.Point(252, 158);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new System.Drawing.Size(75, 23);
			this.btRemove.TabIndex = 2;
			this.btRemove.Text = "Remove";
			this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
			//
			// btClose
			//
			this.btClose.Location = new System.Drawing.Point(333, 158);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(75, 23);
			this.btClose.TabIndex = 3;
			this.btClose.Text = "Close";
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			//
			// dlgUnregLics
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(416, 190);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.btRemove);
			this.Controls.Add(this.lstLics);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgUnregLics";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Remove licences";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>The number of licences still registered.</summary>
		public int nRet = 0;
		private EPControl.ObjectRec[] objRecs = null;
		/// <summary>
		/// Holds the records shown in lstLics in the same order: listed[i] is the record of row i,
		/// which is why a removal touches both at one index.
		/// </summary>
		private System.Collections.ArrayList listed = new System.Collections.ArrayList();

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btRemove.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btClose.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
		}

		/// <summary>recs: the application's licence records, the first count of which are registered.</summary>
		public void LoadData(EPControl.ObjectRec[] recs, int count)
		{
			objRecs = recs;
			listed.Clear();
			lstLics.Items.Clear();
			for (int i = 0; i < count; i++)
			{
				// Null entries are skipped, so row indices follow listed and not recs. For recs
				// {A, null, B} and count 3, rows 0 and 1 are A and B, and nRet is 2.
				if (recs[i] == null)
					continue;
				listed.Add(recs[i]);
				lstLics.Items.Add(string.Format(clsAppGlobals.objUIText.GetText(objMsg, 4), recs[i].OwnerID, recs[i].AppID), false);
			}
			nRet = listed.Count;
		}

		/// <summary>
		/// Withdraws the checked licences and stores the records so (frmMain.SaveObjRec).
		/// </summary>
		private void btRemove_Click(object sender, System.EventArgs e)
		{
			// Nothing is asked when no row is checked.
			if (lstLics.CheckedIndices.Count == 0)
				return;
			if (clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 5), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			// Going from the last row down keeps the indices of the rows not yet visited valid
			// after each RemoveAt.
			for (int i = lstLics.Items.Count - 1; i >= 0; i--)
			{
				if (!lstLics.GetItemChecked(i))
					continue;
				EPControl.ObjectRec r = (EPControl.ObjectRec)listed[i];
				// SetData(0) is applied to the record before SaveObjRec stores it.
				r.SetData(0);
				try
				{
					frmMain.objMainForm.SaveObjRec(r);
				}
				catch (Exception err)
				{
					clsAppGlobals.NotifyException(this, err);
					// When saving fails, the error is shown and the row stays listed, so nRet
					// still counts it.
					continue;
				}
				listed.RemoveAt(i);
				lstLics.Items.RemoveAt(i);
			}
			// nRet is recounted once every row has been handled.
			nRet = listed.Count;
		}
	}
}
