/*
 * Guards leaving a running kiosk application. The user types a code into a masked text box, and OK
 * compares it with the code that frmMain.objApp.ExitCode() returns. A match closes the box with
 * DialogResult.OK. A wrong code shows a message, clears the box and keeps the dialog open for
 * another try. Cancel, or Esc through CancelButton, closes it with DialogResult.Cancel. The form
 * is TopMost, so it stays above the kiosk window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
    /// <summary>
    /// Asked when a running kiosk application is to be closed: the kiosk can only be left with
    /// the application's exit code. OK with the right code returns DialogResult.OK; a wrong code
    /// is refused and the box stays; Cancel keeps the kiosk running.
    /// </summary>
    public class dlgAskKiskExit : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.TextBox txtCode;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Four slots are declared, and indexes 0 to 2 are given defaults below.
        /// </summary>
        private clsUIMessages objMsg = new clsUIMessages(4, 0, "System", 5765, "Kiosk exit");

        public dlgAskKiskExit()
        {
            InitializeComponent();
            objMsg.SetDefault(0, "Exit kiosk");
            objMsg.SetDefault(1, "Enter the exit code to close the application.");
            objMsg.SetDefault(2, "The exit code is not correct.");
            this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
            this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
            this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
            // The OK and Cancel captions come from the shared forms group, indexes 2 and 3, as in
            // the other dialogs.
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
            this.txtCode = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lblInfo
            //
            this.lblInfo.Location = new System.Drawing.Point(12, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(276, 32);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "Enter the exit code to close the application.";
            //
            // txtCode
            //
            this.txtCode.Location = new System.Drawing.Point(12, 48);
            this.txtCode.Name = "txtCode";
            this.txtCode.PasswordChar = '*';
            this.txtCode.Size = new System.Drawing.Size(276, 20);
            this.txtCode.TabIndex = 1;
            //
            // btOK
            //
            this.btOK.Location = new System.Drawing.Point(132, 80);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 2;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            //
            // btCancel
            //
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(213, 80);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 3;
            this.btCancel.Text = "Cancel";
            //
            // dlgAskKiskExit
            //
            this.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(300, 114);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.txtCode);
            this.Controls.Add(this.lblInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgAskKiskExit";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Exit kiosk";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion

        private void btOK_Click(object sender, EventArgs e)
        {
            string sExit = "";
            // ExitCode() is called only while an application object exists.
            if (frmMain.objApp != null)
            {
                sExit = frmMain.objApp.ExitCode();
            }
            // The comparison is exact and ordinal, so case and spaces must match.
            if (txtCode.Text == sExit)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                // The dialog title is reused as the message caption, and the text is index 2 of
                // the group.
                clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 2), this.Text);
                txtCode.Text = "";
                // Clearing and refocusing lets the user type again at once, because the box stays
                // open.
                txtCode.Focus();
            }
        }
    }
}
