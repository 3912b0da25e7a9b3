// dlgInstLib: installs a packed library (library window, Install Lib) into the Lib folder beside the
// program; sRet is the name of the installed library.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Installs a packed library file into the program's library folder, together with the folders
	/// that sit beside it. btOK_Click copies the file to Lib as &lt;name&gt;.eplib and uses the
	/// recursive copyFolder to copy every sub folder of the file's folder into Lib/&lt;name&gt;. It
	/// then passes the copied file to LibDist.UpgradeDB and runs LibDist.InstLibFiles on each item
	/// through LibDist.ForEachItem. Failures with single files or items are written to lstMsg and
	/// do not stop the install. An exception in the main steps aborts it and leaves the dialog
	/// open.
	/// </summary>
	public class dlgInstLib : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Button btBrowse;
		private System.Windows.Forms.ListBox lstMsg;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(9, 0, "System", 7280, "Install library");

		public dlgInstLib()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Install library");
			objMsg.SetDefault(1, "Packed library file:");
			objMsg.SetDefault(2, "Install");
			objMsg.SetDefault(3, "Cancel");
			objMsg.SetDefault(4, "File not found: ");
			objMsg.SetDefault(5, "A library with this name exists. Do you want to replace it?");
			objMsg.SetDefault(6, "Installing ");
			objMsg.SetDefault(7, "Errors were found; see the list.");
			objMsg.SetDefault(8, "Library files|*.eplib|All files|*.*");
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
			this.lblFile = new System.Windows.Forms.Label();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btBrowse = new System.Windows.Forms.Button();
			this.lstMsg = new System.Windows.Forms.ListBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblFile
			//
			this.lblFile.Location = new System.Drawing.Point(8, 8);
			this.lblFile.Name = "lblFile";
			this.lblFile.Size = new System.Drawing.Size(400, 16);
			this.lblFile.TabIndex = 0;
			this.lblFile.Text = "Packed library file:";
			//
			// txtFile
			//
			this.txtFile.Location = new System.Drawing.Point(8, 26);
			this.txtFile.Name = "txtFile";
			this.txtFile.Size = new System.Drawing.Size(376, 20);
			this.txtFile.TabIndex = 1;
			//
			// btBrowse
			//
			this.btBrowse.Location = new System.Drawing.Point(384, 26);
			this.btBrowse.Name = "btBrowse";
			this.btBrowse.Size = new System.Drawing.Size(24, 20);
			this.btBrowse.TabIndex = 2;
			this.btBrowse.Text = "...";
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			//
			// lstMsg
			//
			this.lstMsg.Location = new System.Drawing.Point(8, 54);
			this.lstMsg.Name = "lstMsg";
			this.lstMsg.Size = new System.Drawing.Size(400, 134);
			this.lstMsg.TabIndex = 3;
			this.lstMsg.HorizontalScrollbar = true;
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(252, 198);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 4;
			this.btOK.Text = "Install";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// btCancel
			//
			this.btCancel.Location = new System.Drawing.Point(333, 198);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 5;
			this.btCancel.Text = "Cancel";
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgInstLib
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(416, 230);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lstMsg);
			this.Controls.Add(this.btBrowse);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.lblFile);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgInstLib";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Install library";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>The name of the installed library (its file name without extension).</summary>
		public string sRet = "";

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblFile.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
		}

		private void btBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = clsAppGlobals.objUIText.GetText(objMsg, 8);
			dlg.FileName = txtFile.Text;
			if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
				txtFile.Text = dlg.FileName;
		}

		/// <summary>Copies folder sFrom, with its sub folders, into sTo.</summary>
		private void copyFolder(string sFrom, string sTo)
		{
			string sErr;
			// If the target folder cannot be made, the reason is listed and this whole branch,
			// files and sub folders, is skipped.
			if (!clsDistribution.CheckMakeDir(sTo, out sErr))
			{
				lstMsg.Items.Add(sErr);
				return;
			}
			foreach (string f in Directory.GetFiles(sFrom))
			{
				try
				{
					// Existing files are overwritten; a file that fails is listed with its error
					// and the loop goes on to the next one.
					File.Copy(f, Path.Combine(sTo, Path.GetFileName(f)), true);
				}
				catch (Exception err)
				{
					lstMsg.Items.Add(f + ": " + err.Message);
				}
			}
			foreach (string d in Directory.GetDirectories(sFrom))
			{
				// Recursion keeps the tree shape, e.g. sFrom\img\a.png ends up as sTo\img\a.png.
				copyFolder(d, Path.Combine(sTo, Path.GetFileName(d)));
			}
		}

		/// <summary>
		/// Installs a library packed with Pack Lib: the library file goes into the Lib folder, the
		/// folders packed beside it into Lib/&lt;name&gt;, and the relative paths in the library are
		/// made to point there (LibDist.InstLibFiles).
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			string sFile = txtFile.Text.Trim();
			if (!File.Exists(sFile))
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 4) + sFile, this.Text);
				return;
			}
			// The library is named after the chosen file and always gets the .eplib extension,
			// e.g. picking Sales.dat installs Lib\Sales.eplib with its folders in Lib\Sales.
			string sName = Path.GetFileNameWithoutExtension(sFile);
			string sLibDir = frmLib.LibDir();
			string sTarget = Path.Combine(sLibDir, sName + ".eplib");
			if (File.Exists(sTarget))
			{
				// Replacing is asked about only when that library file already exists; answering
				// No leaves everything untouched.
				if (clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 5), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
					return;
			}
			lstMsg.Items.Clear();
			// The button is disabled and the wait cursor shown for the copy; both are restored on
			// the error path and the success path below.
			btOK.Enabled = false;
			this.Cursor = Cursors.WaitCursor;
			bool bOK = true;
			try
			{
				string sErr;
				if (!clsDistribution.CheckMakeDir(sLibDir, out sErr))
					throw new Exception(sErr);
				File.Copy(sFile, sTarget, true);
				// Setting Normal removes attributes copied from the source, so a read-only packed
				// file does not give a read-only library.
				File.SetAttributes(sTarget, FileAttributes.Normal);
				string sFilesDir = Path.Combine(sLibDir, sName);
				string sSource = Path.GetDirectoryName(Path.GetFullPath(sFile));
				// Every sub folder beside the packed file is copied, so any other folders in that
				// place come along too.
				foreach (string d in Directory.GetDirectories(sSource))
				{
					copyFolder(d, Path.Combine(sFilesDir, Path.GetFileName(d)));
				}
				LibDist.UpgradeDB(sTarget);
				// bOK is whatever ForEachItem returns; false does not undo the install, it only
				// brings up message 7 below.
				bOK = LibDist.ForEachItem(sTarget, lstMsg, clsAppGlobals.objUIText.GetText(objMsg, 6),
					delegate(int nID, LibItemData item) { return new LibDist().InstLibFiles(nID, item, lstMsg, sTarget, sFilesDir); });
			}
			catch (Exception err)
			{
				// The exception is reported and the dialog stays open with sRet unchanged; files
				// copied before the failure are left in place.
				clsAppGlobals.NotifyException(this, err);
				this.Cursor = Cursors.Default;
				btOK.Enabled = true;
				return;
			}
			this.Cursor = Cursors.Default;
			btOK.Enabled = true;
			// sRet is set even when some items failed, since the library file itself is in place.
			sRet = sName;
			if (!bOK)
			{
				// the library is installed; what could not be done is left in the list
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 7), this.Text);
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
