/*
 * Takes a log-in name and password and hands them to the login method of the main form's project.
 * The outcome goes back to the caller through bRet and objUser: Start resets both before it shows
 * the box and reads bRet after ShowModule returns. A refused attempt keeps the box open with the
 * password cleared, so the user can keep trying until OK succeeds or Cancel is pressed. The
 * constructor sets the fixed texts from objMsg defaults, and Start fills lbPurpose on each call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
    /// <summary>
    /// Log-on box of a secured application (sibling of frmNewLogin, which creates the first
    /// account). Start shows why the log-on is needed, takes the log-in name and password and
    /// checks them against the Account table through clsPrjDB.login. A wrong name or password is
    /// refused and the user may try again; OK with a valid account returns true with the user in
    /// objUser; Cancel returns false.
    /// </summary>
    public class frmLogin : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lbPurpose;
        private System.Windows.Forms.Label lbLogin;
        private System.Windows.Forms.TextBox txtLogin;
        private System.Windows.Forms.Label lbPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.ComponentModel.Container components = null;
        private clsUIMessages objMsg = new clsUIMessages(6, 0, "System", 5764, "Log on");

        public clsUser objUser = null;
        /// <summary>
        /// The result Start hands back; only a successful btOK_Click sets it to true.
        /// </summary>
        private bool bRet = false;

        public frmLogin()
        {
            InitializeComponent();
            objMsg.SetDefault(0, "Log on");
            objMsg.SetDefault(1, "Log in name");
            objMsg.SetDefault(2, "Password");
            objMsg.SetDefault(3, "Please enter log in name and password");
            objMsg.SetDefault(4, "The log in name or the password is not correct.");
            this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
            this.lbLogin.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
            this.lbPassword.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
            this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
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
            this.lbPurpose = new System.Windows.Forms.Label();
            this.lbLogin = new System.Windows.Forms.Label();
            this.txtLogin = new System.Windows.Forms.TextBox();
            this.lbPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lbPurpose
            //
            this.lbPurpose.Location = new System.Drawing.Point(12, 12);
            this.lbPurpose.Name = "lbPurpose";
            this.lbPurpose.Size = new System.Drawing.Size(296, 32);
            this.lbPurpose.TabIndex = 0;
            //
            // lbLogin
            //
            this.lbLogin.Location = new System.Drawing.Point(12, 54);
            this.lbLogin.Name = "lbLogin";
            this.lbLogin.Size = new System.Drawing.Size(90, 20);
            this.lbLogin.TabIndex = 1;
            this.lbLogin.Text = "Log in name";
            //
            // txtLogin
            //
            this.txtLogin.Location = new System.Drawing.Point(108, 52);
            this.txtLogin.Name = "txtLogin";
            this.txtLogin.Size = new System.Drawing.Size(200, 20);
            this.txtLogin.TabIndex = 2;
            //
            // lbPassword
            //
            this.lbPassword.Location = new System.Drawing.Point(12, 82);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Size = new System.Drawing.Size(90, 20);
            this.lbPassword.TabIndex = 3;
            this.lbPassword.Text = "Password";
            //
            // txtPassword
            //
            this.txtPassword.Location = new System.Drawing.Point(108, 80);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(200, 20);
            this.txtPassword.TabIndex = 4;
            //
            // btOK
            //
            this.btOK.Location = new System.Drawing.Point(152, 116);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 5;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            //
            // btCancel
            //
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(233, 116);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 6;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            //
            // frmLogin
            //
            this.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(320, 150);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lbPassword);
            this.Controls.Add(this.txtLogin);
            this.Controls.Add(this.lbLogin);
            this.Controls.Add(this.lbPurpose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLogin";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Log on";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Shows the box with sPurpose as its explanation. Returns true when a valid account was
        /// entered (objUser is then set).
        /// </summary>
        public bool Start(string sPurpose, Form owner)
        {
            // A null purpose shows as an empty label.
            lbPurpose.Text = (sPurpose == null) ? "" : sPurpose;
            objUser = null;
            bRet = false;
            clsAppGlobals.ShowModule(this, owner);
            return bRet;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // The name is checked after trimming, but the password is used as typed, both here and
            // when it is passed to login.
            if (txtLogin.Text.Trim().Length == 0 || txtPassword.Text.Length == 0)
            {
                clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 3), this.Text);
                return;
            }
            this.Cursor = Cursors.WaitCursor;
            clsUser u = null;
            try
            {
                // The wait cursor is reset in finally, so an exception from login propagates with
                // the cursor already restored.
                u = frmMain.objMainForm.objPrj.login(txtLogin.Text.Trim(), txtPassword.Text);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
            if (u == null)
            {
                clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 4), this.Text);
                // After a refusal, only the password is cleared and focused, and the name stays
                // for the next try.
                txtPassword.Text = "";
                txtPassword.Focus();
                return;
            }
            objUser = u;
            bRet = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // The Cancel button's DialogResult closes the box; this handler makes sure Start
            // returns false with no user.
            objUser = null;
            bRet = false;
        }
    }
}
