using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WindowsUtility;

namespace EP
{
    /// <summary>
    /// The form that Main hands to Application.Run. It is never seen (1×1, off the task bar, out
    /// of the screen); it owns the message loop of the program. Start shows the splash picture,
    /// creates the main window (frmMain.objMainForm) with the machine information object
    /// (frmMain.objWin) and the splash (objSplash), and starts it the way frmMain.ReStart does:
    /// StartEPApp, SetDesignMode, FirstShow. The loop ends when the main window is gone (closed
    /// and disposed; frmMain's OnClosed raises no Closed event), unless a new main window has
    /// taken its place by then (as dlgDistFull does).
    /// </summary>
    public class EPApp : System.Windows.Forms.Form
    {
        private System.ComponentModel.Container components = null;
        private string sSplashImage = "";
        private frmSplash objSplash = null;
        private frmMain objWatched = null;

        public EPApp(string sSplashImage)
        {
            InitializeComponent();
            this.sSplashImage = (sSplashImage == null) ? "" : sSplashImage;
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
            //
            // EPApp
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(1, 1);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EPApp";
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Location = new System.Drawing.Point(-2000, -2000);
            this.Text = "";
        }
        #endregion

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// Brings up the main window. Returns false when no application was opened (the user
        /// cancelled every prompt, or opening failed); Main then ends without a message loop.
        /// </summary>
        public bool Start()
        {
            if (frmMain.objWin == null)
            {
                frmMain.objWin = new WinUtil();
            }
            if (sSplashImage.Length > 0 && File.Exists(sSplashImage))
            {
                objSplash = new frmSplash(sSplashImage);
                objSplash.Show();
                objSplash.Refresh();
            }
            frmMain main = new frmMain();
            frmMain.objMainForm = main;
            main.objSplash = objSplash;
            bool bOK = false;
            try
            {
                if (main.StartEPApp(false))
                {
                    main.SetDesignMode(true);
                    main.FirstShow();
                    bOK = true;
                }
            }
            finally
            {
                if (objSplash != null && !objSplash.IsDisposed && !objSplash.bClosing)
                {
                    if (bOK)
                    {
                        objSplash.CloseLater();
                    }
                    else
                    {
                        objSplash.Close();
                    }
                }
            }
            if (!bOK)
            {
                if (!main.IsDisposed)
                {
                    main.Dispose();
                }
                if (frmMain.objMainForm == main)
                {
                    frmMain.objMainForm = null;
                }
                return false;
            }
            watch(main);
            return true;
        }

        private void watch(frmMain main)
        {
            objWatched = main;
            main.FormClosed += new FormClosedEventHandler(main_FormClosed);
            main.Disposed += new EventHandler(main_Closed);
        }

        /// <summary>
        /// The program ends with the main window. The check runs once the close has finished, so a
        /// main window created during the close (dlgDistFull) is found and watched instead.
        /// </summary>
        private void main_FormClosed(object sender, FormClosedEventArgs e)
        {
            main_Closed(sender, e);
        }

        private void main_Closed(object sender, EventArgs e)
        {
            if (objWatched == null || sender != (object)objWatched)
                return;
            objWatched.FormClosed -= new FormClosedEventHandler(main_FormClosed);
            objWatched.Disposed -= new EventHandler(main_Closed);
            objWatched = null;
            if (!this.IsDisposed && this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(checkMainForm));
            }
            else
            {
                checkMainForm();
            }
        }

        private void checkMainForm()
        {
            frmMain main = frmMain.objMainForm;
            if (main != null && !main.IsDisposed && !main.IsClosing)
            {
                watch(main);
                return;
            }
            this.Close();
        }
    }
}
