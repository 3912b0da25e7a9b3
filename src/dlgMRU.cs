/*
 * Shows the recently used application files that still exist and reports the user's pick to the
 * caller. GetMRU fills and shows the list, and each button handler sets sRet and bContinue before
 * the form closes, so the caller must read bContinue after GetMRU returns. Both fields are reset
 * at the start of every GetMRU call, so one instance can be shown more than once. An empty return
 * with bContinue true means "go on another way"; with bContinue false it means "stop".
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
    /// <summary>
    /// Offers the recently used application files (the list clsMRU keeps in the registry) when
    /// the program starts without a file. GetMRU returns the file picked, or an empty string;
    /// then bContinue tells whether the user wants to go on to a new or other file (true) or to
    /// stop (false). Files that no longer exist are not offered; with none left the list is not
    /// shown and the caller goes on to the file dialog.
    /// </summary>
    public class dlgMRU : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.ListBox lstFiles;
        private System.Windows.Forms.Button btOpen;
        private System.Windows.Forms.Button btOther;
        private System.Windows.Forms.Button btCancel;
        private System.ComponentModel.Container components = null;
        private clsUIMessages objMsg = new clsUIMessages(5, 0, "System", 5761, "Recent applications");

        /// <summary>
        /// False when the user cancelled: no file is to be opened at all.
        /// </summary>
        public bool bContinue = true;
        /// <summary>
        /// The path GetMRU returns; only btOpen_Click puts a path here, every other way out leaves
        /// it empty.
        /// </summary>
        private string sRet = "";

        public dlgMRU()
        {
            InitializeComponent();
            objMsg.SetDefault(0, "Recent applications");
            objMsg.SetDefault(1, "Open a recently used application:");
            objMsg.SetDefault(2, "Open");
            objMsg.SetDefault(3, "New / other...");
            this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
            this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
            this.btOpen.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
            this.btOther.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
            this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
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
            this.lstFiles = new System.Windows.Forms.ListBox();
            this.btOpen = new System.Windows.Forms.Button();
            this.btOther = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lblInfo
            //
            this.lblInfo.Location = new System.Drawing.Point(12, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(456, 20);
            this.lblInfo.TabIndex = 0;
            //
            // lstFiles
            //
            this.lstFiles.HorizontalScrollbar = true;
            this.lstFiles.Location = new System.Drawing.Point(12, 36);
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.Size = new System.Drawing.Size(456, 160);
            this.lstFiles.TabIndex = 1;
            this.lstFiles.DoubleClick += new System.EventHandler(this.btOpen_Click);
            //
            // btOpen
            //
            this.btOpen.Location = new System.Drawing.Point(206, 208);
            this.btOpen.Name = "btOpen";
            this.btOpen.Size = new System.Drawing.Size(80, 23);
            this.btOpen.TabIndex = 2;
            this.btOpen.Text = "Open";
            this.btOpen.Click += new System.EventHandler(this.btOpen_Click);
            //
            // btOther
            //
            this.btOther.Location = new System.Drawing.Point(292, 208);
            this.btOther.Name = "btOther";
            this.btOther.Size = new System.Drawing.Size(95, 23);
            this.btOther.TabIndex = 3;
            this.btOther.Text = "New / other...";
            this.btOther.Click += new System.EventHandler(this.btOther_Click);
            //
            // btCancel
            //
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(393, 208);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 4;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            //
            // dlgMRU
            //
            this.AcceptButton = this.btOpen;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(480, 242);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOther);
            this.Controls.Add(this.btOpen);
            this.Controls.Add(this.lstFiles);
            this.Controls.Add(this.lblInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgMRU";
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Recent applications";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// sFiles are the stored paths, newest first, and sNames the registry value names they are
        /// stored under (same order). Returns the chosen path or "".
        /// </summary>
        public string GetMRU(string[] sFiles, string[] sNames, Form owner)
        {
            // Both results are reset first, so a value from an earlier showing can never leak into
            // this one.
            sRet = "";
            bContinue = true;
            lstFiles.Items.Clear();
            if (sFiles != null)
            {
                for (int i = 0; i < sFiles.Length; i++)
                {
                    string s = sFiles[i];
                    // Null or empty entries are skipped, so a sparse array such as { "", "a.ep",
                    // null } offers only "a.ep".
                    if (s == null || s.Length == 0)
                        continue;
                    bool bExists = false;
                    try
                    {
                        // Any exception from the existence check counts as "missing", so that path
                        // is not offered.
                        bExists = File.Exists(s);
                    }
                    catch
                    {
                    }
                    // Duplicates are dropped by plain string equality, keeping the first (newest)
                    // one; "C:\A.ep" and "c:\a.ep" would both be listed.
                    if (bExists && !lstFiles.Items.Contains(s))
                    {
                        lstFiles.Items.Add(s);
                    }
                }
            }
            // With nothing to offer the dialog is never shown; bContinue stays true, so the caller
            // goes on to open a file another way.
            if (lstFiles.Items.Count == 0)
            {
                return "";
            }
            // The newest file is preselected, so Open, Enter (AcceptButton) or a double-click
            // works without first clicking an entry.
            lstFiles.SelectedIndex = 0;
            // This blocks until a button handler closes the form; sRet is read only after that.
            clsAppGlobals.ShowModule(this, owner);
            return sRet;
        }

        private void btOpen_Click(object sender, EventArgs e)
        {
            // Guards against Open with nothing selected, which then does nothing and keeps the
            // dialog open.
            if (lstFiles.SelectedIndex < 0)
                return;
            sRet = (string)lstFiles.SelectedItem;
            bContinue = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btOther_Click(object sender, EventArgs e)
        {
            sRet = "";
            bContinue = true;
            // Any DialogResult other than None closes a modal form; Ignore marks "new / other"
            // apart from OK and Cancel.
            this.DialogResult = DialogResult.Ignore;
            this.Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            sRet = "";
            // No Close call is needed: the button's designer DialogResult of Cancel closes the
            // form, and Escape reaches this handler through CancelButton.
            bContinue = false;
        }
    }
}
