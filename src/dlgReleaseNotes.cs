/*
 * Only the static ShowReleaseNotes shows this dialog; the constructor just sets the captions. The
 * method checks the stored choice and the notes file before creating the form, fills in the text,
 * and shows the form. It reads the check box once the form has been shown, then disposes of it.
 * The stored value is only ever set to true here.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
    /// <summary>
    /// Shows the release notes of the program (ReleaseNotes.txt beside the program) at start-up
    /// until the user ticks "Do not show again". The choice is the registry value HideNotes of
    /// the "Release" key, which registration (/R) and an install run set back to false so the
    /// notes of a new release are shown once more.
    /// </summary>
    public class dlgReleaseNotes : System.Windows.Forms.Form
    {
        /// <summary>
        /// The file is looked for in Application.StartupPath.
        /// </summary>
        public const string NOTES_FILE = "ReleaseNotes.txt";
        private const string KEY_NAME = "Release";
        private const string VAL_HideNotes = "HideNotes";

        private System.Windows.Forms.TextBox txtNotes;
        private System.Windows.Forms.CheckBox chkHide;
        private System.Windows.Forms.Button btOK;
        private System.ComponentModel.Container components = null;
        private clsUIMessages objMsg = new clsUIMessages(2, 0, "System", 5766, "Release notes");

        public dlgReleaseNotes()
        {
            InitializeComponent();
            objMsg.SetDefault(0, "Release notes");
            objMsg.SetDefault(1, "Do not show again");
            this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
            this.chkHide.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
            this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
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
            this.txtNotes = new System.Windows.Forms.TextBox();
            this.chkHide = new System.Windows.Forms.CheckBox();
            this.btOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // txtNotes
            //
            this.txtNotes.Location = new System.Drawing.Point(12, 12);
            this.txtNotes.Multiline = true;
            this.txtNotes.Name = "txtNotes";
            this.txtNotes.ReadOnly = true;
            this.txtNotes.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtNotes.Size = new System.Drawing.Size(496, 300);
            this.txtNotes.TabIndex = 0;
            this.txtNotes.WordWrap = true;
            //
            // chkHide
            //
            this.chkHide.Location = new System.Drawing.Point(12, 322);
            this.chkHide.Name = "chkHide";
            this.chkHide.Size = new System.Drawing.Size(300, 20);
            this.chkHide.TabIndex = 1;
            this.chkHide.Text = "Do not show again";
            //
            // btOK
            //
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(433, 320);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 2;
            this.btOK.Text = "OK";
            //
            // dlgReleaseNotes
            //
            this.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btOK;
            this.ClientSize = new System.Drawing.Size(520, 354);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.chkHide);
            this.Controls.Add(this.txtNotes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgReleaseNotes";
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Release notes";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Shows the notes unless they are switched off or there are none. Errors are ignored: the
        /// notes never stop the program from starting.
        /// </summary>
        public static void ShowReleaseNotes()
        {
            try
            {
                EPAppReg appReg = new EPAppReg(KEY_NAME);
                if (appReg.GetRegValueBool(VAL_HideNotes))
                    return;
                string sFile = Path.Combine(Application.StartupPath, NOTES_FILE);
                // A missing file, or one that is empty or contains only white space, means no
                // dialog is shown.
                if (!File.Exists(sFile))
                    return;
                string sText = File.ReadAllText(sFile);
                if (sText.Trim().Length == 0)
                    return;
                dlgReleaseNotes dlg = new dlgReleaseNotes();
                // A multiline TextBox breaks lines only at CRLF. Example: "a\nb\r\nc" first
                // becomes "a\nb\nc" and then "a\r\nb\r\nc". Doing the first step first stops an
                // existing CRLF from becoming "\r\r\n".
                dlg.txtNotes.Text = sText.Replace("\r\n", "\n").Replace("\n", "\r\n");
                // Puts the caret at the start with nothing selected.
                dlg.txtNotes.SelectionStart = 0;
                dlg.txtNotes.SelectionLength = 0;
                clsAppGlobals.ShowModule(dlg, null);
                // The check box is read after ShowModule returns. Leaving it unticked writes
                // nothing, so the stored value is left as it was.
                if (dlg.chkHide.Checked)
                {
                    appReg.SetRegValue(VAL_HideNotes, true);
                }
                dlg.Dispose();
            }
            catch
            {
            }
        }
    }
}
