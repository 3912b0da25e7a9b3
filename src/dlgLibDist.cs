// dlgLibDist: packs a library (library window, Pack Lib): the library file and the files its items
// use are copied into a chosen folder, with the paths in the copy made relative to that folder.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgLibDist : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblFolder;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Button btBrowse;
		private System.Windows.Forms.ListBox lstMsg;
		private System.Windows.Forms.Button btStart;
		private System.Windows.Forms.Button btClose;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Texts 0 to 9 of objMsg get their defaults in the constructor before SetUIText and the
		/// handlers read them by the same index.
		/// </summary>
		private clsUIMessages objMsg = new clsUIMessages(10, 0, "System", 7260, "Pack library");

		public dlgLibDist()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Pack library");
			objMsg.SetDefault(1, "Pack the library into this folder:");
			objMsg.SetDefault(2, "Pack");
			objMsg.SetDefault(3, "Close");
			objMsg.SetDefault(4, "Choose a folder.");
			objMsg.SetDefault(5, "The library cannot be packed into its own folder.");
			objMsg.SetDefault(6, "Packing ");
			objMsg.SetDefault(7, "Done. The library and its files are in ");
			objMsg.SetDefault(8, "Errors were found; see the list.");
			objMsg.SetDefault(9, "Choose the folder to pack the library into.");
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
			this.lstMsg = new System.Windows.Forms.ListBox();
			this.btStart = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblFolder
			//
			this.lblFolder.Location = new System.Drawing.Point(8, 8);
			this.lblFolder.Name = "lblFolder";
			this.lblFolder.Size = new System.Drawing.Size(400, 16);
			this.lblFolder.TabIndex = 0;
			this.lblFolder.Text = "Pack the library into this folder:";
			//
			// txtFolder
			//
			this.txtFolder.Location = new System.Drawing.Point(8, 26);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(376, 20);
			this.txtFolder.TabIndex = 1;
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
			// btStart
			//
			this.btStart.Location = new System.Drawing.Point(252, 198);
			this.btStart.Name = "btStart";
			this.btStart.Size = new System.Drawing.Size(75, 23);
			this.btStart.TabIndex = 4;
			this.btStart.Text = "Pack";
			this.btStart.Click += new System.EventHandler(this.btStart_Click);
			//
			// btClose
			//
			this.btClose.Location = new System.Drawing.Point(333, 198);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(75, 23);
			this.btClose.TabIndex = 5;
			this.btClose.Text = "Close";
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgLibDist
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(416, 230);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.btStart);
			this.Controls.Add(this.lstMsg);
			this.Controls.Add(this.btBrowse);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.lblFolder);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgLibDist";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Pack library";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>The library file to pack.</summary>
		private string sDBFile = "";

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblFolder.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btStart.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btClose.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
		}

		/// <summary>dbFile: the library file (Lib folder) to pack.</summary>
		public void LoadData(string dbFile)
		{
			sDBFile = dbFile;
			// The library name goes into the title, e.g. a dbFile of "Lib\Shapes.db" gives "Pack
			// library - Shapes".
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0) + " - " + Path.GetFileNameWithoutExtension(dbFile);
		}

		private void btBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = clsAppGlobals.objUIText.GetText(objMsg, 9);
			dlg.ShowNewFolderButton = true;
			// A folder that already exists is preselected; any other text in the box is ignored
			// and the browser opens at its default.
			if (Directory.Exists(txtFolder.Text))
				dlg.SelectedPath = txtFolder.Text;
			if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
				txtFolder.Text = dlg.SelectedPath;
		}

		/// <summary>
		/// Copies the library file into the chosen folder, then copies every file its items use
		/// (pictures, databases, files named in actions) beside it, changing the paths in the copy
		/// to ones relative to that folder (LibDist.DistLibFiles). The copy can then be carried to
		/// another computer and installed there (Install Lib).
		/// </summary>
		private void btStart_Click(object sender, System.EventArgs e)
		{
			string sFolder = txtFolder.Text.Trim();
			if (sFolder.Length == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 4), this.Text);
				return;
			}
			string sErr;
			// CheckMakeDir must succeed for the chosen folder, otherwise its error text is shown
			// and nothing is copied.
			if (!clsDistribution.CheckMakeDir(sFolder, out sErr))
			{
				clsAppGlobals.MsgBox(this, sErr, this.Text);
				return;
			}
			// Both paths are made full and lose a trailing separator before comparing, so
			// "D:\Lib\" and "D:\Lib" match; packing into the library's own folder would copy the
			// file onto itself.
			if (Path.GetFullPath(sFolder).TrimEnd(Path.DirectorySeparatorChar) == Path.GetFullPath(Path.GetDirectoryName(sDBFile)).TrimEnd(Path.DirectorySeparatorChar))
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 5), this.Text);
				return;
			}
			lstMsg.Items.Clear();
			btStart.Enabled = false;
			this.Cursor = Cursors.WaitCursor;
			bool bOK = true;
			try
			{
				string sTarget = Path.Combine(sFolder, Path.GetFileName(sDBFile));
				// An earlier copy in the target is overwritten; the attributes are then reset to
				// Normal so a read-only source does not leave the copy read-only for the changes
				// that follow.
				File.Copy(sDBFile, sTarget, true);
				File.SetAttributes(sTarget, FileAttributes.Normal);
				// UpgradeDB and every later change work on the copy only; the source library is
				// only read.
				LibDist.UpgradeDB(sTarget);
				ADODB db = new ADODB(sTarget);
				// tmpFiles in the copy is emptied before the item pass and again after it, so the
				// packed library carries no rows from the source or from the pass.
				db.ExecuteSQL("DELETE FROM tmpFiles");
				// Each item gets a new LibDist; bOK turns false when ForEachItem reports a
				// failure, yet the done message is still listed, followed by the error note.
				bOK = LibDist.ForEachItem(sTarget, lstMsg, clsAppGlobals.objUIText.GetText(objMsg, 6),
					delegate(int nID, LibItemData item) { return new LibDist().DistLibFiles(nID, item, lstMsg, sTarget); });
				db.ExecuteSQL("DELETE FROM tmpFiles");
				lstMsg.Items.Add(clsAppGlobals.objUIText.GetText(objMsg, 7) + sFolder);
				if (!bOK)
					lstMsg.Items.Add(clsAppGlobals.objUIText.GetText(objMsg, 8));
			}
			catch (Exception err)
			{
				// The error is listed as well as reported, and the finally block restores the
				// cursor and re-enables Pack in every case.
				lstMsg.Items.Add(err.Message);
				clsAppGlobals.NotifyException(this, err);
			}
			finally
			{
				this.Cursor = Cursors.Default;
				btStart.Enabled = true;
			}
		}
	}
}
