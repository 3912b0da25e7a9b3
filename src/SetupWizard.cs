/*
 * Runs a sequence of wizard dialogs that build a distributable setup in WorkFolder, persisting
 * choices under a "SetupWizard" registry key that the constructor reads back. CreateSetup walks
 * the pages with goto labels: OK moves forward, Cancel ends, and any other result returns to the
 * previous page. clsDistribution then supplies the DistFolder tree in Root that later steps read.
 * Depending on SetupType, it either lays out a run-from-CD folder with autorun.inf entries, or
 * packs the folder into a cab and replaces its contents with the cab, installer and runtime files
 * before CustomizeSetup asks for shortcut names. DistFile carries each file's include, optional
 * and COM-registration flags.
 */
using System;
using WindowsUtility;
using EPControl;
using TALSADEX;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

namespace EP
{
    public class SetupWizard
    {
        /// <summary>
        /// Stays Package unless the registry holds a type from 0 to 2. Other stored values leave
        /// this default.
        /// </summary>
        public enumSetupType SetupType = enumSetupType.Package;
        public string WorkFolder = "";
        public string[] PerformerFiles = null;
        /// <summary>
        /// Null until CreateSetup copies it from clsDistribution. CollectFiles, CollectMsFiles,
        /// writeComReg and addMSFiles expect it to be set, while SetOptionalFiles does nothing when
        /// it is null.
        /// </summary>
        public DistFolder Root = null;

        public string DesktopTitle = "";
        public string ProgramGroup = "";
        public string ProgramItem = "";

        public string PicFile = "";
        public string SetupMsg = "";
        public string DefaultDir = "";
        public string Title = "";
        public string GUID = "";

        /// <summary>
        /// Bit flags, each stored as a separate boolean registry value.
        /// </summary>
        public enumOptionalFile OptionalFiles = enumOptionalFile.None;

        /// <summary>
        /// Every setting of this class is read from and written to the "SetupWizard" key through
        /// this object.
        /// </summary>
        private WindowsUtility.clsAppReg reg = new WindowsUtility.clsAppReg("SetupWizard");

        const string ITEM_TYPE = "Type";
        const string ITEM_Folder = "Folder";
        const string ITEM_DesktopTitle = "DesktopTitle";
        const string ITEM_ProgramGroup = "ProgramGroup";
        const string ITEM_ProgramItem = "ProgramItem";
        const string ITEM_PicFile = "PicFile";
        const string ITEM_SetupMsg = "SetupMsg";
        const string ITEM_DefaultDir = "DefaultDir";
        const string ITEM_Title = "Title";
        const string ITEM_GUID = "GUID";
        const string ITEM_InternetFile = "InternetFile";
        const string ITEM_DeltaFile = "Delta";
        public SetupWizard()
        {
            int n = reg.GetRegValueInt(ITEM_TYPE);
            if (n >= 0 && n <= 2)
            {
                SetupType = (enumSetupType)n;
            }
            WorkFolder = reg.GetRegValueString(ITEM_Folder);
            DesktopTitle = reg.GetRegValueString(ITEM_DesktopTitle);
            ProgramGroup = reg.GetRegValueString(ITEM_ProgramGroup);
            ProgramItem = reg.GetRegValueString(ITEM_ProgramItem);
            PicFile = reg.GetRegValueString(ITEM_PicFile);
            SetupMsg = reg.GetRegValueString(ITEM_SetupMsg);
            // HasValue is used rather than an empty check, so a DefaultDir or Title saved as an
            // empty string stays empty. Only a missing value falls back to the default.
            if (reg.HasValue(ITEM_DefaultDir))
                DefaultDir = reg.GetRegValueString(ITEM_DefaultDir);
            else
                DefaultDir = @"c:\App";
            if (reg.HasValue(ITEM_Title))
                Title = reg.GetRegValueString(ITEM_Title);
            else
                Title = "Application Setup";
            GUID = reg.GetRegValueString(ITEM_GUID);
            // An empty stored GUID is replaced by a new one and saved at once, so later runs reuse
            // the same identifier in autorun.inf.
            if (GUID.Length == 0)
            {
                GUID = System.Guid.NewGuid().ToString();
                reg.SetRegValue(ITEM_GUID, GUID);
            }
            // A missing registry value leaves its flag off.
            OptionalFiles = enumOptionalFile.None;
            if (reg.HasValue(ITEM_InternetFile))
            {
                if (reg.GetRegValueBool(ITEM_InternetFile))
                {
                    OptionalFiles |= enumOptionalFile.Internet;
                }
            }
            if (reg.HasValue(ITEM_DeltaFile))
            {
                if (reg.GetRegValueBool(ITEM_DeltaFile))
                {
                    OptionalFiles |= enumOptionalFile.Delta;
                }
            }
        }
        public bool UseInternetFiles
        {
            get
            {
                return ((OptionalFiles & enumOptionalFile.Internet) != 0);
            }
            // Sets or clears only the Internet bit. For example, Internet|Delta set to false
            // becomes Delta.
            set
            {
                if (value)
                {
                    OptionalFiles |= enumOptionalFile.Internet;
                }
                else
                {
                    OptionalFiles &= ~enumOptionalFile.Internet;
                }
            }
        }
        public bool UseDeltaFiles
        {
            get
            {
                return ((OptionalFiles & enumOptionalFile.Delta) != 0);
            }
            // Same as UseInternetFiles, for the Delta bit only.
            set
            {
                if (value)
                {
                    OptionalFiles |= enumOptionalFile.Delta;
                }
                else
                {
                    OptionalFiles &= ~enumOptionalFile.Delta;
                }
            }
        }
        public void SetOptionalFiles()
        {
            if (Root != null)
            {
                // Both kinds are removed from Root before the enabled ones are added back, so a
                // flag turned off takes its files out of the tree.
                Root.DeleteFiles(enumOptionalFile.Internet);
                Root.DeleteFiles(enumOptionalFile.Delta);
                if (UseInternetFiles)
                {
                    Root.AddInternetFiles();
                }
                if (UseDeltaFiles)
                {
                    Root.AddDeltaFiles();
                }
            }
        }
        /// <summary>
        /// Replaces the whole flag set rather than adding bits, then applies it to Root.
        /// </summary>
        public void SetIncludeOptionalFiles(enumOptionalFile fs)
        {
            OptionalFiles = fs;
            SetOptionalFiles();
        }
        public void SaveOptionalFileSettings()
        {
            // Written as booleans so the constructor can rebuild the flags.
            reg.SetRegValue(ITEM_InternetFile, ((OptionalFiles & enumOptionalFile.Internet) != 0));
            reg.SetRegValue(ITEM_DeltaFile, ((OptionalFiles & enumOptionalFile.Delta) != 0));
        }
        protected bool CollectFiles(DistFolder folder, string targetFolder, bool bAbsolute, ref string msg)
        {
            // A Microsoft-category folder is processed only when bAbsolute is set or the setup
            // runs from CD. For a package, the plain CollectFiles pass skips it, and
            // CollectMsFiles later copies it with bAbsolute true.
            if (bAbsolute || folder.Category != enumFolderCategory.Microsoft || SetupType == enumSetupType.RunFromCD)
            {
                if (folder.Category == enumFolderCategory.Microsoft)
                {
                    // A Microsoft folder with no included file returns success without creating
                    // its target folder. The loop stops at the first included file, so n is only
                    // ever 0 or 1.
                    int n = 0;
                    for (int i = 0; i < folder.files.Length; i++)
                    {
                        if (folder.files[i].Include)
                        {
                            n++;
                            break;
                        }
                    }
                    if (n == 0)
                        return true;
                }
                if (folder.files != null)
                {
                    if (!Directory.Exists(targetFolder))
                    {
                        try
                        {
                            Directory.CreateDirectory(targetFolder);
                        }
                        catch (Exception err)
                        {
                            msg = "Error creating folder " + targetFolder + ".\r\n" + err.Message;
                            return false;
                        }
                    }
                    for (int i = 0; i < folder.files.Length; i++)
                    {
                        // Only included files flagged Optional or carrying an optional-file kind
                        // are copied here.
                        if (folder.files[i].Optional || folder.files[i].IsOptionalFile)
                        {
                            if (folder.files[i].Include)
                            {
                                if (File.Exists(folder.files[i].Filename))
                                {
                                    string tfn = Path.Combine(targetFolder, Path.GetFileName(folder.files[i].Filename));
                                    // A file already in the target is left as it is, so repeated
                                    // runs do not overwrite earlier copies.
                                    if (!File.Exists(tfn))
                                    {
                                        try
                                        {
                                            File.Copy(folder.files[i].Filename, tfn, true);
                                        }
                                        catch (Exception err)
                                        {
                                            msg = "Error copying file " + folder.files[i].Filename + " to " + tfn + ".\r\n" + err.Message;
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    // A missing source file stops the whole walk with a message.
                                    msg = "File not found: " + folder.files[i].Filename;
                                    return false;
                                }
                            }
                        }
                    }
                }
                if (folder.subFolders != null)
                {
                    for (int i = 0; i < folder.subFolders.Length; i++)
                    {
                        // Each subfolder maps to targetFolder plus its Name. The first failure
                        // anywhere ends the walk and returns false up the recursion.
                        if (!CollectFiles(folder.subFolders[i], Path.Combine(targetFolder, folder.subFolders[i].Name), bAbsolute, ref msg))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// The boolean result is dropped, and callers check the returned message, which is empty on
        /// success.
        /// </summary>
        public string CollectFiles()
        {
            string msg = "";
            CollectFiles(Root, WorkFolder, false, ref msg);
            return msg;
        }
        public string CollectMsFiles()
        {
            string msg = "";
            // Only the first Microsoft-category subfolder directly under Root is copied. An empty
            // string comes back when there is none.
            if (Root.subFolders != null)
            {
                for (int i = 0; i < Root.subFolders.Length; i++)
                {
                    if (Root.subFolders[i].Category == enumFolderCategory.Microsoft)
                    {
                        CollectFiles(Root.subFolders[i], Path.Combine(WorkFolder, Root.subFolders[i].Name), true, ref msg);
                        break;
                    }
                }
            }
            return msg;
        }

        /// <summary>
        /// Win32 call that writes key=value under a [section] of an ini-format file, creating the
        /// file when needed. Its result is ignored throughout.
        /// </summary>
        [DllImport("kernel32")]
        private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);
        /// <summary>
        /// Lists every COM-registration file directly in folder.files under [COM] of
        /// WorkFolder\autorun.inf, without visiting subfolders. n numbers the pairs, so two files
        /// give File0/GUID0 and File1/GUID1.
        /// </summary>
        protected void writeComReg(DistFolder folder, ref int n)
        {
            if (folder.files != null)
            {
                string fn = Path.Combine(WorkFolder, "autorun.inf");
                for (int i = 0; i < folder.files.Length; i++)
                {
                    if (folder.files[i].ComReg)
                    {
                        WritePrivateProfileString("COM", "File" + n.ToString(), Path.GetFileName(folder.files[i].Filename), fn);
                        WritePrivateProfileString("COM", ITEM_GUID + n.ToString(), folder.files[i].GUID, fn);
                        n++;
                    }
                }
            }
        }
        protected void writeComReg()
        {
            // Numbering restarts at 0 on each call.
            int n = 0;
            writeComReg(Root, ref n);
        }
        public void CreateSetup(Form caller)
        {
        // Nothing precedes this first page, so any result but OK ends the wizard.
        again:
            dlgSetupWizard1 dlg = new dlgSetupWizard1();
            dlg.LoadData(this);
            DialogResult ret = clsAppGlobals.ShowModule(dlg, caller);
            if (ret != DialogResult.OK)
            {
                return;
            }
            // save setup type
            reg.SetRegValue(ITEM_TYPE, (int)SetupType);
        again2:
            // Distribution folder
            dlgSetupWizard2 d2 = new dlgSetupWizard2();
            d2.LoadData(this);
            ret = clsAppGlobals.ShowModule(d2, caller);
            if (ret == DialogResult.Cancel)
            {
                return;
            }
            // A result that is neither OK nor Cancel acts as Back and shows the first page again.
            if (ret != DialogResult.OK)
            {
                goto again;
            }
            // save folder
            reg.SetRegValue(ITEM_Folder, WorkFolder);
            // Verify files and collect .net runtimes
        again3:
            {
                clsDistribution cd = new clsDistribution();
                cd.bForPackage = true;
                cd.DistributeFolder = WorkFolder;
                cd.NeedAppFiles = true;
                cd.NeedExtraFiles = false;
                cd.NeedLorvazaFiles = false;
                cd.RunFromCD = true;
                cd.PackageType = SetupType;
                // Cancel ends the wizard, and any other non-OK result goes back to the folder
                // page.
                ret = cd.Start(caller);
                if (ret == DialogResult.Cancel)
                {
                    return;
                }
                if (ret != DialogResult.OK)
                {
                    goto again2;
                }
                // Third-party setups end after the summary dialog without collecting files or
                // building a package.
                if (SetupType == enumSetupType.ThirdParty)
                {
                    dlgSetupWizard3D dlg3 = new dlgSetupWizard3D();
                    dlg3.LoadData(this);
                    dlg3.ShowDialog(caller);
                    return;
                }
                this.Root = cd.Root;
                // The runtime installers are appended right after Root is taken, so every later
                // page and CollectMsFiles see the Microsoft folder.
                addMSFiles();
                dlgSetupWizard3 d3 = new dlgSetupWizard3();
                try
                {
                    d3.LoadData(this);
                }
                catch (Exception err)
                {
                    // If a page cannot load its data, the error is reported and the wizard ends.
                    clsAppGlobals.NotifyException(this, err);
                    return;
                }
                ret = clsAppGlobals.ShowModule(d3, caller);
                if (ret == DialogResult.Cancel)
                {
                    return;
                }
                if (ret != DialogResult.OK)
                {
                    goto again3;
                }
            }
            // For a CD layout, COM entries are written first and the autorun OPEN and App keys
            // after the summary dialog. "AUTORUN.INF" and "autorun.inf" name the same file on the
            // case-insensitive Windows file system.
            if (SetupType == enumSetupType.RunFromCD)
            {
                //AUTORUN
                writeComReg();
                dlgSetupWizard3D dlg2 = new dlgSetupWizard3D();
                dlg2.LoadData(this);
                dlg2.SetForCD();
                clsAppGlobals.ShowModule(dlg2, caller);
                WritePrivateProfileString("autorun", "OPEN", "AUTORUN.EXE", Path.Combine(WorkFolder, "AUTORUN.INF"));
                WritePrivateProfileString("autorun", "App", System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile) + ".exe", Path.Combine(WorkFolder, "AUTORUN.INF"));
                dlgFolderSize dlg3 = new dlgFolderSize();
                dlg3.LoadData(WorkFolder);
                clsAppGlobals.ShowModule(dlg3, caller);
            }
            else if (SetupType == enumSetupType.Package)
            {
                string msg = "";
                string tmp = null;
                try
                {
                    // The cab is built in a temporary folder so it is not inside the folder it
                    // packs.
                    tmp = EPControl.UtilFiles.CreateTempFolder();
                    string cf = Path.Combine(tmp, System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile) + ".cab");
                    // Only a zero result goes on. Otherwise the msg from MakeCabFile decides what
                    // is reported.
                    int r = clsDistribution.MakeCabFile(WorkFolder, cf, out msg);
                    if (r == 0)
                    {
                        try
                        {
                            string pth = Path.GetDirectoryName(Application.ExecutablePath);
                            // WorkFolder is emptied before the cab is copied back, so the package
                            // holds only the cab, installer files, autorun.inf and runtime
                            // installers. writeComReg and CollectMsFiles run after this step so
                            // their output is not wiped.
                            EPControl.UtilFiles.RemoveFolderContents(WorkFolder);
                            File.Copy(cf, Path.Combine(WorkFolder, System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile) + ".cab"));
                            string sf = Path.Combine(pth, "Install.exe");
                            string tf = Path.Combine(WorkFolder, "Install.exe");
                            if (!File.Exists(sf))
                            {
                                msg = "File not found: " + sf;
                            }
                            else
                            {
                                File.Copy(sf, tf);
                                File.Copy(Path.Combine(pth, "WindowsUtility.dll"), Path.Combine(WorkFolder, "WindowsUtility.dll"));
                                sf = Path.Combine(pth, "cabarc.exe");
                                tf = Path.Combine(WorkFolder, "cabarc.exe");
                                if (!File.Exists(sf))
                                {
                                    msg = "File not found: " + sf;
                                }
                                else
                                {
                                    File.Copy(sf, tf);
                                    tf = Path.Combine(WorkFolder, "autorun.inf");
                                    WritePrivateProfileString("autorun", "OPEN", "Install.exe", tf);
                                    WritePrivateProfileString("autorun", "App", System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile), tf);
                                    // The package GUID is written wrapped in braces, while
                                    // writeComReg writes COM GUIDs as stored.
                                    WritePrivateProfileString("autorun", ITEM_GUID, "{" + GUID + "}", tf);
                                    writeComReg();
                                    msg = CollectMsFiles();
                                }
                            }
                        }
                        catch (Exception err)
                        {
                            msg = err.Message;
                        }
                    }
                }
                catch (Exception err)
                {
                    msg = err.Message;
                }
                // The temporary folder is removed on every path once the attempt is over, and
                // errors while deleting it are ignored.
                if (tmp != null)
                {
                    try
                    {
                        Directory.Delete(tmp, true);
                    }
                    catch
                    {
                    }
                }
                // Any message, whether from an exception or a missing file, skips customization.
                if (msg.Length > 0)
                {
                    clsAppGlobals.NotifyException(this, new Exception(msg));
                }
                else
                {
                    if (CustomizeSetup(caller))
                    {
                        dlgSetupWizard3D dlg2 = new dlgSetupWizard3D();
                        dlg2.LoadData(this);
                        dlg2.SetForPackage();
                        clsAppGlobals.ShowModule(dlg2, caller);
                    }
                }
            }
        }
        /// <summary>
        /// Page 4 collects shortcut names, which are stored in the registry and in autorun.inf.
        /// Page 5 follows, and Back there returns to page 4, which rewrites those values. Returns
        /// true only after page 5 ends with OK. Cancel on either page, or any non-OK result on page
        /// 4, gives false.
        /// </summary>
        public bool CustomizeSetup(Form caller)
        {
            DialogResult ret;
        again:
            dlgSetupWizard4 dlg3 = new dlgSetupWizard4();
            dlg3.LoadData(this);
            ret = clsAppGlobals.ShowModule(dlg3, caller);
            if (ret != DialogResult.OK)
            {
                return false;
            }
            // save data
            reg.SetRegValue(ITEM_DesktopTitle, DesktopTitle);
            reg.SetRegValue(ITEM_ProgramGroup, ProgramGroup);
            reg.SetRegValue(ITEM_ProgramItem, ProgramItem);
            string tfn = Path.Combine(WorkFolder, "autorun.inf");
            WritePrivateProfileString("autorun", "Desktop", DesktopTitle, tfn);
            WritePrivateProfileString("autorun", ITEM_ProgramGroup, ProgramGroup, tfn);
            WritePrivateProfileString("autorun", ITEM_ProgramItem, ProgramItem, tfn);
            // The Cabarc entry is written only while delta files are on.
            if (UseDeltaFiles)
            {
                WritePrivateProfileString("autorun", "Cabarc", "1", tfn);
            }

            dlgSetupWizard5 d5 = new dlgSetupWizard5();
            d5.LoadData(this);
            ret = clsAppGlobals.ShowModule(d5, caller);
            if (ret == DialogResult.Cancel)
            {
                return false;
            }
            if (ret != DialogResult.OK)
            {
                goto again;
            }
            return true;
        }
        /// <summary>
        /// Saves the installer interface fields and the optional-file flags, which the constructor
        /// reads back on the next run.
        /// </summary>
        public void SaveInterface()
        {
            reg.SetRegValue(ITEM_PicFile, PicFile);
            reg.SetRegValue(ITEM_SetupMsg, SetupMsg);
            reg.SetRegValue(ITEM_DefaultDir, DefaultDir);
            reg.SetRegValue(ITEM_Title, Title);
            SaveOptionalFileSettings();
        }
        protected void addMSFiles()
        {
            // Adds a Microsoft-category folder to Root holding four runtime installers, all
            // optional and not included. CollectFiles skips that folder until a page sets Include
            // on one of them.
            DistFolder ff = Root.AddFolder(enumFolderCategory.Microsoft);
            DistFile[] fs = new DistFile[4];
            fs[0] = new DistFile();
            fs[0].Filename = "dotnetfx.exe";
            fs[0].Include = false;
            fs[0].Optional = true;
            // Each file points back to the new folder.
            fs[0].Folder = ff;

            fs[1] = new DistFile();
            fs[1].Filename = "NDP1.1sp1-KB867460-X86.exe";
            fs[1].Include = false;
            fs[1].Optional = true;
            fs[1].Folder = ff;

            fs[2] = new DistFile();
            fs[2].Filename = "WindowsServer2003-KB867460-x86-ENU.EXE";
            fs[2].Include = false;
            fs[2].Optional = true;
            fs[2].Folder = ff;

            fs[3] = new DistFile();
            fs[3].Filename = "mdac_typ.exe";
            fs[3].Include = false;
            fs[3].Optional = true;
            fs[3].Folder = ff;

            ff.files = fs;
        }
    }
    public class DistFile
    {
        public DistFolder Folder = null;
        public string Filename = "";
        public bool Optional = false;
        /// <summary>
        /// Included by default. The runtime installers from addMSFiles turn this off.
        /// </summary>
        public bool Include = true;
        public bool ComReg = false;
        /// <summary>
        /// Optional-file kinds as bit flags; None marks an ordinary file.
        /// </summary>
        public enumOptionalFile OptionalFile = enumOptionalFile.None;
        public string GUID = "";
        public DistFile()
        {
        }
        /// <summary>
        /// True when the file has any of the bits in ft, so passing Internet|Delta matches a file
        /// of either kind.
        /// </summary>
        public bool CheckFileType(enumOptionalFile ft)
        {
            return ((OptionalFile & ft) != 0);
        }
        public bool IsOptionalFile
        {
            get
            {
                return (OptionalFile != enumOptionalFile.None);
            }
        }
        public bool IsInternetFile
        {
            get
            {
                return ((OptionalFile & enumOptionalFile.Internet) != 0);
            }
        }
        public bool IsDeltaFile
        {
            get
            {
                return ((OptionalFile & enumOptionalFile.Delta) != 0);
            }
        }
        /// <summary>
        /// Only the name part, for display in lists.
        /// </summary>
        public override string ToString()
        {
            return Path.GetFileName(Filename);
        }
        /// <summary>
        /// Reads an attribute string where a leading R or r marks a COM-registration file and a
        /// braced GUID may follow. For "R{ABC}x", ComReg is set, s becomes "{ABC}x", and the
        /// closing brace at index 4 gives GUID "{ABC}". "R" or "R{" only sets ComReg, "R{}" leaves
        /// GUID unchanged because its brace sits at index 1, and any other first character changes
        /// nothing.
        /// </summary>
        public void ParseFileAttrs(string s)
        {
            if (s != null && s.Length > 0)
            {
                if (s[0] == 'R' || s[0] == 'r')
                {
                    ComReg = true;
                    if (s.Length > 2)
                    {
                        s = s.Substring(1);
                        if (s[0] == '{')
                        {
                            int i = s.IndexOf('}');
                            if (i > 1)
                            {
                                s = s.Substring(0, i + 1);
                                GUID = s;
                            }
                        }
                    }
                }
            }
        }
    }
}
