// dlgLic3: shown when an application's licence records (LicData) are not valid on this computer: it
// lists them and offers to register them; the application counts as licensed only when all are
// valid (OK), which licence validation here never allows.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgLic3 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.ListBox lstLics;
		private System.Windows.Forms.Button btRegister;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(8, 0, "System", 7600, "Licences");

		public dlgLic3()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Licences");
			objMsg.SetDefault(1, "The application uses licensed parts that are not registered on this computer:");
			objMsg.SetDefault(2, "Register...");
			objMsg.SetDefault(3, "Continue");
			objMsg.SetDefault(4, "Close");
			objMsg.SetDefault(5, "Vendor {0}, application {1}: {2}");
			objMsg.SetDefault(6, "The licence is not valid for this computer. It has not been installed.");
			objMsg.SetDefault(7, "Licence files|*.lic|All files|*.*");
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
			this.lstLics = new System.Windows.Forms.ListBox();
			this.btRegister = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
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
			//
			// btRegister
			//
			this.btRegister.Location = new System.Drawing.Point(8, 158);
			this.btRegister.Name = "btRegister";
			this.btRegister.Size = new System.Drawing.Size(90, 23);
			this.btRegister.TabIndex = 2;
			this.btRegister.Text = "Register...";
			this.btRegister.Click += new System.EventHandler(this.btRegister_Click);
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(252, 158);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "Continue";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// btCancel
			//
			this.btCancel.Location = new System.Drawing.Point(333, 158);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Close";
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgLic3
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(416, 190);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btRegister);
			this.Controls.Add(this.lstLics);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgLic3";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Licences";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Only the first nCount entries of objRecs are shown, so count must not exceed the array's
		/// length.
		/// </summary>
		private EPControl.ObjectRec[] objRecs = null;
		private int nCount = 0;

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btRegister.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
		}

		/// <summary>recs: the application's licence records, the first count of which are not valid.</summary>
		public void LoadData(EPControl.ObjectRec[] recs, int count)
		{
			objRecs = recs;
			nCount = count;
			showRecs();
		}

		private void showRecs()
		{
			lstLics.Items.Clear();
			bool bAllValid = true;
			// Null records are skipped and leave bAllValid alone, so a count of 0 or only null
			// entries enables Continue.
			for (int i = 0; i < nCount; i++)
			{
				EPControl.ObjectRec r = objRecs[i];
				if (r == null)
					continue;
				// One line per record, e.g. owner 12, app 3 and a status of Validated give "Vendor
				// 12, application 3: Validated" with the default text.
				lstLics.Items.Add(string.Format(clsAppGlobals.objUIText.GetText(objMsg, 5), r.OwnerID, r.AppID, r.RegStatus));
				if (r.RegStatus != EPControl.enumLicRegStatus.Validated)
					bAllValid = false;
			}
			// the application goes on as licensed only when every record is valid
			btOK.Enabled = bAllValid;
		}

		/// <summary>
		/// Asks for the licence file of the parts; licence validation always refuses here, so the
		/// records stay unregistered.
		/// </summary>
		private void btRegister_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = clsAppGlobals.objUIText.GetText(objMsg, 7);
			if (clsAppGlobals.ShowModule(dlg, this) != DialogResult.OK)
				return;
			clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 6), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			// Redrawing re-evaluates Continue from the records' current RegStatus values.
			showRecs();
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			// Continue is the only way to return OK; Close and Escape return Cancel through the
			// designer's DialogResult.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
