/*
 * Shows a fixed dialog with three radio buttons for the kind of application to make: desktop,
 * kiosk or web site. The choice is copied into ret only when OK is pressed, and the dialog result
 * is then set to OK. The texts are read through clsUIMessages group 5763, and the OK caption comes
 * from the shared ep.objUIForms group.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
    /// <summary>
    /// Asked once for a new application file: the type of application to make (desktop, kiosk
    /// or web site). The choice is in ret; closing the box without OK leaves Desktop.
    /// </summary>
    public class dlgAppType : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.RadioButton rdoDesktop;
        private System.Windows.Forms.RadioButton rdoKiosk;
        private System.Windows.Forms.RadioButton rdoWebSite;
        private System.Windows.Forms.Button btOK;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The group holds five texts, indexes 0 to 4, and the constructor reads all of them.
        /// </summary>
        private clsUIMessages objMsg = new clsUIMessages(5, 0, "System", 5763, "Application type");

        public enumAppTypes ret = enumAppTypes.Desktop;

        public dlgAppType()
        {
            InitializeComponent();
            objMsg.SetDefault(0, "Application type");
            objMsg.SetDefault(1, "Choose the type of the new application:");
            objMsg.SetDefault(2, "Desktop application");
            objMsg.SetDefault(3, "Kiosk application (the desktop is locked while it runs)");
            objMsg.SetDefault(4, "Web site");
            // The defaults are given first, so every GetText call below reads an index that
            // already has a default.
            this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
            this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
            this.rdoDesktop.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
            this.rdoKiosk.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
            this.rdoWebSite.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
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
            this.lblInfo = new System.Windows.Forms.Label();
            this.rdoDesktop = new System.Windows.Forms.RadioButton();
            this.rdoKiosk = new System.Windows.Forms.RadioButton();
            this.rdoWebSite = new System.Windows.Forms.RadioButton();
            this.btOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // lblInfo
            //
            this.lblInfo.Location = new System.Drawing.Point(12, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(316, 20);
            this.lblInfo.TabIndex = 0;
            //
            // rdoDesktop
            //
            this.rdoDesktop.Checked = true;
            this.rdoDesktop.Location = new System.Drawing.Point(24, 40);
            this.rdoDesktop.Name = "rdoDesktop";
            this.rdoDesktop.Size = new System.Drawing.Size(304, 20);
            this.rdoDesktop.TabIndex = 1;
            this.rdoDesktop.TabStop = true;
            //
            // rdoKiosk
            //
            this.rdoKiosk.Location = new System.Drawing.Point(24, 66);
            this.rdoKiosk.Name = "rdoKiosk";
            this.rdoKiosk.Size = new System.Drawing.Size(304, 20);
            this.rdoKiosk.TabIndex = 2;
            //
            // rdoWebSite
            //
            this.rdoWebSite.Location = new System.Drawing.Point(24, 92);
            this.rdoWebSite.Name = "rdoWebSite";
            this.rdoWebSite.Size = new System.Drawing.Size(304, 20);
            this.rdoWebSite.TabIndex = 3;
            //
            // btOK
            //
            this.btOK.Location = new System.Drawing.Point(253, 124);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 4;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            //
            // dlgAppType
            //
            this.AcceptButton = this.btOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(340, 158);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.rdoWebSite);
            this.Controls.Add(this.rdoKiosk);
            this.Controls.Add(this.rdoDesktop);
            this.Controls.Add(this.lblInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgAppType";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Application type";
            this.ResumeLayout(false);
        }
        #endregion

        private void btOK_Click(object sender, EventArgs e)
        {
            // Kiosk is tested first, then web site, and anything else falls back to Desktop, which
            // is also the button checked at start.
            if (rdoKiosk.Checked)
                ret = enumAppTypes.Kiosk;
            else if (rdoWebSite.Checked)
                ret = enumAppTypes.WebSite;
            else
                ret = enumAppTypes.Desktop;
            // Closing the box another way leaves DialogResult unset, so callers can tell OK from a
            // dismissal.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
