// dlgInstallApps: File > Install applications: installs applications from the CAB files of a
// folder (made by a full release or the setup wizard), each into its own folder.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Installs applications from the CAB files of one folder into a target folder the user
	/// chooses. The caller fills the list with LoadData, which remembers the folder and checks
	/// every CAB. btInstall_Click makes sure the target exists and unpacks each checked CAB with
	/// clsDistribution.ExtractCabFile into a sub folder named after it. Each step is reported in
	/// lstMsg. The dialog stays open after installing so the list can be read, and the Close button
	/// returns OK whatever happened.
	/// </summary>
	public class dlgInstallApps : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblApps;
		private System.Windows.Forms.CheckedListBox lstApps;
		private System.Windows.Forms.Label lblTarget;
		private System.Windows.Forms.TextBox txtTarget;
		private System.Windows.Forms.Button btBrowse;
		private System.Windows.Forms.ListBox lstMsg;
		private System.Windows.Forms.Button btInstall;
		private System.Windows.Forms.Button btClose;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(12, 0, "System", 7340, "Install applications");

		public dlgInstallApps()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Install applications");
			objMsg.SetDefault(1, "Applications to install:");
			objMsg.SetDefault(2, "Install into this folder:");
			objMsg.SetDefault(3, "Install");
			objMsg.SetDefault(4, "Close");
			objMsg.SetDefault(5, "Installing ");
			objMsg.SetDefault(6, "Installed: ");
			objMsg.SetDefault(7, "Failed: ");
			objMsg.SetDefault(8, "Choose the applications to install.");
			objMsg.SetDefault(9, "Choose the folder to install the applications into.");
			objMsg.SetDefault(10, "Applications");
			objMsg.SetDefault(11, "To open an installed application choose File > Open and pick its file.");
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
			this.lblApps = new System.Windows.Forms.Label();
			this.lstApps = new System.Windows.Forms.CheckedListBox();
			this.lblTarget = new System.Windows.Forms.Label();
			this.txtTarget = new System.Windows.Forms.TextBox();
			this.btBrowse = new System.Windows.Forms.Button();
			this.lstMsg = new System.Windows.Forms.ListBox();
			this.btInstall = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblApps
			//
			this.lblApps.Location = new System.Drawing.Point(8, 8);
			this.lblApps.Name = "lblApps";
			this.lblApps.Size = new System.Drawing.Size(400, 16);
			this.lblApps.TabIndex = 0;
			this.lblApps.Text = "Applications to install:";
			//
			// lstApps
			//
			this.lstApps.Location = new System.Drawing.Point(8, 26);
			this.lstApps.Name = "lstApps";
			this.lstApps.Size = new System.Drawing.Size(400, 94);
			this.lstApps.TabIndex = 1;
			this.lstApps.CheckOnClick = true;
			//
			// lblTarget
			//
			this.lblTarget.Location = new System.Drawing.Point(8, 128);
			this.lblTarget.Name = "lblTarget";
			this.lblTarget.Size = new System.Drawing.Size(400, 16);
			this.lblTarget.TabIndex = 2;
			this.lblTarget.Text = "Install into this folder:";
			//
			// txtTarget
			//
			this.txtTarget.Location = new System.Drawing.Point(8, 146);
			this.txtTarget.Name = "txtTarget";
			this.txtTarget.Size = new System.Drawing.Size(376, 20);
			this.txtTarget.TabIndex = 3;
			//
			// btBrowse
			//
			this.btBrowse.Location = new System.Drawing.Point(384, 146);
			this.btBrowse.Name = "btBrowse";
			this.btBrowse.Size = new System.Drawing.Size(24, 20);
			this.btBrowse.TabIndex = 4;
			this.btBrowse.Text = "...";
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			//
			// lstMsg
			//
			this.lstMsg.Location = new System.Drawing.Point(8, 174);
			this.lstMsg.Name = "lstMsg";
			this.lstMsg.Size = new System.Drawing.Size(400, 95);
			this.lstMsg.TabIndex = 5;
			this.lstMsg.HorizontalScrollbar = true;
			//
			// btInstall
			//
			this.btInstall.Location = new System.Drawing.Point(252, 278);
			this.btInstall.Name = "btInstall";
			this.btInstall.Size = new System.Drawing.Size(75, 23);
			this.btInstall.TabIndex = 6;
			this.btInstall.Text = "Install";
			this.btInstall.Click += new System.EventHandler(this.btInstall_Click);
			//
			// btClose
			//
			this.btClose.Location = new System.Drawing.Point(333, 278);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(75, 23);
			this.btClose.TabIndex = 7;
			this.btClose.Text = "Close";
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			//
			// dlgInstallApps
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(416, 310);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.btInstall);
			this.Controls.Add(this.lstMsg);
			this.Controls.Add(this.btBrowse);
			this.Controls.Add(this.txtTarget);
			this.Controls.Add(this.lblTarget);
			this.Controls.Add(this.lstApps);
			this.Controls.Add(this.lblApps);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgInstallApps";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Install applications";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>Started from the program's File menu (not from an installer).</summary>
		public bool bFromProgram = false;
		/// <summary>
		/// Set by LoadData; btInstall_Click joins it with the checked file names, so LoadData must
		/// run before Install is pressed.
		/// </summary>
		private string sCabFolder = "";

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblApps.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.lblTarget.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btInstall.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.btClose.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
			// The default target is a folder named by message 10 inside the user's documents
			// folder, e.g. Documents\Applications with the default texts.
			txtTarget.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), clsAppGlobals.objUIText.GetText(objMsg, 10));
		}

		/// <summary>Lists the CAB files of folder (one application each), all chosen.</summary>
		public void LoadData(string folder)
		{
			sCabFolder = folder;
			lstApps.Items.Clear();
			// A missing folder leaves the list empty instead of failing; names are sorted so their
			// order does not depend on the file system.
			if (Directory.Exists(folder))
			{
				string[] files = Directory.GetFiles(folder, "*.cab");
				Array.Sort(files);
				for (int i = 0; i < files.Length; i++)
				{
					// Items are bare file names, and the second argument checks each one.
					lstApps.Items.Add(Path.GetFileName(files[i]), true);
				}
			}
		}

		private void btBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = clsAppGlobals.objUIText.GetText(objMsg, 9);
			dlg.ShowNewFolderButton = true;
			// The browser opens on the current target only when that folder exists.
			if (Directory.Exists(txtTarget.Text))
				dlg.SelectedPath = txtTarget.Text;
			if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
				txtTarget.Text = dlg.SelectedPath;
		}

		/// <summary>
		/// Unpacks every chosen CAB file into its own folder (named after the CAB) in the target
		/// folder, and lists the application files it brought.
		/// </summary>
		private void btInstall_Click(object sender, System.EventArgs e)
		{
			if (lstApps.CheckedItems.Count == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 8), this.Text);
				return;
			}
			string sRoot = txtTarget.Text.Trim();
			string sErr;
			// The trimmed target is created if needed; if that fails, its reason is shown and
			// nothing is installed.
			if (!clsDistribution.CheckMakeDir(sRoot, out sErr))
			{
				clsAppGlobals.MsgBox(this, sErr, this.Text);
				return;
			}
			btInstall.Enabled = false;
			this.Cursor = Cursors.WaitCursor;
			lstMsg.Items.Clear();
			bool bAny = false;
			try
			{
				for (int i = 0; i < lstApps.CheckedItems.Count; i++)
				{
					string sCab = Path.Combine(sCabFolder, lstApps.CheckedItems[i].ToString());
					// Each CAB gets its own folder, e.g. Sales.cab with target D:\Inst unpacks
					// into D:\Inst\Sales.
					string sDir = Path.Combine(sRoot, Path.GetFileNameWithoutExtension(sCab));
					lstMsg.Items.Add(clsAppGlobals.objUIText.GetText(objMsg, 5) + Path.GetFileName(sCab));
					// Refresh repaints the list at once, because the extraction runs on the UI
					// thread and the progress line would otherwise not show until the loop ends.
					lstMsg.Refresh();
					ushort r = clsDistribution.ExtractCabFile(sDir, sCab, out sErr);
					// A non-zero result marks a failure; its text is listed and the remaining
					// checked CABs are still installed.
					if (r != 0)
					{
						lstMsg.Items.Add(clsAppGlobals.objUIText.GetText(objMsg, 7) + sErr);
						continue;
					}
					string[] apps = Directory.GetFiles(sDir, "*.ezp");
					for (int j = 0; j < apps.Length; j++)
					{
						lstMsg.Items.Add(clsAppGlobals.objUIText.GetText(objMsg, 6) + apps[j]);
						bAny = true;
					}
					// When a CAB brings no .ezp file, its folder is listed as installed so every
					// success still shows a line.
					if (apps.Length == 0)
						lstMsg.Items.Add(clsAppGlobals.objUIText.GetText(objMsg, 6) + sDir);
				}
				// The File > Open hint appears only when the dialog was started from the program
				// and at least one .ezp file was found.
				if (bAny && bFromProgram)
					lstMsg.Items.Add(clsAppGlobals.objUIText.GetText(objMsg, 11));
			}
			finally
			{
				// finally restores the cursor and button even when an extraction or folder listing
				// throws; the exception still leaves the handler.
				this.Cursor = Cursors.Default;
				btInstall.Enabled = true;
			}
		}
	}
}
