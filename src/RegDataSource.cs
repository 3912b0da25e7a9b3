/*
 * Stores an EPConnectionString in a registry key named "DataSource" plus its ConnectionID and
 * loads it back. SaveConnectionString rewrites the key from scratch. It writes top-level values
 * for the name, server type, flags, the default string and its encrypted passwords, plus one
 * "ID{n}" subkey per string from GetStrings. GetConnectionString reads the same layout into the
 * connection and leaves it untouched when the key is absent. RegDataSourceBackup keeps a second
 * copy under the same name with "Backup" appended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using WindowsUtility;
using EPControl;
using System.Data;
using Microsoft.Win32;

namespace EP
{
    /// <summary>
    /// for application data sources
    /// </summary>
    public class RegDataSource : clsAppReg
    {
        // sub key item names
        public const string VAL_Name = "Name";
        public const string VAL_Type = "Type";
        public const string VAL_String = "String";
        public const string VAL_UserPass = "UserPass";
        public const string VAL_DbPass = "DbPass";
        public const string VAL_AllowTop = "AllowTop";
        public const string VAL_AllowNameSep = "AllowNameSep";

        /// <summary>
        /// Passed as the key argument to every EncryptString and DecryptString call in this class.
        /// </summary>
        private const string KEY_Encrypt = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// The connection this class writes from and reads into. Its ConnectionID also forms the
        /// key name, so ID 3 maps to "DataSource3".
        /// </summary>
        protected EPConnectionString cnn;

        public RegDataSource(EPConnectionString cn)
            : base("DataSource" + cn.ConnectionID.ToString())
        {
            cnn = cn;
        }

        public bool HasConnectionString
        {
            get
            {
                // Only a non-empty stored Name counts, so a key that holds other values but no
                // name reads as having no connection string.
                string s = GetRegValueString(VAL_Name);
                if (s != null && s.Length > 0)
                    return true;
                return false;
            }
        }

        public void SaveConnectionString()
        {
            // Deleting the whole key first removes "ID" subkeys for strings the connection no
            // longer holds. Otherwise GetConnectionString would load them back.
            DeleteKey();
            SetRegValue(VAL_Name, cnn.Name);
            int tp = cnn.ServerType;
            SetRegValue(VAL_Type, tp);
            SetRegValue(VAL_AllowTop, cnn.AllowTop);
            // The delimiter enum is stored as its integer value and cast back on load.
            SetRegValue(VAL_AllowNameSep, (int)cnn.Delimeter);
            // The default string (ID 0) and its passwords are the key's own values, where
            // GetConnectionString reads them.
            SetRegValue(VAL_String, cnn.GetString());
            StringBuilder sb0 = new StringBuilder(60);
            WindowsUtility.WinUtil.EncryptString(KEY_Encrypt, cnn.GetUserPass(), sb0);
            SetRegValue(VAL_UserPass, sb0.ToString());
            sb0 = new StringBuilder(60);
            WindowsUtility.WinUtil.EncryptString(KEY_Encrypt, cnn.GetDBPass(), sb0);
            SetRegValue(VAL_DbPass, sb0.ToString());
            string skName = "ID";
            string str;
            RegistryKey srk;
            System.Collections.IEnumerator enu = cnn.GetStrings();
            DictionaryEntry ne;
            // Each dictionary key must be a boxed int, because it is both appended to "ID" for the
            // subkey name and unboxed for the password lookups. For example, key 2 writes subkey
            // "ID2".
            while (enu.MoveNext())
            {
                ne = (DictionaryEntry)enu.Current;
                srk = GetSubKey(skName + ne.Key.ToString(), true);
                // A subkey that cannot be opened is skipped without error, so that string is left
                // out of the saved data.
                if (srk != null)
                {
                    int i = (int)ne.Key;
                    srk.SetValue(VAL_String, ne.Value);
                    str = cnn.GetDBPass(i);
                    StringBuilder sb = new StringBuilder(60);
                    WindowsUtility.WinUtil.EncryptString(KEY_Encrypt, str, sb);
                    str = sb.ToString();
                    srk.SetValue(VAL_DbPass, str);
                    str = cnn.GetUserPass(i);
                    sb = new StringBuilder(60);
                    WindowsUtility.WinUtil.EncryptString(KEY_Encrypt, str, sb);
                    str = sb.ToString();
                    srk.SetValue(VAL_UserPass, str);
                    srk.Close();
                }
            }
        }

        public void GetConnectionString()
        {
            // check if has key
            if (!HasKey())
                return;
            // get data
            // connection name and DB type
            cnn.Name = GetRegValueString(VAL_Name);
            // The stored type is narrowed to a byte on load.
            cnn.ServerType = (byte)GetRegValueInt(VAL_Type);
            cnn.SetString(0, GetRegValueString(VAL_String));
            cnn.AllowTop = GetRegValueBool(VAL_AllowTop);
            cnn.Delimeter = (EnumQulifierDelimiter)GetRegValueInt(VAL_AllowNameSep);
            int id;
            string s = GetRegValueString(VAL_UserPass);
            StringBuilder sb = new StringBuilder(30);
            WindowsUtility.WinUtil.DecryptString(KEY_Encrypt, s, sb);
            cnn.SetUserPass(0, sb.ToString());
            s = GetRegValueString(VAL_DbPass);
            sb = new StringBuilder(30);
            WindowsUtility.WinUtil.DecryptString(KEY_Encrypt, s, sb);
            cnn.SetDBPass(0, sb.ToString());
            string[] sks = GetSubKeyNames();
            if (sks != null)
            {
                for (int i = 0; i < sks.Length; i++)
                {
                    // Names shorter than three characters, or not starting with "ID", are ignored.
                    if (sks[i] != null && sks[i].Length > 2 && sks[i].Substring(0, 2) == "ID")
                    {
                        s = sks[i].Substring(2);
                        id = 0;
                        try
                        {
                            // "ID12" gives id 12. "IDx" makes Convert.ToInt32 throw, leaving id 0
                            // while s is not "0", so that subkey is skipped, as is "ID-1" with its
                            // negative id.
                            id = Convert.ToInt32(s);
                        }
                        catch
                        {
                        }
                        // SaveConnectionString writes the string of index 0 to "ID0" too.
                        if (id > 0 || s == "0")
                        {
                            RegistryKey srk = GetSubKey(sks[i], false);
                            if (srk != null)
                            {
                                // An "ID0" subkey is applied after the top-level values, so its
                                // string and passwords replace the ones read above.
                                s = srk.GetValue(VAL_String).ToString();
                                cnn.SetString(id, s);
                                s = srk.GetValue(VAL_UserPass).ToString();
                                sb = new StringBuilder(30);
                                WindowsUtility.WinUtil.DecryptString(KEY_Encrypt, s, sb);
                                cnn.SetUserPass(id, sb.ToString());
                                s = srk.GetValue(VAL_DbPass).ToString();
                                sb = new StringBuilder(30);
                                WindowsUtility.WinUtil.DecryptString(KEY_Encrypt, s, sb);
                                cnn.SetDBPass(id, sb.ToString());
                                srk.Close();
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// for application data sources backup
    /// </summary>
    public class RegDataSourceBackup : RegDataSource
    {
        /// <summary>
        /// Appends "Backup" to sKey after the base constructor has set it. ConnectionID 3 then uses
        /// "DataSource3Backup", and both copies are saved and read with the same methods.
        /// </summary>
        public RegDataSourceBackup(EPConnectionString cn)
            : base(cn)
        {
            sKey = sKey + "Backup";
        }
    }
}
