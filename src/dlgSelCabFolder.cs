// dlgSelCabFolder: first step of File > Install applications: the folder holding the CAB files
// (made by a full release or the setup wizard) of the applications to install.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgSelCabFolder : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblFolder;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Button btBrowse;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(4, 0, "System", 7320, "Install applications");

		public dlgSelCabFolder()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Install applications");
			objMsg.SetDefault(1, "Folder holding the CAB files of the applications to install:");
			objMsg.SetDefault(2, "There are no CAB files in this folder.");
			objMsg.SetDefault(3, "Folder not found: ");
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
			this.lblFolder = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.btBrowse = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblFolder
			//
			this.lblFolder.Location = new System.Drawing.Point(8, 8);
			this.lblFolder.Name = "lblFolder";
			this.lblFolder.Size = new System.Drawing.Size(360, 32);
			this.lblFolder.TabIndex = 0;
			this.lblFolder.Text = "Folder holding the CAB files of the applications to install:";
			//
			// txtFolder
			//
			this.txtFolder.Location = new System.Drawing.Point(8, 44);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(336, 20);
			this.txtFolder.TabIndex = 1;
			//
			// btBrowse
			//
			this.btBrowse.Location = new System.Drawing.Point(344, 44);
			this.btBrowse.Name = "btBrowse";
			this.btBrowse.Size = new System.Drawing.Size(24, 20);
			this.btBrowse.TabIndex = 2;
			this.btBrowse.Text = "...";
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(212, 76);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// btCancel
			//
			this.btCancel.Location = new System.Drawing.Point(293, 76);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgSelCabFolder
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(376, 108);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btBrowse);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.lblFolder);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgSelCabFolder";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Install applications";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>The chosen folder, after OK.</summary>
		public string sFolder = "";
		private const string ITEM_Folder = "CabFolder";

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblFolder.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
			// the folder chosen last time
			WindowsUtility.clsAppReg reg = new WindowsUtility.clsAppReg("Install");
			string s = reg.GetRegValueString(ITEM_Folder);
			txtFolder.Text = (s == null) ? "" : s;
		}

		/// <summary>
		/// Only existing paths are passed to the browser, so a stale or mistyped text makes it open
		/// at its own default start folder instead.
		/// </summary>
		private void btBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = clsAppGlobals.objUIText.GetText(objMsg, 1);
			dlg.ShowNewFolderButton = false;
			if (Directory.Exists(txtFolder.Text))
				dlg.SelectedPath = txtFolder.Text;
			if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
				txtFolder.Text = dlg.SelectedPath;
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			// The trimmed text is both checked and stored, so " C:\Cabs " is accepted and
			// remembered as "C:\Cabs".
			string s = txtFolder.Text.Trim();
			if (!Directory.Exists(s))
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 3) + s, this.Text);
				return;
			}
			// GetFiles without a search option looks in the top folder only, so CAB files in
			// subfolders do not count; each early return leaves the dialog open for another try.
			if (Directory.GetFiles(s, "*.cab").Length == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 2), this.Text);
				return;
			}
			sFolder = s;
			// The folder is remembered only after both checks pass, so a rejected entry never
			// replaces the one offered next time.
			new WindowsUtility.clsAppReg("Install").SetRegValue(ITEM_Folder, s);
			// Setting DialogResult is what makes ShowDialog return OK to the caller; Cancel
			// returns without touching sFolder, which stays "".
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
