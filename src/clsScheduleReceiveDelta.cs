/*
 * Keeps the receiver's settings in step with the registry. The constructor calls LoadData once to
 * fill every field from the key, and each property setter writes only its own value or values back
 * at once through a fresh clsAppReg from openKey. The FTP, POP and Schedule getters return the
 * live parameter objects, so changing one of their members, such as FTP.Host, is not stored until
 * the object is assigned to the property again. Passwords go through encrypt when stored and
 * decrypt in LoadData, both with the same fixed key, and empty passwords skip the cipher both
 * ways. Instances never share state: each holds what the registry had when it was built, plus its
 * own writes.
 */
using System;
using System.Text;
using WindowsUtility;

namespace EP
{
    /// <summary>
    /// The stored schedule for receiving delta releases of the running application: release
    /// name, work folder, delivery method (LAN folder, FTP or e-mail) with its parameters, the
    /// timing, the date of the last release applied and the last command version run. A new
    /// instance reads the stored values; assigning a property stores that value at once, so a
    /// caller may set a single property on a fresh instance. The values live in the registry key
    /// of the application (clsAppReg) under "DeltaReceiver"; passwords are stored encrypted.
    /// </summary>
    public class clsScheduleReceiveDelta
    {
        /// <summary>
        /// These are the registry value names under KEY_NAME. LoadData and the setters must use the
        /// same constant, since a renamed value reads back as never stored.
        /// </summary>
        private const string KEY_NAME = "DeltaReceiver";
        private const string VAL_ReleaseName = "ReleaseName";
        private const string VAL_WorkFolder = "WorkFolder";
        private const string VAL_DistMethod = "DistMethod";
        private const string VAL_LANFolder = "LANFolder";
        private const string VAL_FTPHost = "FTPHost";
        private const string VAL_FTPUser = "FTPUser";
        private const string VAL_FTPPass = "FTPPass";
        private const string VAL_FTPTimeout = "FTPTimeout";
        private const string VAL_POP = "POP";
        private const string VAL_POPAccount = "POPAccount";
        private const string VAL_POPPass = "POPPass";
        private const string VAL_POPTimeout = "POPTimeout";
        private const string VAL_Schedule = "Schedule";
        private const string VAL_Hour = "Hour";
        private const string VAL_Minute = "Minute";
        private const string VAL_Start = "Start";
        private const string VAL_LastRelease = "LastRelease";
        private const string VAL_LastCommandVer = "LastCommandVer";
        /// <summary>
        /// The same key the delta release side uses for the transfer passwords.
        /// </summary>
        private const string KEY_Encrypt = "<ftp-password-key>";

        private string sReleaseName = "";
        private string sWorkFolder = "";
        private enmDistMethod nDistMethod = enmDistMethod.NONE;
        private string sLANFolder = "";
        /// <summary>
        /// Created here so LoadData can assign its members directly; the timeout member keeps
        /// whatever its constructor gave it when no positive timeout is stored.
        /// </summary>
        private EPControl.clsFTPParams objFTP = new EPControl.clsFTPParams();
        private EPControl.clsPOPParams objPOP = new EPControl.clsPOPParams();
        private EPControl.clsScheduleParams objSchedule = new EPControl.clsScheduleParams();
        private DateTime dtLastRelease = DateTime.MinValue;
        private int nLastCommandVer = 0;

        /// <summary>
        /// Every instance reads the registry in full, so a fresh one reflects values stored by any
        /// earlier instance's setters.
        /// </summary>
        public clsScheduleReceiveDelta()
        {
            LoadData();
        }

        #region properties
        public string ReleaseName
        {
            get { return sReleaseName; }
            set
            {
                // Null becomes an empty string, so the getter never returns null and the registry
                // never receives one.
                sReleaseName = (value == null) ? "" : value;
                openKey().SetRegValue(VAL_ReleaseName, sReleaseName);
            }
        }

        public string WorkFolder
        {
            get { return sWorkFolder; }
            set
            {
                sWorkFolder = (value == null) ? "" : value;
                openKey().SetRegValue(VAL_WorkFolder, sWorkFolder);
            }
        }

        public enmDistMethod DistMethod
        {
            get { return nDistMethod; }
            set
            {
                nDistMethod = value;
                // Stored as its int value; LoadData casts it back without checking that it names a
                // defined member of enmDistMethod.
                openKey().SetRegValue(VAL_DistMethod, (int)nDistMethod);
            }
        }

        public string LANFolder
        {
            get { return sLANFolder; }
            set
            {
                sLANFolder = (value == null) ? "" : value;
                openKey().SetRegValue(VAL_LANFolder, sLANFolder);
            }
        }

        public EPControl.clsFTPParams FTP
        {
            get { return objFTP; }
            set
            {
                // A null assignment is ignored: the previous object and the stored values stay as
                // they were.
                if (value == null)
                    return;
                // The caller's object itself is kept, not a copy, so its later edits show through
                // the getter but reach the registry only on the next assignment.
                objFTP = value;
                clsAppReg reg = openKey();
                reg.SetRegValue(VAL_FTPHost, toText(objFTP.Host));
                reg.SetRegValue(VAL_FTPUser, toText(objFTP.User));
                // Only the encrypted text is written; a null or empty password is stored as an
                // empty string.
                reg.SetRegValue(VAL_FTPPass, encrypt(objFTP.Pass));
                reg.SetRegValue(VAL_FTPTimeout, (int)objFTP.Timeout);
            }
        }

        public EPControl.clsPOPParams POP
        {
            get { return objPOP; }
            set
            {
                if (value == null)
                    return;
                objPOP = value;
                clsAppReg reg = openKey();
                reg.SetRegValue(VAL_POP, toText(objPOP.POP));
                reg.SetRegValue(VAL_POPAccount, toText(objPOP.Account));
                reg.SetRegValue(VAL_POPPass, encrypt(objPOP.Pass));
                reg.SetRegValue(VAL_POPTimeout, (int)objPOP.Timeout);
            }
        }

        public EPControl.clsScheduleParams Schedule
        {
            get { return objSchedule; }
            set
            {
                if (value == null)
                    return;
                objSchedule = value;
                clsAppReg reg = openKey();
                // Stored as ints; LoadData clamps hour and minute back into 0-23 and 0-59.
                reg.SetRegValue(VAL_Schedule, (int)objSchedule.nSchedule);
                reg.SetRegValue(VAL_Hour, (int)objSchedule.byHour);
                reg.SetRegValue(VAL_Minute, (int)objSchedule.byMinute);
                reg.SetRegValue(VAL_Start, objSchedule.bStart);
            }
        }

        /// <summary>
        /// Date of the newest release applied; DateTime.MinValue when none has been applied.
        /// </summary>
        public DateTime LastRelease
        {
            get { return dtLastRelease; }
            set
            {
                dtLastRelease = value;
                // Stored as the tick count in decimal text, for example 630822816000000000 for
                // midnight on 1 January 2000 and 0 for DateTime.MinValue; the DateTimeKind is not
                // stored, so the value reloads as Unspecified.
                openKey().SetRegValue(VAL_LastRelease, dtLastRelease.Ticks.ToString());
            }
        }

        public int LastCommandVer
        {
            get { return nLastCommandVer; }
            set
            {
                nLastCommandVer = value;
                openKey().SetRegValue(VAL_LastCommandVer, nLastCommandVer);
            }
        }
        #endregion

        #region storage
        /// <summary>
        /// Builds a new clsAppReg for the key on every call; nothing is cached between reads and
        /// writes.
        /// </summary>
        private static clsAppReg openKey()
        {
            return new clsAppReg(KEY_NAME);
        }

        private static string toText(string s)
        {
            return (s == null) ? "" : s;
        }

        private static string encrypt(string s)
        {
            // Empty input skips the cipher, so an unset password round-trips as empty instead of
            // as cipher text.
            if (s == null || s.Length == 0)
                return "";
            StringBuilder sb = new StringBuilder(60);
            WinUtil.EncryptString(KEY_Encrypt, s, sb);
            return sb.ToString();
        }

        private static string decrypt(string s)
        {
            // Mirrors encrypt: an empty stored value gives an empty password without calling
            // DecryptString.
            if (s == null || s.Length == 0)
                return "";
            StringBuilder sb = new StringBuilder(60);
            WinUtil.DecryptString(KEY_Encrypt, s, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Reads every stored value. A value never stored reads as empty or zero, which leaves the
        /// method NONE, so the receiver reports its parameters as not set.
        /// </summary>
        private void LoadData()
        {
            clsAppReg reg = openKey();
            sReleaseName = toText(reg.GetRegValueString(VAL_ReleaseName));
            sWorkFolder = toText(reg.GetRegValueString(VAL_WorkFolder));
            // The enum cast does not validate, so a stored number outside enmDistMethod loads
            // unchanged.
            nDistMethod = (enmDistMethod)reg.GetRegValueInt(VAL_DistMethod);
            sLANFolder = toText(reg.GetRegValueString(VAL_LANFolder));

            objFTP.Host = toText(reg.GetRegValueString(VAL_FTPHost));
            objFTP.User = toText(reg.GetRegValueString(VAL_FTPUser));
            objFTP.Pass = decrypt(reg.GetRegValueString(VAL_FTPPass));
            // Only a positive stored timeout replaces the default; a missing value reads as 0 and
            // leaves the default alone.
            int n = reg.GetRegValueInt(VAL_FTPTimeout);
            if (n > 0)
                objFTP.Timeout = n;

            objPOP.POP = toText(reg.GetRegValueString(VAL_POP));
            objPOP.Account = toText(reg.GetRegValueString(VAL_POPAccount));
            objPOP.Pass = decrypt(reg.GetRegValueString(VAL_POPPass));
            n = reg.GetRegValueInt(VAL_POPTimeout);
            if (n > 0)
                objPOP.Timeout = n;

            objSchedule.nSchedule = (EPControl.enumSchedule)reg.GetRegValueInt(VAL_Schedule);
            // Clamped before the byte cast so out-of-range values cannot wrap: a stored 300
            // becomes 23 instead of 44, and -3 becomes 0.
            objSchedule.byHour = (byte)Math.Min(23, Math.Max(0, reg.GetRegValueInt(VAL_Hour)));
            objSchedule.byMinute = (byte)Math.Min(59, Math.Max(0, reg.GetRegValueInt(VAL_Minute)));
            objSchedule.bStart = reg.GetRegValueBool(VAL_Start);

            // Reset first so that a missing, unparsable or out-of-range value leaves MinValue,
            // meaning no release applied.
            dtLastRelease = DateTime.MinValue;
            string s = reg.GetRegValueString(VAL_LastRelease);
            long ticks;
            // The range test keeps new DateTime(ticks) from throwing ArgumentOutOfRangeException;
            // since MinValue.Ticks is 0, a negative count such as -5 is rejected.
            if (s != null && long.TryParse(s, out ticks) && ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks)
                dtLastRelease = new DateTime(ticks);
            // Reads 0 when never stored.
            nLastCommandVer = reg.GetRegValueInt(VAL_LastCommandVer);
        }
        #endregion
    }
}
