// dlgDistSend: third step of Distribution > Delta release: sends the chosen delta release (a CAB
// file) to its receivers the way the release target says (LAN folder, FTP server or e-mail) and
// lists what happens. Back (Retry) returns to the list of releases.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Filled by LoadData before it is shown. Send can be pressed more than once; Back closes with
	/// DialogResult.Retry and Close closes with OK.
	/// </summary>
	public class dlgDistSend : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblRelease;
		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.Label lblMethod;
		private System.Windows.Forms.ListBox lstMsg;
		private System.Windows.Forms.Button btSend;
		private System.Windows.Forms.Button btBack;
		private System.Windows.Forms.Button btClose;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(8, 0, "System", 7160, "Send delta release");

		private clsDeltaRelease objRelease = null;
		/// <summary>
		/// Full path of the CAB file; only its file name is shown in lblFile.
		/// </summary>
		private string sFile = "";

		public dlgDistSend()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Send delta release");
			objMsg.SetDefault(1, "Release: ");
			objMsg.SetDefault(2, "File: ");
			objMsg.SetDefault(3, "Method: ");
			objMsg.SetDefault(4, "Send");
			objMsg.SetDefault(5, "Back");
			objMsg.SetDefault(6, "The release target does not have all the settings its method needs.");
			objMsg.SetDefault(7, "Error sending: ");
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.btSend.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
			this.btBack.Text = clsAppGlobals.objUIText.GetText(objMsg, 5);
			this.btClose.Text = clsAppGlobals.objUIText.GetText(ep.objMsg, 12);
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
			this.lblRelease = new System.Windows.Forms.Label();
			this.lblFile = new System.Windows.Forms.Label();
			this.lblMethod = new System.Windows.Forms.Label();
			this.lstMsg = new System.Windows.Forms.ListBox();
			this.btSend = new System.Windows.Forms.Button();
			this.btBack = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblRelease
			//
			this.lblRelease.Location = new System.Drawing.Point(8, 8);
			this.lblRelease.Name = "lblRelease";
			this.lblRelease.Size = new System.Drawing.Size(400, 16);
			this.lblRelease.TabIndex = 0;
			//
			// lblFile
			//
			this.lblFile.Location = new System.Drawing.Point(8, 28);
			this.lblFile.Name = "lblFile";
			this.lblFile.Size = new System.Drawing.Size(400, 16);
			this.lblFile.TabIndex = 1;
			//
			// lblMethod
			//
			this.lblMethod.Location = new System.Drawing.Point(8, 48);
			this.lblMethod.Name = "lblMethod";
			this.lblMethod.Size = new System.Drawing.Size(400, 16);
			this.lblMethod.TabIndex = 2;
			//
			// lstMsg
			//
			this.lstMsg.HorizontalScrollbar = true;
			this.lstMsg.Location = new System.Drawing.Point(8, 72);
			this.lstMsg.Name = "lstMsg";
			this.lstMsg.Size = new System.Drawing.Size(400, 134);
			this.lstMsg.TabIndex = 3;
			//
			// btSend
			//
			this.btSend.Location = new System.Drawing.Point(171, 216);
			this.btSend.Name = "btSend";
			this.btSend.Size = new System.Drawing.Size(75, 23);
			this.btSend.TabIndex = 4;
			this.btSend.Text = "Send";
			this.btSend.Click += new System.EventHandler(this.btSend_Click);
			//
			// btBack
			//
			this.btBack.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.btBack.Location = new System.Drawing.Point(252, 216);
			this.btBack.Name = "btBack";
			this.btBack.Size = new System.Drawing.Size(75, 23);
			this.btBack.TabIndex = 5;
			this.btBack.Text = "Back";
			//
			// btClose
			//
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btClose.Location = new System.Drawing.Point(333, 216);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(75, 23);
			this.btClose.TabIndex = 6;
			this.btClose.Text = "Close";
			//
			// dlgDistSend
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(416, 248);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.btBack);
			this.Controls.Add(this.btSend);
			this.Controls.Add(this.lstMsg);
			this.Controls.Add(this.lblMethod);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.lblRelease);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgDistSend";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Send delta release";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// release: the target with its sending settings; file: the CAB chosen in the list of
		/// releases; method: the name of the sending method, shown.
		/// </summary>
		public void LoadData(clsDeltaRelease release, string file, string method)
		{
			objRelease = release;
			// A null file becomes "" so that Path.GetFileName and File.Exists get a string;
			// File.Exists("") is false, so Send starts disabled.
			sFile = file == null ? "" : file;
			lblRelease.Text = clsAppGlobals.objUIText.GetText(objMsg, 1) + release.sName;
			lblFile.Text = clsAppGlobals.objUIText.GetText(objMsg, 2) + Path.GetFileName(sFile);
			lblMethod.Text = clsAppGlobals.objUIText.GetText(objMsg, 3) + method;
			lstMsg.Items.Clear();
			btSend.Enabled = release.distMethod != enmDistMethod.NONE && File.Exists(sFile);
		}

		/// <summary>
		/// Passed to SendDistribution as the fnSingString progress callback. Selecting the new last
		/// line scrolls to it, and Refresh repaints at once because sending runs on the UI thread.
		/// </summary>
		private void addMsg(string s)
		{
			lstMsg.Items.Add(s);
			lstMsg.SelectedIndex = lstMsg.Items.Count - 1;
			lstMsg.Refresh();
		}

		private void btSend_Click(object sender, System.EventArgs e)
		{
			// The settings are checked again before every send.
			if (!objRelease.CheckSendParameters())
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 6), this.Text);
				return;
			}
			string sErr;
			this.Cursor = Cursors.WaitCursor;
			btSend.Enabled = false;
			try
			{
				objRelease.SendDistribution(this, sFile, out sErr, new fnSingString(addMsg));
			}
			finally
			{
				// Cursor and button are restored even if SendDistribution throws; the exception
				// then leaves the handler and skips the error line below.
				this.Cursor = Cursors.Default;
				btSend.Enabled = true;
			}
			// A non-empty sErr is added after the progress lines that the callback already wrote.
			if (sErr.Length > 0)
			{
				addMsg(clsAppGlobals.objUIText.GetText(objMsg, 7) + sErr);
			}
		}
	}
}
