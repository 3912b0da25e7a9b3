// dlgCopyToCDWriter: after a distribution to run from a CD (folder size dialog, Copy): copies the
// distribution folder to the folder of the CD writer, the contents of the disc to write.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Dialog that copies one folder tree into another. The caller passes the source folder through
	/// LoadData and then shows the dialog. Copy checks the target folder and then runs copyFolder
	/// on the UI thread. The number of files copied, or the error message, is shown in lblInfo.
	/// </summary>
	public class dlgCopyToCDWriter : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblFrom;
		private System.Windows.Forms.Label lblTarget;
		private System.Windows.Forms.TextBox txtTarget;
		private System.Windows.Forms.Button btBrowse;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btCopy;
		private System.Windows.Forms.Button btClose;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The dialog's texts by index; the constructor gives indexes 0 to 8 their defaults, and
		/// every caption is read through clsAppGlobals.objUIText.GetText with this object.
		/// </summary>
		private clsUIMessages objMsg = new clsUIMessages(9, 0, "System", 7360, "Copy to CD");

		public dlgCopyToCDWriter()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Copy to CD");
			objMsg.SetDefault(1, "Copy the contents of this folder to the CD writer: ");
			objMsg.SetDefault(2, "Folder of the CD writer (the disc to write):");
			objMsg.SetDefault(3, "Copy");
			objMsg.SetDefault(4, "Close");
			objMsg.SetDefault(5, "Choose the folder of the CD writer.");
			objMsg.SetDefault(6, "Copied. ");
			objMsg.SetDefault(7, "The folder of the CD writer cannot be inside the folder to copy.");
			objMsg.SetDefault(8, "files");
			// This must come after the SetDefault calls, since it reads texts 0, 2, 3 and 4.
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
			this.lblFrom = new System.Windows.Forms.Label();
			this.lblTarget = new System.Windows.Forms.Label();
			this.txtTarget = new System.Windows.Forms.TextBox();
			this.btBrowse = new System.Windows.Forms.Button();
			this.lblInfo = new System.Windows.Forms.Label();
			this.btCopy = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblFrom
			//
			this.lblFrom.Location = new System.Drawing.Point(8, 8);
			this.lblFrom.Name = "lblFrom";
			this.lblFrom.Size = new System.Drawing.Size(400, 32);
			this.lblFrom.TabIndex = 0;
			//
			// lblTarget
			//
			this.lblTarget.Location = new System.Drawing.Point(8, 44);
			this.lblTarget.Name = "lblTarget";
			this.lblTarget.Size = new System.Drawing.Size(400, 16);
			this.lblTarget.TabIndex = 1;
			this.lblTarget.Text = "Folder of the CD writer (the disc to write):";
			//
			// txtTarget
			//
			this.txtTarget.Location = new System.Drawing.Point(8, 62);
			this.txtTarget.Name = "txtTarget";
			this.txtTarget.Size = new System.Drawing.Size(376, 20);
			this.txtTarget.TabIndex = 2;
			//
			// btBrowse
			//
			this.btBrowse.Location = new System.Drawing.Point(384, 62);
			this.btBrowse.Name = "btBrowse";
			this.btBrowse.Size = new System.Drawing.Size(24, 20);
			this.btBrowse.TabIndex = 3;
			this.btBrowse.Text = "...";
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			//
			// lblInfo
			//
			this.lblInfo.Location = new System.Drawing.Point(8, 90);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(400, 32);
			this.lblInfo.TabIndex = 4;
			//
			// btCopy
			//
			this.btCopy.Location = new System.Drawing.Point(252, 130);
			this.btCopy.Name = "btCopy";
			this.btCopy.Size = new System.Drawing.Size(75, 23);
			this.btCopy.TabIndex = 5;
			this.btCopy.Text = "Copy";
			this.btCopy.Click += new System.EventHandler(this.btCopy_Click);
			//
			// btClose
			//
			this.btClose.Location = new System.Drawing.Point(333, 130);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(75, 23);
			this.btClose.TabIndex = 6;
			this.btClose.Text = "Close";
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgCopyToCDWriter
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(416, 162);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.btCopy);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.btBrowse);
			this.Controls.Add(this.txtTarget);
			this.Controls.Add(this.lblTarget);
			this.Controls.Add(this.lblFrom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgCopyToCDWriter";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Copy to CD";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The source folder, set only by LoadData; LoadData must run before Copy is pressed.
		/// </summary>
		private string sFolder = "";

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblTarget.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btCopy.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.btClose.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
		}

		/// <summary>folder: the distribution folder to write to the CD.</summary>
		public void LoadData(string folder)
		{
			sFolder = folder;
			lblFrom.Text = clsAppGlobals.objUIText.GetText(objMsg, 1) + folder;
		}

		private void btBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = clsAppGlobals.objUIText.GetText(objMsg, 5);
			dlg.ShowNewFolderButton = true;
			// The browser only starts at the typed path when that folder already exists.
			if (Directory.Exists(txtTarget.Text))
				dlg.SelectedPath = txtTarget.Text;
			if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
				txtTarget.Text = dlg.SelectedPath;
		}

		/// <summary>
		/// Copies the tree recursively and returns how many files it copied, counting subfolders'
		/// files but not folders. For example, 2 files plus a subfolder holding 3 files returns 5.
		/// Same-named files in the target are overwritten, and empty source folders are still
		/// created.
		/// </summary>
		private int copyFolder(string sFrom, string sTo)
		{
			int n = 0;
			Directory.CreateDirectory(sTo);
			foreach (string f in Directory.GetFiles(sFrom))
			{
				lblInfo.Text = f;
				// The copy runs on the UI thread without pumping messages, so Refresh forces the
				// label to repaint for each file.
				lblInfo.Refresh();
				File.Copy(f, Path.Combine(sTo, Path.GetFileName(f)), true);
				n++;
			}
			foreach (string d in Directory.GetDirectories(sFrom))
			{
				n += copyFolder(d, Path.Combine(sTo, Path.GetFileName(d)));
			}
			return n;
		}

		/// <summary>Copies the whole distribution folder, sub folders too, to the CD writer's folder.</summary>
		private void btCopy_Click(object sender, System.EventArgs e)
		{
			string sTo = txtTarget.Text.Trim();
			if (sTo.Length == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 5), this.Text);
				return;
			}
			// Both paths are made full and given exactly one trailing separator before comparing.
			// For example, source C:\Dist becomes "C:\Dist\", so target C:\Dist2 ("C:\Dist2\")
			// passes, while C:\Dist\cd or C:\Dist itself is refused. A target inside the source
			// would be created and then listed among the source's subfolders, so copyFolder would
			// descend into it again and again.
			string sFromFull = Path.GetFullPath(sFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if ((Path.GetFullPath(sTo).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(sFromFull))
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 7), this.Text);
				return;
			}
			// The button is disabled and the wait cursor shown for the length of the copy; finally
			// restores both even when the copy fails.
			btCopy.Enabled = false;
			this.Cursor = Cursors.WaitCursor;
			try
			{
				int n = copyFolder(sFolder, sTo);
				lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 6) + n.ToString() + " " + clsAppGlobals.objUIText.GetText(objMsg, 8);
			}
			catch (Exception err)
			{
				// Files copied before the failure stay in the target.
				lblInfo.Text = err.Message;
				clsAppGlobals.NotifyException(this, err);
			}
			finally
			{
				this.Cursor = Cursors.Default;
				btCopy.Enabled = true;
			}
		}
	}
}
