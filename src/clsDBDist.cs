/*
 * Keeps a per-project Jet database of distribution targets and, for each target, the files to
 * distribute with their dates, status and copied flag. Open finds or creates the database beside
 * the project file by copying a template from the application folder, connects, and makes sure at
 * least one target other than FullDistribution exists. The three-argument Open then picks or
 * creates a named target and stores its ID. Most other methods build SQL text by concatenation,
 * doubling single quotes in string values, and act on that stored TargetID through the shared
 * connection, so Open must succeed first and Close releases it.
 */
using System;
using System.IO;
using System.Data.OleDb;
using WindowsUtility;

namespace EP
{
    public class clsDBDist
    {
        /// <summary>
        /// The one connection shared by every method; null until Open connects and again after
        /// Close.
        /// </summary>
        private OleDbConnection cnn = null;
        /// <summary>
        /// Target that all file queries filter on; stays 0 until the three-argument Open or
        /// SetTartgetID sets it.
        /// </summary>
        private int TargetID = 0;

        /// <summary>
        /// Returns 0 on success, 1 when the template is missing (sErr then holds the template
        /// path), 2 when copying the template fails, and 3 when the connection fails.
        /// </summary>
        public int Open(out string sErr)
        {
            int nErr = 0;
            sErr = "";
            string mPath;
            string mDistExt;
            // The database name is the project file name without its extension plus "dist.mdb", so
            // a project file named Plant.prj gives Plantdist.mdb in the project's folder.
            mDistExt = Path.GetFileNameWithoutExtension(frmMain.sPrjFile);
            mDistExt += "dist.mdb";
            mPath = WinUtil.MakePath( Path.GetDirectoryName(frmMain.sPrjFile) ) + mDistExt;
            if (!System.IO.File.Exists(mPath))
            {
                string mOrigPath;
                mOrigPath = WinUtil.MakePath(AppDomain.CurrentDomain.BaseDirectory) + "dist.mdb";
                if (System.IO.File.Exists(mOrigPath))
                {
                    try
                    {
                        // Overwrite is off, so an existing file is never replaced; the check above
                        // already found none.
                        File.Copy(mOrigPath, mPath, false);
                    }
                    catch (Exception e)
                    {
                        sErr = e.Message;
                        nErr = 2;
                    }
                }
                else
                {
                    sErr = mOrigPath;
                    nErr = 1;
                }
            }
            // Checked again because the copy may have just created the file; if the copy failed or
            // the template was missing, no connection is made and the earlier error code stands.
            if (System.IO.File.Exists(mPath))
            {
                try
	            {	
                    string mStr;
                    mStr = "Provider=Microsoft.Jet.OLEDB.4.0;Password=\"\";User ID=Admin;Data Source=";
                    mStr += mPath;
                    mStr += ";Mode=ReadWrite";
                    mStr += ";Extended Properties=\"\";Jet OLEDB:System database=\"\";Jet OLEDB:Registry Path=\"\";Jet OLEDB:Database Password=";
                    mStr += "<db-password>";
                    mStr += ";Jet OLEDB:Engine Type=5;Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Global Bulk Transactions=1;Jet OLEDB:New Database Password=\"\";Jet OLEDB:Create System Database=False;Jet OLEDB:Encrypt Database=False;Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;Jet OLEDB:SFP=False";
                    
                    cnn = new OleDbConnection(mStr);
                    cnn.Open();
                    
	            }
	            catch (Exception e)
	            {
                    sErr = e.Message;
                    nErr = 3;
	            }
            }
            // Runs only after a successful connect. TOP 1 with ExecuteScalar yields null when no
            // target other than FullDistribution exists, and then a 'Default' target is added.
            if (nErr == 0)
            {
                string sStr;
                sStr = "SELECT TOP 1 TargetID FROM Targets WHERE TargetName <> 'FullDistribution'";
                OleDbCommand cmd = cnn.CreateCommand();
                cmd.CommandText = sStr;
                cmd.CommandType = System.Data.CommandType.Text;
                object obj = cmd.ExecuteScalar();
                if (obj == null)
                {
                    //no records other than full distribution, create a default one
                    sStr = "INSERT INTO Targets (TargetName) Values ('Default')";
                    cmd.CommandText = sStr;
                    cmd.ExecuteNonQuery();

                }
            }
            return nErr;
        }

        /// <summary>
        /// Calls the plain Open first and returns its code unchanged if it fails. Otherwise it
        /// looks up sTarget by name, inserts it with sFolder when absent, reads its ID back and
        /// stores it in TargetID. Returns 6 if the ID still cannot be found and 3 if a query
        /// throws.
        /// </summary>
        public int Open(string sTarget, string sFolder, out string sErr)
        {
            int nErr;
            nErr = Open(out sErr);
            if (nErr == 0)
            {
                try
                {
                    string sStr;
                    sStr = "SELECT TargetID FROM Targets WHERE TargetName='";
                    // Single quotes are doubled so a name such as O'Neil becomes 'O''Neil' inside
                    // the SQL literal.
                    sStr += sTarget.Replace("'", "''");
                    sStr += "'";
                    OleDbCommand cmd = cnn.CreateCommand();
                    cmd.CommandText = sStr;
                    cmd.CommandType = System.Data.CommandType.Text;
                    object obj = cmd.ExecuteScalar();
                    if (obj == null)
                    {
                        sStr = "INSERT INTO Targets (TargetName,TargetFolder) Values ('";
                        sStr += sTarget.Replace("'", "''");
                        sStr += "','";
                        sStr += sFolder.Replace("'", "''");
                        sStr += "')";
                        cmd.CommandText = sStr;
                        cmd.ExecuteNonQuery();

                        sStr = "SELECT TargetID FROM Targets WHERE TargetName='";
                        sStr += sTarget.Replace("'", "''");
                        sStr += "'";
                        cmd.CommandText = sStr;
                        obj = cmd.ExecuteScalar();
                    }
                    if (obj != null)
                    {
                        // The cast requires the TargetID column to come back as a 32-bit integer.
                        TargetID = (int)obj;
                    }
                    else
                    {
                        nErr = 6;
                        sErr = "TargetID not found";
                    }
                }
                catch (Exception e)
                {
                    sErr = e.Message;
                    nErr = 3;
                }

            }
            return nErr;
            
        }

        /// <summary>
        /// Switches the target for later file queries without checking that the ID exists.
        /// </summary>
        public void SetTartgetID(int id)
        {
            TargetID = id;
        }

        /// <summary>
        /// Any exception from closing is swallowed, and cnn is set to null on both paths so a
        /// second Close does nothing.
        /// </summary>
        public void Close()
        {
            if (cnn != null)
            {
                try
                {
                    cnn.Close();
                    cnn.Dispose();
                    cnn = null;
                }
                catch
                {
                    cnn = null;
                }
            }
        }

        /// <summary>
        /// If the current target has no file rows yet, it is seeded with a copy of every file row
        /// that belongs to the FullDistribution target. Then every row of the target is set to
        /// Status 2 and Copied 0, so only rows later changed by UpdateFileRec are marked Status 0.
        /// </summary>
        public void ResetDelta()
        {
            string sStr;
            //insert the missing full distribution records
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandType = System.Data.CommandType.Text;

            sStr = "SELECT TOP 1 FileID FROM Files WHERE TargetID=";
            sStr += TargetID.ToString();
            cmd.CommandText = sStr;

            object obj = cmd.ExecuteScalar();
            if (obj == null)
            {
                // INSERT ... SELECT copies the paths, dates and status of each FullDistribution
                // row under the current TargetID.
                sStr = "INSERT INTO Files (TargetID,OriginalPath,DistributePath,FileDatetime,Status,NewDateTime) SELECT ";
                sStr += TargetID.ToString();
                sStr += ",f2.OriginalPath,f2.DistributePath,f2.FileDatetime,f2.Status,f2.NewDateTime";
                sStr += " FROM Files f2 INNER JOIN Targets t ON f2.TargetID=t.TargetID WHERE t.TargetName = 'FullDistribution'";
                cmd.CommandText = sStr;
                cmd.ExecuteNonQuery();
            }

            //set all the targets recordsets to Status = 2 and Copied=0
            sStr = "UPDATE Files SET Status = 2,Copied=0 WHERE TargetID=";
            sStr += TargetID.ToString();

            cmd.CommandText = sStr;
            cmd.ExecuteNonQuery();

        }

        public void UpdateFileRec(int nFileID,string sFile,string newFile,DateTime dtNew)
        {
            string sStr;
            string s;
            // The "u" format gives a sortable yyyy-MM-dd HH:mm:ss text ending in Z, with no time
            // zone conversion of the value; the regex strips letters, so the trailing Z is dropped
            // and Jet gets a plain date literal.
            s = dtNew.ToString("u");
            s = System.Text.RegularExpressions.Regex.Replace(s, "[a-zA-Z]", "");

            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandType = System.Data.CommandType.Text;
            // A FileID of 0 means no existing row, as GetUpdateFile reports, so a new row is
            // inserted with Status 0, both date columns set to dtNew and Copied -1.
            if (nFileID == 0)
            {
                //insert
                sStr = "INSERT INTO [Files] (TargetID,OriginalPath,DistributePath,Status,FileDatetime,NewDateTime,Copied) VALUES (";
                sStr += TargetID.ToString();
                sStr += ",'";
                sStr += sFile.Replace("'","''");
                sStr += "','";
                sStr += newFile.Replace("'", "''");
                sStr += "',0,'";
                sStr += s;
                sStr += "','";
                sStr += s;
                sStr += "',-1)";
            }
            else
            {
                //update
                sStr = "UPDATE [Files] SET DistributePath='";
                // The update branch writes newFile into DistributePath; a
                // changed file is marked Status=0 and Copied=-1 (Jet's true) so UpdateFileDates
                // and later copies pick it up.
                sStr += newFile.Replace("'", "''");
                sStr += "',Status=0,NewDateTime='";
                sStr += s;
                sStr += "',Copied=-1 WHERE FileID=";
                sStr += nFileID.ToString();
            }
            cmd.CommandText = sStr;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Stamps LastRelease on the current target using the same letter-stripped "u" date text as
        /// UpdateFileRec.
        /// </summary>
        public void UpdateReleaseDate(DateTime dt)
        {
            string s;
            s = dt.ToString("u");
            s = System.Text.RegularExpressions.Regex.Replace(s, "[a-zA-Z]", "");

            string sStr;
            sStr = "UPDATE Targets SET LastRelease='";
            sStr += s;
            sStr += "' WHERE TargetID=";
            sStr += TargetID.ToString();
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Copies NewDateTime into FileDatetime only for Status 0 rows of the current target, which
        /// are the rows UpdateFileRec inserted or updated since ResetDelta.
        /// </summary>
        public void UpdateFileDates()
        {
            string sStr;
            sStr = "UPDATE Files SET FileDatetime=NewDateTime WHERE TargetID=";
            sStr += TargetID.ToString();
            sStr += " AND Status = 0";
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Matches on the exact OriginalPath text of objFile.sFile. Reads only the first matching
        /// row. When nothing matches, only nFileID is set, to 0, and the other fields keep their
        /// values. The reader is closed on both branches before any other command uses the
        /// connection.
        /// </summary>
        public void GetUpdateFile(clsFileCopy objFile)
        {
            string sStr;
            sStr = "SELECT FileID,FileDatetime,DistributePath,Copied FROM Files WHERE TargetID=";
            sStr += TargetID.ToString();
            sStr += " AND OriginalPath='";
            sStr += objFile.sFile.Replace("'","''");
            sStr += "'";
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            
            OleDbDataReader sr = cmd.ExecuteReader();
            if (sr.Read())
            {
                objFile.nFileID = clsADODB.safeRecInt32(sr, 0);
                objFile.dt = clsADODB.safeRecDate(sr,1);
                objFile.sDistFile = clsADODB.safeRecString(sr, 2);
                objFile.Copied = clsADODB.safeRecBool(sr, 3);
                sr.Close();
 
            }
            else
            {
                objFile.nFileID = 0;
                sr.Close();
            }


        }
        /// <summary>
        /// Deletes every file row of the current target; the target row itself stays.
        /// </summary>
        public void ClearFiles()
        {
            string sStr;
            sStr = "DELETE FROM Files WHERE TargetID=";
            sStr += TargetID.ToString();
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Inserts a row with FileDatetime taken from the file's last write time. The "G" format
        /// follows the current culture, so Jet must parse a culture-specific date text. Returns
        /// false with the exception message in sMsg if reading the time or running the insert
        /// throws.
        /// </summary>
        public bool InsertFile(string originalFile, string distributeFile,out string sMsg)
        {
            bool bOk = false;
            sMsg ="";
            string sStr;
            originalFile.ToLower();
            sStr = "INSERT INTO Files (TargetID,OriginalPath,DistributePath,FileDatetime) Values (";
            sStr += TargetID.ToString();
            sStr += ",'";
            sStr += originalFile.Replace("'","''");
            sStr += "','";
            sStr += distributeFile.Replace("'", "''");
            sStr += "','";
            try
            {
                DateTime dt = System.IO.File.GetLastWriteTime(originalFile);
                 sStr +=  dt.ToString("G");
                sStr += "')";                
                OleDbCommand cmd = cnn.CreateCommand();
                cmd.CommandText = sStr;
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.ExecuteNonQuery();
                bOk = true;
            }
            catch(Exception e)
            {
                sMsg = e.Message;
            }
            return bOk;
        }

        /// <summary>
        /// True when the current target already has a row whose OriginalPath equals sFile exactly.
        /// </summary>
        public bool FileExists(string sFile)
        {
            string sStr;
            sFile.ToLower();
            sStr = "SELECT FileID FROM Files WHERE TargetID=";
            sStr += TargetID.ToString();
            sStr += " AND OriginalPath = '";
            sStr += sFile.Replace("'","''");
            sStr += "'";

            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            object obj = cmd.ExecuteScalar();
            return (obj != null);
        }


        /// <summary>
        /// Returns an open reader that the caller must close. Its column order must match the
        /// ordinals used by readDeltaRelease.
        /// </summary>
        public OleDbDataReader GetAllDeltaReleases()
        {
            string sStr;
            sStr = "SELECT TargetID,TargetName,ReleaseMethod,FTPHost,FTPUser,FTPPassword,EmailAddress,Folder,LastRelease,TargetFolder FROM Targets WHERE TargetName <> 'FullDistribution'";
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// Maps the reader's current row by column position. ReleaseMethod is read as a byte and
        /// cast to enmDistMethod.
        /// </summary>
        public clsDeltaRelease readDeltaRelease(OleDbDataReader dr)
        {
            clsDeltaRelease obj = new clsDeltaRelease();
            obj.nID = clsADODB.safeRecInt32(dr, 0);
            obj.sName = clsADODB.safeRecString(dr, 1);
            obj.distMethod = (enmDistMethod)clsADODB.safeRecByte(dr, 2);
            obj.sFTPHost = clsADODB.safeRecString(dr, 3);
            obj.sFTPUser = clsADODB.safeRecString(dr, 4);
            obj.sFTPPass = clsADODB.safeRecString(dr, 5);
            obj.sEmail = clsADODB.safeRecString(dr, 6);
            obj.sLanFolder = clsADODB.safeRecString(dr, 7);
            obj.lastRelease = clsADODB.safeRecDate(dr, 8);
            obj.sWorkFolder = clsADODB.safeRecString(dr, 9);

            //read the time out value (not in db)
            clsAppReg reg = new clsAppReg("");
            int i;
            i = reg.GetRegValueInt("SendDeltaTimeout");
            if (i > 0)
                obj.Timeout = i;

            return obj;
        }

        /// <summary>
        /// Writes the delivery settings of the target with ID obj.nID. Text fields go through
        /// clsPrjDB.CHKstr with their limits, while the email address has its quotes removed rather
        /// than doubled. Name and work folder are not written here but by Rename and SetWorkFolder,
        /// and the timeout goes to the registry.
        /// </summary>
        public void SaveDeltaRelease(clsDeltaRelease obj)
        {
            string sStr;
            int i = (int)obj.distMethod;

            sStr = "UPDATE Targets SET ReleaseMethod=";
            sStr += i.ToString();
            sStr += ",FTPHost='";
            sStr += clsPrjDB.CHKstr(obj.sFTPHost,50).Replace("'","''");
            sStr += "',FTPUser='";
            sStr += clsPrjDB.CHKstr(obj.sFTPUser,30).Replace("'","''");
            sStr += "',FTPPassword='";
            sStr += clsPrjDB.CHKstr(obj.sFTPPass,30).Replace("'","''");
            sStr += "',EmailAddress='";
            sStr += obj.sEmail.Replace("'","");
            sStr += "',Folder='";
            sStr += clsPrjDB.CHKstr(obj.sLanFolder,30).Replace("'","''");
            sStr += "' WHERE TargetID = ";
            sStr += obj.nID.ToString();

            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.ExecuteNonQuery();

            clsAppReg reg = new clsAppReg("");
            reg.SetRegValue("SendDeltaTimeout", obj.Timeout);

        }

        /// <summary>
        /// Uses its parameter, not the stored field, so any target can be checked; true when that
        /// target has at least one file row.
        /// </summary>
        public bool HasDistribution(int TargetID)
        {
            string sStr;
            sStr = "SELECT TOP 1 FileID FROM Files WHERE TargetID=";
            sStr += TargetID.ToString();
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            object obj = cmd.ExecuteScalar();
            return (obj != null);
        }
        /// <summary>
        /// Deletes the target's file rows before the target row itself, so no file rows are left
        /// pointing at a removed target. The parameter hides the field, and the stored TargetID is
        /// left as it is.
        /// </summary>
        public void DeleteTarget(int TargetID)
        {
            string sStr;
            sStr = "DELETE FROM Files WHERE TargetID=";
            sStr += TargetID.ToString();
            
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.ExecuteNonQuery();

            sStr = "DELETE FROM Targets WHERE TargetID=";
            sStr += TargetID.ToString();
            cmd.CommandText = sStr;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns false without changing anything if another target already uses sName. The
        /// target's own ID is excluded from the check, so renaming to its current name succeeds.
        /// </summary>
        public bool Rename(clsDeltaRelease obj,string sName)
        {
            string sStr;
            sStr = "SELECT TargetID FROM Targets WHERE TargetName='";
            sStr += sName.Replace("'","''");
            sStr += "' AND TargetID <> ";
            sStr += obj.nID.ToString();
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            object o = cmd.ExecuteScalar();
            if (o != null)
                return false;

            sStr = "UPDATE Targets SET TargetName='";
            sStr += sName.Replace("'","''");
		    sStr += "' WHERE TargetID = ";
            sStr += obj.nID.ToString();
            cmd.CommandText = sStr;
            cmd.ExecuteNonQuery();
            return true;

        }

        /// <summary>
        /// True when any target, FullDistribution included, has exactly this name.
        /// </summary>
        public bool NameExists(string sName)
        {
            string sStr;
            sStr = "SELECT TargetID FROM Targets WHERE TargetName='";
            sStr += sName.Replace("'", "''");
            sStr += "'";
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            object o = cmd.ExecuteScalar();

            return (o != null);
        }

        /// <summary>
        /// Inserts a target with only its name set, then reads it back by name through
        /// readDeltaRelease. If several targets share the name, the first row read is returned, and
        /// null is returned if none is found.
        /// </summary>
        public clsDeltaRelease CreateNewRelease(string sName)
        {
            string sStr;
            sStr = "INSERT INTO Targets (TargetName) Values ('";
            sStr += sName.Replace("'","''");
		    sStr += "')";

            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.ExecuteNonQuery();

            sStr = "SELECT TargetID,TargetName,ReleaseMethod,FTPHost,FTPUser,FTPPassword,EmailAddress,Folder,LastRelease,TargetFolder FROM Targets WHERE TargetName = '";
            sStr += sName.Replace("'", "''");
            sStr += "'";

            cmd.CommandText = sStr;
            OleDbDataReader dr = cmd.ExecuteReader();
            clsDeltaRelease o = null;
            if (dr.Read())
            {
                o = readDeltaRelease(dr);
            }
            dr.Close();
            return o;
        }


        /// <summary>
        /// Sets TargetFolder for the given target, the column that readDeltaRelease loads as
        /// sWorkFolder.
        /// </summary>
        public void SetWorkFolder(int TargetID, string sFolder)
        {
            string sStr;
            sStr = "UPDATE Targets SET TargetFolder = '";
            sStr += sFolder.Replace("'","''");
            sStr += "' WHERE TargetID=";
            sStr += TargetID.ToString();
            OleDbCommand cmd = cnn.CreateCommand();
            cmd.CommandText = sStr;
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.ExecuteNonQuery();

        }
    }
}
