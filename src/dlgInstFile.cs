// dlgInstFile: the dialog that installs a file the user picks (a licence, a CAB of help pages); the
// dialogs derived from it give its texts and what installing the file does.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Base for dialogs that install one file the user names, either typed or picked with the
	/// browse button. btInstall_Click checks that the file exists and then calls the derived
	/// class's Install. It closes with OK only when Install returns true. All texts come from the
	/// clsUIMessages object a derived class passes to the constructor. SetUIText reads them, but it
	/// is virtual and not called from this class.
	/// </summary>
	public abstract class dlgInstFile : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		protected System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Button btBrowse;
		private System.Windows.Forms.Button btInstall;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>0 title, 1 prompt, 2 Install, 3 "File not found: ", 4 result text, 5 file filter.</summary>
		protected clsUIMessages objMsg;

		/// <summary>
		/// objMsg is stored before any derived constructor body runs, because base constructors
		/// finish first, so a derived class can call SetUIText from its own constructor.
		/// </summary>
		protected dlgInstFile(clsUIMessages msg)
		{
			objMsg = msg;
			InitializeComponent();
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
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btBrowse = new System.Windows.Forms.Button();
			this.btInstall = new System.Windows.Forms.Button();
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
			// txtFile
			//
			this.txtFile.Location = new System.Drawing.Point(8, 44);
			this.txtFile.Name = "txtFile";
			this.txtFile.Size = new System.Drawing.Size(376, 20);
			this.txtFile.TabIndex = 1;
			//
			// btBrowse
			//
			this.btBrowse.Location = new System.Drawing.Point(384, 44);
			this.btBrowse.Name = "btBrowse";
			this.btBrowse.Size = new System.Drawing.Size(24, 20);
			this.btBrowse.TabIndex = 2;
			this.btBrowse.Text = "...";
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			//
			// btInstall
			//
			this.btInstall.Location = new System.Drawing.Point(252, 76);
			this.btInstall.Name = "btInstall";
			this.btInstall.Size = new System.Drawing.Size(75, 23);
			this.btInstall.TabIndex = 3;
			this.btInstall.Text = "Install";
			this.btInstall.Click += new System.EventHandler(this.btInstall_Click);
			//
			// btCancel
			//
			this.btCancel.Location = new System.Drawing.Point(333, 76);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 4;
			this.btCancel.Text = "Cancel";
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgInstFile
			//
			this.AcceptButton = this.btInstall;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(416, 108);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btInstall);
			this.Controls.Add(this.btBrowse);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = GetType().Name;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		protected virtual void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btInstall.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
		}

		/// <summary>Installs the chosen file; false (after telling the user why) keeps the dialog open.</summary>
		protected abstract bool Install(string sFile);

		private void btBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			// Message 5 must use the OpenFileDialog filter form: description and pattern pairs
			// separated by bars.
			dlg.Filter = clsAppGlobals.objUIText.GetText(objMsg, 5);
			dlg.FileName = txtFile.Text;
			if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
				txtFile.Text = dlg.FileName;
		}

		private void btInstall_Click(object sender, System.EventArgs e)
		{
			string sFile = txtFile.Text.Trim();
			// The path is trimmed before the check; a blank or missing path shows message 3 with
			// the path appended and keeps the dialog open.
			if (!File.Exists(sFile))
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 3) + sFile, this.Text);
				return;
			}
			if (!Install(sFile))
				return;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
