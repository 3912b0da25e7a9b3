/*
 * Exercises the database templates the program copies: a new application file made from EP.PRJ0, a
 * library file made from epLib.mdb, and the distribution database made beside the project file. It
 * also covers delta releases that copy only files changed since the last release, the shortcut
 * icon saved with the application, and the autorun.inf written by a setup wizard. Several tests
 * set the static frmMain.sPrjFile, which clsDBDist uses to place its database, so each test first
 * points it at a fresh folder. Protected and private members are reached through small subclasses
 * or reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>Application files, libraries and distribution: the database templates through the program's own classes.</summary>
    public class DistLibTests
    {
        // clsPrjDB.Open(file, out msg) goes on to load the application object and asks for its type.
        private class PrjDB : clsPrjDB
        {
            /// <summary>
            /// Gives the test access to UpgradeDB, so the file is brought to the current layout
            /// without the rest of Open's work.
            /// </summary>
            public void Upgrade(string f) { UpgradeDB(f); }
        }

        [Fact]
        public void NewApplicationFileTakesPageAndActionAndGivesThemBack()
        {
            string f = TestFiles.CopyOf("EP.PRJ0", "app.ezp");
            PrjDB db = new PrjDB();
            db.Open(f);
            db.Upgrade(f);
            clsPageHeader page = db.CreatePage(1);
            Assert.True(page.pageID > 0);
            // The new page's template ID is stored in the file and read back by page ID.
            Assert.Equal(page.objTemplate.pageTemplateID, db.GetPageTemplateID(page.pageID));
            clsAction act = new clsAction();
            act.PrjID = 1;
            act.sName = "ShowIt";
            act.nPageID = page.pageID;
            db.SaveAction(act);
            // SaveAction assigns nID, and LoadAction with a null first argument reads the action
            // back by that ID.
            clsAction back = db.LoadAction(null, act.nID);
            Assert.NotNull(back);
            Assert.Equal("ShowIt", back.sName);
            Assert.Equal(page.pageID, back.nPageID);
            PrjDB again = new PrjDB();
            again.Open(f);
            again.Upgrade(f); // once more, on an upgraded file
            Assert.Equal("ShowIt", again.LoadAction(null, act.nID).sName);
        }

        [Fact]
        public void LibraryCategoryAndPageItemAreStoredAndNamesKeptApart()
        {
            string f = TestFiles.CopyOf("epLib.mdb", "parts.eplib");
            // LibItem builds the SQL for top-level categories, while LibCat builds it for
            // subcategories under CatID; CatCheck gives a query that finds a category by its name.
            ADODB dbf = new ADODB(f);
            LibItem lib = new LibItem();
            dbf.ExecuteSQL(lib.AddCat("Buttons"));
            LibCat cat = new LibCat(lib);
            cat.CatID = dbf.Get1Int32(lib.CatCheck("Buttons"));
            Assert.True(cat.CatID > 0);
            dbf.ExecuteSQL(cat.AddCat("Round"));
            Assert.True(dbf.RecExists(cat.CatCheck("Round")));
            // an item: a copied page, as dlgAddLibItem stores it
            dbf.ExecuteSQL("INSERT INTO Library (ItemID,ItemName,ItemDescription,ItemType) VALUES (1,'Login','',0)");
            dbf.ExecuteSQL("INSERT INTO CatLib (CatID,ItemID) VALUES (" + cat.CatID + ",1)");
            LibItemData item = new LibItemData();
            item.dbFile = f;
            item.ItemID = 1;
            item.ItemName = "Login";
            item.Performers = new IPerformer[] { new EPForm() };
            // The row was inserted with ItemType 0 but reads back as 1, so Save records the item's
            // type along with its performers, here a single page.
            LibDist.Save(item);
            LibItemData back = LibDist.GetLibItemData(1, f);
            Assert.Equal(1, back.ItemType);
            Assert.IsType<EPForm>(back.Performers[0]);
            // ItemQuery with an empty filter finds the item in the category through its CatLib
            // link.
            Assert.True(dbf.RecExists(cat.ItemQuery("")));
            // edit: a second item may not take the first one's name
            LibItemData other = new LibItemData();
            other.dbFile = f;
            other.ItemID = 2;
            other.ItemName = "Login";
            // NameDuplicate compares the name against items with other IDs: the same name under ID
            // 2 clashes, while item 1 does not clash with itself.
            Assert.True(LibDist.NameDuplicate(other));
            Assert.False(LibDist.NameDuplicate(item));
        }

        [Fact]
        public void DistributionDatabaseIsMadeBesideProjectAndKeepsReleasesAndFiles()
        {
            string dir = TestFiles.NewFolder();
            frmMain.sPrjFile = Path.Combine(dir, "shop.ezp");
            clsDBDist db = new clsDBDist();
            string err;
            // Open returns 0 on success and, when no database exists yet, creates one in the
            // project's folder named after the project file plus "dist": shop.ezp gives
            // shopdist.mdb.
            Assert.Equal(0, db.Open(out err));
            Assert.True(File.Exists(Path.Combine(dir, "shopdist.mdb")));
            clsDeltaRelease rel = db.CreateNewRelease("lan");
            Assert.NotNull(rel);
            Assert.True(db.NameExists("lan"));
            // File records added after this call belong to this release's ID.
            db.SetTartgetID(rel.nID);
            string app = Path.Combine(dir, "shop.ezp");
            File.WriteAllText(app, "app");
            // The file exists on disk, yet FileExists is false until it is inserted, so the check
            // looks up database records by path.
            Assert.False(db.FileExists(app));
            Assert.True(db.InsertFile(app, "shop.ezp", out err));
            Assert.True(db.FileExists(app));
            db.Close();
        }

        [Fact]
        public void DeltaReleaseIsSentToLanFolder()
        {
            string work = TestFiles.NewFolder(), lan = TestFiles.NewFolder();
            string cab = Path.Combine(work, "shop_lan_1.cab");
            File.WriteAllText(cab, "cab");
            clsDeltaRelease rel = new clsDeltaRelease();
                        rel.sLanFolder = lan;
            // SendByLAN copies the cab file into the release's LAN folder under the same file
            // name; the first argument is null here.
            rel.SendByLAN(null, cab);
            Assert.Equal("cab", File.ReadAllText(Path.Combine(lan, "shop_lan_1.cab")));
        }

        [Fact]
        public void DeltaAfterFullReleaseCopiesOnlyTheChangedFileAndRecordsIt()
        {
            string dir = TestFiles.NewFolder(), full = TestFiles.NewFolder(), delta = TestFiles.NewFolder();
            frmMain.sPrjFile = Path.Combine(dir, "shop.ezp");
            string a = Path.Combine(dir, "a.png"), b = Path.Combine(dir, "b.png");
            File.WriteAllText(a, "a");
            File.WriteAllText(b, "b");
            // Both files are dated an hour back, so the later change to b gives it a newer time
            // than the one the full release records.
            File.SetLastWriteTimeUtc(a, DateTime.UtcNow.AddHours(-1));
            File.SetLastWriteTimeUtc(b, DateTime.UtcNow.AddHours(-1));
            string err, name = "";
            bool copied;
            // the full release, as dlgDistFull makes it
            clsDBDist db = new clsDBDist();
            // Opens the database under the given name in the full-release folder; ClearFiles then
            // empties its file list so the full release starts with nothing recorded.
            Assert.Equal(0, db.Open("FullDistribution", full, out err));
            db.ClearFiles();
            dlgCopyDistFiles copy = new dlgCopyDistFiles();
            copy.sFolder1 = full + Path.DirectorySeparatorChar;
            // false selects a full copy, so every file is copied and recorded.
            copy.SetDeltaDB(db, false);
            Assert.True(copy.CopyFile(a, ref name, out copied) && copied);
            Assert.True(copy.CopyFile(b, ref name, out copied) && copied);
            Assert.True(db.FileExists(a) && db.FileExists(b));
            // the start picture beside ep.exe is the program's own, so it stays out of OS/
            Assert.Contains("ep.jpg", new clsDistribution().SysFiles());
            // only b changes; the delta release, as clsDeltaRelease.MakeDistribution makes it
            File.SetLastWriteTimeUtc(b, DateTime.UtcNow);
            clsDeltaRelease rel = db.CreateNewRelease("lan");
            db.SetTartgetID(rel.nID);
            // In delta mode CopyFile still returns true for an unchanged file but sets copied to
            // false.
            db.ResetDelta();
            copy = new dlgCopyDistFiles();
            copy.sFolder1 = delta + Path.DirectorySeparatorChar;
            copy.SetDeltaDB(db, true);
            Assert.True(copy.CopyFile(a, ref name, out copied));
            Assert.False(copied);
            Assert.True(copy.CopyFile(b, ref name, out copied) && copied);
            // UpdateFileDates records the new dates, which is why the second delta below finds b
            // unchanged.
            db.UpdateFileDates();
            // Only b.png reaches the delta folder, subfolders included.
            Assert.Equal(new[] { "b.png" }, Array.ConvertAll(Directory.GetFiles(delta, "*", SearchOption.AllDirectories), Path.GetFileName));
            // recorded: a second delta finds nothing changed
            db.ResetDelta();
            Assert.True(copy.CopyFile(b, ref name, out copied));
            Assert.False(copied);
            db.Close();
        }

        [Fact]
        public void DeltaWithNothingChangedSinceTheLastReleaseMakesNoCab()
        {
            string dir = TestFiles.NewFolder(), err, cab;
            frmMain.sPrjFile = Path.Combine(dir, "shop.ezp");
            File.Copy(TestFiles.ProgramFile("EP.PRJ0"), frmMain.sPrjFile);
            clsDBDist db = new clsDBDist();
            Assert.Equal(0, db.Open(out err));
            clsDeltaRelease rel = db.CreateNewRelease("lan");
            rel.sWorkFolder = dir;
            // A last-release time one minute ahead makes every file look unchanged, so
            // MakeDistribution succeeds and hands back an empty cab path.
            rel.lastRelease = DateTime.Now.AddMinutes(1);
            Assert.True(rel.MakeDistribution(null, db, out cab, out err, null), err);
            Assert.Equal("", cab);
            db.Close();
        }

        [Fact]
        public void ShortcutIconIsSavedWithTheApplication()
        {
            // The application data is saved before and after the dialog runs; the icon path given
            // to the dialog must then come back from LoadAppObject as the ID_Icon property.
            clsPrjDB db = ActionTests.OpenCopy();
            db.SaveAppData(frmMain.objApp);
            dlgCreateAppShortcut dlg = new dlgCreateAppShortcut();
            ((System.Windows.Forms.CheckBox)dlg.Controls["chkDesktop"]).Checked = false;
            ((System.Windows.Forms.CheckBox)dlg.Controls["chkGrp"]).Checked = false;
            // The icon path goes into the dialog's private sFile field, and the OK handler is
            // called directly, with both shortcut options turned off.
            typeof(dlgCreateAppShortcut).GetField("sFile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dlg, "/tmp/shop.ico");
            typeof(dlgCreateAppShortcut).GetMethod("btOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { null, EventArgs.Empty });
            db.SaveAppData(frmMain.objApp);
            Assert.Equal("/tmp/shop.ico", db.LoadAppObject().getProperty(clsApp.ID_Icon, null));
        }

        /// <summary>
        /// Subclass that reaches writeComReg, starting its counter at 0.
        /// </summary>
        private class CdSetup : SetupWizard
        {
            public void WriteCom(DistFolder folder)
            {
                int n = 0;
                writeComReg(folder, ref n);
            }
        }

        [DllImport("kernel32")]
        private static extern uint GetPrivateProfileString(string sec, string key, string def, StringBuilder ret, uint size, string file);

        [Fact]
        public void SetupWizardWritesAutorunInfThatReadsBack()
        {
            // A unique name for each run keeps this run's stored values apart.
            WindowsUtility.clsAppReg.sPrjFile = "sw" + Guid.NewGuid().ToString("N");
            CdSetup w = new CdSetup();
            w.WorkFolder = TestFiles.NewFolder();
            DistFolder folder = new DistFolder(null, enumFolderCategory.Application);
            DistFile a = new DistFile();
            a.Filename = "/src/x.ocx";
            a.ComReg = true;
            a.GUID = "{1}";
            DistFile b = new DistFile();
            b.Filename = "/src/y.dll";
            folder.files = new DistFile[] { a, b };
            // Only a is marked ComReg, so only it goes into the COM section, by file name without
            // its folder; b gets no File1 entry, so the default value comes back.
            w.WriteCom(folder);
            string inf = Path.Combine(w.WorkFolder, "autorun.inf");
            StringBuilder sb = new StringBuilder(260);
            // The Win32 profile read copies the key's value into sb, or the default when the key
            // is missing.
            GetPrivateProfileString("COM", "File0", "", sb, 260, inf);
            Assert.Equal("x.ocx", sb.ToString());
            GetPrivateProfileString("COM", "File1", "none", sb, 260, inf);
            Assert.Equal("none", sb.ToString());
        }
    }
}
