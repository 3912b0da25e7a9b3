using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using WindowsUtility;

namespace EP
{
    /// <summary>
    /// Command-line work done before the designer or the application starts. Main fills the
    /// flags from the arguments: "/C&lt;dir&gt;" sets RunInstall and InstallDir,
    /// "/U&lt;handle&gt;_&lt;exit code&gt;_&lt;Y|N&gt;_&lt;file&gt;" sets RunUpdate, UpdateCommand,
    /// UpdateHandle and IsKiosk. PreProcess then does the install or update work and tells Main
    /// whether the program goes on to start.
    /// </summary>
    public class EPStartup
    {
        /// <summary>
        /// Longest wait for the instance that started the update to close its window.
        /// </summary>
        private const int WAIT_SECONDS = 30;

        private bool bRunUpdate = false;
        private string sUpdateCommand = "";
        private int nUpdateHandle = 0;
        private bool bIsKiosk = false;
        private bool bRunInstall = false;
        private string sInstallDir = "";

        public EPStartup()
        {
        }

        #region flags
        public bool RunUpdate
        {
            get { return bRunUpdate; }
            set { bRunUpdate = value; }
        }
        public string UpdateCommand
        {
            get { return sUpdateCommand; }
            set { sUpdateCommand = (value == null) ? "" : value; }
        }
        /// <summary>
        /// Window handle of the instance that started the updater and is exiting.
        /// </summary>
        public int UpdateHandle
        {
            get { return nUpdateHandle; }
            set { nUpdateHandle = value; }
        }
        public bool IsKiosk
        {
            get { return bIsKiosk; }
            set { bIsKiosk = value; }
        }
        public bool RunInstall
        {
            get { return bRunInstall; }
            set { bRunInstall = value; }
        }
        public string InstallDir
        {
            get { return sInstallDir; }
            set { sInstallDir = (value == null) ? "" : value; }
        }
        #endregion

        /// <summary>
        /// Returns true when the program is to start (no flag, or an update run that has applied
        /// the received releases), false when it is to end here (an install run).
        /// </summary>
        public bool PreProcess()
        {
            if (bRunInstall)
            {
                return install();
            }
            if (bRunUpdate)
            {
                return update();
            }
            return true;
        }

        /// <summary>
        /// An install run records the folder the program is installed in as its base path and
        /// arranges for the release notes to show on the next start. Nothing else starts.
        /// </summary>
        private bool install()
        {
            string sDir = sInstallDir.Replace("\"", "").Trim();
            if (sDir.Length == 0)
            {
                sDir = Application.StartupPath;
            }
            try
            {
                WinUtilEP.SetBaseRegValue("Path", Path.GetFullPath(sDir));
            }
            catch (Exception err)
            {
                frmMain.logError(err.Message + "\r\n" + err.StackTrace, null);
            }
            try
            {
                EPControl.EPAppReg appReg = new EPControl.EPAppReg("Release");
                appReg.SetRegValue("HideNotes", false);
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// An update run is started by the updater after the running instance asked for the
        /// received releases to be applied and exited. It waits until that instance's window is
        /// gone, applies the releases (frmMain.applyDelta) while a progress box is shown, logs a
        /// failure, and then lets the application start again on the same file. A kiosk
        /// application keeps the desktop locked during the update.
        /// </summary>
        private bool update()
        {
            if (bIsKiosk)
            {
                WinUtil.Enterkiosk();
            }
            if (nUpdateHandle != 0)
            {
                DateTime tEnd = DateTime.Now.AddSeconds(WAIT_SECONDS);
                while (WinUtil.IsWindow(nUpdateHandle) != 0 && DateTime.Now < tEnd)
                {
                    Thread.Sleep(200);
                }
            }
            clsDeltaReturn ret = new clsDeltaReturn();
            dlgAutoTask dlg = new dlgAutoTask();
            bool bOK = dlg.Start("Applying the update...", new fpAutoTask(frmMain.applyDelta), ret, null);
            if (!bOK || (ret.sErr != null && ret.sErr.Length > 0))
            {
                string s = "Update failed: " + sUpdateCommand;
                if (ret.sErr != null && ret.sErr.Length > 0)
                {
                    s += "\r\n" + ret.sErr;
                }
                if (dlg.Error != null)
                {
                    s += "\r\n" + dlg.Error.Message + "\r\n" + dlg.Error.StackTrace;
                }
                frmMain.logError(s, null);
            }
            return true;
        }
    }
}
