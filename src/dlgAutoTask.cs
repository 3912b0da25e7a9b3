using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
    /// <summary>
    /// A small modal box that shows a message while a long task runs, e.g. loading the performer
    /// types of the assemblies beside the program. The task runs once the box is on screen; the
    /// box closes by itself when the task returns. An exception thrown by the task is kept in
    /// Error and reported to the shared runtime.
    /// </summary>
    public class dlgAutoTask : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.ComponentModel.Container components = null;

        private fpAutoTask fnTask = null;
        private object objParam = null;
        private bool bRet = false;
        private bool bStarted = false;
        private Exception excp = null;

        public dlgAutoTask()
        {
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
            this.lblMsg = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            //
            // lblMsg
            //
            this.lblMsg.Location = new System.Drawing.Point(12, 12);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(336, 40);
            this.lblMsg.TabIndex = 0;
            this.lblMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // progressBar1
            //
            this.progressBar1.Location = new System.Drawing.Point(12, 60);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(336, 16);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 1;
            //
            // dlgAutoTask
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(360, 90);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lblMsg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgAutoTask";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Please wait";
            this.Shown += new System.EventHandler(this.dlgAutoTask_Shown);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Exception thrown by the task, or null.
        /// </summary>
        public Exception Error
        {
            get { return excp; }
        }

        /// <summary>
        /// Shows sMsg, runs fn(param) and returns what the task returned (false when it threw).
        /// </summary>
        public bool Start(string sMsg, fpAutoTask fn, object param, Form owner)
        {
            fnTask = fn;
            objParam = param;
            lblMsg.Text = sMsg;
            bRet = false;
            excp = null;
            if (fnTask == null)
                return false;
            clsAppGlobals.ShowModule(this, owner);
            // A box that could not be shown has not run the task; it is run here instead.
            if (!bStarted)
            {
                runTask();
            }
            if (excp != null)
            {
                clsAppGlobals.NotifyException(this, excp);
            }
            return bRet;
        }

        private void dlgAutoTask_Shown(object sender, EventArgs e)
        {
            // The task starts after the box has painted.
            this.BeginInvoke(new MethodInvoker(runAndClose));
        }

        private void runAndClose()
        {
            runTask();
            this.DialogResult = bRet ? DialogResult.OK : DialogResult.Cancel;
            this.Close();
        }

        private void runTask()
        {
            if (bStarted)
                return;
            bStarted = true;
            this.Refresh();
            Application.DoEvents();
            this.Cursor = Cursors.WaitCursor;
            try
            {
                bRet = fnTask(objParam);
            }
            catch (Exception ex)
            {
                excp = ex;
                bRet = false;
            }
            this.Cursor = Cursors.Default;
        }
    }
}
