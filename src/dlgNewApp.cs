/*
 * Lets the user pick the application file to work on, and returns its path only after the path has
 * been checked. The constructor fills in the captions and proposes a path, which is either
 * frmMain.sPrjFile or Application1.ezp in the user's documents folder. Browse only rewrites the
 * text box, using a save-file dialog that starts from what was typed. OK cleans up the typed text,
 * makes it a full path, adds the extension and checks the folder. It keeps the dialog open on any
 * problem, so sRet is assigned only on a successful OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
    /// <summary>
    /// Asks for the application file to work on when none was given or picked from the recent
    /// list: a new file name (made from the application template) or an existing application
    /// file. OK returns the full path in sRet, with the extension ".ezp" added when none was
    /// typed; the folder must exist.
    /// </summary>
    public class dlgNewApp : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.TextBox txtFile;
        private System.Windows.Forms.Button btBrowse;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Holds six texts with indexes 0 to 5, whose defaults the constructor sets; they are read
        /// back with GetText(objMsg, index).
        /// </summary>
        private clsUIMessages objMsg = new clsUIMessages(6, 0, "System", 5762, "New application");

        /// <summary>
        /// Written only by btOK_Click, after the path has been made absolute and its folder found
        /// to exist; Cancel leaves the initial value.
        /// </summary>
        public string sRet = "";

        public dlgNewApp()
        {
            InitializeComponent();
            objMsg.SetDefault(0, "Application file");
            objMsg.SetDefault(1, "Type the name of a new application file, or browse for an existing one:");
            objMsg.SetDefault(2, "Browse...");
            objMsg.SetDefault(3, "Please enter a file name.");
            objMsg.SetDefault(4, "The folder does not exist: ");
            // Index 5 is in the SaveFileDialog filter format (caption|pattern pairs) and is used
            // by btBrowse_Click.
            objMsg.SetDefault(5, "Application files (*.ezp)|*.ezp|All files (*.*)|*.*");
            this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
            this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
            this.btBrowse.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
            // The OK and Cancel captions come from the shared ep.objUIForms texts 2 and 3, as in
            // the other dialogs here.
            this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
            this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
            // The file named on the command line (or beside a renamed program) is offered first.
            if (frmMain.sPrjFile != null && frmMain.sPrjFile.Length > 0)
                this.txtFile.Text = frmMain.sPrjFile;
            else
                this.txtFile.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Application1.ezp");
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
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lblInfo
            //
            this.lblInfo.Location = new System.Drawing.Point(12, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(416, 20);
            this.lblInfo.TabIndex = 0;
            //
            // txtFile
            //
            this.txtFile.Location = new System.Drawing.Point(12, 40);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new System.Drawing.Size(330, 20);
            this.txtFile.TabIndex = 1;
            //
            // btBrowse
            //
            this.btBrowse.Location = new System.Drawing.Point(348, 38);
            this.btBrowse.Name = "btBrowse";
            this.btBrowse.Size = new System.Drawing.Size(80, 23);
            this.btBrowse.TabIndex = 2;
            this.btBrowse.Text = "Browse...";
            this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
            //
            // btOK
            //
            this.btOK.Location = new System.Drawing.Point(272, 76);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 3;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            //
            // btCancel
            //
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(353, 76);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 4;
            this.btCancel.Text = "Cancel";
            //
            // dlgNewApp
            //
            this.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(440, 110);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btBrowse);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.lblInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgNewApp";
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Application file";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// CheckFileExists false allows a new name, and CheckPathExists makes the folder mandatory.
        /// AddExtension with DefaultExt gives "Demo" the name "Demo.ezp".
        /// </summary>
        private void btBrowse_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = this.Text;
            dlg.Filter = clsAppGlobals.objUIText.GetText(objMsg, 5);
            dlg.DefaultExt = "ezp";
            dlg.AddExtension = true;
            dlg.CheckFileExists = false;
            dlg.CheckPathExists = true;
            // An existing file is opened, not overwritten, so no overwrite prompt.
            dlg.OverwritePrompt = false;
            // The Path calls throw on a path with invalid characters; the empty catch then opens
            // the dialog without a start folder or name.
            try
            {
                string s = txtFile.Text.Trim();
                if (s.Length > 0)
                {
                    // Example: "C:\Apps\Demo.ezp" starts in C:\Apps with Demo.ezp filled in, while
                    // a bare "Demo" has no directory part, so only the name is filled in.
                    string dir = Path.GetDirectoryName(s);
                    if (dir != null && dir.Length > 0 && Directory.Exists(dir))
                        dlg.InitialDirectory = dir;
                    dlg.FileName = Path.GetFileName(s);
                }
            }
            catch
            {
            }
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // Only the text box changes here; the choice still goes through the checks in
                // btOK_Click.
                txtFile.Text = dlg.FileName;
            }
            dlg.Dispose();
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Quotes are removed so that a pasted path such as "C:\My Apps\Demo" works.
            string s = txtFile.Text.Trim().Replace("\"", "");
            if (s.Length == 0)
            {
                clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 3), this.Text);
                return;
            }
            try
            {
                // A relative name is resolved against the current directory, so "Demo" becomes
                // <current directory>\Demo and then Demo.ezp.
                s = Path.GetFullPath(s);
                // Any typed extension is kept: "Demo.txt" stays as it is, and only a name without
                // an extension gets ".ezp".
                if (Path.GetExtension(s).Length == 0)
                    s += ".ezp";
                string dir = Path.GetDirectoryName(s);
                // A missing folder is reported with its path, and the dialog stays open for
                // correction.
                if (!Directory.Exists(dir))
                {
                    clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 4) + dir, this.Text);
                    return;
                }
            }
            catch (Exception ex)
            {
                // GetFullPath throws for invalid or overlong paths; its message is shown and the
                // dialog stays open.
                clsAppGlobals.MsgBox(this, ex.Message, this.Text);
                return;
            }
            sRet = s;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
