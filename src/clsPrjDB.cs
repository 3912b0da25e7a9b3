/*
 * Maps the project database, opened through clsADODB, onto the designer's objects: projects with
 * their page templates and page instances, actions, tasks and their event bindings, accounts,
 * groups and their rights, languages, assemblies, connection strings and stored settings. The
 * methods build their SQL by joining numbers and quote-doubled text, and blobs go in through a
 * single '?' parameter. One of the Open overloads must run before anything else. The full
 * Open(src, out sMsg) upgrades the schema and sets the feature flags, checks the 'Location'
 * record, reads the config and loads frmMain.objApp, and Close saves the open pages and that app
 * once. Serialized page content is kept on the PageTemplate row, and the task lists in TaskActions
 * (then) and TaskActions2 (else) refer to sub-tasks by negative task IDs, while much other state
 * is shared through frmMain's static members.
 */
using System;
using System.IO;
using System.Runtime;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Text;

using EPControl;

namespace EP
{
	/// <summary>
	/// Database access for the project file
	/// </summary>
    class clsPrjDB
	{
        /// <summary>
        /// Returns the byte at offset 44 of the 64-byte copy of the 'Location' config value that
        /// Open(src, out sMsg) stores in bs. It returns 0 before that copy exists, and also when
        /// the stored value was shorter than 64 bytes. The check in Open handles this offset apart
        /// from the rest of the record, so it is read on its own here.
        /// </summary>
        public sbyte ActionCount()
        {
            sbyte v = 0;
            if (bs != null && bs.Length > 44)
            {
                v = bs[44];
            }
            return v;
        }

        /// <summary>
        /// Looks up the Events row that binds one event of one control on one page. On a hit,
        /// HandleID gets the TaskID column, which holds an action ID when IsAction is set and a
        /// task ID otherwise, and the method returns true. With no row, both outputs keep their
        /// defaults of 0 and false. PageID is compared with '=', so app-level bindings stored with
        /// a NULL PageID are not found here.
        /// </summary>
        public bool GetEventHandler(int pageID, int controlID, int eventID, out int HandleID, out bool IsAction)
        {
            HandleID = 0;
            IsAction = false;
            string sql = "SELECT TaskID, IsAction FROM Events WHERE PageID=";
            sql += pageID.ToString();
            sql += " AND ControlID=";
            sql += controlID.ToString();
            sql += " AND EventID=";
            sql += eventID.ToString();
            clsRec obj = this.adoObj.GetRecords(sql);
            if (obj.dr.Read())
            {
                HandleID = clsADODB.safeRecInt32(obj.dr, 0);
                IsAction = clsADODB.safeRecBool(obj.dr, 1);
                obj.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the home page cached in objPrj by loadPrj or CreateBasePrj, with no database
        /// round trip. GetHomePageID below reads the stored value for project 1 instead, so the two
        /// can differ while objPrj is dirty or holds another project.
        /// </summary>
        public int HomePageID
        {
            get
            {
                return this.objPrj.nHomePageID;
            }
        }

        /// <summary>
        /// Always queries project 1, the root project that CreateBasePrj creates and DELcheckPrj
        /// refuses to delete.
        /// </summary>
        public int GetHomePageID()
        {
            string sql = "SELECT HomePageID FROM Project WHERE PrjID=1";
            return this.adoObj.Get1Int32(sql);
        }

        /// <summary>
        /// AppData row that holds the semicolon-separated list of previously used folders. It lies
        /// outside the 101..7999 range that GetClientSettings scans and differs from row 1, which
        /// holds the serialized application object.
        /// </summary>
        private const int AppData_PreviousFolder = 8001;
        /// <summary>
        /// AppData row that holds the serialized trace list written by SaveTraceConfig and read by
        /// ReadTraceConfig.
        /// </summary>
        private const int AppData_TracingConfig = 8100;
        /// <summary>
        /// Created by Open, and every query in the class goes through it, so any method other than
        /// the constructor needs Open to have run first.
        /// </summary>
        private clsADODB adoObj = null;    // database access object
        /// <summary>
        /// Project the designer has loaded at the moment; loadPrj overwrites its fields in place
        /// after saving it if it is dirty.
        /// </summary>
        public clsPrj objPrj = null;   // current project

        /// <summary>
        /// Set once Close has started saving pages and the application, so the finalizer's later
        /// call to Close does nothing more. IsFileOK sets it at the start so its throwaway instance
        /// never saves anything.
        /// </summary>
        public bool bClosing = false;
        /// <summary>
        /// True when the TaskActions2 table, which holds each task's else-list, exists or was
        /// created by UpgradeDB. The loaders skip else-lists while it is false.
        /// </summary>
        private bool bTaskAction2 = false;
        private bool bSupportActionDesc = false;
        /// <summary>
        /// Set by UpgradeDB when the Tasks table has, or was given, a Description column.
        /// </summary>
        private bool bSupportTaskDesc = false;
        /// <summary>
        /// Signed copy of the first 64 bytes of the 'Location' config value, filled by Open(src,
        /// out sMsg); ActionCount reads offset 44 from it.
        /// </summary>
        private sbyte[] bs = null;
        /// <summary>
        /// Holds a page read from the database by LoadPage while that page is deserialized and set
        /// up, and goes back to null once setupPage returns.
        /// </summary>
        public EPForm LastLoadedPage = null;

        /// <summary>
        /// objPrj starts as an empty project object so that SaveCurPrj and HomePageID work before
        /// any project is loaded; SavePrj ignores it while its ID is 0 or below.
        /// </summary>
        public clsPrjDB()
        {
            this.objPrj = new clsPrj();
        }
        /// <summary>
        /// The finalizer saves open pages and the global application object through Close, unless
        /// bClosing is already set.
        /// </summary>
        ~clsPrjDB()
        {
            Close(frmMain.objApp);
        }
        /// <summary>
        /// Forwards to the database object only when one exists, so it may be called before Open.
        /// </summary>
        public void DisableTimeFlag()
        {
            if (this.adoObj != null)
            {
                this.adoObj.DisableTimeFlag();
            }
        }
        /// <summary>
        /// Changes the data source of the connection object, which must already exist.
        /// </summary>
        public void SetSource(string s)
        {
            this.adoObj.SetSource(s);
        }
        /// <summary>
        /// Reads the 'PrjChanged' config entry, stored as text, and converts it with
        /// clsADODB.String2Time. An empty value gives DateTime.MinValue, which sorts before any
        /// real change time.
        /// </summary>
        public DateTime GetChangeTime()
        {
            string sql = "SELECT DataValue FROM Config WHERE DataName='PrjChanged'";
            string s = this.adoObj.Get1String(sql);
            if (s.Length == 0)
            {
                return DateTime.MinValue;
            }
            return clsADODB.String2Time(s);
        }
        /// <summary>
        /// Removes an account's access to a project and to every project below it. The first pass
        /// reads each PrjAccess row of the account and deletes it when its project equals prjID or
        /// IsChild reports it as a descendant. The second pass does the same for PageAccess rows,
        /// using the project of each row's page template. Example: with project 7 under 3,
        /// revokeUserFromPrj(3, acc) deletes the account's rows for projects 3 and 7 but keeps a
        /// row for project 2.
        /// </summary>
        public void revokeUserFromPrj(int prjID, int nAccID)
        {
            string sql = "SELECT PrjID FROM PrjAccess WHERE AccID=";
            sql += nAccID.ToString();
            bool bOK;
            int checkPrjID;
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                // The direct (int) unbox needs the PrjID column to arrive as a 32-bit integer; any
                // other type, or NULL, throws.
                checkPrjID = (int)(rc.dr[0]);
                if (checkPrjID == prjID)
                {
                    bOK = true;
                }
                else
                {
                    // IsChild climbs from checkPrjID toward the root, so it is true for any depth
                    // of nesting under prjID.
                    bOK = this.IsChild(prjID, checkPrjID);
                }
                if (bOK)
                {
                    sql = "DELETE FROM PrjAccess WHERE AccID=";
                    sql += nAccID.ToString();
                    sql += " AND PrjID=";
                    sql += checkPrjID.ToString();
                    this.adoObj.ExecuteSQL(sql);
                }
            }
            rc.Close();
            // The join maps each page-access row of the account to the project that owns the page
            // template, because PageAccess itself stores only the template ID.
            sql = "SELECT PageTemplate.PageTemplateID,PageTemplate.PrjID FROM PageAccess INNER JOIN PageTemplate ON PageAccess.PageTemplateID=PageTemplate.PageTemplateID  WHERE PageAccess.AccID=";
            sql += nAccID.ToString();
            rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                int pageID = (int)(rc.dr[0]);
                checkPrjID = (int)(rc.dr[1]);
                if (checkPrjID == prjID)
                {
                    bOK = true;
                }
                else
                {
                    bOK = this.IsChild(prjID, checkPrjID);
                }
                if (bOK)
                {
                    sql = "DELETE FROM PageAccess WHERE AccID=";
                    sql += nAccID.ToString();
                    sql += " AND PageTemplateID=";
                    sql += pageID.ToString();
                    this.adoObj.ExecuteSQL(sql);
                }
            }
            rc.Close();
        }

        /// <summary>
        /// Decides whether the current user may edit an account or group, judged by the rights that
        /// target holds. First, any non-zero app-level rights word requires the current user to be
        /// an application admin. Then every project row with a non-zero rights word requires Admin
        /// permission on that project, and the first project that fails stops the scan with false.
        /// A target with no rights rows passes both stages and gives true.
        /// </summary>
        public bool coverAllPrjs(int accID, int GroupID)
        {
            bool bOK = true;
            int prjID;
            string sql;
            // A non-zero GroupID selects the group's rights tables, and accID is used only when
            // GroupID is 0.
            if (GroupID != 0)
            {
                sql = "SELECT AccRights,AccRights2,AccRights3 FROM UserGroup WHERE GroupID=";
                sql += GroupID.ToString();
            }
            else
            {
                sql = "SELECT AccRights,AccRights2,AccRights3 FROM Account WHERE AccID=";
                sql += accID.ToString();
            }
            int rights;
            int rights2;
            int t;
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                rights = clsADODB.safeRecInt32(rc.dr, 0);
                rights2 = clsADODB.safeRecInt32(rc.dr, 1);
                t = clsADODB.safeRecInt32(rc.dr, 2);
                // All three rights words are checked; a target whose words are all 0 grants
                // nothing, so it needs no admin check.
                if (rights != 0 || rights2 != 0 || t != 0)
                {
                    if (!frmMain.objMainForm.IsAppAdmin())
                    {
                        rc.Close();
                        return false;
                    }
                }
            }
            // Closed before the variable is reused for the project-rights query.
            rc.Close();
            if (GroupID != 0)
            {
                sql = "SELECT PrjID,AccRights,AccRights2,AccRights3 FROM GroupPrjAccess WHERE GroupID=";
                sql += GroupID.ToString();
            }
            else
            {
                sql = "SELECT PrjID,AccRights,AccRights2,AccRights3 FROM PrjAccess WHERE AccID=";
                sql += accID.ToString();
            }
            rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                // Column 0 is PrjID here, so the rights words sit at indexes 1 to 3, one higher
                // than in the first query.
                rights = clsADODB.safeRecInt32(rc.dr, 1);
                rights2 = clsADODB.safeRecInt32(rc.dr, 2);
                t = clsADODB.safeRecInt32(rc.dr, 3);
                if (rights != 0 || rights2 != 0 || t != 0)
                {
                    prjID = (int)(rc.dr[0]);
                    if (!frmMain.objMainForm.hasPermissions(prjID, 0, enumPermission.Admin))
                    {
                        bOK = false;
                        break;
                    }
                }
            }
            rc.Close();
            return bOK;
        }

        /// <summary>
        /// Walks the ActionGroup parent chain upward from childID and returns true when nParentID
        /// appears on it; a chain that reaches a 0 parent ends with false. Either ID at 0 or below
        /// gives false at once. Example: with groups 4 → 2 → 1 → none, IsChildGroup(1, 4) reads
        /// parent 2, then 1, and matches.
        /// </summary>
        public bool IsChildGroup(int nParentID, int childID)
        {
            bool bc = false;
            if (nParentID > 0 && childID > 0)
            {
                string sql = "SELECT ParentID FROM ActionGroup WHERE GroupID=";
                int ii = childID;
                while (true)
                {
                    sql = "SELECT ParentID FROM ActionGroup WHERE GroupID=";
                    sql += childID.ToString();
                    ii = this.adoObj.Get1Int32(sql);
                    if (ii == 0)
                    {
                        break;
                    }
                    if (ii == nParentID)
                    {
                        bc = true;
                        break;
                    }
                    childID = ii;
                }
            }
            return bc;
        }
        /// <summary>
        /// True only when prjID's ParentID equals nParentID exactly; deeper descendants need
        /// IsChild. An nParentID of 0 is written as the NULL keyword rather than as a number.
        /// </summary>
        public bool IsDirectChild(int nParentID, int prjID)
        {
            string sql = "SELECT PrjID FROM Project WHERE PrjID=";
            sql += prjID.ToString();
            sql += " AND ParentID=";
            if (nParentID == 0)
            {
                sql += "NULL";
            }
            else
            {
                sql += nParentID.ToString();
            }
            return (this.adoObj.RecExists(sql));
        }
        /// <summary>
        /// Follows Project.ParentID upward from prjID until the parent it looks up equals nParentID
        /// or comes back as 0. Example: 7 has parent 3, 3 has parent 1, and 1 has none. IsChild(1,
        /// 7) reads 3, then 1, and returns true, while IsChild(5, 7) reads 3, 1 and then 0 and
        /// returns false. The 0 found at the top is also compared, so IsChild(0, x) is true for any
        /// x whose chain reaches the top, while prjID itself is never compared.
        /// </summary>
        public bool IsChild(int nParentID, int prjID)
        {
            bool bc = false;
            string sql;
            int pg = prjID;
            while (!bc && pg != 0)
            {
                sql = "SELECT ParentID FROM Project WHERE PrjID=";
                sql += pg.ToString();
                pg = this.adoObj.Get1Int32(sql);
                if (pg == nParentID)
                {
                    bc = true;
                }
            }
            return bc;
        }

        /// <summary>
        /// Rebuilds the application object from AppData row 1. It returns null when the row is
        /// missing or clsApp.GetFromMem yields nothing, and LoadMainAppObject takes that as a new
        /// application. The local bs hides the field of the same name.
        /// </summary>
        public clsApp LoadAppObject()
        {
            clsApp obj = null;
            // object data
            byte[] bs = this.GetAppData(1);
            if (bs != null)
            {
                obj = clsApp.GetFromMem(bs);
                if (obj != null)
                {
                    // Event bindings live in the Events table, not in the serialized bytes, so
                    // they are attached after deserialization.
                    this.LoadPageEventHandlers(obj);
                    // Copies the 'OriginalApp' config flag onto the object, because it is kept in
                    // the database and not in the serialized bytes.
                    obj.IsOriginalApp = this.IsOriginalApp();
                }
            }
            return obj;
        }

        /// <summary>
        /// Checks whether a file opens as a project database with at least one project. It uses a
        /// throwaway instance with bClosing already set, so that instance's finalizer does not
        /// save, and it forces bRunOnly on during the check and then restores it. Only HasProjects
        /// is guarded, so any exception there counts as false.
        /// </summary>
        public static bool IsFileOK(string src)
        {
            bool b = false;
            clsPrjDB obj = new clsPrjDB();
            obj.bClosing = true;
            bool bOldSetting = clsAppGlobals.bRunOnly;
            clsAppGlobals.bRunOnly = true;
            // The one-argument Open only creates the connection object. It skips UpgradeDB, the
            // Location check and the app load, all of which write to the database.
            obj.Open(src);
            try
            {
                b = obj.HasProjects();
            }
            catch
            {
                b = false;
            }
            clsAppGlobals.bRunOnly = bOldSetting;
            return b;
        }

        /// <summary>
        /// Minimal open: it builds the clsADODB object with the Admin user and does nothing else.
        /// Flags such as bTaskAction2 stay false, so methods that load else-lists act as if the
        /// table were absent.
        /// </summary>
        public void Open(string src) // open database
		{
			string pw = "<db-password>";
			this.adoObj = new clsADODB(src,"Admin",pw);
		}
        /// <summary>
        /// Full open used by the designer, in this order. UpgradeDB runs first, so bTaskAction2 and
        /// the description flags are known before any task or event is loaded. Then the Location
        /// record is copied and checked, the config is read into frmMain.objConfig, and finally the
        /// main application object is loaded. In the code shown, sMsg stays empty and the result is
        /// always true.
        /// </summary>
        public bool Open(string src, out string sMsg) // open database
        {
            string pw = "<db-password>";
            this.adoObj = new clsADODB(src, "Admin", pw);
            sMsg = "";
            bool b = true;
            // Checks the schema and, on a writable file, extends it. This must come before
            // LoadMainAppObject, whose event-handler loading builds a UNION that depends on
            // bTaskAction2.
            this.UpgradeDB(src);
            if (b)
            {
                clsRec rc = this.adoObj.GetRecords("SELECT DataValue From Config WHERE DataName='Location'");
                if (rc.dr.Read())
                {
                    byte[] bs1 = clsADODB.GetBytes(rc.dr, 0);
                    if (bs1 != null)
                    {
                        // Values shorter than 64 bytes are ignored, which leaves bs null, so
                        // ActionCount reports 0.
                        if (bs1.Length >= 64)
                        {
                            this.bs = new sbyte[64];
                            for (int i = 0; i < 64; i++)
                            {
                                this.bs[i] = (sbyte)bs1[i];
                            }
                            // The comparison and rewrite run only in design mode; a run-only
                            // session reads the record but never rewrites it.
                            if (!clsAppGlobals.bRunOnly)
                            {
                                //check loacation
                                bool bfound = true;
                                // Compares bytes 40 to 63 with frmMain.objWin.RetBytes. Every
                                // position except 44 must match. At 44 a match ends the scan with
                                // bfound false, while a difference moves on. So the record is
                                // rewritten only when all the other bytes agree and byte 44
                                // differs.
                                for (int i = 40; i < 64; i++)
                                {
                                    if (i == 44)
                                    { //action count
                                            if (this.bs[i] != frmMain.objWin.RetBytes[i]) // storage execute count
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                bfound = false;
                                                break;
                                            }
                                    }
                                    else if (this.bs[i] != frmMain.objWin.RetBytes[i])
                                    {
                                        bfound = false;
                                        break;
                                    }
                                }
                                // Replaces the stored record with the whole RetBytes array, so
                                // byte 44 then equals the current value, and the next open with
                                // unchanged values leaves the record alone.
                                if (bfound)
                                {
                                    string sql = "Delete From Config Where DataName='Location'";
                                    this.adoObj.ExecuteSQL(sql);

                                    byte[] bs2 = new byte[frmMain.objWin.RetBytes.Length];
                                    for (int i = 0; i < frmMain.objWin.RetBytes.Length; i++)
                                    {
                                        bs2[i] = (byte)frmMain.objWin.RetBytes[i];
                                    }
                                    // The blob goes in as a bound parameter for the single '?'
                                    // placeholder, named after the DataValue column.
                                    this.adoObj.ExecuteSQL("Insert into Config (DataName,DataValue) values ('Location',?)", "DataValue", bs2);
                                }
                            }
                        }
                    }
                }
                rc.Close();
                // The config is read after the Location handling and before the app load, so the
                // application object can rely on frmMain.objConfig.
                frmMain.objConfig = this.ReadConfig();
                this.LoadMainAppObject(enumAppTypes.Desktop, false);
            }
            return b;
        }
        /// <summary>
        /// Sets frmMain.objApp from AppData row 1. When there is no stored app, a fresh clsApp gets
        /// an app type: the one chosen in dlgAppType, or the appType argument when reMake is true.
        /// It also takes the project file name without extension as its name, and it is marked
        /// Changed so the next SaveAppData writes it. A stored app gets OnDeserialize instead. In
        /// both cases the UI language follows the app's nUILangID.
        /// </summary>
        public void LoadMainAppObject(enumAppTypes appType, bool reMake)
        {
            frmMain.objApp = this.LoadAppObject();
            if (frmMain.objApp == null)
            {
                frmMain.objApp = new clsApp();
                if (!reMake)
                {
                    dlgAppType objType = new dlgAppType();
                    clsAppGlobals.ShowModule(objType,null);
                    appType = objType.ret;
                    // frmMain.SetInitApp runs only on the interactive path, after the dialog has
                    // returned.
                    frmMain.SetInitApp();
                }
                ((IProperties)frmMain.objApp)[2].objProperty.setProperty(appType);
                ((IProperties)frmMain.objApp)[0].objProperty.setProperty(Path.GetFileNameWithoutExtension(frmMain.sPrjFile));
                ((IProperties)frmMain.objApp).Changed = true;
                // A new app still gets handlers attached, so any Events rows with a NULL PageID
                // already in the database are picked up.
                this.LoadPageEventHandlers(frmMain.objApp);
            }
            else
            {
                ((IPerformer)frmMain.objApp).OnDeserialize();
            }
            frmMain.objUIText.CurrentLangID = frmMain.objApp.nUILangID;
        }

        /// <summary>
        /// Maps a project row to clsPrj by column position: 0 PrjID, 1 PrjName, 2 HomePageID, 3
        /// Protected, 4 home page name. Each field after the ID is read in its own try, so callers
        /// may pass narrower result sets and the missing fields keep their defaults. The home page
        /// name is tried only when reading the home page ID worked.
        /// </summary>
        public static clsPrj readPrj(clsRec rs)
        {
            clsPrj obj = new clsPrj();
            obj.nPrjID = clsADODB.safeRecInt32(rs.dr, 0);
            try
            {
                obj.sPrjName = clsADODB.safeRecString(rs.dr, 1);
            }
            catch
            {
            }
            try
            {
                obj.nHomePageID = clsADODB.safeRecInt32(rs.dr, 2);
                try
                {
                    obj.sHomePageName = clsADODB.safeRecString(rs.dr, 4);
                }
                catch
                {
                }
            }
            catch
            {
            }
            try
            {
                // Unboxing needs the column to arrive as a byte; any other type, or NULL, throws
                // and leaves the default security.
                byte bt = (byte) rs.dr[3];
                obj.security = (enumSecurityTypes)bt;
            }
            catch
            {
            }
            // A missing or empty name becomes "Project " plus the ID, so PrjID 12 gives "Project
            // 12".
            if (obj.sPrjName == null)
                obj.sPrjName = "";
            if (obj.sPrjName.Length == 0)
            {
                obj.sPrjName = "Project " + obj.nPrjID.ToString();
            }
            return obj;
        }

        public void SaveCurPrj()
        {
            this.SavePrj(this.objPrj);
        }

        /// <summary>
        /// Writes the home page, name and protection of one project, then clears bDirty. Projects
        /// with ID 0 or below and unchanged projects are skipped, so callers can call it freely.
        /// The name is trimmed, cut to 50 characters by CHKstr, and has its single quotes doubled
        /// for the SQL literal.
        /// </summary>
        public void SavePrj(clsPrj objPrj)
        {
            if (objPrj.nPrjID <= 0)
                return;
            if (objPrj.bDirty == false)
            {
                return;
            }
            // Stored as the byte value of the enum, which matches the (byte) unbox in readPrj and
            // loadPrj.
            byte btT = (byte)objPrj.security;
            string sql = "UPDATE Project SET HomePageID=";
            sql += objPrj.nHomePageID.ToString();
            sql += ",PrjName='";
            sql += CHKstr(objPrj.sPrjName.Trim(), 50).Replace("'", "''");
            sql += "',Protected=";
            sql += btT.ToString();
            sql += " WHERE PrjID=";
            sql += objPrj.nPrjID.ToString();
            this.adoObj.ExecuteSQL(sql);
            objPrj.bDirty = false;
        }

        /// <summary>
        /// Upsert into AppData: an existing row with this DataID has its blob replaced, otherwise a
        /// row is inserted. IDs in use in this class: 1 for the application object, 101..7999 for
        /// client settings, and 8001 and 8100 for the constants above.
        /// </summary>
        public void SetAppData(byte[] data, int ID)
        {
            string sql;
            if (this.adoObj.RecExists("SELECT DataID FROM AppData WHERE DataID=" + ID.ToString()))
            {
                sql = "Update [AppData] SET [DataValue]=? Where DataID=" + ID.ToString();
            }
            else
            {
                sql = "INSERT INTO [AppData] ([DataValue], DataID) VALUES (?," + ID.ToString() + ")";
            }
            this.adoObj.ExecuteSQL(sql, "DataValue", data);
        }
        /// <summary>
        /// Same upsert pattern for LicData, keyed by the pair VendorID and AppID; GetObjectRecs
        /// reads these blobs back.
        /// </summary>
        public void SetAppData2(byte[] data, int VendorID, int AppID)
        {
            string sql;
            if (this.adoObj.RecExists("SELECT AppID FROM LicData WHERE VendorID=" + VendorID.ToString() + " AND AppID=" + AppID.ToString()))
            {
                sql = "Update [LicData] SET [DataValue]=? Where VendorID=" + VendorID.ToString() + " AND AppID=" + AppID.ToString();
            }
            else
            {
                sql = "INSERT INTO [LicData] ([DataValue], VendorID,AppID) VALUES (?," + VendorID.ToString() + "," + AppID.ToString() + ")";
            }
            this.adoObj.ExecuteSQL(sql, "DataValue", data);       
        }

        /// <summary>
        /// Saves only when the app reports Changed. After row 1 is written, the flag is cleared and
        /// event bindings for app-level controls that no longer exist are pruned.
        /// </summary>
        public void SaveAppData(clsApp objApp)
        {
            if (objApp != null && objApp.Changed)
            {
                byte[] data = objApp.CopyToMem();
                this.SetAppData(data,1);
                objApp.Changed = false;
                this.RemoveUnusedEvents(objApp);
            }
        }

        /// <summary>
        /// Saves all open pages, then the application, at most once per instance. bClosing is set
        /// before the saves begin, so any later call, the finalizer's included, returns at once.
        /// </summary>
        public void Close(clsApp objApp)
        {
            if(!bClosing)
            {
                bClosing = true;
                this.SaveAllPages();
                this.SaveAppData(objApp);
            }
        }

        /// <summary>
        /// Fills the rights tree of a user object that already holds AccID and GroupID. With a
        /// group and bUseGroup set, the app-level rights are replaced by the group's, and project
        /// and page rights come from GroupPrjAccess and GroupPageAccess. Otherwise the account's
        /// own PrjAccess and PageAccess rows are used. Arrays are sized by a count taken first and
        /// filled only up to that size, so rows beyond the count are ignored and a short read
        /// leaves null slots.
        /// </summary>
        public clsUser ReadUser(clsUser objUser,bool bUseGroup)
        {
            string sql;
            clsRec rc;
            if (objUser.GroupID != 0)
            {
                if (bUseGroup)
                {
                    sql = "SELECT AccRights,AccRights2,AccRights3 FROM UserGroup WHERE GroupID=";
                    sql += objUser.GroupID.ToString();
                    rc = this.adoObj.GetRecords(sql);
                    if (rc.dr.Read())
                    {
                        objUser.permissions.AccRights = clsADODB.safeRecInt32(rc.dr, 0);
                        objUser.permissions.AccRights2 = clsADODB.safeRecInt32(rc.dr, 1);
                        objUser.permissions.AccRights3 = clsADODB.safeRecInt32(rc.dr, 2);
                    }
                    rc.Close();
                }
            }
            // The same condition picks the account tables in three places below; it is the
            // opposite of the group case above.
            if (objUser.GroupID == 0 || !bUseGroup)
            {
                sql = "SELECT count(*) FROM PrjAccess WHERE AccID=";
                sql += objUser.AccID.ToString();
            }
            else
            {
                sql = "SELECT count(*) FROM GroupPrjAccess WHERE GroupID=";
                sql += objUser.GroupID.ToString();
            }
            // With no project rows, prjPermissions keeps whatever the passed object already held.
            int n = this.adoObj.Get1Int32(sql);
            if (n > 0)
            {
                int i1 = 0;
                int n1 = 0;
                objUser.prjPermissions = new clsPrjPermissions[n];
                if (objUser.GroupID == 0 || !bUseGroup)
                {
                    sql = "SELECT PrjID,AccRights,AccRights2,AccRights3 FROM PrjAccess WHERE AccID=";
                    sql += objUser.AccID.ToString();
                }
                else
                {
                    sql = "SELECT PrjID,AccRights,AccRights2,AccRights3 FROM GroupPrjAccess WHERE GroupID=";
                    sql += objUser.GroupID.ToString();
                }
                rc = this.adoObj.GetRecords(sql);
                while (rc.dr.Read() && i1 < n)
                {
                    objUser.prjPermissions[i1] = new clsPrjPermissions();
                    objUser.prjPermissions[i1].prjID = (int)(rc.dr[0]);
                    objUser.prjPermissions[i1].permissions.AccRights = clsADODB.safeRecInt32(rc.dr, 1);
                    objUser.prjPermissions[i1].permissions.AccRights2 = clsADODB.safeRecInt32(rc.dr, 2);
                    objUser.prjPermissions[i1].permissions.AccRights3 = clsADODB.safeRecInt32(rc.dr, 3);
                    if (objUser.GroupID == 0 || !bUseGroup)
                    {
                        // Page rights are grouped by project through the page template's PrjID, so
                        // each project entry lists only the pages of its own templates.
                        sql = "SELECT Count(*) FROM PageAccess INNER JOIN PageTemplate ON PageAccess.PageTemplateID=PageTemplate.PageTemplateID WHERE PageAccess.AccID=";
                        sql += objUser.AccID.ToString();
                        sql += " AND PageTemplate.PrjID=";
                        sql += objUser.prjPermissions[i1].prjID.ToString();
                    }
                    else
                    {
                        sql = "SELECT Count(*) FROM GroupPageAccess INNER JOIN PageTemplate ON GroupPageAccess.PageTemplateID=PageTemplate.PageTemplateID WHERE GroupPageAccess.GroupID=";
                        sql += objUser.GroupID.ToString();
                        sql += " AND PageTemplate.PrjID=";
                        sql += objUser.prjPermissions[i1].prjID.ToString();
                    }
                    n1 = this.adoObj.Get1Int32(sql);
                    if (n1 > 0)
                    {
                        objUser.prjPermissions[i1].pagePermissions = new clsPagePermissions[n1];
                        if (objUser.GroupID == 0 || !bUseGroup)
                        {
                            sql = "SELECT PageAccess.PageTemplateID,PageAccess.AccRights,PageAccess.AccRights2,PageAccess.AccRights3 FROM PageAccess INNER JOIN PageTemplate ON PageAccess.PageTemplateID=PageTemplate.PageTemplateID WHERE AccID=";
                            sql += objUser.AccID.ToString();
                            sql += " AND PageTemplate.PrjID=";
                            sql += objUser.prjPermissions[i1].prjID.ToString();
                        }
                        else
                        {
                            sql = "SELECT GroupPageAccess.PageTemplateID,GroupPageAccess.AccRights,GroupPageAccess.AccRights2,GroupPageAccess.AccRights3 FROM GroupPageAccess INNER JOIN PageTemplate ON GroupPageAccess.PageTemplateID=PageTemplate.PageTemplateID WHERE GroupPageAccess.GroupID=";
                            sql += objUser.GroupID.ToString();
                            sql += " AND PageTemplate.PrjID=";
                            sql += objUser.prjPermissions[i1].prjID.ToString();
                        }
                        int i2;
                        clsRec rc1 = this.adoObj.GetRecords(sql);
                        for (i2 = 0; rc1.dr.Read() && i2 < n1; i2++)
                        {
                            objUser.prjPermissions[i1].pagePermissions[i2] = new clsPagePermissions();
                            objUser.prjPermissions[i1].pagePermissions[i2].PageID = (int)rc1.dr[0];
                            objUser.prjPermissions[i1].pagePermissions[i2].permissions.AccRights = clsADODB.safeRecInt32(rc1.dr, 1);
                            objUser.prjPermissions[i1].pagePermissions[i2].permissions.AccRights2 = clsADODB.safeRecInt32(rc1.dr, 2);
                            objUser.prjPermissions[i1].pagePermissions[i2].permissions.AccRights3 = clsADODB.safeRecInt32(rc1.dr, 3);
                        }
                        rc1.Close();
                    }
                    i1++;
                }
                rc.Close();
            }
            return objUser;
        }
        /// <summary>
        /// Loads the account row and then its rights tree through ReadUser(clsUser, bool); it
        /// returns null for an unknown ID. The reader is closed before the nested call opens its
        /// own readers.
        /// </summary>
        public clsUser ReadUser(int accID, bool bUseGroup)
        {
            clsUser obj = null;
            string sql = "SELECT Password,AccName,AccID,AccRights,AccRights2,AccRights3,GroupID FROM Account WHERE AccID=";
            sql += accID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                obj = new clsUser();
                obj.AccName = clsADODB.safeRecString(rc.dr, 1);
                // Direct unbox, so AccID must arrive as a 32-bit integer.
                obj.AccID = (int)(rc.dr[2]);
                obj.permissions.AccRights = clsADODB.safeRecInt32(rc.dr, 3);
                obj.permissions.AccRights2 = clsADODB.safeRecInt32(rc.dr, 4);
                obj.permissions.AccRights3 = clsADODB.safeRecInt32(rc.dr, 5);
                obj.GroupID = clsADODB.safeRecInt32(rc.dr, 6);
                rc.Close();
                return this.ReadUser(obj, bUseGroup);
            }
            rc.Close();
            return null;
        }

        /// <summary>
        /// Tests bit 1 of the account's own AccRights and ignores any group; for example, AccRights
        /// 5 is admin and 4 is not.
        /// </summary>
        public bool IsUserAdminNoGroup(int AccID)
        {
            string sql = "SELECT AccRights FROM Account WHERE AccID=";
            sql += AccID.ToString();
            int n = this.adoObj.Get1Int32(sql);
            return ((n & 1) != 0);
        }

        /// <summary>
        /// Group membership wins. A non-zero GroupID hands the decision to IsGroupAdmin, and only
        /// accounts outside any group are judged by their own AccRights bit 1.
        /// </summary>
        public bool IsUserAdmin(int AccID)
        {
            string sql = "SELECT AccRights,GroupID FROM Account WHERE AccID=";
            sql += AccID.ToString();
            int n;
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                n = clsADODB.safeRecInt32(rc.dr, 1);
                if (n != 0)
                {
                    rc.Close();
                    return this.IsGroupAdmin(n);
                }
                n = clsADODB.safeRecInt32(rc.dr, 0);
                rc.Close();
                return ((n & 1) != 0);
            }
            rc.Close();
            return false;
        }

        /// <summary>
        /// True only when this group is the sole source of admin rights. No ungrouped admin account
        /// may exist, no account may belong to a different admin group, and the group itself must
        /// have bit 1 set.
        /// </summary>
        public bool IsOnlyGroupAdmin(int GroupID)
        {
            // Bit 1 is tested in SQL as the remainder AccRights - 2*INT(AccRights/2): for 5 it is
            // 5 - 2*2 = 1, which passes, and for 4 it is 4 - 2*2 = 0, which does not.
            string sql = "SELECT Top 1 AccID FROM Account WHERE (AccRights - (2*INT(AccRights/2)))>0 ";
            sql += " AND GroupID Is NULL";
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            sql = "SELECT Account.GroupID FROM Account INNER JOIN UserGroup ON Account.GroupID=UserGroup.GroupID WHERE (UserGroup.AccRights - (2*INT(UserGroup.AccRights/2)))>0 AND Account.GroupID<>";
            sql += GroupID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return this.IsGroupAdmin(GroupID);
        }

        public bool IsGroupAdmin(int GroupID)
        {
            string sql = "SELECT AccRights FROM UserGroup WHERE GroupID=";
            sql += GroupID.ToString();
            int n = this.adoObj.Get1Int32(sql);
            return ((n & 1) != 0);
        }
        /// <summary>
        /// True when no other account holds admin rights, either directly (no group, bit 1 set) or
        /// through an admin group. It does not check whether AccID itself is an admin.
        /// </summary>
        public bool IsOnlyAdmin(int AccID)
        {
            bool bIsOnly = false;
            string sql = "SELECT AccID FROM Account WHERE (AccRights - (2*INT(AccRights/2)))>0 AND AccID<>";
            sql += AccID.ToString();
            sql += " AND GroupID Is NULL";
            if (!this.adoObj.RecExists(sql))
            {
                sql = "SELECT Account.AccID FROM Account INNER JOIN UserGroup ON Account.GroupID=UserGroup.GroupID WHERE (UserGroup.AccRights - (2*INT(UserGroup.AccRights/2)))>0 AND Account.AccID<>";
                sql += AccID.ToString();
                sql += " AND Account.GroupID Is NOT NULL";
                bIsOnly = !this.adoObj.RecExists(sql);
            }
            return bIsOnly;
        }

        /// <summary>
        /// Looks up the account by login and password and returns it with its rights tree read
        /// through its group, or null. Null or empty inputs return null before any query is made.
        /// Quotes are doubled for the SQL literals.
        /// </summary>
        public clsUser login(string sLogin, string password)
        {
            if (sLogin == null || password == null)
            {
                return null;
            }
            if (sLogin.Length == 0 || password.Length == 0)
            {
                return null;
            }
            clsUser obj = null;
            string sql = "SELECT Password,AccName,AccID,AccRights,AccRights2,AccRights3,GroupID FROM Account WHERE login='";
            sql += sLogin.Replace("'", "''");
            sql += "' AND Password='";
            sql += password.Replace("'", "''");
            sql += "'";
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                string sPS = clsADODB.safeRecString(rc.dr, 0);
                // The database has already matched the password. The second comparison with
                // String.CompareTo also tells letter case apart, so the account is accepted only
                // when the stored text equals the typed text in case as well.
                if (password.CompareTo(sPS) == 0)
                {
                    obj = new clsUser();
                    obj.AccName = clsADODB.safeRecString(rc.dr, 1);
                    obj.AccID = clsADODB.safeRecInt32(rc.dr, 2);
                    obj.permissions.AccRights = clsADODB.safeRecInt32(rc.dr, 3);
                    obj.permissions.AccRights2 = clsADODB.safeRecInt32(rc.dr, 4);
                    obj.permissions.AccRights3 = clsADODB.safeRecInt32(rc.dr, 5);
                    obj.GroupID = clsADODB.safeRecInt32(rc.dr, 6);
                    // read project permissions
                    obj = this.ReadUser(obj,true);
                }
            }
            rc.Close();
            return obj;
        }

        /// <summary>
        /// Shows the login form when at least one account exists, or the first-account form when
        /// the table is empty. It returns the user chosen there, or null when the login form is not
        /// confirmed.
        /// </summary>
        public clsUser login(string sPurpose, Form owner)
        {
            clsUser objUser = null;
            string sql = "SELECT TOP 1 1 FROM Account";
            if (this.adoObj.RecExists(sql))
            {
                frmLogin frm = new frmLogin();
                if (frm.Start(sPurpose, owner))
                {
                    objUser = frm.objUser;
                    try
                    {
                        // Errors while closing the form are ignored; objUser was already taken
                        // from it.
                        frm.Close();
                    }
                    catch
                    {
                    }
                    frm = null;
                }
            }
            else
            {
                frmNewLogin frmL = new frmNewLogin();
                frmL.Start(owner);
                objUser = frmL.objUser;
            }
            return objUser;
        }
        /// <summary>
        /// Upsert for project rights. An existing row for the pair goes through
        /// UpdateProjectRights; otherwise a row is inserted with only AccRights, and AccRights2 and
        /// AccRights3 are left to the column defaults. accID names the group when bGroup is set.
        /// </summary>
        public void AddNewProjectRights(int prjID, int accID, int rights, bool bGroup)
        {
            string sql;
            if (bGroup)
            {
                sql = "SELECT PrjID FROM GroupPrjAccess WHERE PrjID=";
                sql += prjID.ToString();
                sql += " AND GroupID=";
            }
            else
            {
                sql = "SELECT PrjID FROM PrjAccess WHERE PrjID=";
                sql += prjID.ToString();
                sql += " AND AccID=";
            }
            sql += accID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                this.UpdateProjectRights(prjID, accID, rights, bGroup);
            }
            else
            {
                if (bGroup)
                {
                    sql = "INSERT INTO GroupPrjAccess (PrjID,GroupID,AccRights) VALUES (";
                }
                else
                {
                    sql = "INSERT INTO PrjAccess (PrjID,AccID,AccRights) VALUES (";
                }
                sql += prjID.ToString();
                sql += ",";
                sql += accID.ToString();
                sql += ",";
                sql += rights.ToString();
                sql += ")";
                this.adoObj.ExecuteSQL(sql);
            }
        }
        /// <summary>
        /// Updates only the first rights word; accID is a group ID when bGroup is set.
        /// </summary>
        public void UpdateProjectRights(int prjID, int accID, int rights, bool bGroup)
        {
            string sql;
            if (bGroup)
            {
                sql = "UPDATE GroupPrjAccess SET AccRights=";
            }
            else
            {
                sql = "UPDATE PrjAccess SET AccRights=";
            }
            sql += rights.ToString();
            sql += " WHERE PrjID=";
            sql += prjID.ToString();
            if (bGroup)
            {
                sql += " AND GroupID=";
            }
            else
            {
                sql += " AND AccID=";
            }
            sql += accID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// accID is a group ID when bGroup is set, and only the AccRights word is written.
        /// </summary>
        public void UpdateUserAppRights(int accID, int rights, bool bGroup)
        {
            string sql;
            if (bGroup)
            {
                sql = "UPDATE UserGroup SET AccRights=";
                sql += rights.ToString();
                sql += " WHERE GroupID=";
            }
            else
            {
                sql = "UPDATE Account SET AccRights=";
                sql += rights.ToString();
                sql += " WHERE AccID=";
            }
            sql += accID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Deletes only the project row; the page rights of that account or group for pages in the
        /// project stay in place.
        /// </summary>
        public void DeleteProjectRights(int prjID, int AccID, bool bGroup)
        {
            string sql;
            if (bGroup)
            {
                sql = "DELETE FROM GroupPrjAccess ";
                sql += " WHERE PrjID=";
                sql += prjID.ToString();
                sql += " AND GroupID=";
            }
            else
            {
                sql = "DELETE FROM PrjAccess ";
                sql += " WHERE PrjID=";
                sql += prjID.ToString();
                sql += " AND AccID=";
            }
            sql += AccID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Always returns true; deleting a row that does not exist is not reported.
        /// </summary>
        public bool RemovePagePermission(int AccID, int nPageID, bool bGroup)
        {
            string sql;
            if (bGroup)
            {
                sql = "DELETE FROM GroupPageAccess WHERE GroupID=";
            }
            else
            {
                sql = "DELETE FROM PageAccess WHERE AccID=";
            }
            sql += AccID.ToString();
            sql += " AND PageTemplateID=";
            sql += nPageID.ToString();
            this.adoObj.ExecuteSQL(sql);
            return true;
        }
        /// <summary>
        /// Insert only: it returns false without changing anything when the account or group
        /// already has a row for the page template.
        /// </summary>
        public bool AddPagePermission(int AccID, int PageID, int Rights, bool bGroup)
        {
            string sql;
            if (bGroup)
            {
                sql = "SELECT GroupID FROM GroupPageAccess WHERE GroupID=";
            }
            else
            {
                sql = "SELECT AccID FROM PageAccess WHERE AccID=";
            }
            sql += AccID.ToString();
            sql += " AND PageTemplateID=";
            sql += PageID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            if (bGroup)
            {
                sql = "INSERT INTO GroupPageAccess (GroupID,PageTemplateID,AccRights) VALUES (";
            }
            else
            {
                sql = "INSERT INTO PageAccess (AccID,PageTemplateID,AccRights) VALUES (";
            }
            sql += AccID.ToString();
            sql += ",";
            sql += PageID.ToString();
            sql += ",";
            sql += Rights.ToString();
            sql += ")";
            this.adoObj.ExecuteSQL(sql);
            return true;
        }
        /// <summary>
        /// Update-only counterpart of AddPagePermission; it returns false when there is no row to
        /// change.
        /// </summary>
        public bool UpdatePagePermission(int AccID, int PageID, int Rights, bool bGroup)
        {
            string sql;
            if (bGroup)
            {
                sql = "SELECT GroupID FROM GroupPageAccess WHERE GroupID=";
            }
            else
            {
                sql = "SELECT AccID FROM PageAccess WHERE AccID=";
            }
            sql += AccID.ToString();
            sql += " AND PageTemplateID=";
            sql += PageID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                if (bGroup)
                {
                    sql = "UPDATE GroupPageAccess SET AccRights = ";
                    sql += Rights.ToString();
                    sql += " WHERE GroupID=";
                }
                else
                {
                    sql = "UPDATE PageAccess SET AccRights = ";
                    sql += Rights.ToString();
                    sql += " WHERE AccID=";
                }
                sql += AccID.ToString();
                sql += " AND PageTemplateID=";
                sql += PageID.ToString();
                this.adoObj.ExecuteSQL(sql);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the project and page rights of a group from GroupPrjAccess and GroupPageAccess,
        /// using the same count-then-fill pattern as ReadUser. The group's own app-level rights are
        /// left as the caller set them.
        /// </summary>
        public clsUserGroup ReadUserGroup(clsUserGroup objUser)
        {
            string sql = "SELECT count(*) FROM GroupPrjAccess WHERE GroupID=";
            sql += objUser.GroupID.ToString();
            clsRec rc;
            int n = this.adoObj.Get1Int32(sql);
            if (n > 0)
            {
                int i1 = 0;
                int n1 = 0;
                objUser.prjPermissions = new clsPrjPermissions[n];
                sql = "SELECT PrjID,AccRights,AccRights2,AccRights3 FROM GroupPrjAccess WHERE GroupID=";
                sql += objUser.GroupID.ToString();
                rc = this.adoObj.GetRecords(sql);
                while (rc.dr.Read() && i1 < n)
                {
                    objUser.prjPermissions[i1] = new clsPrjPermissions();
                    objUser.prjPermissions[i1].prjID = (int)(rc.dr[0]);
                    objUser.prjPermissions[i1].permissions.AccRights = clsADODB.safeRecInt32(rc.dr, 1);
                    objUser.prjPermissions[i1].permissions.AccRights2 = clsADODB.safeRecInt32(rc.dr, 2);
                    objUser.prjPermissions[i1].permissions.AccRights3 = clsADODB.safeRecInt32(rc.dr, 3);
                    sql = "SELECT Count(*) FROM GroupPageAccess INNER JOIN PageTemplate ON GroupPageAccess.PageTemplateID=PageTemplate.PageTemplateID WHERE GroupPageAccess.GroupID=";
                    sql += objUser.GroupID.ToString();
                    sql += " AND PageTemplate.PrjID=";
                    sql += objUser.prjPermissions[i1].prjID.ToString();
                    n1 = this.adoObj.Get1Int32(sql);
                    if (n1 > 0)
                    {
                        objUser.prjPermissions[i1].pagePermissions = new clsPagePermissions[n1];
                        sql = "SELECT GroupPageAccess.PageTemplateID,GroupPageAccess.AccRights,GroupPageAccess.AccRights2,GroupPageAccess.AccRights3 FROM GroupPageAccess INNER JOIN PageTemplate ON GroupPageAccess.PageTemplateID=PageTemplate.PageTemplateID WHERE GroupPageAccess.GroupID=";
                        sql += objUser.GroupID.ToString();
                        sql += " AND PageTemplate.PrjID=";
                        sql += objUser.prjPermissions[i1].prjID.ToString();
                        int i2;
                        clsRec rc1 = this.adoObj.GetRecords(sql);
                        for (i2 = 0; rc1.dr.Read() && i2 < n1; i2++)
                        {
                            objUser.prjPermissions[i1].pagePermissions[i2] = new clsPagePermissions();
                            objUser.prjPermissions[i1].pagePermissions[i2].PageID = (int)(rc1.dr[0]);
                            objUser.prjPermissions[i1].pagePermissions[i2].permissions.AccRights = clsADODB.safeRecInt32(rc1.dr, 1);
                            objUser.prjPermissions[i1].pagePermissions[i2].permissions.AccRights2 = clsADODB.safeRecInt32(rc1.dr, 2);
                            objUser.prjPermissions[i1].pagePermissions[i2].permissions.AccRights3 = clsADODB.safeRecInt32(rc1.dr, 3);
                        }
                        rc1.Close();
                    }
                    i1++;
                }
                rc.Close();
            }
            return objUser;
        }

        /// <summary>
        /// Reads one UserGroup row with its app-level rights, then its project and page rights, and
        /// wraps the result for editing; it returns null when the group does not exist. The reader
        /// is closed before ReadUserGroup opens its own.
        /// </summary>
        public clsEditRights ReadGroupRights(int GroupID)
        {
            clsEditRights o = null;
            string sql = "SELECT ParentID,GroupName,GroupID,AccRights,AccRights2,AccRights3 FROM UserGroup WHERE GroupID=";
            sql += GroupID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                clsUserGroup obj = new clsUserGroup();
                obj.ParentID = clsADODB.safeRecInt32(rc.dr, 0);
                obj.GroupName = (string)(rc.dr[1]);
                obj.GroupID = (int)(rc.dr[2]);
                obj.permissions.AccRights = clsADODB.safeRecInt32(rc.dr, 3);
                obj.permissions.AccRights2 = clsADODB.safeRecInt32(rc.dr, 4);
                obj.permissions.AccRights3 = clsADODB.safeRecInt32(rc.dr, 5);
                rc.Close();
                this.ReadUserGroup(obj);
                o = new clsEditRights(obj);
            }
            else
            {
                rc.Close();
            }
            return o;
        }
        /// <summary>
        /// Picks a random non-zero PageID that Page does not hold yet and inserts a new instance of
        /// the header's template under that ID and the header's page name. The seed is the bitwise
        /// complement of the low 32 bits of the current tick count. Random.Next never returns a
        /// negative number, so the inner loop only has to reject 0, the value CreatePage treats as
        /// no page.
        /// </summary>
        public void CreatePageInstance(ref clsPageHeader objHeader)
        {
            string sql;
            Random rn = new Random(unchecked(~(int)DateTime.Now.Ticks));
            int t = 0;
            do
            {
                do
                {
                    t = rn.Next();
                } while (t == 0);
                sql = "SELECT PageID FROM Page WHERE PageID=" + t.ToString();
                if (this.adoObj.RecExists(sql))
                {
                    t = 0;
                }
            } while (t == 0);
            if (this.CreatePageInstance(objHeader.objTemplate.pageTemplateID, t, objHeader.pageName))
            {
                objHeader.pageID = t;
            }
            else
            {
                objHeader.pageID = 0;
            }
        }
        /// <summary>
        /// True when the action group has no subgroups; its member rows in ActGroup are not
        /// checked.
        /// </summary>
        public bool DelCheckActGroup(clsActGroup objGroup)
        {
            string sql = "SELECT Top 1 GroupID FROM ActionGroup WHERE ParentID = ";
            sql += objGroup.GroupID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes only the group row; subgroups and member rows are not touched here.
        /// </summary>
        public void DeleteActGroup(clsActGroup objGroup)
        {
            string sql = "DELETE FROM ActionGroup WHERE GroupID = ";
            sql += objGroup.GroupID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Renames an action group unless a sibling already has the name. A sibling shares the same
        /// parent, or is also top-level with a NULL parent, and the group itself is left out of the
        /// check. It returns false without changes on a clash.
        /// </summary>
        public bool UpdateActGroup(clsActGroup objParent, clsActGroup objGroup)
        {
            string sql = "SELECT GroupID FROM ActionGroup WHERE GroupName='";
            sql += objGroup.GroupName.Replace("'", "''");
            sql += "'";
            if (objParent == null)
            {
                sql += " AND ParentID IS NULL";
            }
            else
            {
                sql += " AND ParentID = ";
                sql += objParent.GroupID.ToString();
            }
            sql += " AND GroupID <> ";
            sql += objGroup.GroupID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            sql = "UPDATE ActionGroup SET GroupName='";
            sql += CHKstr(objGroup.GroupName.Trim(), 50).Replace("'","''");
            sql += "' WHERE GroupID=";
            sql += objGroup.GroupID.ToString();
            this.adoObj.ExecuteSQL(sql);
            return true;
        }
        /// <summary>
        /// The new group ID is one more than the current maximum, or 1 when the table is empty; for
        /// example, IDs 3 and 7 give 8. A null parent becomes ParentID 0 in the object and NULL in
        /// the row, which matches readSubGroups(0).
        /// </summary>
        public clsActGroup CreateActGroup(clsActGroup objParent, string name)
        {
            clsActGroup obj = new clsActGroup();
            string sql = "SELECT Max(GroupID)+1 FROM ActionGroup";
            obj.GroupID = this.adoObj.Get1Int32(sql);
            if (obj.GroupID <= 0)
            {
                obj.GroupID = 1;
            }
            obj.GroupName = name;
            if (objParent == null)
            {
                obj.ParentID = 0;
            }
            else
            {
                obj.ParentID = objParent.GroupID;
            }
            sql = "INSERT INTO ActionGroup (GroupID,ParentID,GroupName) VALUES (";
            sql += obj.GroupID.ToString();
            sql += ",";
            if (obj.ParentID == 0)
            {
                sql += "NULL";
            }
            else
            {
                sql += obj.ParentID.ToString();
            }
            sql += ",'";
            sql += obj.GroupName.Replace("'", "''");
            sql += "')";
            this.adoObj.ExecuteSQL(sql);
            return obj;
        }
        /// <summary>
        /// True when no sibling under objParent (or, when it is null, no top-level group) has the
        /// trimmed name, cut to 50 characters as it would be stored.
        /// </summary>
        public bool CheckNewActGroupName(clsActGroup objParent, string name)
        {
            string sql = "SELECT GroupID FROM ActionGroup WHERE GroupName='";
            sql += CHKstr(name.Trim(),50).Replace("'", "''");
            sql += "'";
            if (objParent == null)
            {
                sql += " AND ParentID IS NULL";
            }
            else
            {
                sql += " AND ParentID = ";
                sql += objParent.GroupID.ToString();
            }
           if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns null when the group does not exist; the column order matches the static reader
        /// below.
        /// </summary>
        public clsUserGroup readUserGroup(int GroupID)
        {
            clsUserGroup objU = null;
            string sql = "SELECT GroupID,GroupName,ParentID From UserGroup WHERE GroupID=";
            sql += GroupID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                objU = clsPrjDB.readUserGroup(rc);
            }
            rc.Close();
            return objU;
        }

        /// <summary>
        /// Reads GroupID, GroupName and ParentID from positions 0 to 2 of the current row;
        /// readSubUserGroup returns its rows in this order.
        /// </summary>
        public static clsUserGroup readUserGroup(clsRec objRec)
        {
            clsUserGroup objU = new clsUserGroup();
            objU.GroupID = clsADODB.safeRecInt32(objRec.dr, 0);
            objU.GroupName = clsADODB.safeRecString(objRec.dr, 1);
            objU.ParentID = clsADODB.safeRecInt32(objRec.dr, 2);
            return objU;
        }

        /// <summary>
        /// Stores a control's position in the objMap table, in scrolled-content coordinates.
        /// AutoScrollPosition is negative when a form is scrolled, so its negation is added.
        /// Example: scrolled down 120 pixels, AutoScrollPosition.Y is -120, and a control at Top 30
        /// is stored at Y 150. The row key is PageID, ControlID and ParentID, with ParentID NULL
        /// for objects not marked ForPage.
        /// </summary>
        public void SaveMapObjLocation(MapObject obj)
        {
            int offX = 0;
            int offY = 0;
            Form frm =((Control)obj).FindForm();
            if(frm != null)
            {
                offX = -frm.AutoScrollPosition.X;
                offY = -frm.AutoScrollPosition.Y;
            }
            int pageID = obj.PageID;
            int parentID = obj.ParentID;
            int controlID = obj.ControlID;
            string sql = "SELECT PageID FROM objMap WHERE PageID=";
            sql += pageID.ToString();
            sql += " AND ControlID=";
            sql += controlID.ToString();
            if (obj.ForPage)
            {
                sql += " AND ParentID = ";
                sql += parentID.ToString();
            }
            else
            {
                sql += " AND ParentID is NULL";
            }
            // Upsert: the WHERE clause of the update repeats the lookup key, so only that row
            // moves.
            if (this.adoObj.RecExists(sql))
            {
                sql = "UPDATE objMap SET X=";
                sql += (((Control)obj).Left + offX).ToString();
                sql += ",Y=";
                sql += (((Control)obj).Top + offY).ToString();
                sql += " WHERE PageID=";
                sql += pageID.ToString();
                sql += " AND ControlID=";
                sql += controlID.ToString();
                if (obj.ForPage)
                {
                    sql += " AND ParentID = ";
                    sql += parentID.ToString();
                }
                else
                {
                    sql += " AND ParentID is NULL";
                }
            }
            else
            {
                sql = "INSERT INTO objMap (PageID,ControlID,X,Y,ParentID) VALUES (";
                sql += pageID.ToString();
                sql += ",";
                sql += controlID.ToString();
                sql += ",";
                sql += (((Control)obj).Left + offX).ToString();
                sql += ",";
                sql += (((Control)obj).Top + offY).ToString();
                sql += ",";
                if (obj.ForPage)
                {
                    sql += parentID.ToString();
                }
                else
                {
                    sql += "NULL";
                }
                sql += ")";
            }
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Fills obj.Links with one EventLinkMap per Events row for the page and control. Each link
        /// carries the event, the bound task or action ID, and whether that ID is an action. With
        /// no rows, Links is left as it was.
        /// </summary>
        public void LoadEventLinks(MapObject obj)
        {
            int pageID = obj.PageID;
            int controlID = obj.ControlID;

            string sql = "SELECT Count(1) FROM Events WHERE PageID=";
            sql += pageID.ToString();
            sql += " AND ControlID=";
            sql += controlID.ToString();
            int nv = this.adoObj.Get1Int32(sql);
            if (nv > 0)
            {
                int i = 0;
                obj.Links = new EventLinkMap[nv];
                sql = "SELECT EventID,TaskID,IsAction FROM Events WHERE PageID=";
                sql += pageID.ToString();
                sql += " AND ControlID=";
                sql += controlID.ToString();
                clsRec rc = this.adoObj.GetRecords(sql);
                while (rc.dr.Read())
                {
                    obj.Links[i] = new EventLinkMap();
                    obj.Links[i].LinkSource = obj;
                    obj.Links[i].EventID = clsADODB.safeRecInt32(rc.dr, 0);
                    obj.Links[i].ActionID = clsADODB.safeRecInt32(rc.dr, 1);
                    obj.Links[i].IsAction = clsADODB.safeRecBool(rc.dr, 2);
                    i++;
                }
                rc.Close();
            }
        }

        /// <summary>
        /// Creates a page template and one instance of it for the project, and returns a header for
        /// them, or null on failure. Steps: pick unused random page and template IDs, insert the
        /// template, read back its LocalID, derive a unique name and store it, and insert the
        /// instance. Last, it builds a default EPForm with the project's protection and saves it,
        /// so the template gets its first content.
        /// </summary>
        public clsPageHeader CreatePage(int PrjID)
        {
            clsPageHeader objHeader = new clsPageHeader();
            objHeader.objTemplate.PrjID = PrjID;
            string sql;
            Random rn = new Random(unchecked(~(int)DateTime.Now.Ticks));
            do
            {
                do
                {
                    objHeader.pageID = rn.Next();
                } while (objHeader.pageID == 0);
                sql = "SELECT PageID FROM Page WHERE PageID=" + objHeader.pageID.ToString();
                if (this.adoObj.RecExists(sql))
                {
                    objHeader.pageID = 0;
                }
            } while (objHeader.pageID == 0);
            do
            {
                do
                {
                    objHeader.objTemplate.pageTemplateID = rn.Next();
                } while (objHeader.objTemplate.pageTemplateID == 0);
                sql = "SELECT PageTemplateID FROM PageTemplate WHERE PageTemplateID=" + objHeader.objTemplate.pageTemplateID.ToString();
                if (this.adoObj.RecExists(sql))
                {
                    objHeader.objTemplate.pageTemplateID = 0;
                }
            } while (objHeader.objTemplate.pageTemplateID == 0);

            sql = "INSERT INTO PageTemplate (PrjID,PageTemplateID) VALUES (";
            sql += objHeader.objTemplate.PrjID.ToString();
            sql += ",";
            sql += objHeader.objTemplate.pageTemplateID.ToString();
            sql += ")";
            this.adoObj.ExecuteSQL(sql);

            // A LocalID of 0 or below counts as failure: both IDs are cleared, which makes the
            // method return null.
            int n = this.adoObj.Get1Int32("SELECT LocalID FROM PageTemplate WHERE PageTemplateID=" + objHeader.objTemplate.pageTemplateID.ToString());
            if (n <= 0)
            {
                objHeader.objTemplate.pageTemplateID = 0;
                objHeader.pageID = 0;
            }
            else
            {
                int i = 0;
                // The name starts as "Page" plus LocalID and gets "_1", "_2" and so on until no
                // other template and no page uses it; for example, LocalID 5 with "Page5" taken
                // gives "Page5_1". The name holds only letters, digits and underscores, so it goes
                // into the SQL without quote doubling.
                objHeader.pageName = "Page";
                objHeader.pageName += n.ToString();
                bool bLoop = true;
                while (bLoop)
                {
                    sql = "SELECT LocalID FROM PageTemplate WHERE PageTemplateName='" + objHeader.pageName + "'";
                    sql += " AND PageTemplateID<>";
                    sql += objHeader.objTemplate.pageTemplateID.ToString();
                    if (!this.adoObj.RecExists(sql))
                    {
                        sql = "SELECT PageID FROM [Page] WHERE PageName='" + objHeader.pageName + "'";
                        if (!this.adoObj.RecExists(sql))
                        {
                            bLoop = false;
                        }
                    }
                    if (bLoop)
                    {
                        i++;
                        objHeader.pageName = "Page";
                        objHeader.pageName += n.ToString();
                        objHeader.pageName += "_";
                        objHeader.pageName += i.ToString();
                    }
                }
                objHeader.objTemplate.pageName = objHeader.pageName.Trim();
                sql = "UPDATE PageTemplate SET PageTemplateName = '" + CHKstr(objHeader.pageName, 50).Replace("'", "''") + "'";
                sql += " WHERE PageTemplateID=";
                sql += objHeader.objTemplate.pageTemplateID.ToString();
                this.adoObj.ExecuteSQL(sql);
                if (this.CreatePageInstance(objHeader.objTemplate.pageTemplateID, objHeader.pageID, objHeader.pageName))
                {
                    EPForm obj = new EPForm();
                    obj.ID = objHeader.pageID;
                    obj.InstanceName = objHeader.pageName;
                    obj.setProperty(0, null, objHeader.pageName);
                    obj.setDefault();
                    // The project's Protected value is cast straight to enumSecurityTypes, so the
                    // new page takes whatever number the project stores.
                    sql = "SELECT Protected FROM Project WHERE PrjID=";
                    sql += PrjID.ToString();
                    int n2 = this.adoObj.Get1Int32(sql);
                    try
                    {
                        obj.security = (enumSecurityTypes)n2;
                    }
                    catch
                    {
                    }
                    // SavePage writes the serialized form into the template row; if the new form
                    // does not report Changed, nothing is written.
                    this.SavePage(obj);
                    obj = null;
                }
                else
                {
                    objHeader.pageID = 0;
                }
            }
            if (objHeader.pageID == 0)
            {
                objHeader = null;
            }
            return objHeader;
        }

        /// <summary>
        /// Replaces the 'Location' config value with the current RetBytes, converting each element
        /// to a byte.
        /// </summary>
        public void CreateBasePrj0(WindowsUtility.WinUtil objWindows)
        {
            string sql = "Delete From Config Where DataName='Location'";
            this.adoObj.ExecuteSQL(sql);
            sql = "Insert into Config (DataName,DataValue) values ('Location',?)";
            byte[] bs = new byte[objWindows.RetBytes.Length];
            for (int i = 0; i < objWindows.RetBytes.Length; i++)
            {
                bs[i] = (byte)(objWindows.RetBytes[i]);
            }
            this.adoObj.ExecuteSQL(sql, "DataValue", bs);
        }

        /// <summary>
        /// Prepares the base project. It rewrites the 'Location' value as CreateBasePrj0 does,
        /// makes sure project 1 ("Base project") exists, and gives it a home page when it has none.
        /// On first use it also records the volume serial of the drive the program runs from as
        /// 'OriginalHD', together with 'OriginalApp' = 'Y'. objPrj ends up describing project 1.
        /// </summary>
        public void CreateBasePrj(WindowsUtility.WinUtil objWindows)
        {
            string sql = "Delete From Config Where DataName='Location'";
            this.adoObj.ExecuteSQL(sql);
            sql = "Insert into Config (DataName,DataValue) values ('Location',?)";
            byte[] bs = new byte[objWindows.RetBytes.Length];
            int i;
            for (i = 0; i < objWindows.RetBytes.Length; i++)
            {
                bs[i] = (byte)(objWindows.RetBytes[i]);
            }
            this.adoObj.ExecuteSQL(sql, "DataValue", bs);
            objPrj.sPrjName = "Base project";
            objPrj.nPrjID = 1;
            clsRec rc = this.adoObj.GetRecords("SELECT PrjID,HomePageID,Protected FROM Project WHERE PrjID=1");
            if (!rc.dr.Read())
            {
                // A newly inserted project 1 is described in memory as ReadOnly, while its row is
                // inserted without a Protected value.
                objPrj.nHomePageID = 0;
                objPrj.security = enumSecurityTypes.ReadOnly;
                sql = "Insert into Project (PrjID,ParentID,PrjName) Values (1,NULL,'";
                sql += objPrj.sPrjName.Replace("'", "''");
                sql += "')";
                this.adoObj.ExecuteSQL(sql);
            }
            else
            {
                objPrj.nHomePageID = clsADODB.safeRecInt32(rc.dr, 1);
                try
                {
                    // Unboxing needs a byte; anything else, NULL included, falls back to ReadOnly.
                    byte bt = (byte)rc.dr[2];
                    objPrj.security = (enumSecurityTypes)bt;
                }
                catch
                {
                    objPrj.security = enumSecurityTypes.ReadOnly;
                }
            }
            rc.Close();
            if (objPrj.nHomePageID <= 0)
            {
                clsPageHeader objH = this.CreatePage(objPrj.nPrjID);
                if (objH != null)
                {
                    objPrj.nHomePageID = objH.pageID;
                    sql = "UPDATE Project SET HomePageID=";
                    sql += objPrj.nHomePageID.ToString();
                    sql += " WHERE PrjID=1";
                    this.adoObj.ExecuteSQL(sql);
                }
            }
            // The serial is recorded only when there is no 'OriginalHD' row yet, so later calls
            // keep the first value.
            sql = "SELECT DataValue FROM Config WHERE DataName='OriginalHD'";
            if (!this.adoObj.RecExists(sql))
            {
                // The first character of the executable path is taken as the drive letter passed
                // to GetVolumeSerial.
                sql = Application.ExecutablePath;
                sql = sql.Substring(0, 1);
                uint sn = WindowsUtility.WinUtil.GetVolumeSerial(sql);
                sql = "INSERT INTO Config (DataName,DataValue) values ('OriginalHD','";
                sql += sn.ToString();
                sql += "')";
                this.adoObj.ExecuteSQL(sql);
                sql = "INSERT INTO Config (DataName,DataValue) values ('OriginalApp','Y')";
                this.adoObj.ExecuteSQL(sql);
                if (frmMain.objApp != null)
                {
                    frmMain.objApp.IsOriginalApp = true;
                }
            }
        }

        /// <summary>
        /// DBVersion is stored as text with '.' as the decimal separator. The custom
        /// NumberFormatInfo makes "1.5" parse as 1.5 whatever separator the current culture uses.
        /// </summary>
        public double GetDBVersion()
        {
            string sql = "SELECT DataValue FROM Config WHERE DataName='DBVersion'";
            string sV = this.adoObj.Get1String(sql);
            System.Globalization.NumberFormatInfo fi = new System.Globalization.NumberFormatInfo();
            fi.CurrencyDecimalSeparator = ".";
            fi.NumberDecimalSeparator = ".";
            double v = System.Convert.ToDouble(sV, fi);
            return v;
        }

        public void RemoveHDSN()
        {
            string sql = "DELETE FROM Config WHERE DataName='OriginalHD'";
            this.adoObj.ExecuteSQL(sql);
        }

        public void RemoveOriginalAppFlag()
        {
            string sql = "DELETE FROM Config WHERE DataName='OriginalApp'";
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Only the exact value "Y" counts; a missing row gives false.
        /// </summary>
        public bool IsOriginalApp()
        {
            bool b = false;
            string sql = "SELECT DataValue FROM Config WHERE DataName='OriginalApp'";
            string s = this.adoObj.Get1String(sql);
            if (s != null)
            {
                b = (s == "Y");
            }
            return b;
        }
        /// <summary>
        /// True when the stored 'OriginalHD' serial equals the current serial of the executable's
        /// drive. An empty value gives false, and so does one that does not parse as an unsigned
        /// integer or a serial lookup that throws.
        /// </summary>
        public bool IsOriginalHD()
        {
            bool bIsOriginal = false;
            string sql = "SELECT DataValue FROM Config WHERE DataName='OriginalHD'";
            string sV = this.adoObj.Get1String(sql);
            if (sV.Length > 0)
            {
                try
                {
                    uint sn = System.Convert.ToUInt32(sV);
                    sql = Application.ExecutablePath;
                    sql = sql.Substring(0, 1);
                    uint snc = WindowsUtility.WinUtil.GetVolumeSerial(sql);
                    bIsOriginal = (sn == snc);
                }
                catch
                {
                }
            }
            return bIsOriginal;
        }

        /// <summary>
        /// Inserts the page row; in the code shown the result is always true.
        /// </summary>
        public bool CreatePageInstance(int PageTemplateID, int nPageID, string pageName)
        {
            bool b = true;
            string sql = "INSERT INTO Page (PageTemplateID,PageID,PageName) VALUES (";
            sql += PageTemplateID.ToString();
            sql += ",";
            sql += nPageID.ToString();
            sql += ",'";
            sql += pageName.Replace("'", "''");
            sql += "')";
            this.adoObj.ExecuteSQL(sql);
            return b;
        }
        /// <summary>
        /// Deletes the project's page instances first, then its templates, then the project row, so
        /// no instance is left pointing at a deleted template. Actions, tasks, events and access
        /// rows of the project are not touched here.
        /// </summary>
        public void DeletePrj(int prjID)
        {
            string sql = "DELETE FROM [Page] WHERE PageTemplateID IN (SELECT PageTemplateID FROM PageTemplate WHERE PrjID=";
            sql += prjID.ToString();
            sql += ")";
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM PageTemplate WHERE PrjID=";
            sql += prjID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM Project WHERE PrjID=";
            sql += prjID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Checks whether a project may be deleted and explains any refusal in lblInfo. Project 1
        /// and projects with subprojects are refused. Each template is then passed to
        /// DELcheckTemplatePage with bCheckHomePage false, which only updates the labels and
        /// accepts every page.
        /// </summary>
        public bool DELcheckPrj(int prjID, Label lblInfo, Label lblStep)
        {
            if (prjID == 1)
            {
                lblStep.Text = "Checking root-project";
                lblInfo.Text = "Cannot delete this project because it is the root-project.";
                return false;
            }
            bool b = true;
            int pgID;
            string sPName;
            string sql;
            sql = "SELECT TOP 1 1 FROM Project WHERE ParentID=";
            sql += prjID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                lblStep.Text = "Checking sub-projects";
                lblInfo.Text = "Cannot delete this project because it has child projects.";
                return false;
            }
            sql = "SELECT PageTemplateID,PageTemplateName FROM [PageTemplate] WHERE PrjID=";
            sql += prjID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                pgID = (int)(rc.dr[0]);
                sPName = clsADODB.safeRecString(rc.dr, 1);
                lblStep.Text = "Checking PageTemplate " + sPName;
                lblStep.Refresh();
                if (!this.DELcheckTemplatePage(pgID, false, lblInfo, lblStep))
                {
                    b = false;
                    break;
                }
            }
            rc.Close();
            return b;
        }

        /// <summary>
        /// Removes a page template. Every open form of it is taken out of the page ring with bDirty
        /// cleared, so it is not saved back, and its close is queued with BeginInvoke; the lookup
        /// repeats until no form is left. Then the instances and the template row are deleted, and
        /// tasks left without actions are removed.
        /// </summary>
        public void DeleteTemplatePage(int PageTemplateID)
        {
            EPForm frm = frmMain.objMainForm.objPageRing.FindPageTemplate(PageTemplateID);
            while (frm != null)
            {
                frmMain.objMainForm.DeletePageAction(frm);
                frm.bDirty = false;
                frmMain.objMainForm.objPageRing.RemovePage(frm);
                try
                {
                    // closed once the delete dialog is gone: Mono ignores Close while a modal dialog runs
                    frmMain.objMainForm.BeginInvoke(new MethodInvoker(frm.Close));
                }
                catch
                {
                }
                frm = frmMain.objMainForm.objPageRing.FindPageTemplate(PageTemplateID);
            }
            string sql = "DELETE FROM [Page] WHERE PageTemplateID=";
            sql += PageTemplateID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM [PageTemplate] WHERE PageTemplateID=";
            sql += PageTemplateID.ToString();
            this.adoObj.ExecuteSQL(sql);
            this.DeleteEmptyTasks();
        }
        /// <summary>
        /// Walks the template's instances and shows progress in the labels. With bCheckHomePage
        /// set, the first instance that is some project's home page stops the walk and returns
        /// false with an explanation; without it, every instance passes.
        /// </summary>
        public bool DELcheckTemplatePage(int PageTemplateID, 
            bool bCheckHomePage,Label lblInfo, Label lblStep)
        {
            bool b = true;
            int pgID;
            string pgName;
            bool r;
            string projName = "";
            string sql = "SELECT PageID,PageName FROM [Page] WHERE PageTemplateID=";
            sql += PageTemplateID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                pgID = (int)(rc.dr[0]);
                pgName = clsADODB.safeRecString(rc.dr, 1);
                lblStep.Text = "Checking page " + pgName;
                lblStep.Refresh();
                lblInfo.Text = "Checking home page...";
                lblInfo.Refresh();
                if (bCheckHomePage)
                {
                    r = this.DELcheckHomePage(pgID, out projName);
                }
                else
                {
                    r = true;
                }
                if (!r)
                {
                    lblInfo.Text = "Cannot delete this page template because one of its page instance is the home page of project " + projName;
                    b = false;
                    break;
                }
            }
            rc.Close();
            return b;
        }

        /// <summary>
        /// Same close sequence as DeleteTemplatePage for a single instance, then its Page row is
        /// deleted while the template is kept.
        /// </summary>
        public void DeletePageInstance(int  pageID)
        {
            EPForm frm = frmMain.objMainForm.objPageRing.FindPageByID(pageID);
            if (frm != null)
            {
                frm.bDirty = false;
                frmMain.objMainForm.objPageRing.RemovePage(frm);
                try
                {
                    // closed once the delete dialog is gone: Mono ignores Close while a modal dialog runs
                    frmMain.objMainForm.BeginInvoke(new MethodInvoker(frm.Close));
                }
                catch
                {
                }
                frm = null;
            }
            string sql = "DELETE FROM [Page] WHERE PageID=";
            sql += pageID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// True when the template has at least two instances, read as two rows in a row from a TOP
        /// 2 query; one instance or none gives false.
        /// </summary>
        public bool DELcheckTemplatePageID(int PageTemplateID)
        {
            bool b = false;
            string sql = "SELECT TOP 2 1 FROM [Page] WHERE PageTemplateID=";
            sql += PageTemplateID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                if (rc.dr.Read())
                {
                    b = true;
                }
            }
            rc.Close();
            return b;
        }
        /// <summary>
        /// Scans every action and deserializes its parameters. It returns false, with the action's
        /// name in sPrjName, when a performer-property parameter points at PageID, and true when
        /// none does. It reads all actions, so its cost grows with their number.
        /// </summary>
        public bool DELcheckActParamForPageID(int PageID, out string sPrjName)
        {
            sPrjName = "";
            string sql = "SELECT ";
            sql += this.actFieldsSQLstring();
            sql += " FROM Actions ";
            clsRec rc1 = this.adoObj.GetRecords(sql);
            while (rc1.dr.Read())
            {
                clsAction obj = this.ReadAction(null, rc1);
                if (obj.methodParams != null)
                {
                    int i;
                    for (i = 0; i < obj.methodParams.Length; i++)
                    {
                        clsPropPerformerProp pp = obj.methodParams[i] as clsPropPerformerProp;
                        if (pp != null)
                        {
                            clsPerformerProp p = pp.getValue() as clsPerformerProp;
                            if (p != null)
                            {
                                if (p.PageID == PageID)
                                {
                                    sPrjName = obj.sName;
                                    return false;
                                }
                            }
                        }
                    }
                }

            }
            rc1.Close();
            return true;
        }
        /// <summary>
        /// False when any action targets the page directly, and sPrjName then receives that
        /// action's name; true with an empty string otherwise.
        /// </summary>
        public bool DELcheckActionForPageID(int PageID, out string sPrjName)
        {
            string sql = "SELECT TOP 1 ActionName FROM Actions WHERE PageID=";
            sql += PageID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (!rc.dr.Read())
            {
                sPrjName = "";
                rc.Close();
                return true;
            }
            sPrjName = clsADODB.safeRecString(rc.dr, 0);
            rc.Close();
            return false;
        }
        /// <summary>
        /// True when any project's home page is an instance of the given template.
        /// </summary>
        public bool IsProjHomePage(int pageTemplateId)
        {
            string sql = "SELECT TOP 1 Project.PrjID FROM Project inner join Page on Project.HomePageID=Page.PageID WHERE Page.PageTemplateID=";
            sql += pageTemplateId.ToString();
            return this.adoObj.RecExists(sql);
        }
        /// <summary>
        /// True when no project uses the page as its home page; otherwise false, with that
        /// project's name.
        /// </summary>
        public bool DELcheckHomePage(int PageID, out string sPrjName)
        {
            string sql = "SELECT TOP 1 PrjName FROM Project WHERE HomePageID=";
            sql += PageID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (!rc.dr.Read())
            {
                sPrjName = "";
                rc.Close();
                return true;
            }
            sPrjName = clsADODB.safeRecString(rc.dr, 0);
            rc.Close();
            return false;
        }
        public void UpdatePageTemplateProject(int pageTemplateID, int projectID)
        {
            string sql = "UPDATE PageTemplate SET PrjID=";
            sql += projectID.ToString();
            sql += " WHERE PageTemplateID = ";
            sql += pageTemplateID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// The name is trimmed, cut to 50 characters and quote-doubled, the same treatment savePage
        /// gives it.
        /// </summary>
        public void UpdatePageTmplateName(int pageTemplateID, string pageName)
        {
            string sql = "UPDATE PageTemplate SET PageTemplateName='";
            sql += CHKstr(pageName.Trim(),50).Replace("'","''");
            sql += "' WHERE PageTemplateID = ";
            sql += pageTemplateID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        public void UpdatePageName(int pageID, string pageName)
        {
            string sql = "UPDATE [Page] SET PageName='";
            sql += CHKstr(pageName.Trim(), 50).Replace("'", "''");
            sql += "' WHERE PageID = ";
            sql += pageID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Open pages are saved first so the names in the database match what the designer shows.
        /// The name is free when no page of another template and no other template uses it;
        /// instances of the same template may share it.
        /// </summary>
        public bool CanChangeToNewPageTmplateName(int pageTemplateID, string pageName)
        {
            SaveAllPages();
            string sql = "SELECT TOP 1 PageID FROM [Page] WHERE ((PageTemplateID<>";
            sql += pageTemplateID.ToString();
            sql += ") AND (PageName='";
            sql += pageName.Replace("'","''");
            sql += "'))";
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            sql = "SELECT TOP 1 PageTemplateID FROM PageTemplate WHERE PageTemplateID<>";
            sql += pageTemplateID.ToString();
            sql += " AND PageTemplateName='";
            sql += pageName.Replace("'", "''");
            sql += "'";
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// True when no other account has this display name; the account itself is left out through
        /// AccID.
        /// </summary>
        public bool CanChangeToNewUserName(int AccID, string Name)
        {
            string sql = "SELECT AccID FROM Account WHERE (AccName='";
            sql += Name.Replace("'","''");
            sql += "') AND AccID<>";
            sql += AccID.ToString();
            return !(this.adoObj.RecExists(sql));
        }
        public bool CanChangeToNewUserLogin(int AccID, string Name)
        {
            string sql = "SELECT AccID FROM Account WHERE (Login='";
            sql += Name.Replace("'", "''");
            sql += "') AND AccID<>";
            sql += AccID.ToString();
            return !(this.adoObj.RecExists(sql));
        }

        /// <summary>
        /// Recursive check below one control: it returns false when any IPerformer other than
        /// ctrlID already has the instance name. It descends only into controls whose designer
        /// reports IsContainer, and the first clash stops the walk.
        /// </summary>
        private bool OnCheckControlNames(Control ctrl, int ctrlID, string pageName)
        {
            bool b = true;
            IPerformer s = ctrl as IPerformer;
            if (s != null)
            {
                if (s.ID != ctrlID)
                {
                    if (s.InstanceName.CompareTo(pageName) == 0)
                    {
                        b = false;
                    }
                }
            }
            if (b)
            {
                IEPUIDesigner d = ctrl as IEPUIDesigner;
                if (d != null)
                {
                    if (d.IsContainer)
                    {
                        int i;
                        for (i = 0; i < ctrl.Controls.Count; i++)
                        {
                            b = this.OnCheckControlNames(ctrl.Controls[i], ctrlID, pageName);
                            if (!b)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return b;
        }
        /// <summary>
        /// Checks a control's proposed instance name against the rest of its page. Open pages are
        /// saved first, then pages are read from the database one at a time until the one with
        /// pageID is found. That page's controls are checked through OnCheckControlNames and its
        /// Children array directly. An exception while checking one control is ignored, and a
        /// missing page leaves the result true.
        /// </summary>
        public bool CanChangeToNewName(int pageID, int ctrlID, string pageName)
        {
            SaveAllPages();
            bool b = true;
            string sql = "SELECT PageID FROM [Page]";
            EPForm objF;
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                objF = this.readPageObj((int)(rc.dr[0]));
                if (objF.ID == pageID)
                {
                    int i;
                    for (i = 0; i < objF.Controls.Count; i++)
                    {
                        try
                        {
                            b = this.OnCheckControlNames(objF.Controls[i], ctrlID, pageName);
                            if (!b)
                            {
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (b)
                    {
                        if (objF.Children != null)
                        {
                            for (i = 0; i < objF.Children.Length; i++)
                            {
                                if (objF.Children[i].ID != ctrlID)
                                {
                                    if (objF.Children[i].InstanceName.CompareTo(pageName) == 0)
                                    {
                                        b = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            }
            rc.Close();
            return b;
        }

        /// <summary>
        /// Open pages are saved first. The name must not belong to another page, nor be the
        /// template name of any template that has an instance other than this page.
        /// </summary>
        public bool CanChangeToNewPageName(int pageID, string pageName)
        {
            this.SaveAllPages();
            string sql = "SELECT TOP 1 PageID FROM [Page] WHERE PageID<>";
            sql += pageID.ToString();
            sql += " AND PageName='";
            sql += pageName.Replace("'", "''");
            sql += "'";
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            sql = "SELECT TOP 1 PageTemplate.PageTemplateID FROM PageTemplate INNER JOIN [Page] on PageTemplate.PageTemplateID=[Page].PageTemplateID WHERE [Page].PageID<>";
            sql += pageID.ToString();
            sql += " AND PageTemplate.PageTemplateName='";
            sql += pageName.Replace("'", "''");
            sql += "'";
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Name check for a new page: it must match no page name and no template name.
        /// </summary>
        public bool CheckNewPageName(string pageName)
        {
            this.SaveAllPages();
            string sql = "SELECT TOP 1 PageID FROM [Page] WHERE ";
            sql += " PageName='";
            sql += pageName.Replace("'", "''");
            sql += "'";
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            sql = "SELECT TOP 1 PageTemplateID FROM PageTemplate WHERE ";
            sql += " PageTemplateName='";
            sql += pageName.Replace("'", "''");
            sql += "'";
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Calls SavePage for every page in the main form's page ring; SavePage skips unchanged
        /// pages, so only what changed is written. It does nothing before the main form or its ring
        /// exists.
        /// </summary>
        public void SaveAllPages()
        {
            if (frmMain.objMainForm != null)
            {
                if (frmMain.objMainForm.objPageRing != null)
                {
                    frmMain.objMainForm.objPageRing.ActOnAllPages(this.SavePage);
                }
            }
        }
        /// <summary>
        /// Adds an action to an action group unless that membership already exists.
        /// </summary>
        public void AddActionToGroup(int nActionID, int nGroupID)
        {
            string sql = "SELECT ActionID FROM ActGroup WHERE ActionID=";
            sql += nActionID.ToString();
            sql += " AND GroupID=";
            sql += nGroupID.ToString();
            if (!this.adoObj.RecExists(sql))
            {
                sql = "INSERT INTO ActGroup (ActionID,GroupID) VALUES (";
                sql += nActionID.ToString();
                sql += ",";
                sql += nGroupID.ToString();
                sql += ")";
                this.adoObj.ExecuteSQL(sql);
            }
        }
        /// <summary>
        /// Copies an action under a new name and ID. The base name is cut to 20 characters and a
        /// counter starting at 2 is added until no action has that name; for example, "Open" gives
        /// "Open2", or "Open3" if "Open2" exists. The new ID is the current maximum plus one. It
        /// returns false with empty outputs when the source action does not exist.
        /// </summary>
        public bool CopyAction(int nActID, string sName, out int nNewID, out string sNewName)
        {
            bool b = false;
            string sql = "SELECT ActionID FROM Actions WHERE ActionID=";
            sql += nActID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                int n = 2;
                if (sName.Length > 20)
                {
                    sName = sName.Substring(0, 20);
                }
                sNewName = sName + n.ToString();
                while (true)
                {
                    sql = "SELECT ActionID FROM Actions WHERE ActionName = '" + sNewName.Replace("'", "''") + "'";
                    if (!this.adoObj.RecExists(sql))
                    {
                        break;
                    }
                    n++;
                    sNewName = sName + n.ToString();
                }
                sql = "SELECT Max(ActionID) FROM Actions";
                nNewID = this.adoObj.Get1Int32(sql) + 1;
                // INSERT ... SELECT with no column list, so the selected columns must line up with
                // the table's column order.
                sql = "INSERT INTO Actions ";
                sql += "SELECT PrjID,";
                sql += nNewID.ToString();
                sql += " AS ActionID,'";
                sql += sNewName.Replace("'", "''");
                sql += "' AS ActionName,PageID,ComponentID,MethodID,Parameters,Status ";
                sql += "FROM Actions WHERE ActionID=";
                sql += nActID.ToString();
                this.adoObj.ExecuteSQL(sql);
                b = true;
            }
            else
            {
                nNewID = 0;
                sNewName = "";
            }
            return b;
        }

        /// <summary>
        /// Copies a task. A free name is chosen as in CopyAction (base cut to 20 characters,
        /// counter from 2), and the new ID is the maximum plus one. The task row, its then-list and
        /// its else-list are copied with their ActionOrder kept. Events bound to the old task are
        /// not copied, and the result is always true.
        /// </summary>
        public bool CopyTask(int nTaskID, string sCurName, out int nNewTaskID, out string sNewTaskName)
        {
            bool b = false;
            string sql;
            int iii = 2;
            if (sCurName.Length > 20)
            {
                sCurName = sCurName.Substring(0, 20);
            }
            sNewTaskName = sCurName + iii.ToString();
            while (true)
            {
                sql = "SELECT TaskID FROM Tasks WHERE TaskName = '" + sNewTaskName.Replace("'", "''") + "'";
                if (!this.adoObj.RecExists(sql))
                {
                    break;
                }
                iii++;
                sNewTaskName = sCurName + iii.ToString();
            }
            sql = "SELECT Max(TaskID) FROM Tasks";
            nNewTaskID = this.adoObj.Get1Int32(sql) + 1;
            sql = "INSERT INTO Tasks (PrjID,TaskID,TaskName,EventArgument,Status,[Enabled]) ";
            sql += "SELECT PrjID,";
            sql += nNewTaskID.ToString();
            sql += " AS TaskID,'";
            sql += sNewTaskName.Replace("'", "''");
            sql += "' AS TaskName,EventArgument,Status,[Enabled] ";
            sql += "FROM Tasks WHERE TaskID=";
            sql += nTaskID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "INSERT INTO TaskActions ";
            sql += "SELECT ";
            sql += nNewTaskID.ToString();
            sql += " AS TaskID,ActionID,ActionOrder FROM TaskActions WHERE TaskID=";
            sql += nTaskID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "INSERT INTO TaskActions2 ";
            sql += "SELECT ";
            sql += nNewTaskID.ToString();
            sql += " AS TaskID,ActionID,ActionOrder FROM TaskActions2 WHERE TaskID=";
            sql += nTaskID.ToString();
            this.adoObj.ExecuteSQL(sql);
            b = true;
            return b;
        }

        public void AddTaskToGroup(int nTaskID, int nGroupID)
        {
            string sql = "SELECT TaskID FROM TaskGroup WHERE TaskID=";
            sql += nTaskID.ToString();
            sql += " AND GroupID=";
            sql += nGroupID.ToString();
            if (!this.adoObj.RecExists(sql))
            {
                sql = "INSERT INTO TaskGroup (TaskID,GroupID) VALUES (";
                sql += nTaskID.ToString();
                sql += ",";
                sql += nGroupID.ToString();
                sql += ")";
                this.adoObj.ExecuteSQL(sql);
            }
        }

        /// <summary>
        /// Returns prjID when that project exists, otherwise the first PrjID the database returns,
        /// so callers get an existing project as long as any exists.
        /// </summary>
        public int GetValidPrjID(int prjID)
        {
            string sql = "SELECT PrjID FROM Project WHERE PrjID=" + prjID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                return prjID;
            }
            sql = "SELECT TOP 1 PrjID FROM Project";
            return this.adoObj.Get1Int32(sql);
        }
        /// <summary>
        /// Inserts or updates an action row, with the parameters blob bound to the single '?'
        /// placeholder. A new action (nID 0 or below) gets a random unused positive ID and a
        /// project. That project is its own PrjID, else the logged-in user's project, else 1, and
        /// is then checked by GetValidPrjID. An nPageID of 0 is stored as NULL, matching the 'Is
        /// Null' lookups in GetActions and GetActionCount.
        /// </summary>
        public void SaveAction(clsAction objAction)
        {
            string sql;
            if (objAction.nID <= 0)
            {
                // Action IDs are kept positive, because TaskActions uses negative IDs for sub-task
                // entries.
                Random rn = new Random(unchecked(~(int)DateTime.Now.Ticks));
                do
                {
                    do
                    {
                        objAction.nID = rn.Next();
                    } while (objAction.nID <= 0);
                    sql = "SELECT ActionID FROM Actions WHERE ActionID=";
                    sql += objAction.nID.ToString();
                    if (this.adoObj.RecExists(sql))
                    {
                        objAction.nID = 0;
                    }
                } while (objAction.nID <= 0);
                if (objAction.PrjID <= 0)
                {
                    if (frmMain.objMainForm.Loggedin())
                        objAction.PrjID = frmMain.objMainForm.FindUserPrj();
                    if (objAction.PrjID <= 0)
                        objAction.PrjID = 1;
                }
                objAction.PrjID = this.GetValidPrjID(objAction.PrjID);
                sql = "INSERT INTO Actions (PrjID,ActionID,ActionName,PageID,ComponentID,MethodID,[Parameters]) VALUES (";
                sql += objAction.PrjID.ToString();
                sql += ",";
                sql += objAction.nID.ToString();
                sql += ",'";
                sql += CHKstr(objAction.sName,50).Replace("'", "''");
                sql += "',";
                if (objAction.nPageID == 0)
                {
                    sql += "NULL,";
                }
                else
                {
                    sql += objAction.nPageID.ToString();
                    sql += ",";
                }
                sql += objAction.nPerformerID.ToString();
                sql += ",";
                sql += objAction.nMethodID.ToString();
                sql += ",";
                sql += "?)";
            }
            else
            {
                sql = "UPDATE Actions SET PrjID=";
                sql += objAction.PrjID.ToString();
                sql += ",ActionName='";
                // The update trims the name before cutting it to 50 characters; the insert path
                // cuts it without trimming.
                sql += CHKstr(objAction.sName.Trim(),50).Replace("'", "''");
                sql += "',PageID=";
                if (objAction.nPageID == 0)
                {
                    sql += "NULL";
                }
                else
                {
                    sql += objAction.nPageID.ToString();
                }
                sql += ",ComponentID=";
                sql += objAction.nPerformerID.ToString();
                sql += ",MethodID=";
                sql += objAction.nMethodID.ToString();
                sql += ",[Parameters]=? WHERE ActionID=";
                sql += objAction.nID.ToString();
            }
            this.saveActWithParams(objAction, sql);
        }

        /// <summary>
        /// The parameters go in through the '?' placeholder named "Parameters", so both the insert
        /// and the update strings must contain exactly one.
        /// </summary>
        protected void saveActWithParams(clsAction objAction, string sSQL)
        {
            this.adoObj.ExecuteSQL(sSQL, "Parameters", objAction.WriteParameters());
        }

        /// <summary>
        /// Saves a form that reports Changed. Events of removed controls are pruned, and the form
        /// is serialized with clsPropFile.bSaving raised around CopyToMem. The bytes, the template
        /// name (property 0) and the instance name then go to savePage, and bDirty is cleared
        /// afterwards.
        /// </summary>
        public void SavePage(EPForm frm)
        {
            if (frm.Changed == false)
            {
                return;
            }
            this.RemoveUnusedEvents(frm);
            EPControl.clsPropFile.bSaving = true;
            byte[] page = frm.CopyToMem();
            EPControl.clsPropFile.bSaving = false;
            string sN = clsProperty.ToString(frm.getProperty(0, null));
            this.savePage(frm.ID, sN, frm.InstanceName, page);
            frm.bDirty = false;
        }

        /// <summary>
        /// Writes the page: the instance name goes to the Page row, and the serialized content and
        /// template name go to the PageTemplate row. Because the content lives on the template,
        /// every instance of a template shares it, and saving any instance replaces it for all. A
        /// page with no template row throws. Nothing happens when the database is not open.
        /// </summary>
        private void savePage(int pageID, string PageTemplateName, string sName, byte[] page)
        {
            string sql;
            int PageTemplateID = 0;
            sql = "SELECT PageTemplateID FROM Page WHERE PageID=";
            sql += pageID.ToString();
            if (this.adoObj != null)
            {
                PageTemplateID = this.adoObj.Get1Int32(sql);
                if (PageTemplateID <= 0)
                {
                    throw (new Exception("Invalid page template ID: " + PageTemplateID.ToString()));
                }
                // Names are cut to 60 characters here and to 50 after trimming below, so a stored
                // name never exceeds 50.
                if (sName.Length > 60)
                {
                    sName = sName.Substring(0,60);
                }
                sql = "Update [Page] SET PageName='";
                sql += CHKstr(sName.Trim(), 50).Replace("'", "''");
                sql += "' Where PageID=";
                sql += pageID.ToString();
                this.adoObj.ExecuteSQL(sql);
                sql = "UPDATE PageTemplate SET [Page]=?, PageTemplateName='";
                sql += CHKstr(PageTemplateName.Trim(), 50).Replace("'", "''");
                sql += "' WHERE PageTemplateID=";
                sql += PageTemplateID.ToString();
                this.adoObj.ExecuteSQL(sql, "Page", page);
            }
        }

        /// <summary>
        /// Reads a project with its home page name through a LEFT JOIN, so a project without a home
        /// page still comes back; it returns null when PrjID is unknown.
        /// </summary>
        public clsPrj readPrj(int prjID)
        {
            clsPrj o = null;
            clsRec rc = this.adoObj.GetRecords("SELECT Project.PrjID,Project.PrjName,Project.HomePageID,Project.Protected,Page.PageName FROM Project left join Page ON Project.HomePageID=Page.PageID WHERE Project.PrjID=" + prjID.ToString());
            if (rc.dr.Read())
            {
                o = clsPrjDB.readPrj(rc);
            }
            rc.Close();
            return o;
        }

        /// <summary>
        /// Makes prjID the current project and opens its home page in the main form; it returns
        /// null when the project cannot be loaded.
        /// </summary>
        public EPForm gotoPrj(int prjID)
        {
            EPForm frm=null;
            if (this.loadPrj(prjID))
            {
                frm = frmMain.objMainForm.OpenShowPage(this.objPrj.nHomePageID);
            }
            return frm;
        }
        /// <summary>
        /// Makes prjID the current project in objPrj. A missing project returns false, except
        /// project 1, which CreateBasePrj creates. A project without a home page gets one from
        /// CreatePage, and an unreadable Protected value falls back to ReadOnly. Both of these mark
        /// objPrj dirty, so the final SavePrj writes them.
        /// </summary>
        public bool loadPrj(int prjID)
        {
            string sql;
            // The column order differs from readPrj: 0 name, 1 home page ID, 2 Protected, 3 home
            // page name.
            sql = "SELECT Project.PrjName,Project.HomePageID,Project.Protected,Page.PageName FROM Project left join Page ON Project.HomePageID=Page.PageID WHERE Project.PrjID=" + prjID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (!rc.dr.Read())
            {
                rc.Close();
                if (prjID == 1)
                {
                    this.CreateBasePrj(frmMain.objWin);
                    return true;
                }
                return false;
            }
            // The previous project is saved before its fields in objPrj are overwritten with the
            // new project's.
            if (this.objPrj.bDirty)
            {
                SaveCurPrj();
                this.objPrj.bDirty = false;
            }
            this.objPrj.nPrjID = prjID;
            this.objPrj.sPrjName = clsADODB.safeRecString(rc.dr, 0);
            this.objPrj.nHomePageID = clsADODB.safeRecInt32(rc.dr, 1);
            if (this.objPrj.nHomePageID <= 0)
            {
                clsPageHeader ph = this.CreatePage(objPrj.nPrjID);
                if (ph != null)
                {
                    this.objPrj.nHomePageID = ph.pageID;
                    this.objPrj.sHomePageName = ph.pageName;
                    this.objPrj.bDirty = true;
                }
            }
            else
            {
                this.objPrj.sHomePageName = clsADODB.safeRecString(rc.dr, 3);
            }
            try
            {
                byte bt = (byte)rc.dr[2];
                this.objPrj.security = (enumSecurityTypes)bt;
            }
            catch
            {
                this.objPrj.security=enumSecurityTypes.ReadOnly;
                this.objPrj.bDirty = true;
            }
            rc.Close();
            this.SavePrj(this.objPrj);
            return true;
        }

        /// <summary>
        /// Returns the page from the load buffer if it is there; otherwise it deserializes the page
        /// from its template row. After EPForm.GetFromMem the page is expected to be in the load
        /// buffer and is removed from it; when it is not, an exception notice is raised but the
        /// form is still returned. No OnDeserialize or event loading happens here; LoadPage does
        /// that.
        /// </summary>
        public EPForm readPageObj(int pageID)
        {
            EPForm frm = clsAppGlobals.pageLoadBuffer.GetPage(pageID);
            if (frm != null)
            {
                return frm;
            }
            int PrjID;
            int pageTemplateId;
            string sPageTemplateName;
            string sName;
            byte[] page = this.GetPage(pageID, out PrjID, out pageTemplateId, out sPageTemplateName, out sName);
            if (page != null)
            {
                frm = EPForm.GetFromMem(page, pageTemplateId, PrjID, pageID, sName, sPageTemplateName);
                if (!clsAppGlobals.pageLoadBuffer.RemovePage(pageID))
                {
                    EPControl.clsAppGlobals.NotifyException(this, new Exception("page not found in the load buffer"));
                }
            }
            return frm;
        }

        public int GetPageTemplateID(int PageID)
        {
            string sql = "SELECT PageTemplateID FROM [Page] WHERE PageID=";
            sql += PageID.ToString();
            return this.adoObj.Get1Int32(sql);
        }
        /// <summary>
        /// Returns the first instance ID the query yields for the template.
        /// </summary>
        public int GetPageInstanceID(int PageTemplateID)
        {
            string sql = "SELECT TOP 1 PageID FROM [Page] WHERE PageTemplateID=";
            sql += PageTemplateID.ToString();
            return this.adoObj.Get1Int32(sql);
        }
        /// <summary>
        /// Reads the first instance's form without using the page ring and without LoadPage's
        /// setup; it returns null when the template has no instance.
        /// </summary>
        public EPForm LoadPageTemplateObject(int pageTemplateID)
        {
            EPForm obj = null;
            string sql = "SELECT TOP 1 PageID FROM [Page] WHERE PageTemplateID=";
            sql += pageTemplateID.ToString();
            int n = this.adoObj.Get1Int32(sql);
            if (n > 0)
            {
                obj = this.readPageObj(n);
            }
            return obj;
        }
        /// <summary>
        /// Returns the template's open form from the page ring when there is one. Otherwise it
        /// fully loads the template's first instance through LoadPage and records the template in
        /// the recent-pages list.
        /// </summary>
        public EPForm LoadPageTemplate(int pageTemplateID)
        {
            EPForm o = frmMain.objMainForm.objPageRing.FindPageTemplate(pageTemplateID);
            if (o == null)
            {
                string sql = "SELECT TOP 1 PageID FROM [Page] WHERE PageTemplateID=";
                sql += pageTemplateID.ToString();
                int n = this.adoObj.Get1Int32(sql);
                if (n > 0)
                {
                    enumLoadPageSource s;
                    o = this.LoadPage(n, out s);
                    frmMain.objMainForm.objRecentPages.PushPageID(pageTemplateID, o.PageTemplateName);
                }
            }
            return o;
        }
        /// <summary>
        /// A PageID of 0 stands for app-level events, which are stored with a NULL PageID.
        /// </summary>
        public void DeleteEventHandler(int PageID, int ControlID, int EventID)
        {
            string sql = "DELETE FROM Events WHERE PageID ";
            if (PageID == 0)
            {
                sql += "Is Null ";
            }
            else
            {
                sql += "=";
                sql += PageID.ToString();
            }
            sql += " AND ControlID=";
            sql += ControlID.ToString();
            sql += " AND EventID=";
            sql += EventID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Lists the Events rows of one control on one page, or null when there are none. The array
        /// grows by one element per row, copying the earlier elements. IsAction is read as a byte,
        /// and non-zero means the ID is an action.
        /// </summary>
        public EventMap[] GetEventMaps(int pageID, int controlID)
        {
            EventMap []ret = null;
            string sql = "SELECT EventID,TaskID,IsAction FROM Events WHERE PageID=";
            sql += pageID.ToString();
            sql += " AND ControlID=";
            sql += controlID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            int i=0;
            byte b;
            EventMap[] ret1;
            while (rc.dr.Read())
            {
                if (i == 0)
                {
                    ret = new EventMap[1];
                }
                else
                {
                    ret1 = new EventMap[i + 1];
                    for (int j = 0; j < i; j++)
                    {
                        ret1[j] = ret[j];
                    }
                    ret = ret1;
                }
                ret[i] = new EventMap();
                ret[i].ControlID = controlID;
                ret[i].EventID = clsADODB.safeRecInt32(rc.dr, 0);
                ret[i].PageID = pageID;
                ret[i].TaskID = clsADODB.safeRecInt32(rc.dr, 1);
                b = clsADODB.safeRecByte(rc.dr, 2);
                ret[i].IsAction = (b != 0);
                i++;
            }
            rc.Close();
            return ret;
        }
        /// <summary>
        /// Loads the task's else-list into objActions2 in ActionOrder. The RIGHT JOIN keeps list
        /// rows with no matching Actions row, such as negative sub-task entries, which ReadAction
        /// resolves through taskActID. It is skipped when TaskActions2 is not available.
        /// </summary>
        public void LoadElseActions(clsTask objTask)
        {
            if (this.bTaskAction2)
            {
                string sql = "SELECT Count(1) ";
                sql += " FROM TaskActions2 WHERE TaskID=";
                sql += objTask.nTaskID.ToString();
                int nv = this.adoObj.Get1Int32(sql);
                if (nv > 0)
                {
                    int i;
                    i = 0;
                    objTask.objActions2 = new clsAction[nv];
                    sql = "SELECT ";
                    sql += this.actFieldsSQLstring();
                    sql += ",TaskActions.ActionID AS taskActID FROM Actions RIGHT JOIN TaskActions2 AS TaskActions ON Actions.ActionID=TaskActions.ActionID WHERE TaskActions.TaskID=";
                    sql += objTask.nTaskID.ToString();
                    sql += " ORDER BY ActionOrder";
                    clsRec rc = this.adoObj.GetRecords(sql);
                    while (rc.dr.Read() && i < nv)
                    {
                        objTask.objActions2[i] = this.ReadAction(objTask, rc);
                        i++;
                    }
                    rc.Close();
                }
            }
        }
        /// <summary>
        /// Attaches tasks to the events of a page or of the application. First, handlers that are
        /// not IEvent2 are cleared. Then one query returns every binding for the owner, sorted so
        /// the rows of each control and event are next to each other. When the loop meets a new
        /// pair, it hands the task built for the previous pair to that event and starts a new task;
        /// the last pair is handed over after the loop.
        /// </summary>
        public void LoadPageEventHandlers(IPerformer obj)
        {
            int i;
            int j;
            int nc = obj.getEventCount();
            for (i = 0; i < nc; i++)
            {
                IEvent objEvent = obj.getEventByIndex(i);
                // A multi-event holds several handler slots, and slots whose handler is not
                // IEvent2 are cleared.
                if (objEvent is clsMultiEvent)
                {
                    clsMultiEvent evt1 = (clsMultiEvent)objEvent;
                    for (j = 0; j < evt1.Count; j++)
                    {
                        if (evt1.HasHandler(j))
                        {
                            IEvent2 evt2 = evt1[j] as IEvent2;
                            if (evt2 == null)
                            {
                                evt1.ClearHandler(j);
                            }
                        }
                    }
                }
                IEvent2 obj2 = objEvent as IEvent2;
                if (obj2 == null)
                {
                    clsEPBaseEvent evt2 = objEvent.getBaseEvent();
                    if (evt2 != null)
                    {
                        evt2.setTask(null);
                    }
                }
            }

            clsTask objT = null;
            string sql = "SELECT ";
            sql += this.actFieldsSQLstring();
            // Part 1: events bound to tasks (IsAction 0), one row per then-list entry with its
            // ActionOrder and IsElse 0. The RIGHT JOIN keeps entries that are sub-task entries.
            sql += ", Events.ControlID,Events.EventID, Events.TaskID, TaskActions.ActionOrder,Tasks.TaskName, TaskActions.ActionID AS taskActID, 0 AS IsElse FROM (Events INNER JOIN Tasks ON (Events.TaskID = Tasks.TaskID AND Events.IsAction=0)) INNER JOIN (Actions RIGHT JOIN TaskActions ON Actions.ActionID = TaskActions.ActionID) ON Tasks.TaskID = TaskActions.TaskID WHERE Events.PageID ";
            // An obj.ID of 0 selects app-level bindings, which have a NULL PageID.
            if (obj.ID == 0)
            {
                sql += "IS NULL";
            }
            else
            {
                sql += "=";
                sql += obj.ID.ToString();
            }
            if (this.bTaskAction2)
            {
                sql += " UNION ALL ";
                sql += "SELECT DISTINCT ";
                // Part 2: one row per distinct else-list entry, with placeholder action columns
                // and IsElse 1. These rows only mark the pair, since else-lists are loaded through
                // LoadElseActions.
                sql += "0 AS PrjID,0 AS ActionID, '' AS ActionName, 0 AS PageID, 0 AS ComponentID,0 AS MethodID,NULL AS [Parameters]";
                sql += ", Events.ControlID,Events.EventID, Events.TaskID, TaskActions.ActionOrder,Tasks.TaskName, 0 AS taskActID, 1 AS IsElse FROM (Events INNER JOIN Tasks ON (Events.TaskID = Tasks.TaskID AND Events.IsAction=0)) INNER JOIN (Actions RIGHT JOIN TaskActions2 AS TaskActions ON Actions.ActionID = TaskActions.ActionID) ON Tasks.TaskID = TaskActions.TaskID WHERE Events.PageID ";
                if (obj.ID == 0)
                {
                    sql += "IS NULL";
                }
                else
                {
                    sql += "=";
                    sql += obj.ID.ToString();
                }
            }
            sql += " UNION ALL ";
            sql += "SELECT ";
            sql += this.actFieldsSQLstring();
            // Part 3: events bound directly to an action (IsAction 1), with TaskID 0 and the
            // action name in the name column.
            sql += ", Events.ControlID, Events.EventID, 0 AS TaskID, 0 AS ActionOrder,Actions.ActionName, 0 AS taskActID, 0 AS IsElse FROM (Events INNER JOIN Actions ON (Events.TaskID = Actions.ActionID AND Events.IsAction=1)) WHERE Events.PageID ";
            if (obj.ID == 0)
            {
                sql += "IS NULL";
            }
            else
            {
                sql += "=";
                sql += obj.ID.ToString();
            }
            // The sort puts each pair's then-rows first, in ActionOrder, followed by its
            // else-rows. Column positions: 0-6 action fields, 7 ControlID, 8 EventID, 9 TaskID, 10
            // ActionOrder, 11 name, 12 taskActID, 13 IsElse.
            sql += " ORDER BY Events.ControlID,Events.EventID,IsElse,ActionOrder";
            clsAction[] objActs;
            IEvent evt=null;
            EPForm frm;
            clsApp objApp;
            IPerformer ctrl;
            bool bIsAction = false;
            int evtID = -1;
            int ctrlID = -1;
            int preCtrlID = -1;
            int preEvent = -1;
            int task;
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                ctrlID = clsADODB.safeRecInt32(rc.dr, 7);
                evtID = clsADODB.safeRecInt32(rc.dr, 8);
                // Column 13 is IsElse, and the flag named bIsAction holds it, so true marks an
                // else-row that adds no action.
                bIsAction = clsADODB.safeRecBool(rc.dr, 13);
                if (evtID != preEvent || ctrlID != preCtrlID)
                {
                    if (preEvent != -1)
                    {
                        evt = null;
                        // Control 0 is the owner itself; any other control is looked up on the
                        // form, or among the application's children.
                        if (preCtrlID == 0)
                        {
                            evt = obj.getEventByID(preEvent);
                        }
                        else
                        {
                            frm = obj as EPForm;
                            if(frm != null)
                            {
                                ctrl = frm.FindComponentByID(preCtrlID);
                                if(ctrl != null)
                                {
                                    evt = ctrl.getEventByID(preEvent);
                                }
                            }
                            else
                            {
                                objApp = obj as clsApp;
                                for (int k = 0; k < objApp.ControlCount; k++)
                                {
                                    ctrl = objApp.GetChild(k);
                                    if (ctrl.ID == preCtrlID)
                                    {
                                        evt = ctrl.getEventByID(preEvent);
                                        break;
                                    }
                                }
                            }
                        }
                        if (evt != null)
                        {
                            evt.getBaseEvent().setTask(objT);
                        }
                    }
                    preEvent = evtID;
                    preCtrlID = ctrlID;
                    // For a direct-action binding this is the TaskID 0 from part 3, so the task
                    // wraps the single action.
                    task = clsADODB.safeRecInt32(rc.dr, 9);
                    objT = new clsTask();
                    objT.nTaskID = task;
                    this.ReadTaskController(objT); // load task breakpoint info
                    if (this.bTaskAction2)
                    {
                        this.LoadElseActions(objT);
                     }
                    // Example: control 5, event 2 is bound to task 9, which has then-entries at
                    // 100 and 200 plus an else-entry. The first row starts task 9 with the action
                    // at 100, the second appends the action at 200, and the else-row adds nothing.
                    if (!bIsAction)
                    {
                        objT.objActions = new clsAction[1];
                        objT.objActions[0] = this.ReadAction(objT, rc);
                    }
                    // The name column holds the task name, or the action name for a direct
                    // binding.
                    objT.sTaskName = clsADODB.safeRecString(rc.dr, 11);
                }
                else
                {
                    if (!bIsAction)
                    {
                        // The array grows by one for each further then-row of the same pair.
                        objActs = new clsAction[objT.objActions.Length + 1];
                        for (i = 0; i < objT.objActions.Length; i++)
                        {
                            objActs[i] = objT.objActions[i];
                        }
                        objActs[objT.objActions.Length] = this.ReadAction(objT, rc);
                        objT.objActions = objActs;
                    }
                }
            }
            rc.Close();
            // Hands over the last pair's task, since the loop does that only when a new pair
            // starts.
            if (preEvent != -1)
            {
                evt = null;
                if (preCtrlID == 0)
                {
                    evt = obj.getEventByID(preEvent);
                }
                else
                {
                    frm = obj as EPForm;
                    if (frm != null)
                    {
                        ctrl = frm.FindComponentByID(preCtrlID);
                        if (ctrl != null)
                        {
                            evt = ctrl.getEventByID(preEvent);
                        }
                    }
                    else
                    {
                        objApp = obj as clsApp;
                        for (int k = 0; k < objApp.ControlCount; k++)
                        {
                            ctrl = objApp.GetChild(k);
                            if (ctrl.ID == preCtrlID)
                            {
                                evt = ctrl.getEventByID(preEvent);
                                break;
                            }
                        }
                    }
                }
                if (evt != null)
                {
                    evt.getBaseEvent().setTask(objT);
                }
            }
        }

        /// <summary>
        /// Deletes Events rows whose control no longer exists on the owner. For a form it checks
        /// the page's components; otherwise it checks the application's children, using rows with a
        /// NULL PageID. Rows with ControlID 0, which belong to the owner itself, are never deleted.
        /// Nothing happens when the database is not open.
        /// </summary>
        public void RemoveUnusedEvents(IPerformer owner)
        {
            string sql = "SELECT ControlID FROM Events WHERE ControlID>0 AND PageID ";
            clsApp app = owner as clsApp;
            EPForm frm = owner as EPForm;
            if (frm == null)
            {
                sql += "Is NULL";
            }
            else
            {
                sql += "= ";
                sql += owner.ID.ToString();
            }
            int controlID;
            int j;
            IPerformer objC;
            if (this.adoObj != null)
            {
                clsRec rc = this.adoObj.GetRecords(sql);
                while (rc.dr.Read())
                {
                    controlID = clsADODB.safeRecInt32(rc.dr, 0);
                    if (frm == null)
                    {
                        for (j = 0; j < app.ControlCount; j++)
                        {
                            if (app.GetChild(j).ID == controlID)
                            {
                                // Setting controlID to 0 marks the control as still present, so
                                // the delete below is skipped.
                                controlID = 0;
                                break;
                            }
                        }
                    }
                    else
                    {
                        objC = frm.FindComponentByID(controlID);
                        if (objC != null)
                        {
                            controlID = 0;
                        }
                    }
                    if (controlID != 0)
                    {
                        sql = "DELETE FROM Events WHERE ControlID=";
                        sql += controlID.ToString();
                        sql += " AND PageID ";
                        if (frm == null)
                        {
                            sql += "Is NULL";
                        }
                        else
                        {
                            sql += "= ";
                            sql += owner.ID.ToString();
                        }
                        this.adoObj.ExecuteSQL(sql);
                    }
                }
                rc.Close();
            }
        }
        /// <summary>
        /// Looks in the load buffer, then among open pages, then reads the form from the database
        /// without the setup that LoadPage performs.
        /// </summary>
        public EPForm LoadTempPageObject(int pageID)
        {
            EPForm o = clsAppGlobals.pageLoadBuffer.GetPage(pageID);
            if (o == null)
            {
                o = frmMain.objMainForm.objPageRing.FindPageByID(pageID);
                if (o == null)
                {
                    o = this.readPageObj(pageID);
                }
            }
            return o;
        }

        /// <summary>
        /// Returns the page and where it came from. The load buffer is tried first, then the page
        /// ring, which also makes the page current; a disposed form from either counts as not
        /// found. Only a page read from the database gets the full setup: design or run mode,
        /// OnDeserialize with bDirty kept, event handlers, load events and setupPage.
        /// LastLoadedPage holds the page during that setup.
        /// </summary>
        public EPForm LoadPage(int pageID, out enumLoadPageSource loadSource)
        {
            EPForm frm = clsAppGlobals.pageLoadBuffer.GetPage(pageID);
            if(frm != null)
            {
                if(frm.IsDisposed)
                {
                    frm = null;
                }
            }

            if (frm != null) // the page is just loaded
            {
                loadSource = enumLoadPageSource.LoadingBuffer;
            }
            else
            {
                frmMain.objMainForm.objPageRing.GetCurPage();
                frm = frmMain.objMainForm.objPageRing.SetCurPage(pageID);
                if (frm != null)
                {
                    if (frm.IsDisposed)
                    {
                        frm = null;
                    }
                }
                if (frm == null)
                {
                    loadSource = enumLoadPageSource.NewLoading;
                    frm = this.readPageObj(pageID);
                    if (frm != null)
                    {
                        LastLoadedPage = frm;
                    }
                }
                else
                {
                    loadSource = enumLoadPageSource.PageRing;
                }
            }
            if (frm != null)
            {
                if (loadSource == enumLoadPageSource.NewLoading)
                {
                    if (clsAppGlobals.RunMode)
                    {
                        frm.bOpenForDesign = false;
                    }
                    else
                    {
                        frm.bOpenForDesign = true;
                    }
                    // The dirty flag from before OnDeserialize is put back afterwards, so
                    // deserializing does not count as an edit.
                    bool b = frm.bDirty;
                    frm.OnDeserialize();
                    frm.bDirty = b;
                    this.LoadPageEventHandlers(frm);
                    frm.OnLoadEvents();
                    frmMain.objMainForm.setupPage(frm, -1);
                    LastLoadedPage = null;
                }
            }
            return frm;
        }

        /// <summary>
        /// Returns the blob of one AppData row, or null when the row is missing.
        /// </summary>
        private byte[] GetAppData(int ID)
        {
            byte[] o = null;
            string sql = "Select [DataValue] FROM [AppData] WHERE DataID = ";
            sql += ID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                o = clsADODB.GetBytes(rc.dr, 0);
            }
            rc.Close();
            return o;
        }
        /// <summary>
        /// Deserializes every LicData blob into an ObjectRec and returns them without duplicates: a
        /// record with the same OwnerID and AppID as an earlier one is dropped. It returns null
        /// when there are no records. If any blob fails to deserialize, the method reports it and
        /// returns a one-element array holding null, which callers can tell apart from null. The
        /// finally block closes the reader on every path, that early return included.
        /// </summary>
        public EPControl.ObjectRec[] GetObjectRecs()
        {
            EPControl.ObjectRec[] ret=null;
            int n;
            EPControl.ObjectRec rec;
            bool bOK;
            byte[] bb;
            string sql = "Select [DataValue] FROM [LicData] ";
            clsRec rc = null;
            try
            {
                rc = this.adoObj.GetRecords(sql);
                while (rc.dr.Read())
                {
                    rec = null;
                    bb = clsADODB.GetBytes(rc.dr, 0);
                    bOK = false;
                    try
                    {
                        MemoryStream ms = new MemoryStream(bb);
                        IFormatter formatter = new BinaryFormatter();
                        rec = (EPControl.ObjectRec)(formatter.Deserialize(ms));
                        bOK = (rec != null);
                    }
                    catch (Exception ex)
                    {
                        EPControl.clsAppGlobals.NotifyException(this, ex);
                        ret = new EPControl.ObjectRec[1];
                        ret[0] = null;
                        return ret;
                    }
                    if (bOK)
                    {
                        if (ret == null)
                        {
                            ret = new EPControl.ObjectRec[1];
                            n = 0;
                        }
                        else
                        {
                            n = ret.Length;
                            EPControl.ObjectRec[] ret1 = new EPControl.ObjectRec[n + 1];
                            for (int i = 0; i < n; i++)
                            {
                                // Example: records (A,1), (B,1), (A,1) in that order give two
                                // entries. For the third, n is set to -1 and ret is not replaced,
                                // so it is dropped.
                                if (ret[i].OwnerID == rec.OwnerID && ret[i].AppID == rec.AppID)
                                {
                                    n = -1;
                                    break;
                                }
                                ret1[i] = ret[i];
                            }
                            if (n >= 0)
                            {
                                ret = ret1;
                            }
                        }
                        if (n >= 0)
                        {
                            ret[n] = rec;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                EPControl.clsAppGlobals.NotifyException(this, err);
            }
            finally
            {
                if (rc != null)
                {
                    rc.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// The list is stored as one semicolon-separated string in AppData row 8001; the method
        /// returns null when that string is empty.
        /// </summary>
        public string[] GetPreviousFolders()
        {
            string s = this.adoObj.Get1String("Select [DataValue] FROM [AppData] WHERE DataID = " + clsPrjDB.AppData_PreviousFolder.ToString());
            if (s.Length > 0)
            {
                return s.Split(';');
            }
            return null;
        }

        /// <summary>
        /// Appends a folder to the stored list without checking for duplicates, sets
        /// clsPropFile.PreviousFolders to the new list, and writes the row as text through
        /// ExecuteSQLNoFlag.
        /// </summary>
        public void AddPreviousFolder(string sFolder)
        {
            string s = this.adoObj.Get1String("Select [DataValue] FROM [AppData] WHERE DataID = " + clsPrjDB.AppData_PreviousFolder.ToString());
            string sql;
            if (s.Length > 0)
            {
                s = s + ";" + sFolder;
            }
            else
            {
                s = sFolder;
            }
            if (this.adoObj.RecExists("SELECT DataID FROM AppData WHERE DataID=" + clsPrjDB.AppData_PreviousFolder.ToString()))
            {
                sql = "Update [AppData] SET [DataValue]='" + s.Replace("'", "''") + "' Where DataID=" + clsPrjDB.AppData_PreviousFolder.ToString();
            }
            else
            {
                sql = "INSERT INTO [AppData] ([DataValue], DataID) VALUES ('" + s.Replace("'", "''") + "'," + clsPrjDB.AppData_PreviousFolder.ToString() + ")";
            }
            clsPropFile.PreviousFolders = (s.Split(';'));
            this.adoObj.ExecuteSQLNoFlag(sql);
        }

        /// <summary>
        /// Reads client settings from AppData rows 101 to 7999, each a BinaryFormatter blob. Rows
        /// that fail to deserialize, and settings whose PerformerID is negative, are skipped
        /// without notice. Each kept setting loads its settings and takes the row's DataID as its
        /// ID. The method returns null when nothing is kept.
        /// </summary>
        public PropClientSettingsDesc[] GetClientSettings()
        {
            PropClientSettingsDesc[] objRet = null;
            int ID;
            bool bOK;
            string sql = "Select [DataValue],[DataID] FROM [AppData] WHERE DataID > 100 AND DataID < 8000 ";
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                PropClientSettingsDesc obj = null;
                byte[] bb = clsADODB.GetBytes(rc.dr, 0);
                ID = clsADODB.safeRecInt32(rc.dr, 1);
                bOK = false;
                try
                {
                    MemoryStream ms = new MemoryStream(bb);
                    IFormatter formatter = new BinaryFormatter();
                    obj = (PropClientSettingsDesc)(formatter.Deserialize(ms));
                    bOK = (obj != null);
                    ms.Close();
                }
                catch
                {
                }
                if (bOK)
                {
                    int n = 0;
                    if (obj.objID.PerformerID >= 0)
                    {
                        obj.LoadSettings();
                        obj.ID = ID;
                        if (objRet == null)
                        {
                            objRet = new PropClientSettingsDesc[1];
                        }
                        else
                        {
                            n = objRet.Length;
                            PropClientSettingsDesc[] ret1 = new PropClientSettingsDesc[n + 1];
                            for (int i = 0; i < n; i++)
                            {
                                if (objRet[i].ID == obj.ID)
                                {
                                    n = -1;
                                    break;
                                }
                                ret1[i] = objRet[i];
                            }
                            if (n >= 0)
                            {
                                objRet = ret1;
                            }
                        }
                        if (n >= 0)
                        {
                            objRet[n] = obj;
                        }
                    }
                }
            }
            rc.Close();
            return objRet;
        }

        /// <summary>
        /// Saves a client setting in the 101..7999 range. An existing setting with the same objID
        /// keeps its row ID. Otherwise the ID is the current maximum in the range plus one, and at
        /// least 101; for example, rows 101 and 104 give 105. When the ID changes, the object saves
        /// its settings under the new ID before it is serialized.
        /// </summary>
        public void SaveClientSetting(PropClientSettingsDesc obj)
        {
            int ID=0;
            PropClientSettingsDesc[] objs = this.GetClientSettings();
            int i;
            if (objs != null)
            {
                for (i = 0; i < objs.Length; i++)
                {
                    if (objs[i].objID == obj.objID)
                    {
                        ID = objs[i].ID;
                        break;
                    }
                }
            }
            if (ID <= 100)
            {
                string sql = "SELECT MAX(DataID)+1 FROM AppData WHERE DataID > 100 AND DataID<8000";
                ID = this.adoObj.Get1Int32(sql);
                if (ID <= 100)
                {
                    ID = 101;
                }
            }
            if (ID != obj.ID)
            {
                obj.ID = ID;
                obj.SaveSettings();
            }
            IFormatter formatter = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            byte[] data = null;
            formatter.Serialize(ms, obj);
            // MemoryStream.ToArray still works after Close, so the bytes are taken after the
            // stream is closed.
            ms.Close();
            data = ms.ToArray();
            this.SetAppData(data, ID);
        }

        public void SaveTraceConfig(TraceList obj)
        {
            if (obj != null)
            {
                byte[] data = obj.CopyToMem();
                this.SetAppData(data, clsPrjDB.AppData_TracingConfig);
            }
        }
        /// <summary>
        /// Passes null to TraceList.GetFromMem when the row does not exist.
        /// </summary>
        public TraceList ReadTraceConfig()
        {
            byte[] bs = this.GetAppData(clsPrjDB.AppData_TracingConfig);
            return TraceList.GetFromMem(bs);
        }
        public void DeleteAppDate(int ID)
        {
            string sql = "DELETE FROM AppData WHERE DataID=";
            sql += ID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// Returns an empty string for an unknown page.
        /// </summary>
        public string GetPageNameByInstanceID(int pageID)
        {
            string sql = "Select Page.PageName FROM Page WHERE Page.PageID = ";
            sql += pageID.ToString();
            clsRec o = this.adoObj.GetRecords(sql);
            string ret = "";
            if (o.dr.Read())
            {
                ret = clsADODB.safeRecString(o.dr, 0);
            }
            o.Close();
            return ret;
        }
        /// <summary>
        /// Defaults to project 1 and an empty name when the template does not exist.
        /// </summary>
        public int GetPrjIDByPageTemplateID(int pageTemplateID,out string pageTemplateName)
        {
            int prj = 1;
            string sql = "Select PageTemplate.PageTemplateName,PageTemplate.PrjID FROM PageTemplate WHERE PageTemplate.PageTemplateID = " + pageTemplateID.ToString();
            clsRec o = this.adoObj.GetRecords(sql);
            pageTemplateName = "";
            if (o.dr.Read())
            {
                pageTemplateName = clsADODB.safeRecString(o.dr, 0);
                prj = clsADODB.safeRecInt32(o.dr, 1);
            }
            o.Close();
            return prj;
        }

        /// <summary>
        /// Reads the serialized page from its template, joined on PageTemplateID, by position: 0
        /// blob, 1 template ID, 2 instance name, 3 template name, 4 project. With no row the blob
        /// is null, and the outputs keep 0 and empty strings.
        /// </summary>
        private byte[] GetPage(int pageID, out int PrjID, out int PageTemplateID, out string PageTemplateName, out string sName)
        {
            byte[] o = null;
            string sql = "Select PageTemplate.[Page],PageTemplate.PageTemplateID,Page.PageName,PageTemplate.PageTemplateName,PageTemplate.PrjID FROM PageTemplate INNER JOIN Page ON PageTemplate.PageTemplateID = Page.PageTemplateID WHERE Page.PageID = ";
            sql += pageID.ToString();
            PageTemplateID = 0;
            PrjID = 0;
            sName = "";
            PageTemplateName = "";
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                PageTemplateID = (int)rc.dr[1];
                sName = clsADODB.safeRecString(rc.dr, 2);
                PageTemplateName = clsADODB.safeRecString(rc.dr, 3);
                PrjID = clsADODB.safeRecInt32(rc.dr, 4);
                o = clsADODB.GetBytes(rc.dr, 0);
            }
            rc.Close();
            return o;
        }
        /// <summary>
        /// True when no other project has the trimmed name, as it would be stored.
        /// </summary>
        public bool CheckPrjNewName(int PrjID, string name)
        {
            string sql = "SELECT PrjID FROM Project WHERE PrjName='";
            sql += CHKstr(name.Trim(),50).Replace("'", "''");
            sql += "' AND PrjID<>";
            sql += PrjID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Renames a task unless another task already has the name; on a clash it returns false
        /// without changes. The stored name is trimmed and cut to 50 characters.
        /// </summary>
        public bool ChangeTaskName(int nTaskID, string name)
        {
            string sql = "SELECT Top 1 TaskID FROM Tasks WHERE TaskName='";
            sql += name.Replace("'", "''");
            sql += "' AND TaskID<>";
            sql += nTaskID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            sql = "UPDATE Tasks SET TaskName='";
            sql += CHKstr(name.Trim(),50).Replace("'", "''");
            sql += "' WHERE TaskID = ";
            sql += nTaskID.ToString();
            this.adoObj.ExecuteSQL(sql);
            return true;
        }
        public bool ChangeUserGroupName(int nGroupID, string name)
        {
            string sql = "SELECT Top 1 GroupID FROM UserGroup WHERE GroupName='";
            sql += CHKstr(name,50).Replace("'", "''");
            sql += "' AND GroupID<>";
            sql += nGroupID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            sql = "UPDATE UserGroup SET GroupName='";
            sql += CHKstr(name.Trim(),50).Replace("'", "''");
            sql += "' WHERE GroupID = ";
            sql += nGroupID.ToString();
            this.adoObj.ExecuteSQL(sql);
            return true;
        }
        /// <summary>
        /// Members are detached first, with GroupID set to NULL, so no account keeps pointing at
        /// the deleted group.
        /// </summary>
        public void DeleteUserGroup(int GroupID)
        {
            string sql;
            sql = "UPDATE Account SET GroupID=NULL WHERE GroupID=";
            sql += GroupID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM userGroup WHERE GroupID=";
            sql += GroupID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Creates a group with a random unused non-zero ID and returns that ID, or 0 when the name
        /// is taken. An nParentID of 0 or below leaves out the ParentID column, which gives a
        /// top-level group.
        /// </summary>
        public int CreateUserGroup(int nParentID, string name)
        {
            string sql = "SELECT Top 1 GroupID FROM UserGroup WHERE GroupName='";
            sql += CHKstr(name,50).Replace("'", "''");
            sql += "'";
            if (this.adoObj.RecExists(sql))
            {
                return 0;
            }
            int n = 0;
            Random rn = new Random(unchecked(~(int)DateTime.Now.Ticks));
            do
            {
                do
                {
                    n = rn.Next();
                } while (n == 0);
                sql = "SELECT GroupID FROM UserGroup WHERE GroupID=";
                sql += n.ToString();
                if (this.adoObj.RecExists(sql))
                {
                    n = 0;
                }
            } while (n == 0);
            sql = "INSERT INTO UserGroup (GroupID,GroupName";
            if (nParentID > 0)
            {
                sql += ",ParentID";
            }
            sql += ") VALUES (";
            sql += n.ToString();
            sql += ",'";
            sql += name.Replace("'", "''");
            sql += "'";
            if (nParentID > 0)
            {
                sql += ",";
                sql += nParentID.ToString();
            }
            sql += ")";
            this.adoObj.ExecuteSQL(sql);
            return n;
        }

        public bool CheckNewTaskName(string name)
        {
            string sql = "SELECT TaskID FROM Tasks WHERE TaskName='";
            sql += name.Trim().Replace("'", "''");
            sql += "'";
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Login clash check across all accounts; no account is left out of it.
        /// </summary>
        public bool CheckNewLogin(string name)
        {
            string sql = "SELECT AccID FROM Account WHERE Login='";
            sql += name.Replace("'", "''");
            sql += "'";
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return true;
        }
        public bool CheckNewPrjName(string name)
        {
            string sql = "SELECT PrjID FROM Project WHERE PrjName='";
            sql += name.Trim().Replace("'", "''");
            sql += "'";
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return true;
        }

        public void setParentPrj(int ParentID, int PrjID)
        {
            string sql = "UPDATE Project SET ParentID=";
            sql += ParentID.ToString();
            sql += " WHERE PrjID=";
            sql += PrjID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        public void setActionPrj(int ActionID, int PrjID)
        {
            string sql = "UPDATE Actions SET PrjID=";
            sql += PrjID.ToString();
            sql += " WHERE ActionID=";
            sql += ActionID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        public void setTaskPrj(int TaskID, int PrjID)
        {
            string sql = "UPDATE Tasks SET PrjID=";
            sql += PrjID.ToString();
            sql += " WHERE TaskID=";
            sql += TaskID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }


        /// <summary>
        /// A ParentID of 0 or below makes the group top-level with a NULL parent, matching
        /// readSubGroups(0).
        /// </summary>
        public void setActGroupParent(int ParentID, int GroupID)
        {
            string sql = "UPDATE ActionGroup SET ParentID=";
            if (ParentID <= 0)
            {
                sql += "NULL";
            }
            else
            {
                sql += ParentID.ToString();
            }
            sql += " WHERE GroupID=";
            sql += GroupID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// For a saved action (nID not 0) its own row is left out, so keeping the current name
        /// passes.
        /// </summary>
        public bool CheckNewActionName(clsAction objAct)
        {
            string sql = "SELECT ActionID FROM Actions WHERE ActionName='";
            sql += CHKstr(objAct.sName, 50).Replace("'", "''");
            sql += "'";
            if (objAct.nID != 0)
            {
                sql += " AND ActionID <> ";
                sql += objAct.nID.ToString();
            }
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            return true;
        }
        public void UpdateActionName(clsAction objAct)
        {
            string sql = "UPDATE Actions SET ActionName='";
            sql += CHKstr(objAct.sName, 50).Replace("'", "''");
            sql += "' WHERE ActionID=";
            sql += objAct.nID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        public void UpdatePrjName(int prjID, string name)
        {
            string sql = "UPDATE Project SET PrjName='";
            sql += CHKstr(name.Trim(),50).Replace("'", "''");
            sql += "' WHERE PrjID = ";
            sql += prjID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        public void UpdatePrjHomePage(clsPrj objPrj)
        {
            string sql = "UPDATE Project SET HomePageID=";
            sql += objPrj.nHomePageID.ToString();
            sql += " WHERE PrjID = ";
            sql += objPrj.nPrjID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        public void UpdatePrjSecurity(clsPrj objPrj)
        {
            string sql = "UPDATE Project SET Protected=";
            sql += ((int)objPrj.security).ToString();
            sql += " WHERE PrjID = ";
            sql += objPrj.nPrjID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// IsTask picks the table, and the ID is looked up as given.
        /// </summary>
        public string GetTaskActionName(int ID, bool IsTask)
        {
            string sql;
            if (IsTask)
            {
                sql = "SELECT TaskName FROM Tasks WHERE TaskID=";
            }
            else
            {
                sql = "SELECT ActionName FROM Actions WHERE ActionID=";
            }
            sql += ID.ToString();
            return this.adoObj.Get1String(sql);
        }
        /// <summary>
        /// Creates a task with a random unused non-zero ID and returns that ID. Without a project,
        /// it uses the logged-in user's project, else project 1. The name is cut to 50 characters.
        /// </summary>
        public int CreateTask(int PrjID, string sName)
        {
            int n = 0;
            Random rn = new Random(unchecked(~(int)DateTime.Now.Ticks));
            do
            {
                do
                {
                    n = rn.Next();
                } while (n == 0);
                string sql = "SELECT TaskID FROM Tasks WHERE TaskID=" + n.ToString();
                if (this.adoObj.RecExists(sql))
                {
                    n = 0;
                }
            } while (n == 0);
            if (PrjID <= 0)
            {
                if (frmMain.objMainForm.Loggedin())
                    PrjID = frmMain.objMainForm.FindUserPrj();
                else
                    PrjID = 1;
            }
            string sql2 = "INSERT INTO Tasks (TaskID,PrjID,TaskName) VALUES (";
            sql2 += n.ToString();
            sql2 += ",";
            sql2 += PrjID.ToString();
            sql2 += ",'";
            sql2 += CHKstr(sName,50).Replace("'", "''");
            sql2 += "')";
            this.adoObj.ExecuteSQL(sql2);
            return n;
        }
        /// <summary>
        /// Creates a project under parentID with a random unused ID, gives it a home page from
        /// CreatePage, and returns it as read back from the database.
        /// </summary>
        public clsPrj CreateProject(int parentID, string sName)
        {
            int n = 0;
            Random rn = new Random(unchecked(~(int)DateTime.Now.Ticks));
            do
            {
                do
                {
                    n = rn.Next();
                } while (n == 0);
                string sql = "SELECT PrjID FROM Project WHERE PrjID=" + n.ToString();
                if (this.adoObj.RecExists(sql))
                {
                    n = 0;
                }
            } while (n == 0);
            string sql2 = "INSERT INTO Project (PrjID,ParentID,PrjName) VALUES (";
            sql2 += n.ToString();
            sql2 += ",";
            sql2 += parentID.ToString();
            sql2 += ",'";
            sql2 += CHKstr(sName,50).Replace("'", "''");
            sql2 += "')";
            this.adoObj.ExecuteSQL(sql2);
            clsPageHeader ph = this.CreatePage(n);
            if (ph != null)
            {
                sql2 = "UPDATE Project SET HomePageID=";
                sql2 += ph.pageID.ToString();
                sql2 += " WHERE PrjID=";
                sql2 += n.ToString();
                this.adoObj.ExecuteSQL(sql2);
            }
            return this.readPrj(n);
        }
        /// <summary>
        /// Seven action columns, in the order ReadAction reads them by position: 0 PrjID, 1
        /// ActionID, 2 ActionName, 3 PageID, 4 ComponentID, 5 MethodID, 6 Parameters. Queries that
        /// need taskActID append it after these.
        /// </summary>
        private string actFieldsSQLstring()
        {
            return "Actions.PrjID,Actions.ActionID,Actions.ActionName,Actions.PageID,Actions.ComponentID,Actions.MethodID,Actions.Parameters";
        }

        /// <summary>
        /// An nPageID of 0 selects app-level actions, which are stored with a NULL PageID.
        /// </summary>
        public int GetActionCount(int nPageID, int nControlID, int nMethodID)
        {
            string sql = "SELECT Count(*) FROM Actions WHERE PageID";
            if (nPageID == 0)
            {
                sql += " Is Null ";
            }
            else
            {
                sql += "=";
                sql += nPageID.ToString();
            }
            sql += " AND ComponentID=";
            sql += nControlID.ToString();
            sql += " AND MethodID=";
            sql += nMethodID.ToString();
            return this.adoObj.Get1Int32(sql);
        }

        /// <summary>
        /// Returns the actions of one method of one component, or null when there are none; the
        /// array grows by one per row.
        /// </summary>
        public clsAction[] GetActions(int nPageID, int nControlID, int nMethodID)
        {
            int j;
            clsAction[] acts = null;
            clsAction act;
            string sql = "SELECT " + this.actFieldsSQLstring();
            sql += " FROM Actions WHERE PageID";
            if (nPageID == 0)
            {
                sql += " Is Null ";
            }
            else
            {
                sql += "=";
                sql += nPageID.ToString();
            }
            sql += " AND ComponentID=";
            sql += nControlID.ToString();
            sql += " AND MethodID=";
            sql += nMethodID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                act = this.ReadAction(null, rc);
                if (acts == null)
                {
                    j = 0;
                    acts = new clsAction[1];
                }
                else
                {
                    j = acts.Length;
                    clsAction[] acts1 = new clsAction[j + 1];
                    for (int i = 0; i < j; i++)
                    {
                        acts1[i] = acts[i];
                    }
                    acts = acts1;
                }
                acts[j] = act;
            }
            rc.Close();
            return acts;
        }

        /// <summary>
        /// Same as the overload above, without the method filter.
        /// </summary>
        public clsAction[] GetActions(int nPageID, int nControlID)
        {
            int j;
            clsAction[] acts = null;
            clsAction act;
            string sql = "SELECT " + this.actFieldsSQLstring();
            sql += " FROM Actions WHERE PageID";
            if (nPageID == 0)
            {
                sql += " Is Null ";
            }
            else
            {
                sql += "=";
                sql += nPageID.ToString();
            }
            sql += " AND ComponentID=";
            sql += nControlID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                act = this.ReadAction(null, rc);
                if (acts == null)
                {
                    j = 0;
                    acts = new clsAction[1];
                }
                else
                {
                    j = acts.Length;
                    clsAction[] acts1 = new clsAction[j + 1];
                    for (int i = 0; i < j; i++)
                    {
                        acts1[i] = acts[i];
                    }
                    acts = acts1;
                }
                acts[j] = act;
            }
            rc.Close();
            return acts;
        }

        /// <summary>
        /// Lists the tasks that use an action or sub-task in their then-list, followed by those
        /// that use it in their else-list, so a task present in both appears twice. With bIsTask
        /// the ID is matched in its negative form; for example, task 42 is matched as ActionID=-42.
        /// Names are looked up with one query per task after the list reader is closed.
        /// </summary>
        public ActionTaskHeader[] GetTasksByAction(int ActID,bool bIsTask)
        {
            ActionTaskHeader[] hs = null;
            string sql = "SELECT Count(1) FROM (SELECT DISTINCT TaskID FROM TaskActions WHERE ActionID=";
            if (bIsTask)
            {
                sql += "-";
            }
            sql += ActID.ToString();
            sql += ")";
            int nv = this.adoObj.Get1Int32(sql);
            int j;
            if (nv > 0)
            {
                j = 0;
                hs = new ActionTaskHeader[nv];
                sql = "SELECT DISTINCT TaskID FROM TaskActions WHERE ActionID=";
                if (bIsTask)
                {
                    sql += "-";
                }
                sql += ActID.ToString();
                clsRec rc = this.adoObj.GetRecords(sql);
                while (rc.dr.Read())
                {
                    if (j >= nv)
                    {
                        break;
                    }
                    hs[j] = new ActionTaskHeader();
                    hs[j].ActionID = ActID;
                    hs[j].IsAction = bIsTask;
                    hs[j].TaskID = clsADODB.safeRecInt32(rc.dr, 0);
                    j++;
                }
                rc.Close();
                j = 0;
                for (; j < nv; j++)
                {
                    sql = "SELECT TaskName FROM Tasks WHERE TaskID=" + hs[j].TaskID.ToString();
                    hs[j].TaskName = adoObj.Get1String(sql);
                }
            }
            ActionTaskHeader[] hs2 = GetTasksByAction2(ActID, bIsTask);
            if (hs2 != null)
            {
                if (hs == null)
                {
                    hs = hs2;
                }
                else
                {
                    int l1 = hs.Length;
                    ActionTaskHeader[] hs3 = new ActionTaskHeader[l1 + hs2.Length];
                    for (int i = 0; i < l1; i++)
                    {
                        hs3[i] = hs[i];
                    }
                    for (int i = 0; i < hs2.Length; i++)
                    {
                        hs3[i + l1] = hs2[i];
                    }
                    hs = hs3;
                }
            }
            return hs;
        }

        /// <summary>
        /// Else-list counterpart; it returns null when TaskActions2 is not available or holds no
        /// match.
        /// </summary>
        protected ActionTaskHeader[] GetTasksByAction2(int ActID, bool bIsTask)
        {
            ActionTaskHeader[] hs = null;
            if (this.bTaskAction2)
            {
                string sql = "SELECT Count(1) FROM (SELECT DISTINCT TaskID FROM TaskActions2 WHERE ActionID=";
                if (bIsTask)
                {
                    sql += "-";
                }
                sql += ActID.ToString();
                sql += ")";
                int nv = this.adoObj.Get1Int32(sql);
                int j;
                if (nv > 0)
                {
                    j = 0;
                    hs = new ActionTaskHeader[nv];
                    sql = "SELECT DISTINCT TaskID FROM TaskActions2 WHERE ActionID=";
                    if (bIsTask)
                    {
                        sql += "-";
                    }
                    sql += ActID.ToString();
                    clsRec rc = this.adoObj.GetRecords(sql);
                    while (rc.dr.Read())
                    {
                        if (j >= nv)
                        {
                            break;
                        }
                        hs[j] = new ActionTaskHeader();
                        hs[j].ActionID = ActID;
                        hs[j].IsAction = bIsTask;
                        hs[j].TaskID = clsADODB.safeRecInt32(rc.dr, 0);
                        j++;
                    }
                    rc.Close();
                    j = 0;
                    for (; j < nv; j++)
                    {
                        sql = "SELECT TaskName FROM Tasks WHERE TaskID=" + hs[j].TaskID.ToString();
                        hs[j].TaskName = adoObj.Get1String(sql);
                    }
                }
            }
            return hs;
        }
        /// <summary>
        /// Lists the events bound to a task (bIsTask, IsAction 0) or to an action (any non-zero
        /// IsAction). Their display names come from the main form after the reader is closed.
        /// </summary>
        public ActionEventHeader[] GetEventsByAction(int ActID, bool bIsTask)
        {
            ActionEventHeader[] hs = null;
            string sql = "SELECT Count(1) FROM Events WHERE TaskID=" + ActID.ToString() + " AND IsAction";
            if (bIsTask)
            {
                sql += "=0";
            }
            else
            {
                sql += "<>0";
            }
            int nv = this.adoObj.Get1Int32(sql);
            int j;
            if (nv > 0)
            {
                j = 0;
                hs = new ActionEventHeader[nv];
                sql = "SELECT PageID,ControlID,EventID FROM Events WHERE TaskID=" + ActID.ToString() + " AND IsAction";
                if (bIsTask)
                {
                    sql += "=0";
                }
                else
                {
                    sql += "<>0";
                }
                clsRec rc = this.adoObj.GetRecords(sql);
                while (rc.dr.Read())
                {
                    if (j >= nv)
                    {
                        break;
                    }
                    hs[j] = new ActionEventHeader();
                    hs[j].ActionID = ActID;
                    hs[j].PageID = clsADODB.safeRecInt32(rc.dr, 0);
                    hs[j].ControlID = clsADODB.safeRecInt32(rc.dr, 1);
                    hs[j].EventID = clsADODB.safeRecInt32(rc.dr, 2);
                    j++;
                }
                rc.Close();
                j = 0;
                for (; j < nv; j++)
                {
                    hs[j].EventName = frmMain.objMainForm.GetEventName(hs[j].PageID, hs[j].ControlID, hs[j].EventID);
                }
            }
            return hs;
        }
        /// <summary>
        /// Deletes the task's then-list, its else-list and the task row. Entries in other tasks
        /// that call this one as -TaskID are left; CleanUpTasks removes such dangling entries.
        /// </summary>
        public void DelTask(int nTaskID)
        {
            string sql = "DELETE FROM TaskActions WHERE TaskID=";
            sql += nTaskID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM TaskActions2 WHERE TaskID=";
            sql += nTaskID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM Tasks WHERE TaskID=";
            sql += nTaskID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        public void DelTaskFromGroup(int nTaskID, int nGroupID)
        {
            string sql = "DELETE FROM TaskGroup WHERE TaskID=";
            sql += nTaskID.ToString();
            sql += " AND GroupID = ";
            sql += nGroupID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// Removes every use of an action (direct event bindings and entries in either list) before
        /// the row itself, so no list entry is left pointing at a deleted action. Tasks emptied
        /// this way remain until DeleteEmptyTasks runs.
        /// </summary>
        public void DelAction(int nActionID)
        {
            string sql = "DELETE FROM Events WHERE IsAction=1 AND TaskID=";
            sql += nActionID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM TaskActions2 WHERE ActionID=";
            sql += nActionID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM TaskActions WHERE ActionID=";
            sql += nActionID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM Actions WHERE ActionID=";
            sql += nActionID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        public void DelActionFromGroup(int nActionID, int nGroupID)
        {
            string sql = "DELETE FROM ActGroup WHERE ActionID=";
            sql += nActionID.ToString();
            sql += " AND GroupID = ";
            sql += nGroupID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// Removes every entry of the action from the chosen list, whatever its ActionOrder;
        /// DelActionFromtask removes a single entry.
        /// </summary>
        public void DelAction2task(int nTaskID, int nActionID, bool bIsElse)
        {
            string sql;
            if (bIsElse)
            {
                sql = "DELETE FROM TaskActions2 WHERE TaskID=";
            }
            else
            {
                sql = "DELETE FROM TaskActions WHERE TaskID=";
            }
            sql += nTaskID.ToString();
            sql += " AND ActionID=";
            sql += nActionID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// Removes everything tied to one control on a page: list entries that use its actions, the
        /// actions themselves, its event bindings, and finally tasks that became empty. List
        /// entries go first because they are found by joining through Actions.
        /// </summary>
        public void DeleteActions(int PageID, int CtrlID)
        {
            string sql = "DELETE TaskActions.* ";
            sql += "FROM Actions INNER JOIN TaskActions ON Actions.ActionID = TaskActions.ActionID ";
            string s = sql;
            sql = s + "WHERE (((Actions.PageID)=" + PageID.ToString() + ") AND ((Actions.ComponentID)=" + CtrlID.ToString() + "))";
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE TaskActions.* ";
            sql += "FROM Actions INNER JOIN TaskActions2 AS TaskActions ON Actions.ActionID = TaskActions.ActionID ";
            s = sql;
            sql = s + "WHERE (((Actions.PageID)=" + PageID.ToString() + ") AND ((Actions.ComponentID)=" + CtrlID.ToString() + "))";
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM Actions WHERE Actions.PageID=";
            sql += PageID.ToString();
            sql += " AND ComponentID=";
            sql += CtrlID.ToString();
            this.adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM Events WHERE PageID=";
            sql += PageID.ToString();
            sql += " AND ControlID=";
            sql += CtrlID.ToString();
            this.adoObj.ExecuteSQL(sql);
            this.DeleteEmptyTasks();
        }

        /// <summary>
        /// Deletes tasks whose then-list and else-list are both empty, together with the entries
        /// that call them as sub-tasks. It repeats until none is left, since removing a sub-task
        /// entry can empty the task that held it. Example: task A holds only -B and B is empty.
        /// Pass 1 deletes B and the entry -B, pass 2 deletes A, and pass 3 finds nothing and stops.
        /// </summary>
        public void DeleteEmptyTasks()
        {
            string sql;
            DataTable et;
            while (true)
            {
                sql = "SELECT Tasks.TaskID,TaskActions.ActionID,TaskActions2.ActionID FROM (Tasks LEFT JOIN TaskActions ON Tasks.TaskID=TaskActions.TaskID) LEFT JOIN TaskActions2 ON Tasks.TaskID=TaskActions2.TaskID WHERE TaskActions.ActionID is null AND TaskActions2.ActionID is null";
                et = this.adoObj.GetDataTable(sql);
                if (et.Rows.Count > 0)
                {
                    for (int i = 0; i < et.Rows.Count; i++)
                    {
                        sql = "DELETE FROM Tasks WHERE TaskID=" + et.Rows[i][0].ToString();
                        this.adoObj.ExecuteSQL(sql);
                        sql = "DELETE FROM TaskActions WHERE ActionID=-" + et.Rows[i][0].ToString();
                        this.adoObj.ExecuteSQL(sql);
                        sql = "DELETE FROM TaskActions2 WHERE ActionID=-" + et.Rows[i][0].ToString();
                        this.adoObj.ExecuteSQL(sql);
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the display name and ActionOrder of one list entry. Order defaults to 100 and
        /// the name to an empty string, which is also the result for an else-list request when
        /// TaskActions2 is not available. A sub-task is stored as -TaskID, so a positive ID is
        /// negated and joined on Tasks.TaskID = -ActionID.
        /// </summary>
        public void GetTaskAction(int nTaskID, int nActionID, bool isTask, bool bIsElse, out string ActName, out int Order)
        {
            Order = 100;
            ActName = "";
            if (bIsElse && !this.bTaskAction2)
            {
                return;
            }
            string sql;
            if (isTask)
            {
                if (bIsElse)
                {
                    sql = "SELECT Tasks.TaskName,TaskActions.ActionOrder FROM Tasks INNER JOIN TaskActions2 AS TaskActions ON Tasks.TaskID=-TaskActions.ActionID WHERE TaskActions.TaskID=";
                }
                else
                {
                    sql = "SELECT Tasks.TaskName,TaskActions.ActionOrder FROM Tasks INNER JOIN TaskActions ON Tasks.TaskID=-TaskActions.ActionID WHERE TaskActions.TaskID=";
                }
                if (nActionID > 0)
                {
                    nActionID = -nActionID;
                }
            }
            else
            {
                if (bIsElse)
                {
                    sql = "SELECT Actions.ActionName,TaskActions.ActionOrder FROM Actions INNER JOIN TaskActions2 AS TaskActions ON Actions.ActionID=TaskActions.ActionID WHERE TaskActions.TaskID=";
                }
                else
                {
                    sql = "SELECT Actions.ActionName,TaskActions.ActionOrder FROM Actions INNER JOIN TaskActions ON Actions.ActionID=TaskActions.ActionID WHERE TaskActions.TaskID=";
                }
            }
            sql += nTaskID.ToString();
            sql += " AND TaskActions.ActionID = ";
            sql += nActionID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                ActName = clsADODB.safeRecString(rc.dr, 0);
                Order = clsADODB.safeRecInt32(rc.dr, 1);
            }
            rc.Close();
        }
        /// <summary>
        /// Returns the ActionOrder of the entry at 0-based position nIndex, taken in ActionOrder,
        /// or -1 when nIndex is out of range; for example, orders 100, 200, 300 with nIndex 1 give
        /// 200.
        /// </summary>
        public int GetActionOrderByIndex(int nTaskID, int nIndex, bool bIsElse)
        {
            int nRet = -1;
            string sql;
            if (bIsElse)
            {
                sql = "SELECT ActionOrder FROM TaskActions2 WHERE TaskID=";
            }
            else
            {
                sql = "SELECT ActionOrder FROM TaskActions WHERE TaskID=";
            }
            sql += nTaskID.ToString();
            sql += " ORDER BY ActionOrder";
            int n = 0;
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                if (n == nIndex)
                {
                    nRet = clsADODB.safeRecInt32(rc.dr, 0);
                    break;
                }
                n++;
            }
            rc.Close();
            return nRet;
        }

        /// <summary>
        /// With an index out of range the order is -1, which matches no row, so nothing is deleted.
        /// </summary>
        public void DelActionFromtaskByIndex(int nTaskID, int nActionID, int nIndex, bool bIsElse)
        {
            int n = this.GetActionOrderByIndex(nTaskID, nIndex, bIsElse);
            this.DelActionFromtask(nTaskID, nActionID, n, bIsElse);
        }
        /// <summary>
        /// Deletes the single entry with this ID and order, leaving other entries of the same
        /// action untouched.
        /// </summary>
        public void DelActionFromtask(int nTaskID, int nActionID, int nOrder, bool bIsElse)
        {
            string sql;
            if (bIsElse)
            {
                sql = "DELETE FROM TaskActions2 WHERE TaskID=";
            }
            else
            {
                sql = "DELETE FROM TaskActions WHERE TaskID=";
            }
            sql += nTaskID.ToString();
            sql += " AND ActionID=";
            sql += nActionID.ToString();
            sql += " AND ActionOrder=";
            sql += nOrder.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        public int GetActionPrj(int nActID)
        {
            string sql = "SELECT PrjID FROM Actions WHERE ActionID=";
            sql += nActID.ToString();
            return this.adoObj.Get1Int32(sql);
        }
        public int GetTaskPrj(int nTaskID)
        {
            string sql = "SELECT PrjID FROM Tasks WHERE TaskID=";
            sql += nTaskID.ToString();
            return this.adoObj.Get1Int32(sql);
        }
        public int GetTaskGroup(int nTaskID)
        {
            string sql = "SELECT GroupID FROM TaskGroup WHERE TaskID=";
            sql += nTaskID.ToString();
            return this.adoObj.Get1Int32(sql);
        }
        /// <summary>
        /// Always returns true; a key that matches nothing changes nothing.
        /// </summary>
        public bool ReplaceAction(int nTaskID, int nActionOrder, int nExistActID, int nNewActID, bool bIsElse)
        {
            string sql;
            if (bIsElse)
            {
                sql = "UPDATE TaskActions2 SET ActionID = ";
            }
            else
            {
                sql = "UPDATE TaskActions SET ActionID = ";
            }
            sql += nNewActID.ToString();
            sql += " WHERE TaskID=";
            sql += nTaskID.ToString();
            sql += " AND ActionID=";
            sql += nExistActID.ToString();
            sql += " AND ActionOrder=";
            sql += nActionOrder.ToString();
            this.adoObj.ExecuteSQL(sql);
            return true;
        }
        public int GetActionGroup(int nActionID)
        {
            string sql = "SELECT GroupID FROM ActGroup WHERE ActionID = ";
            sql += nActionID.ToString();
            return this.adoObj.Get1Int32(sql);
        }
        /// <summary>
        /// Appends an entry to the end of a task's then-list or else-list and returns its
        /// ActionOrder. Sub-tasks are stored as -TaskID, and RemoveTaskActionConstraint is called
        /// before such an entry is written. The order is the current maximum plus 100, or 100 for
        /// an empty list; for example, orders 100 and 300 give 400, which leaves room between
        /// entries.
        /// </summary>
        public int AddAction2task(int nTaskID, int nActionID, bool bIsTask, bool bIsElse)
        {
            if (bIsTask)
            {
                if (nActionID > 0)
                {
                    nActionID = -nActionID;
                }
                adoObj.RemoveTaskActionConstraint();
            }
            string sql;
            if (bIsElse)
            {
                sql = "SELECT Max(ActionOrder)+100 FROM TaskActions2 WHERE TaskID=";
            }
            else
            {
                sql = "SELECT Max(ActionOrder)+100 FROM TaskActions WHERE TaskID=";
            }
            sql += nTaskID.ToString();
            int i = this.adoObj.Get1Int32(sql);
            if (i < 100)
            {
                i = 100;
            }
            if (bIsElse)
            {
                sql = "INSERT INTO TaskActions2 (TaskID,ActionID,ActionOrder) VALUES (";
            }
            else
            {
                sql = "INSERT INTO TaskActions (TaskID,ActionID,ActionOrder) VALUES (";
            }
            sql += nTaskID.ToString();
            sql += ",";
            sql += nActionID.ToString();
            sql += ",";
            sql += i.ToString();
            sql += ")";

            this.adoObj.ExecuteSQL(sql);
            return i;
        }
        /// <summary>
        /// Deletes list entries, in both lists, whose ActionID matches neither an action nor a task
        /// as -TaskID. Example: entry (7, -15) is removed when there is no task 15 and no action
        /// -15.
        /// </summary>
        public void CleanUpTasks()
        {
            string sql = "SELECT TaskActions.TaskID,TaskActions.ActionID, Tasks.TaskID,Actions.ActionID ";
            sql += "FROM Actions RIGHT JOIN (TaskActions LEFT JOIN Tasks ON -TaskActions.ActionID=Tasks.TaskID) ";
            sql += "ON Actions.ActionID=TaskActions.ActionID ";
            sql += "WHERE Tasks.TaskID Is Null ";
            sql += "And Actions.ActionID Is Null ";
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                sql = "DELETE FROM TaskActions WHERE TaskActions.TaskID=" + rc.dr[0].ToString() + " and TaskActions.ActionID=" + rc.dr[1].ToString();
                this.adoObj.ExecuteSQL(sql);
            }
            rc.Close();
            sql = "SELECT TaskActions.TaskID,TaskActions.ActionID, Tasks.TaskID,Actions.ActionID ";
            sql += "FROM Actions RIGHT JOIN (TaskActions2 AS TaskActions LEFT JOIN Tasks ON -TaskActions.ActionID=Tasks.TaskID) ";
            sql += "ON Actions.ActionID=TaskActions.ActionID ";
            sql += "WHERE Tasks.TaskID Is Null ";
            sql += "And Actions.ActionID Is Null ";
            rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                sql = "DELETE FROM TaskActions2 WHERE TaskActions2.TaskID=" + rc.dr[0].ToString() + " and TaskActions2.ActionID=" + rc.dr[1].ToString();
                this.adoObj.ExecuteSQL(sql);
            }
            rc.Close();
        }
        /// <summary>
        /// Swaps the entries at 0-based positions n1 and n2 of a list. n gains 1 when position n1
        /// is found and 2 when n2 is found, so 3 means both were found. Equal positions, a missing
        /// position, or a failed swap return false.
        /// </summary>
        public bool SwitchActions(int taskID, int n1, int n2, bool bIsElse)
        {
            if (n1 == n2)
            {
                return false;
            }
            string sql = "SELECT ActionID,ActionOrder FROM ";
            if (bIsElse)
            {
                sql += "TaskActions2 WHERE TaskID=";
            }
            else
            {
                sql += "TaskActions AS TaskActions WHERE TaskID=";
            }
            sql += taskID.ToString();
            sql += " ORDER BY ActionOrder";
            int act1 = -1;
            int order1 = -1;
            int act2 = -1;
            int order2 = -1;
            int i = 0;
            int n = 0;
            clsRec rc = this.adoObj.GetRecords(sql);
            while (rc.dr.Read())
            {
                if (i == n1)
                {
                    act1 = clsADODB.safeRecInt32(rc.dr, 0);
                    order1 = clsADODB.safeRecInt32(rc.dr, 1);
                    n++;
                }
                else if (i == n2)
                {
                    act2 = clsADODB.safeRecInt32(rc.dr, 0);
                    order2 = clsADODB.safeRecInt32(rc.dr, 1);
                    n += 2;
                }
                if (n == 3)
                {
                    break;
                }
                i++;
            }
            rc.Close();
            if (n != 3)
            {
                return false;
            }
            return this.SwitchActions(taskID, act1, order1, act2, order2, bIsElse);
        }
        /// <summary>
        /// Swaps the ActionOrder of two entries by deleting both rows and inserting them again with
        /// their orders exchanged; for example, (5 at 100) and (-9 at 200) become (5 at 200) and
        /// (-9 at 100). Both referenced items must still exist, a positive ID as an action and a
        /// negative one as a task; otherwise nothing changes and the method returns false.
        /// </summary>
        public bool SwitchActions(int taskID, int act1, int order1, int act2, int order2,bool bIsElse)
        {
            string sql;
            if (act1 > 0)
            {
                sql = "SELECT ActionID FROM Actions WHERE ActionID=" + act1.ToString();
            }
            else
            {
                sql = "SELECT TaskID FROM Tasks WHERE TaskID=" + (-act1).ToString();
            }
            if (!this.adoObj.RecExists(sql))
            {
                return false;
            }
            if (act2 > 0)
            {
                sql = "SELECT ActionID FROM Actions WHERE ActionID=" + act2.ToString();
            }
            else
            {
                sql = "SELECT TaskID FROM Tasks WHERE TaskID=" + (-act2).ToString();
            }
            if (!this.adoObj.RecExists(sql))
            {
                return false;
            }

            if (bIsElse)
            {
                sql = "DELETE FROM TaskActions2 WHERE TaskID=";
            }
            else
            {
                sql = "DELETE FROM TaskActions WHERE TaskID=";
            }
            sql += taskID.ToString();
            sql += " AND ActionID = ";
            sql += act1.ToString();
            sql += " AND ActionOrder = ";
            sql += order1.ToString();
            this.adoObj.ExecuteSQL(sql);
            if (bIsElse)
            {
                sql = "DELETE FROM TaskActions2 WHERE TaskID=";
            }
            else
            {
                sql = "DELETE FROM TaskActions WHERE TaskID=";
            }
            sql += taskID.ToString();
            sql += " AND ActionID = ";
            sql += act2.ToString();
            sql += " AND ActionOrder = ";
            sql += order2.ToString();
            this.adoObj.ExecuteSQL(sql);
            if (bIsElse)
            {
                sql = "INSERT INTO TaskActions2 (TaskID,ActionID,ActionOrder) VALUES (";
            }
            else
            {
                sql = "INSERT INTO TaskActions (TaskID,ActionID,ActionOrder) VALUES (";
            }
            sql += taskID.ToString();
            sql += ",";
            sql += act1.ToString();
            sql += ",";
            sql += order2.ToString();
            sql += ")";
            this.adoObj.ExecuteSQL(sql);
            if (bIsElse)
            {
                sql = "INSERT INTO TaskActions2 (TaskID,ActionID,ActionOrder) VALUES (";
            }
            else
            {
                sql = "INSERT INTO TaskActions (TaskID,ActionID,ActionOrder) VALUES (";
            }
            sql += taskID.ToString();
            sql += ",";
            sql += act2.ToString();
            sql += ",";
            sql += order1.ToString();
            sql += ")";
            this.adoObj.ExecuteSQL(sql);
            return true;
        }

        /// <summary>
        /// Writes a task's name, event argument type and controller bytes. The type is stored by
        /// its FullName, and only when the task has event arguments; otherwise the column keeps its
        /// earlier value. The controller bytes go in through the '?' placeholder named "Enabled".
        /// </summary>
        public void SaveTask(clsTask objTask)
        {
            string sql = "UPDATE Tasks SET TaskName='";
            sql += CHKstr(objTask.sTaskName.Trim(),50).Replace("'","''");
            sql += "'";
            EPSTDEventArgs e = objTask.getEventArgs();
            if (e != null)
            {
                Type t = e.GetType();
                string s = t.FullName;
                sql += ",EventArgument='";
                sql += s;
                sql += "' ";
            }
            sql += ",[Enabled]=? ";
            sql += " WHERE TaskID=";
            sql += objTask.nTaskID.ToString();
            this.adoObj.ExecuteSQL(sql, "Enabled", objTask.WriteController());
        }

        public void UpdateTaskController(int id,byte[] bs)
        {
            string sql = "UPDATE Tasks SET [Enabled]=? ";
            sql += " WHERE TaskID=";
            sql += id.ToString();
            this.adoObj.ExecuteSQL(sql, "Enabled", bs);
        }
        public void UpdateTaskController(clsTask objTask)
        {
            this.UpdateTaskController(objTask.nTaskID, objTask.WriteController());
        }

        /// <summary>
        /// Loads the controller bytes from the Enabled column into the task; nothing happens for an
        /// unknown task ID.
        /// </summary>
        public void ReadTaskController(clsTask objTask)
        {
            string sql = "SELECT [Enabled] FROM Tasks  ";
            sql += " WHERE TaskID=";
            sql += objTask.nTaskID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                byte[] bs = clsADODB.GetBytes(rc.dr, 0);
                objTask.ReadController(bs);
            }
            rc.Close();
        }

        /// <summary>
        /// Loads a task that has no parent task.
        /// </summary>
        public clsTask LoadRootTask(int nTaskID)
        {
            return this.LoadTask(null, nTaskID);
        }


        /// <summary>
        /// Checks the schema and fills the feature flags. Each check is a query that throws when
        /// its table or column is missing. Missing parts are added only when the file is not
        /// read-only, and errors while adding them are ignored.
        /// </summary>
        protected void UpgradeDB(string src)
        {
            FileInfo inf = new FileInfo(src);
            bool bCanDo = ((inf.Attributes & FileAttributes.ReadOnly) == 0);
            bool bFound = true;
            string sql;
            sql = "SELECT top 1 TaskID FROM TaskActions2";
            try
            {
                int v = this.adoObj.Get1Int32(sql);
            }
            catch (Exception)
            {
                bFound = false;
            }
            this.bTaskAction2 = bFound;
            if (!bFound)
            {
                if (bCanDo)
                {
                    //need to add this and support this table else we will have problem on else part
                    try
                    {
                        // The else-list table copies TaskActions' three columns and gets an index
                        // over all three.
                        sql = "Create Table TaskActions2 (TaskID INTEGER, ActionID INTEGER,ActionOrder INTEGER)";
                        this.adoObj.ExecuteSQL(sql);
                        sql = "Create Index TAMainIndex2 ON TaskActions2(TaskID,ActionID,ActionOrder)";
                        this.adoObj.ExecuteSQL(sql);
                        this.bTaskAction2 = true;
                    }
                    catch
                    {
                    }
                }
            }
            sql = "SELECT top 1 Description FROM Tasks";
            try
            {
                this.adoObj.Get1String(sql);
                bFound = true;
            }
            catch
            {
                bFound = false;
            }
            this.bSupportTaskDesc = bFound;
            if (!bFound)
            {
                if (bCanDo)
                {
                    try
                    {
                        sql = "Alter Table Tasks Add Description Memo NULL";
                        this.adoObj.ExecuteSQL(sql);
                        this.bSupportTaskDesc = true;
                    }
                    catch
                    {
                    }
                }
            }
            sql = "SELECT top 1 Description FROM Actions";
            try
            {
                this.adoObj.Get1String(sql);
                bFound = true;
            }
            catch
            {
                bFound = false;
            }
            this.bSupportActionDesc = bFound;
            if (!bFound)
            {
                if (bCanDo)
                {
                    try
                    {
                        sql = "Alter Table Actions Add Description Memo NULL";
                        this.adoObj.ExecuteSQL(sql);
                    }
                    catch
                    {
                        this.bSupportActionDesc = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ActionOrder values of a task's then-list and else-list, in order; a list
        /// with no entries stays unset in the result. The else-list is queried whether or not
        /// TaskActions2 was found.
        /// </summary>
        public TaskRec FindActionOrder(int nTaskID)
        {
            int i;
            int nv;
            string sql;
            clsRec rc;
            TaskRec ret = new TaskRec();

            sql = "SELECT Count(1) FROM TaskActions WHERE TaskID=";
            sql += nTaskID.ToString();
            nv = this.adoObj.Get1Int32(sql);
            if (nv > 0)
            {
                ret.actList = new ActionList();
                ret.actList.actList = new ActionRec[nv];
                sql = "SELECT ActionOrder FROM TaskActions WHERE TaskID=";
                sql += nTaskID.ToString();
                sql += " ORDER BY ActionOrder";
                rc = this.adoObj.GetRecords(sql);
                i = 0;
                while (rc.dr.Read())
                {
                    ret.actList.actList[i] = new ActionRec();
                    ret.actList.actList[i].order = clsProperty.ToInt(rc.dr[0]);
                    i++;
                }
                rc.Close();
            }
            sql = "SELECT Count(1) FROM TaskActions2 WHERE TaskID=";
            sql += nTaskID.ToString();
            nv = this.adoObj.Get1Int32(sql);
            if (nv > 0)
            {
                ret.actListElse = new ActionList();
                ret.actListElse.actList = new ActionRec[nv];
                sql = "SELECT ActionOrder FROM TaskActions2 WHERE TaskID=";
                sql += nTaskID.ToString();
                sql += " ORDER BY ActionOrder";
                rc = this.adoObj.GetRecords(sql);
                i = 0;
                while (rc.dr.Read())
                {
                    ret.actListElse.actList[i] = new ActionRec();
                    ret.actListElse.actList[i].order = clsProperty.ToInt(rc.dr[0]);
                    i++;
                }
                rc.Close();
            }
            return ret;
        }
        /// <summary>
        /// Returns an empty string when the query fails, for example when the Description column
        /// was never added.
        /// </summary>
        public string GetActDesc(int nActID)
        {
            string sql = "SELECT Description FROM Actions WHERE ActionID=";
            sql += nActID.ToString();
            try
            {
                return this.adoObj.Get1String(sql);
            }
            catch
            {
            }
            return "";
        }
        /// <summary>
        /// A null description is stored as an empty one, and failures are ignored.
        /// </summary>
        public void SetActDesc(int nActID, string desc)
        {
            if (desc == null)
            {
                desc = "";
            }
            string sql = "UPDATE Actions SET Description='" + desc.Replace("'", "''") + "' WHERE ActionID=";
            sql += nActID.ToString();
            try
            {
                this.adoObj.ExecuteSQL(sql);
            }
            catch
            {
            }
        }
        
        public string GetTaskDesc(int nTaskID)
        {
            string sql = "SELECT Description FROM Tasks WHERE TaskID=";
            sql += nTaskID.ToString();
            try
            {
                return this.adoObj.Get1String(sql);
            }
            catch
            {
            }
            return "";
        }
        public void SetTaskDesc(int nTaskID, string desc)
        {
            if (desc == null)
            {
                desc = "";
            }
            string sql = "UPDATE Tasks SET Description='" + desc.Replace("'", "''") + "' WHERE TaskID=";
            sql += nTaskID.ToString();
            try
            {
                this.adoObj.ExecuteSQL(sql);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads a task with its event arguments, controller bytes, then-list and else-list; it
        /// returns null for an unknown ID. The reader for the task row is closed before
        /// ReadController and the list queries. parentTask is passed on so that ReadAction can
        /// reuse an ancestor when a list refers back up the chain.
        /// </summary>
        public clsTask LoadTask(clsTask parentTask,int nTaskID)
        {
            clsTask objReq = null;
            string sql = "SELECT TaskName,EventArgument,[Enabled] FROM Tasks WHERE TaskID=";
            sql += nTaskID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                string evtClass = clsADODB.safeRecString(rc.dr, 1);
                objReq = new clsTask();
                objReq.nTaskID = nTaskID;
                objReq.ParentTask = parentTask;
                objReq.sTaskName = clsADODB.safeRecString(rc.dr, 0);
                if (evtClass.Length > 0)
                {
                    try
                    {
                        // Type.GetType given a FullName finds only types in the calling assembly
                        // or mscorlib; any failure leaves the task without event arguments.
                        Type t = Type.GetType(evtClass);
                        object o = Activator.CreateInstance(t);
                        EPSTDEventArgs args = o as EPSTDEventArgs;
                        objReq.setEventArgs(args);
                    }
                    catch
                    {
                        objReq.setEventArgs(null);
                    }
                }
                byte[] ba = clsADODB.GetBytes(rc.dr, 2);
                rc.Close();
                objReq.ReadController(ba);

                sql = "SELECT Count(1) FROM TaskActions WHERE TaskActions.TaskID=";
                sql += nTaskID.ToString();
                int nv = this.adoObj.Get1Int32(sql);
                if (nv > 0)
                {
                    int j = 0;
                    objReq.objActions = new clsAction[nv];
                    sql = "SELECT ";
                    sql += this.actFieldsSQLstring();
                    sql += ",TaskActions.ActionID AS taskActID FROM Actions RIGHT JOIN TaskActions ON Actions.ActionID=TaskActions.ActionID WHERE TaskActions.TaskID=";
                    sql += nTaskID.ToString();
                    sql += " ORDER BY ActionOrder";
                    rc = this.adoObj.GetRecords(sql);
                    while (rc.dr.Read() && j < nv)
                    {
                        objReq.objActions[j] = this.ReadAction(objReq, rc);
                        j++;
                    }
                    rc.Close();
                }
                if (this.bTaskAction2)
                {
                    sql = "SELECT Count(1) FROM TaskActions2 WHERE TaskActions2.TaskID=";
                    sql += nTaskID.ToString();
                    nv = this.adoObj.Get1Int32(sql);
                    if (nv > 0)
                    {
                        int j = 0;
                        objReq.objActions2 = new clsAction[nv];
                        sql = "SELECT ";
                        sql += this.actFieldsSQLstring();
                        sql += ",TaskActions.ActionID AS taskActID FROM Actions RIGHT JOIN TaskActions2 AS TaskActions ON Actions.ActionID=TaskActions.ActionID WHERE TaskActions.TaskID=";
                        sql += nTaskID.ToString();
                        sql += " ORDER BY ActionOrder";
                        rc = this.adoObj.GetRecords(sql);
                        while (rc.dr.Read() && j < nv)
                        {
                            objReq.objActions2[j] = this.ReadAction(objReq, rc);
                            j++;
                        }
                        rc.Close();
                    }
                }
            }
            else
            {
                rc.Close();
            }
            return objReq;
        }
        /// <summary>
        /// A direct action is wrapped in a new task that holds only that action and is named after
        /// it; a task is loaded with no parent.
        /// </summary>
        public clsTask LoadEventHandler(bool IsAction,int ID)
        {
            clsTask obj;
            if (IsAction)
            {
                obj = new clsTask();
                obj.objActions = new clsAction[1];
                obj.objActions[0] = this.LoadAction(obj, ID);
                if (obj.objActions[0] != null)
                {
                    obj.sTaskName = obj.objActions[0].sName;
                }
            }
            else
            {
                obj = this.LoadTask(null, ID);
            }
            return obj;
        }
        /// <summary>
        /// Upsert for a binding: an existing row, found by its LinkID, is repointed; otherwise a
        /// row is inserted. A PageID of 0 is written as NULL for app-level events.
        /// </summary>
        public void SaveEventHandler(int PageID, int ControlID, int EventID, int TaskID, byte IsAction)
        {
            int LinkID = 0;
            string sql = "SELECT LinkID FROM Events WHERE PageID";
            if (PageID == 0)
            {
                sql += " Is Null";
            }
            else
            {
                sql += "=";
                sql += PageID.ToString();
            }
            sql += " AND ControlID=";
            sql += ControlID.ToString();
            sql += " AND EventID=";
            sql += EventID.ToString();
            LinkID = this.adoObj.Get1Int32(sql);
            if (LinkID != 0)
            {
                sql = "UPDATE Events SET TaskID = ";
                sql += TaskID.ToString();
                sql += ",IsAction=";
                sql += IsAction.ToString();
                sql += " WHERE LinkID=";
                sql += LinkID.ToString();
            }
            else
            {
                //field order:
                //PageID,ControlID,EventID,TaskID,IsAction
                //   ?,       ?,     ?,      ?,      ?
                sql = "INSERT INTO Events (PageID,ControlID,EventID,TaskID,IsAction) VALUES (";
                if (PageID == 0)
                {
                    sql += "NULL";
                }
                else
                {
                    sql += PageID.ToString();
                }
                sql += ",";
                sql += ControlID.ToString();
                sql += ",";
                sql += EventID.ToString();
                sql += ",";
                sql += TaskID.ToString();
                sql += ",";
                sql += IsAction.ToString();
                sql += ")";
            }
            this.adoObj.ExecuteSQL(sql);
        }
        public bool CheckActionID(int nActID)
        {
            string sql = "SELECT ActionID FROM Actions WHERE ActionID=";
            sql += nActID.ToString();
            return this.adoObj.RecExists(sql);
        }
        public bool CheckTaskID(int nTaskID)
        {
            string sql = "SELECT TaskID FROM Tasks WHERE TaskID=";
            sql += nTaskID.ToString();
            return this.adoObj.RecExists(sql);
        }

        /// <summary>
        /// Returns null when the ID does not exist.
        /// </summary>
        public clsAction LoadAction(clsTask parentTask, int nActID)
        {
            clsAction objReq = null;
            string sql = "SELECT ";
            sql += this.actFieldsSQLstring();
            sql += " FROM Actions WHERE ActionID=";
            sql += nActID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                objReq = this.ReadAction(parentTask,rc);
            }
            rc.Close();
            return objReq;
        }
        /// <summary>
        /// Builds a clsAction from the current row. A 0 in column 1 means the list entry has no
        /// matching action, which is how a sub-task entry looks after the RIGHT JOIN. MethodID then
        /// becomes -100, and when the row carries taskActID, the ID becomes -taskActID. A positive
        /// result is a task ID: an ancestor with that ID is reused through FindParentTask,
        /// otherwise the task is loaded with the current task as parent. Example: taskActID -12
        /// gives nID 12 and loads task 12 as objTask.
        /// </summary>
        public clsAction ReadAction(clsTask parentTask, clsRec rs)
        {
            clsAction objReq = new clsAction();
            objReq.nID = clsADODB.safeRecInt32(rs.dr, 1);
            if (objReq.nID == 0)
            {
                objReq.nMethodID = -100;
                // The seven fixed columns come first, so more than seven means taskActID was
                // appended.
                if (rs.dr.FieldCount > 7)
                {
                    try
                    {
                        objReq.nID = -Convert.ToInt32(rs.dr["taskActID"]);
                        if (objReq.nID > 0)
                        {
                            clsTask parent = null;
                            if (parentTask != null)
                            {
                                parent = parentTask.FindParentTask(objReq.nID);
                            }
                            if (parent == null)
                            {
                                objReq.objTask = this.LoadTask(parentTask, objReq.nID);
                            }
                            else
                            {
                                objReq.objTask = parent;
                            }
                            if (objReq.objTask != null)
                            {
                                objReq.sName = objReq.objTask.sTaskName;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                objReq.PrjID = clsADODB.safeRecInt32(rs.dr, 0);
                objReq.sName = clsADODB.safeRecString(rs.dr, 2);
                objReq.nPageID = clsADODB.safeRecInt32(rs.dr, 3);
                objReq.nPerformerID = clsADODB.safeRecInt32(rs.dr, 4);
                objReq.nMethodID = clsADODB.safeRecInt32(rs.dr, 5);
                this.readActParams(objReq, rs.dr, 6);
            }
            return objReq;
        }
        /// <summary>
        /// The parameters arrive as a blob, and the action decodes them itself.
        /// </summary>
        protected void readActParams(clsAction objAct, OleDbDataReader dr, int nFieldIndex)
        {
            byte[] ba = clsADODB.GetBytes(dr, nFieldIndex);
            objAct.ReadParameters(ba);
        }
        /// <summary>
        /// Decodes the CONFIG1 blob written by SaveConfig. Flags are the ASCII characters '0' (48)
        /// and '1' (49), and numbers are four ASCII digits. Fields beyond the blob's length keep
        /// the clsConfig defaults. Positions: 0 show grid, 1 snap, 2 grid size, 3-6 task tree
        /// width, 7-10 user tree width, 11 show language, 12 use database, 13-16 event map height.
        /// </summary>
        public clsConfig ReadConfig()
        {
            clsConfig objConfig = new clsConfig();
            string sql = "SELECT TOP 1 DataValue FROM Config WHERE DataName = 'CONFIG1'";
            string sN;
            int i;
            byte[] ba;
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                ba = clsADODB.GetBytes(rc.dr, 0);
                if (ba != null)
                {
                    if (ba.Length > 0)
                    {
                        // Any byte other than '0' turns the grid on.
                        if (ba[0] != (byte)48)
                        {
                            objConfig.objFormGrid.bShowGrid = true;
                        }
                    }
                    if (ba.Length > 1)
                    {
                        if (ba[1] != (byte)48)
                        {
                            objConfig.objFormGrid.bSnapToGrid = true;
                        }
                    }
                    if (ba.Length > 2)
                    {
                        // Grid sizes outside 3 to 50 are ignored, and the default stays.
                        if (ba[2] >= (byte)3 && ba[2] <= (byte)50)
                        {
                            objConfig.objFormGrid.btGridSize = ba[2];
                        }
                    }
                    if (ba.Length > 6)
                    {
                        sN = "";
                        for (i = 3; i < 7; i++)
                        {
                            // The bytes become characters again; for example, '0','2','3','0' give
                            // "0230", which parses as 230.
                            sN += (char)ba[i];
                        }
                        try
                        {
                            objConfig.nTaskFormTVsize = Int32.Parse(sN);
                            // A width of 10 or less, or text that does not parse, becomes 230.
                            if (objConfig.nTaskFormTVsize <= 10)
                            {
                                objConfig.nTaskFormTVsize = 230;
                            }
                        }
                        catch
                        {
                            objConfig.nTaskFormTVsize = 230;
                        }
                    }
                    if (ba.Length > 10)
                    {
                        sN = "";
                        for (i = 7; i < 11; i++)
                        {
                            sN += (char)ba[i];
                        }
                        try
                        {
                            objConfig.nUserFormTVsize = Int32.Parse(sN);
                            if (objConfig.nUserFormTVsize <= 10)
                            {
                                objConfig.nUserFormTVsize = 230;
                            }
                        }
                        catch
                        {
                            objConfig.nUserFormTVsize = 230;
                        }
                        if (ba.Length > 11)
                        {
                            if (ba[11] == (byte)49)
                            {
                                objConfig.bShowLanguage = true;
                            }
                            else
                            {
                                objConfig.bShowLanguage = false;
                            }
                            if (ba.Length > 12)
                            {
                                if (ba[12] == (byte)49)
                                {
                                    objConfig.bUseDatabase = true;
                                }
                                else
                                {
                                    objConfig.bUseDatabase = false;
                                }
                                if (ba.Length > 16)
                                {
                                    sN = "";
                                    for (i = 13; i < 17; i++)
                                    {
                                        sN += (char)ba[i];
                                    }
                                    try
                                    {
                                        objConfig.nEventMapHeight = Int32.Parse(sN);
                                        // Heights below 1 become 1, and text that does not parse
                                        // becomes 30.
                                        if (objConfig.nEventMapHeight < 1)
                                        {
                                            objConfig.nEventMapHeight = 1;
                                        }
                                    }
                                    catch
                                    {
                                        objConfig.nEventMapHeight = 30;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            rc.Close();
            return objConfig;
        }

        /// <summary>
        /// Writes the config as the 64-byte CONFIG1 blob that ReadConfig reads, only when the
        /// config is not null and is dirty, and then clears bDirty.
        /// </summary>
        public void SaveConfig(clsConfig objConfig)
        {
            if (objConfig == null)
            {
                return;
            }
            if (objConfig.bDirty == false)
            {
                return;
            }
            byte[] bs = new byte[64];
            //pos 0
            if (objConfig.objFormGrid.bShowGrid)
            {
                bs[0] = (byte)49;
            }
            else
            {
                bs[0] = (byte)48;
            }
            //pos 1
            if (objConfig.objFormGrid.bSnapToGrid)
            {
                bs[1] = (byte)49;
            }
            else
            {
                bs[1] = (byte)48;
            }
            //pos 2
            bs[2] = (byte)objConfig.objFormGrid.btGridSize;
            //pos 3-6
            string sV = objConfig.nTaskFormTVsize.ToString();
            // PadLeft only lengthens, and the loop copies just the first four characters, so 42 is
            // written as "0042" and 12345 as "1234".
            sV = sV.PadLeft(4, '0');
            int i;
            for (i = 3; i < 7; i++)
            {
                bs[i] = (byte)(sV[i - 3]);
            }
            //pos 7-10
            sV = objConfig.nUserFormTVsize.ToString();
            sV = sV.PadLeft(4, '0');
            for (i = 7; i < 11; i++)
            {
                bs[i] = (byte)(sV[i - 7]);
            }
            //pos 11
            if (objConfig.bShowLanguage)
            {
                bs[11] = (byte)49;
            }
            else
            {
                bs[11] = (byte)48;
            }
            if (objConfig.bUseDatabase)
            {
                bs[12] = (byte)49;
            }
            else
            {
                bs[12] = (byte)48;
            }
            sV = objConfig.nEventMapHeight.ToString();
            sV = sV.PadLeft(4, '0');
            for (i = 13; i < 17; i++)
            {
                bs[i] = (byte)(sV[i - 13]);
            }
            // Unused positions are filled with '0'.
            for (i = 17; i < 64; i++)
            {
                bs[i] = (byte)48;
            }

            string sql = "SELECT TOP 1 DataValue FROM Config WHERE DataName = 'CONFIG1'";
            if (this.adoObj.RecExists(sql))
            {
                sql = "UPDATE Config SET DataValue = ? WHERE DataName = 'CONFIG1'";
            }
            else
            {
                sql = "INSERT INTO Config (DataValue, DataName) VALUES ( ?, 'CONFIG1')";
            }
            this.adoObj.ExecuteSQL(sql, "DataValue", bs);
            objConfig.bDirty = false;
        }

        /// <summary>
        /// Reads the 'Location' blob, lets the main form's ActionCount rewrite it in place, and
        /// stores the result. Nothing is written when the blob is missing or is 44 bytes or
        /// shorter.
        /// </summary>
        public void ResetConfig()
        {
            bool bfound = false;
            string sql = "SELECT DataValue From Config WHERE DataName='Location'";
            byte[] bs=null;
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                bs = clsADODB.GetBytes(rc.dr, 0);
                if (bs != null)
                {
                    if (bs.Length > 44)
                    {
                        frmMain.objMainForm.ActionCount(ref bs);
                        bfound = true;
                    }
                }
            }
            rc.Close();
            if (bfound)
            {
                sql = "UPDATE Config SET DataValue=? WHERE DataName='Location'";
                adoObj.ExecuteSQL(sql, "DataValue", bs);
            }
        }
        /// <summary>
        /// Deletes only the Account row; its access rows are not removed here.
        /// </summary>
        public void DeleteUser(int nAccID)
        {
            string sql = "DELETE FROM Account WHERE AccID=";
            sql += nAccID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Uses the rights of the first entry in prjPermissions, so the user must carry at least
        /// one entry.
        /// </summary>
        public void AddPrjUser(clsUser objUser, int prjID)
        {
            string sql = "INSERT INTO PrjAccess (AccID,PrjID,AccRights) VALUES (";
            sql += objUser.AccID.ToString();
            sql += ",";
            sql += prjID.ToString();
            sql += ",";
            sql += objUser.prjPermissions[0].permissions.AccRights.ToString();
            sql += ")";
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// The login text is used as both the display name and the login. Only bit 1 of AccRights
        /// is kept, stored as 1 or 0.
        /// </summary>
        public void AddUser(clsUser objUser,string login,string pass)
        {
            //field order:
            //AccID,AccName,Login,Password,AccRights
            //  ?,     ?,     ?,       ?,      {0 or 1
            string sql = "INSERT INTO [Account] (AccID,AccName,[Login],[Password],AccRights) VALUES (";
            sql += objUser.AccID.ToString();
            sql += ",'";
            sql += login.Replace("'", "''");
            sql += "','";
            sql += login.Replace("'", "''");
            sql += "','";
            sql += pass.Replace("'", "''");
            sql += "',";
            if ((objUser.permissions.AccRights & 1) != 0)
            {
                sql += "1)";
            }
            else
            {
                sql += "0)";
            }
            this.adoObj.ExecuteSQL(sql);
        }

        public bool UserIDExists(int AccID)
        {
            string sql = "SELECT AccID FROM Account WHERE AccID=";
            sql += AccID.ToString();
            return this.adoObj.RecExists(sql);
        }
        /// <summary>
        /// Column order: 0 AccName, 1 Login, 2 email, 3 tel, 4 Address, 5 AccRights. The caller
        /// receives the open record.
        /// </summary>
        public clsRec ReadUserByID(int AccID)
        {
            string sql = "SELECT AccName,Login,email,tel,Address,AccRights FROM Account WHERE AccID=";
            sql += AccID.ToString();
            return this.adoObj.GetRecords(sql);
        }
        /// <summary>
        /// Text fields are cut to 50 characters and quote-doubled; Login is not trimmed, and
        /// Address is not cut.
        /// </summary>
        public void UpdateUser(string Name, string Login,
            string txtemail, string txtTel, string txtAddr,
            int AccRights, int AccID)
        {
            string sql = "UPDATE Account SET ";
            sql += "AccName='";
            sql += CHKstr(Name.Trim(),50).Replace("'", "''");
            sql += "',Login='";
            sql += CHKstr(Login,50).Replace("'", "''");
            sql += "',email='";
            sql += CHKstr(txtemail.Trim(),50).Replace("'", "''");
            sql += "',tel='";
            sql += CHKstr(txtTel.Trim(),50).Replace("'", "''");
            sql += "',Address='";
            sql += txtAddr.Replace("'", "''");
            sql += "',AccRights=";
            sql += AccRights.ToString();
            sql += " WHERE AccID=";
            sql += AccID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// ForceWritable reports whether the database was read-only. In that case the update runs
        /// through ExecuteSQL2, and the read-only state is restored afterwards. Passwords are cut
        /// to 18 characters.
        /// </summary>
        public void ChangePassword(int AccID, string txtNewPass)
        {
            bool bIsReadOnly = this.adoObj.ForceWritable();
            string sql = "UPDATE Account SET [Password]='";
            sql += CHKstr(txtNewPass,18).Replace("'", "''");
            sql += "' WHERE AccID=";
            sql += AccID.ToString();
            if (bIsReadOnly)
            {
                this.adoObj.ExecuteSQL2(sql);
                this.adoObj.resetReadOnly();
            }
            else
            {
                this.adoObj.ExecuteSQL(sql);
            }
        }

        public clsRec readBasePrj()
        {
            string sql = "SELECT Project.PrjID,Project.PrjName,Project.HomePageID,Project.Protected,Page.PageName From Project left join Page ON Project.HomePageID=Page.PageID WHERE Project.PrjID=1";
            return this.adoObj.GetRecords(sql);
        }
        /// <summary>
        /// Joining a group clears the account's own AccRights, so its rights come from the group. A
        /// GroupID of 0 detaches the account and leaves AccRights as it is.
        /// </summary>
        public void AddUserToGroup(int AccID, int GroupID)
        {
            string sql = "UPDATE Account SET GroupID=";
            if (GroupID == 0)
            {
                sql += "NULL";
            }
            else
            {
                sql += GroupID.ToString();
                sql += ",AccRights=0";
            }
            sql += " WHERE AccID=";
            sql += AccID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// A ParentID of 0 lists the top-level action groups.
        /// </summary>
        public clsRec readSubGroups(int ParentID)
        {
            string sql = "SELECT ParentID,GroupID,GroupName FROM ActionGroup WHERE ParentID ";
            if (ParentID == 0)
            {
                sql += " is null";
            }
            else
            {
                sql += " = ";
                sql += ParentID.ToString();
            }
            return this.adoObj.GetRecords(sql);
        }

        public clsRec readPageInstances(int PageTemplateID)
        {
            string sql = "SELECT PageID,PageName FROM Page WHERE PageTemplateID=";
            sql += PageTemplateID.ToString();
            return this.adoObj.GetRecords(sql);
        }

        public clsRec readPageTemplatesForPrj(int PrjID)
        {
            string sql = "SELECT PageTemplateID,PageTemplateName From PageTemplate WHERE PrjID=";
            sql += PrjID.ToString();
            return this.adoObj.GetRecords(sql);
        }

        public clsRec readSubPrjs(int ParentID)
        {
            string sql = "SELECT Project.PrjID,Project.PrjName,Project.HomePageID,Project.Protected,Page.PageName From Project left join Page ON Project.HomePageID=Page.PageID WHERE Project.ParentID=";
            sql += ParentID.ToString();
            return this.adoObj.GetRecords(sql);
        }

        /// <summary>
        /// A ParentID of 0 lists the top-level user groups; the column order suits
        /// readUserGroup(clsRec).
        /// </summary>
        public clsRec readSubUserGroup(int ParentID)
        {
            string sql = "SELECT GroupID,GroupName,ParentID From UserGroup WHERE ParentID ";
            if (ParentID != 0)
            {
                sql += "= ";
                sql += ParentID.ToString();
            }
            else
            {
                sql += "Is Null";
            }
            return this.adoObj.GetRecords(sql);
        }
        public string getUserGroupMem(int GroupID)
        {
            string sql = "SELECT Notes FROM UserGroup WHERE GroupID=";
            sql += GroupID.ToString();
            return this.adoObj.Get1String(sql);
        }
        public void setUserGroupMem(int GroupID, string mem)
        {
            string sql = "UPDATE UserGroup SET Notes = '";
            sql += (mem == null ? "" : mem.Replace("'", "''"));
            sql += "' WHERE GroupID=";
            sql += GroupID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        public int getUserGroupID(int AccID)
        {
            string sql = "SELECT GroupID FROM Account WHERE AccID=";
            sql += AccID.ToString();
            return this.adoObj.Get1Int32(sql);
        }
        /// <summary>
        /// A ParentID of 0 makes the group top-level.
        /// </summary>
        public void SetGroupParent(int ParentID, int childID)
        {
            string sql = "UPDATE UserGroup SET ParentID = ";
            sql += (ParentID == 0) ? "NULL" : ParentID.ToString();
            sql += " WHERE GroupID=";
            sql += childID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// True when childID may be moved under ParentID. It refuses child 0, a move to the current
        /// parent, the group as its own parent, and any parent that has childID among its
        /// ancestors, since that would form a cycle. Example: 4 is under 2, which is under 1.
        /// canSetGroupParent(4, 1) walks from 4 to 2 to 1, meets 1 and returns false.
        /// </summary>
        public bool canSetGroupParent(int ParentID, int childID)
        {
            if (childID == 0)
                return false;
            string sql = "SELECT GroupID FROM UserGroup WHERE ParentID ";
            if (ParentID == 0)
            {
                sql += "Is NULL";
            }
            else
            {
                sql += "= ";
                sql += ParentID.ToString();
            }
            sql += " AND GroupID=";
            sql += childID.ToString();
            if (this.adoObj.RecExists(sql))
            {
                return false;
            }
            if (ParentID == 0)
            {
                return true;
            }
            if (ParentID == childID)
            {
                return false;
            }
            while (ParentID != 0)
            {
                sql = "SELECT ParentID FROM UserGroup WHERE GroupID=";
                sql += ParentID.ToString();
                ParentID = this.adoObj.Get1Int32(sql);
                if (ParentID == childID)
                {
                    return false;
                }
            }
            return true;
        }
        public clsRec getLanguages()
        {
            string sql = "SELECT LanguageID,LanguageCode,LanguageName,[Image] FROM LanguageCode ORDER BY LanguageName";
            return this.adoObj.GetRecords(sql);
        }
        public clsRec getLanguagesUsed()
        {
            string sql = "SELECT LanguageID,LanguageCode,LanguageName,[Image] FROM LanguageCode WHERE Status=0 AND InUse<>0 ORDER BY LanguageName";
            return this.adoObj.GetRecords(sql);
        }
        public clsRec getLanguagesNotUsed()
        {
            string sql = "SELECT LanguageID,LanguageCode,LanguageName,[Image] FROM LanguageCode WHERE Status=0 AND InUse=0 ORDER BY LanguageName";
            return this.adoObj.GetRecords(sql);
        }
        public clsLanguage readLanguage(clsRec rs)
        {
            clsLanguage objLang = new clsLanguage();
            objLang.LangID = clsADODB.safeRecInt32(rs.dr, 0);
            objLang.LangCode = clsADODB.safeRecString(rs.dr, 1);
            objLang.LangName = clsADODB.safeRecString(rs.dr, 2);
            byte[] data = clsADODB.GetBytes(rs.dr,3);
            objLang.LoadImage(data);
            return objLang;
        }
        /// <summary>
        /// InUse -1 is non-zero, which is what the other language queries treat as in use.
        /// </summary>
        public void useLanguage(int langID)
        {
            string sql = "UPDATE LanguageCode SET InUse=-1 WHERE LanguageID=";
            sql += langID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        public void notUseLanguage(int langID)
        {
            string sql = "UPDATE LanguageCode SET InUse=0 WHERE LanguageID=";
            sql += langID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Adds or revives a language. A zero ID is first looked up by code; if it is still 0, a
        /// new row gets the maximum ID plus one (1 when the table is empty) and is marked in use.
        /// An existing row gets its name, code and image updated and is marked active and in use.
        /// The image goes through the '?' placeholder named "Image".
        /// </summary>
        public void addLanguage(clsLanguage objLan)
        {
            string sql;
            if (objLan.LangID == 0)
            {
                sql = "SELECT LanguageID FROM LanguageCode WHERE LanguageCode='";
                sql += objLan.LangCode.Replace("'", "''");
                sql += "'";
                objLan.LangID = this.adoObj.Get1Int32(sql);
            }
            if (objLan.LangID == 0)
            {
                sql = "SELECT Max(LanguageID)+1 FROM LanguageCode";
                objLan.LangID = this.adoObj.Get1Int32(sql);
                if (objLan.LangID == 0)
                {
                    objLan.LangID = 1;
                }
                sql = "INSERT INTO LanguageCode (LanguageID,LanguageCode,LanguageName,InUse,Status,[Image]) VALUES (";
                sql += objLan.LangID.ToString();
                sql += ",'";
                sql += objLan.LangCode.Replace("'", "''");
                sql += "','";
                sql += objLan.LangName.Replace("'", "''");
                sql += "',-1,0,?)";
            }
            else
            {
                sql = "UPDATE LanguageCode SET LanguageName='";
                sql += CHKstr(objLan.LangName.Trim(),80).Replace("'", "''");
                sql += "',LanguageCode='";
                sql += CHKstr(objLan.LangCode.Trim(),5).Replace("'", "''");
                sql += "',Status=0,InUse=-1,[Image]=?";
                sql += " WHERE LanguageID=";
                sql += objLan.LangID;
            }
            byte[] data = objLan.ImageBytes;
            this.adoObj.ExecuteSQL(sql, "Image", data);
        }
        /// <summary>
        /// Deletes every other row with the same code or name, then updates this row, so code and
        /// name stay unique.
        /// </summary>
        public void updateLanguage(clsLanguage objLan)
        {
            string sql = "DELETE FROM LanguageCode WHERE (LanguageCode='";
            sql += CHKstr(objLan.LangCode.Trim(),5).Replace("'", "''");
            sql += "' OR LanguageName='";
            sql += CHKstr(objLan.LangName.Trim(),80).Replace("'", "''");
            sql += "') AND LanguageID <> ";
            sql += objLan.LangID;
            this.adoObj.ExecuteSQL(sql);
            sql = "UPDATE LanguageCode SET LanguageName='";
            sql += CHKstr(objLan.LangName.Trim(),80).Replace("'", "''");
            sql += "',LanguageCode='";
            sql += CHKstr(objLan.LangCode.Trim(),5).Replace("'", "''");
            sql += "', [Image]=? WHERE LanguageID=";
            sql += objLan.LangID;
            this.adoObj.ExecuteSQL(sql,"Image",objLan.ImageBytes);
        }
        /// <summary>
        /// Soft delete: Status 1 hides the language from the Status=0 lists, and InUse 0 removes it
        /// from the in-use lists.
        /// </summary>
        public void deleteLanguage(int LangID)
        {
            string sql = "UPDATE LanguageCode SET Status=1,InUSe=0 WHERE LanguageID=";
            sql += LangID;
            this.adoObj.ExecuteSQL(sql);
        }
        /// <summary>
        /// Returns 1 when another active language has the code, 2 when one has the name, and 0
        /// otherwise; the code is checked first.
        /// </summary>
        public int checkEditLanguage(clsLanguage objLang)
        {
            string sql = "SELECT Top 1 LanguageID FROM LanguageCode WHERE Status=0 AND LanguageCode='";
            sql += objLang.LangCode.Replace("'", "''");
            sql += "' ";
            if (objLang.LangID != 0)
            {
                sql += "AND LanguageID<>";
                sql += objLang.LangID;
            }
            if (this.adoObj.RecExists(sql))
            {
                return 1;
            }
            sql = "SELECT Top 1 LanguageID FROM LanguageCode WHERE Status=0 AND LanguageName='";
            sql += objLang.LangName.Replace("'", "''");
            sql += "' ";
            if (objLang.LangID != 0)
            {
                sql += "AND LanguageID<>";
                sql += objLang.LangID;
            }
            if (this.adoObj.RecExists(sql))
            {
                return 2;
            }
            return 0;
        }
        /// <summary>
        /// Returns the name, ID and image attributes of each in-use language, sorted by name, or
        /// null when none is in use; the array is filled only up to the counted number.
        /// </summary>
        public stPropertySelection[] getLanuagesInUse()
        {
            stPropertySelection[] ret = null;
            string sql = "SELECT Count(*) FROM LanguageCode WHERE InUse<>0";
            int nR = this.adoObj.Get1Int32(sql);
            int n;
            if (nR > 0)
            {
                n=0;
                ret = new stPropertySelection[nR];
                sql = "SELECT LanguageCode,LanguageName,LanguageID,[Image] from LanguageCode WHERE InUse<>0 order by LanguageName ";
                clsRec rc = this.adoObj.GetRecords(sql);
                while (rc.dr.Read() && n < nR)
                {
                    ret[n] = new stPropertySelection();
                    ret[n].sName = clsADODB.safeRecString(rc.dr, 1);
                    ret[n].Value = (object)clsADODB.safeRecInt32(rc.dr, 2);
                    ret[n].Attributes = clsLanguage.ParseImage(clsADODB.GetBytes(rc.dr, 3));
                    n++;
                }
                rc.Close();
            }
            return ret;
        }
        public clsRec LoadAssemblies()
        {
            string sql = "SELECT Assembly.AssemblyID,Files.FileName,Assembly.Version FROM Assembly INNER JOIN Files ON Assembly.FileID=Files.FileID";
            sql += " ORDER BY Assembly.AssemblyID";
            return adoObj.GetRecords(sql);
        }
        /// <summary>
        /// Returns the FileID of the file, inserting the file when it is new with the maximum ID
        /// plus one (1 when the table is empty). Drive is the first three characters, for example
        /// "C:\" from "C:\lib\a.dll", so the name must be at least three characters long.
        /// </summary>
        public int InsertFile(string sName)
        {
            int id = 0;
            string sql;
            string dr = sName.Substring(0, 3);
            sql = "SELECT FileID FROM Files WHERE Filename = '";
            sql += sName.Replace("'", "''");
            sql += "'";
            id = adoObj.Get1Int32(sql);
            if (id == 0)
            {
                sql = "SELECT MAX(FileID)+1 FROM Files";
                id = adoObj.Get1Int32(sql);
                if (id == 0)
                    id = 1;
                //field order:
                //FileID,Drive,Filename,Filetype,RecordStatus
                //   ?,   ?,       ?,       0,       0
                sql = "INSERT INTO [Files] (FileID,Drive,Filename,Filetype,RecordStatus) VALUES (";
                sql += id.ToString();
                sql += ",'";
                sql += dr.Replace("'", "''");
                sql += "','";
                sql += sName.Replace("'", "''");
                sql += "',0,0";
                sql += ")";
                adoObj.ExecuteSQL(sql);
            }
            return id;
        }
        /// <summary>
        /// One assembly row per file: an existing one is returned unchanged, its Version included;
        /// otherwise a row is inserted with the maximum ID plus one.
        /// </summary>
        public int InsertAssembly(string sName, int ver)
        {
            int aid = 0;
            string sql;
            int fid = InsertFile(sName);
            sql = "SELECT Assembly.AssemblyID FROM Assembly WHERE FileID=";
            sql += fid.ToString();
            aid = adoObj.Get1Int32(sql);
            if (aid == 0)
            {
                sql = "SELECT MAX(AssemblyID)+1 FROM Assembly";
                aid = adoObj.Get1Int32(sql);
                if (aid == 0)
                    aid = 1;
                sql = "INSERT INTO Assembly (AssemblyID,FileID,Version) VALUES (";
                sql += aid.ToString();
                sql += ",";
                sql += fid.ToString();
                sql += ",";
                sql += ver.ToString();
                sql += ")";
                adoObj.ExecuteSQL(sql);
            }
            return aid;
        }
        /// <summary>
        /// Returns the link ID for the pair of assembly and interface name, inserting the pair when
        /// it is new with the maximum ID plus one.
        /// </summary>
        public int InsertInterface(int id, string sName)
        {
            string sql = "SELECT LinkID FROM InterfaceAssembly WHERE AssemblyID=";
            sql += id.ToString();
            sql += " AND InterfaceName='";
            sql += sName.Replace("'", "''");
            sql += "'";
            int n1 = adoObj.Get1Int32(sql);
            if (n1 == 0)
            {
                sql = "SELECT Max(LinkID)+1  FROM InterfaceAssembly";
                n1 = adoObj.Get1Int32(sql);
                if (n1 == 0)
                {
                    n1 = 1;
                }
                sql = "INSERT INTO InterfaceAssembly (LinkID,AssemblyID,InterfaceName) VALUES (";
                sql += n1.ToString();
                sql += ",";
                sql += id.ToString();
                sql += ",'";
                sql += sName.Replace("'", "''");
                sql += "')";
                adoObj.ExecuteSQL(sql);
            }
            return n1;
        }
        /// <summary>
        /// Returns the component type ID for the name within the assembly, inserting the type when
        /// it is new; a null description or root type is stored as an empty string.
        /// </summary>
        public int InsertType(int id, string sName, string desc, string root)
        {
            int tid = 0;
            string sql = "SELECT ComponentType FROM ComponentType WHERE AssemblyID=";
            sql += id.ToString();
            sql += " AND TypeName='";
            sql += sName.Replace("'", "''");
            sql += "'";
            tid = adoObj.Get1Int32(sql);
            if (tid == 0)
            {
                sql = "SELECT Max(ComponentType)+1 FROM ComponentType";
                tid = adoObj.Get1Int32(sql);
                if (tid == 0)
                    tid = 1;
                sql = "INSERT INTO ComponentType (ComponentType,AssemblyID,TypeName,Description,rootType) VALUES (";
                sql += tid.ToString();
                sql += ",";
                sql += id.ToString();
                sql += ",'";
                sql += sName.Replace("'","''");
                sql += "','";
                sql += (desc == null ? "" : desc.Replace("'", "''"));
                sql += "','";
                sql += (root == null ? "" : root.Replace("'", "''"));
                sql += "')";
                adoObj.ExecuteSQL(sql);
            }
            return tid;
        }
        /// <summary>
        /// Removes the dependents first (page links, types, interfaces). It reads the FileID before
        /// deleting the assembly row that holds it, and then deletes the file row.
        /// </summary>
        public void RemoveAssembly(int nAssemblyID)
        {
            string sql;
            sql = "DELETE FROM Assembly2Page WHERE AssemblyID=";
            sql += nAssemblyID.ToString();
            adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM ComponentType WHERE AssemblyID=";
            sql += nAssemblyID.ToString();
            adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM InterfaceAssembly WHERE AssemblyID=";
            sql += nAssemblyID.ToString();
            adoObj.ExecuteSQL(sql);
            sql = "SELECT FileID FROM Assembly WHERE AssemblyID = ";
            sql += nAssemblyID.ToString();
            int nFileID = adoObj.Get1Int32(sql);
            sql = "DELETE FROM Assembly WHERE AssemblyID=";
            sql += nAssemblyID.ToString();
            adoObj.ExecuteSQL(sql);
            sql = "DELETE FROM Files WHERE FileID=";
            sql += nFileID.ToString();
            adoObj.ExecuteSQL(sql);
        }
        public void RemoveAssembly(string filename)
        {
            string sql = "SELECT AssemblyID FROM Assembly INNER JOIN Files ON Assembly.FileID=Files.FileID WHERE Files.Filename='";
            sql += filename.Replace("'", "''");
            sql += "'";
            int aid = adoObj.Get1Int32(sql);
            RemoveAssembly(aid);
        }

        /// <summary>
        /// The link is kept per page template, found from the instance, and added only once for
        /// each assembly, template and control type name.
        /// </summary>
        public void LinkControlToPage(int PageID, int nAssemblyID, string sType)
        {
            string sql;
            int nPageTemplateID = this.GetPageTemplateID(PageID);
            sql = "SELECT AssemblyID FROM Assembly2Page WHERE AssemblyID=";
            sql += nAssemblyID.ToString();
            sql += " AND PageTemplateID=";
            sql += nPageTemplateID.ToString();
            sql += " AND ControlType='";
            sql += CHKstr(sType,80).Replace("'", "''");
            sql += "'";
            if (!this.adoObj.RecExists(sql))
            {
                sql = "INSERT INTO Assembly2Page (AssemblyID,PageTemplateID,ControlType) VALUES (";
                sql += nAssemblyID.ToString();
                sql += ",";
                sql += nPageTemplateID.ToString();
                sql += ",'";
                sql += CHKstr(sType,80).Replace("'", "''");
                sql += "')";
                this.adoObj.ExecuteSQL(sql);
            }
        }
        public void DeLinkControlToPage(int PageID, int nAssemblyID, string sType)
        {
            string sql;
            int nPageTemplateID = this.GetPageTemplateID(PageID);
            sql = "DELETE FROM Assembly2Page WHERE AssemblyID=";
            sql += nAssemblyID.ToString();
            sql += " AND PageTemplateID=";
            sql += nPageTemplateID.ToString();
            sql += " AND ControlType='";
            sql += CHKstr(sType, 80).Replace("'", "''");
            sql += "'";
            this.adoObj.ExecuteSQL(sql);
        }
        public void DeLinkControlToPage(int PageTemplateID)
        {
            string sql;
            sql = "DELETE FROM Assembly2Page WHERE PageTemplateID=";
            sql += PageTemplateID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// Cuts s to at most len characters; for example, CHKstr("abcdef", 4) is "abcd". A null s
        /// throws.
        /// </summary>
        public static string CHKstr(string s, int len)
        {
            if (s.Length <= len)
            {
                return s;
            }
            return s.Substring(0, len);
        }
        /// <summary>
        /// Counts page templates, not page instances.
        /// </summary>
        public int GetPageCount()
        {
            string sql = "SELECT Count(*) FROM PageTemplate";
            return this.adoObj.Get1Int32(sql);
        }

        public bool HasProjects()
        {
            string sql = "SELECT TOP 1 PrjID FROM Project";
            return this.adoObj.RecExists(sql);
        }

        public clsRec GetAllPageIDs()
        {
            string sql = "SELECT PageTemplateID FROM PageTemplate";
            return this.adoObj.GetRecords(sql);
        }
        public clsRec GetAllActions()
        {
            string sql = "SELECT ";
            sql += this.actFieldsSQLstring();
            sql += " FROM Actions";
            return this.adoObj.GetRecords(sql);
        }

        public void SaveActParams(clsAction objAct)
        {
            string sql = "UPDATE Actions SET [Parameters]=? WHERE ActionID=";
            sql += objAct.nID.ToString();
            this.saveActWithParams(objAct, sql);
        }

        /// <summary>
        /// The LEFT JOIN gives one row per connection and language variant, or a single row with
        /// NULL language columns. Sorting by ConnectionID keeps each connection's rows together.
        /// </summary>
        public clsRec GetAllConnectionStrings()
        {
            string sql = "SELECT DBConnections.ConnectionID,DBConnections.ConnectionName,DBConnections.ServerType,DBConnections.ConnectionString AS DefStr,DBConnections.UserPassword AS DefUPW,DBConnections.DBPassword AS DefDPW,DBMLConnection.LanguageID,DBMLConnection.ConnectionString AS ConStr,DBMLConnection.UserPassword,DBMLConnection.DBPassword FROM DBConnections LEFT JOIN DBMLConnection ON DBConnections.ConnectionID=DBMLConnection.ConnectionID";
            sql += " ORDER BY DBConnections.ConnectionID";
            return this.adoObj.GetRecords(sql);
        }
        public clsRec GetConnectionString(int id)
        {
            string sql = "SELECT DBConnections.ConnectionID,DBConnections.ConnectionName,DBConnections.ServerType,DBConnections.ConnectionString AS DefStr,DBConnections.UserPassword AS DefUPW,DBConnections.DBPassword AS DefDPW,DBMLConnection.LanguageID,DBMLConnection.ConnectionString AS ConStr,DBMLConnection.UserPassword,DBMLConnection.DBPassword FROM DBConnections LEFT JOIN DBMLConnection ON DBConnections.ConnectionID=DBMLConnection.ConnectionID";
            sql += " WHERE DBConnections.ConnectionID=";
            sql += id.ToString();
            return this.adoObj.GetRecords(sql);
        }

        public bool ConnectionNameDuplicate(EPConnectionString v)
        {
            string sql = "SELECT TOP 1 ConnectionID FROM DBConnections WHERE ConnectionName='";
            sql += v.Name.Replace("'", "''");
            sql += "'";
            if (v.ConnectionID > 0)
            {
                sql += " AND ConnectionID <> ";
                sql += v.ConnectionID.ToString();
            }
            return this.adoObj.RecExists(sql);
        }

        /// <summary>
        /// Stores a connection. The options "[AllowTop]=0 or 1" and
        /// "[AllowNameSep]=&lt;delimiter&gt;|" are put in front of the connection string. Both
        /// passwords are encrypted with WinUtil.EncryptString before storage. A ConnectionID of 0
        /// inserts a row with the maximum ID plus one and writes the new ID back to v.
        /// </summary>
        public void SaveConnectionStrings(EPConnectionString v)
        {
            string s;
            string s1 = v.GetString();
            s1 = s1.Replace("'", "''");
            if (v.AllowTop)
            {
                s = "[AllowTop]=1";
            }
            else
            {
                s = "[AllowTop]=0";
            }
            s += "[AllowNameSep]=" + v.Delimeter.ToString() + "|";
            s1 = s + s1;
            System.Text.StringBuilder apass = new System.Text.StringBuilder(60);
            WindowsUtility.WinUtil.EncryptString("<encryption-key>", v.GetDBPass(), apass);
            string pass = apass.ToString();
            apass = new System.Text.StringBuilder(60);
            WindowsUtility.WinUtil.EncryptString("<encryption-key>", v.GetUserPass(), apass);
            string userpass = apass.ToString();
            string sql;
            if (v.ConnectionID == 0)
            {
                sql = "SELECT MAX(ConnectionID)+1 FROM DBConnections";
                v.ConnectionID = this.adoObj.Get1Int32(sql);
                if (v.ConnectionID == 0)
                {
                    v.ConnectionID = 1;
                }
                sql = "INSERT INTO DBConnections (ConnectionID,ConnectionName,ConnectionString,ServerType,UserPassword,DBPassword) VALUES (";
                sql += v.ConnectionID.ToString();
                sql += ",'";
                sql += v.Name.Replace("'", "''");
                sql += "','";
                sql += s1;
                sql += "',";
                sql += v.ServerType.ToString();
                sql += ",'";
                sql += userpass;
                sql += "','";
                sql += pass;
                sql += "')";
            }
            else
            {
                sql = "UPDATE DBConnections SET ConnectionName='";
                sql += v.Name.Replace("'", "''");
                sql += "',ConnectionString='";
                sql += s1;
                sql += "',ServerType=";
                sql += v.ServerType.ToString();
                sql += ",UserPassword='";
                sql += userpass;
                sql += "',DBPassword='";
                sql += pass;
                sql += "' WHERE ConnectionID = ";
                sql += v.ConnectionID.ToString();
            }
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// True while any DBTables row uses the connection.
        /// </summary>
        public bool DBConnectionInUse(int connectID)
        {
            string sql = "SELECT TOP 1 TableID FROM DBTables WHERE ConnectionID = ";
            sql += connectID.ToString();
            return this.adoObj.RecExists(sql);
        }

        public void DeleteDbConnection(int connectID)
        {
            string sql = "Delete FROM DBConnections WHERE ConnectionID=";
            sql += connectID.ToString();
            this.adoObj.ExecuteSQL(sql);
        }

        /// <summary>
        /// Runs a query on objMap that returns no rows but fails when the table is missing. On
        /// failure it creates the table with a unique index on ParentID, PageID and ControlID.
        /// </summary>
        public void CheckAddMapTable()
        {
            bool b = true;
            string sql;
            sql = "SELECT PageID FROM ObjMap WHERE 1=2";
            try
            {
                this.adoObj.ExecuteSQL(sql);
            }
            catch
            {
                b = false;
            }
            if (!b)
            {
                sql = "Create Table objMap (ParentID INTEGER, PageID INTEGER,ControlID INTEGER,X INTEGER, Y INTEGER)";
                this.adoObj.ExecuteSQL(sql);
                sql = "Create Unique Index idx_objMap ON objMap(ParentID,PageID,ControlID)";
                this.adoObj.ExecuteSQL(sql);
            }
        }

        /// <summary>
        /// Position of a top-level map object (ParentID NULL); -1,-1 when none is stored.
        /// </summary>
        public void GetMapObjPos(int PageID, int ControlID, out int x, out int y)
        {
            string sql;
            sql = "SELECT X,Y FROM objMap WHERE PageID=";
            sql += PageID.ToString();
            sql += " AND ControlID=";
            sql += ControlID.ToString();
            sql += " AND ParentID is NULL";
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                x = clsADODB.safeRecInt32(rc.dr, 0);
                y = clsADODB.safeRecInt32(rc.dr, 1);
            }
            else
            {
                x = -1;
                y = -1;
            }
            rc.Close();
        }

        /// <summary>
        /// Same as above for an object stored under ParentID.
        /// </summary>
        public void GetMapObjPos(int ParentID, int PageID, int ControlID, out int x, out int y)
        {
            string sql;
            sql = "SELECT X,Y FROM objMap WHERE PageID=";
            sql += PageID.ToString();
            sql += " AND ControlID=";
            sql += ControlID.ToString();
            sql += " AND ParentID=";
            sql += ParentID.ToString();
            clsRec rc = this.adoObj.GetRecords(sql);
            if (rc.dr.Read())
            {
                x = clsADODB.safeRecInt32(rc.dr, 0);
                y = clsADODB.safeRecInt32(rc.dr, 1);
            }
            else
            {
                x = -1;
                y = -1;
            }
            rc.Close();
        }

        public clsRec GetAllPages()
        {
            string sql = "SELECT PageID,PageName FROM Page";
            return this.adoObj.GetRecords(sql);
        }
    }
}
