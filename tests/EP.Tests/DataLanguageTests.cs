/*
 * Drives the project database, its connection store, the performer-type loader and the UI-text
 * database through the main window. Every test starts from OpenApp, which copies the EP.PRJ0
 * template, sets the static main form, project file, application object and design mode, and then
 * opens and upgrades the project. Static state such as clsAppGlobals.RunMode and
 * clsPropLanguageDesc.languageSels is shared by all tests, so tests that change it set it back.
 * Steps that show dialogs are driven either by a timer that closes the dialog or by clicking the
 * dialog's own buttons.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>Database connections, performer types, project languages, the UI language and UI-text translation.</summary>
    public class DataLanguageTests
    {
        /// <summary>The main window (not shown) on a new application made from EP.PRJ0, as the program holds it.</summary>
        internal static frmMain OpenApp()
        {
            string f = TestFiles.CopyOf("EP.PRJ0", "app.ezp");
            frmMain main = new frmMain();
            frmMain.objMainForm = main;
            frmMain.sPrjFile = f;
            // A unique name for each call keeps the values this run stores for the application,
            // such as the run-time copy of a connection, apart from other runs.
            WindowsUtility.clsAppReg.sPrjFile = "t" + Guid.NewGuid().ToString("N");
            frmMain.objApp = new clsApp();
            // Design mode; the connection test switches to run mode and back again in a finally
            // block.
            clsAppGlobals.RunMode = false;
            // Open(file, out msg) goes on to ask for the type of the new application: the file is
            // opened and upgraded as it does before that.
            PrjDB db = new PrjDB();
            db.Open(f);
            db.Upgrade(f);
            main.objPrj = db;
            return main;
        }

        /// <summary>
        /// Subclass that gives the test access to UpgradeDB, so OpenApp can upgrade the file
        /// without the rest of Open's work.
        /// </summary>
        private class PrjDB : clsPrjDB
        {
            public void Upgrade(string f) { UpgradeDB(f); }
        }

        /// <summary>The program's loading of the DLLs beside it, among them TestPerformers.dll with its TestTable.</summary>
        internal static clsTypeAssembly LoadTestTypes(frmMain main)
        {
            main.LoadAssemblies(null);
            clsIPerformerTypes f = clsAppGlobals.PerformerFactory;
            // Searches the factory's list from the end, so the last entry whose assembly holds
            // TestTable is returned; null means LoadAssemblies did not load it.
            for (int i = f.Count - 1; i >= 0; i--)
            {
                if (f[i].theAssembly == typeof(TestTable).Assembly)
                    return f[i];
            }
            return null;
        }

        [Fact]
        public void ConnectionIsStoredEditedAndDeletedAndRunModeReadsItsRegistryCopy()
        {
            frmMain main = OpenApp();
            EPConnectionString c = new EPConnectionString();
            c.Name = "Shop";
            c.SetString(0, "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(TestFiles.NewFolder(), "shop.mdb"));
            // The connection is saved twice: into the project file, and through RegDataSource as
            // this computer's copy, which run mode reads; after both saves it has a positive ID.
            main.objPrj.SaveConnectionStrings(c);
            new RegDataSource(c).SaveConnectionString();
            Assert.True(c.ConnectionID > 0);
            EPConnectionString other = new EPConnectionString();
            other.Name = "shop";
            // The name check ignores case: "shop" clashes with the stored "Shop".
            Assert.True(main.objPrj.ConnectionNameDuplicate(other));

            c.Name = "Orders";
            main.objPrj.SaveConnectionStrings(c);
            // Checked against its own record after the rename, the connection is not reported as a
            // duplicate.
            Assert.False(main.objPrj.ConnectionNameDuplicate(c));
            EPConnectionString[] conns = main.GetDBConnections();
            Assert.Single(conns);
            Assert.Equal("Orders", conns[0].Name);
            // The rename kept a single record and left its connection string unchanged.
            Assert.Equal(c.GetString(), conns[0].GetString());

            // At run time this computer's copy of the connection is used: the one stored before the edit.
            clsAppGlobals.RunMode = true;
            try
            {
                EPConnectionString run = main.GetDBConnections()[0];
                Assert.Equal("Shop", run.Name);
                Assert.Equal(c.GetString(), run.GetString());
            }
            finally
            {
                clsAppGlobals.RunMode = false;
            }

            main.objPrj.DeleteDbConnection(c.ConnectionID);
            // With no connections left, GetDBConnections returns null, not an empty array.
            Assert.Null(main.GetDBConnections());
        }

        [Fact]
        public void PerformerDllInUseByAPageIsReportedThenRemoved()
        {
            frmMain main = OpenApp();
            clsTypeAssembly ta = LoadTestTypes(main);
            Assert.NotNull(ta);
            // CreatePage(1) adds a page header, and readPageObj builds the page form from that
            // header.
            clsPageHeader h = main.objPrj.CreatePage(1);
            EPForm page = main.objPrj.readPageObj(h.pageID);
            TestTable t = new TestTable();
            page.Controls.Add(t);
            page.Changed = true;
            main.objPrj.SavePage(page);
            main.objPageRing.AddPage(page);

            // The check reads every page from the file, open ones too, and shows where the DLL is used.
            bool bShown = false;
            // OnCheckAssemblyUsed shows a modal usage dialog that blocks this thread; a WinForms
            // timer still ticks inside that dialog's message loop, finds the dialog among the open
            // forms, records that it appeared and closes it.
            Timer answer = new Timer();
            answer.Interval = 200;
            answer.Tick += delegate
            {
                foreach (Form fm in Application.OpenForms)
                {
                    if (fm is dlgPerformerUsage && fm.Modal)
                    {
                        bShown = true;
                        fm.Close();
                        return;
                    }
                }
            };
            answer.Start();
            string[] users = main.OnCheckAssemblyUsed(ta, new dlgDelType());
            answer.Stop();
            // The result holds the instance name of each page that uses the DLL.
            Assert.Equal(new string[] { page.InstanceName }, users);
            Assert.True(bShown);

            page.Controls.Remove(t);
            page.Changed = true;
            main.objPrj.SavePage(page);
            // Once no page uses the DLL, the check returns null, and the assembly can then be
            // removed.
            Assert.Null(main.OnCheckAssemblyUsed(ta, new dlgDelType()));
            main.OnRemoveAssembly(ta.AssemblyID);
            clsRec r = main.objPrj.LoadAssemblies();
            // Column 0 of each remaining assembly record is its ID, and none may match the removed
            // assembly.
            while (r.dr.Read())
                Assert.NotEqual(ta.AssemblyID, r.dr.GetInt32(0));
            r.Close();
        }

        [Fact]
        public void ProjectLanguagesAreAddedCheckedEditedMovedAndDeleted()
        {
            frmMain main = OpenApp();
            clsPrjDB db = main.objPrj;
            clsLanguage en = new clsLanguage { LangCode = "en", LangName = "English" };
            clsLanguage de = new clsLanguage { LangCode = "de", LangName = "Deutsch" };
            db.addLanguage(en);
            db.addLanguage(de);
            Assert.True(en.LangID > 0 && de.LangID > 0 && en.LangID != de.LangID);
            // checkEditLanguage returns 1 when another language has the same code, 2 when another
            // has the same name, and 0 when neither clashes; de checked against its own record
            // gives 0.
            Assert.Equal(1, db.checkEditLanguage(new clsLanguage { LangCode = "de", LangName = "Other" }));
            Assert.Equal(2, db.checkEditLanguage(new clsLanguage { LangCode = "xx", LangName = "Deutsch" }));
            Assert.Equal(0, db.checkEditLanguage(de));

            de.LangName = "German";
            db.updateLanguage(de);
            // notUseLanguage moves German from the used list to the not-used list, while English
            // stays in use.
            db.notUseLanguage(de.LangID);
            Assert.Equal(new[] { "English" }, names(db.getLanguagesUsed(), db));
            Assert.Equal(new[] { "German" }, names(db.getLanguagesNotUsed(), db));

            db.deleteLanguage(de.LangID);
            Assert.Empty(names(db.getLanguagesNotUsed(), db));
            // Once German is deleted, its code and name are free to use again.
            Assert.Equal(0, db.checkEditLanguage(new clsLanguage { LangCode = "de", LangName = "German" }));
        }

        /// <summary>
        /// Subclass that reaches frmLang's protected OnMouseDown to simulate one right click at
        /// point (100,10).
        /// </summary>
        private class Sign : frmLang
        {
            public void RightClick() { OnMouseDown(new MouseEventArgs(MouseButtons.Right, 1, 100, 10, 0)); }
        }

        [Fact]
        public void RightClickOnTheLanguageSignSwitchesFromTheLanguageItShows()
        {
            frmMain main = OpenApp();
            main.objPrj.addLanguage(new clsLanguage { LangCode = "en", LangName = "English" });
            main.objPrj.addLanguage(new clsLanguage { LangCode = "de", LangName = "Deutsch" });
            clsPropLanguageDesc.languageSels = main.objPrj.getLanuagesInUse();
            // 0 is no language's ID here, because addLanguage gives positive IDs.
            clsPropLanguageDesc.CurrentLangID = 0;
            Assert.Equal("Deutsch", clsPropLanguageDesc.GetCurrentLang().sName); // the first in use
            new Sign().RightClick();
            // A right click moves from the language shown to the other language in use.
            Assert.Equal("English", clsPropLanguageDesc.GetCurrentLang().sName);
            // languageSels is static; clearing it keeps later tests from seeing these two
            // languages.
            clsPropLanguageDesc.languageSels = null;
        }

        /// <summary>
        /// Collects the LangName of each row in the record set, reading every row with
        /// readLanguage, and closes the record set once it is drained.
        /// </summary>
        private static string[] names(clsRec r, clsPrjDB db)
        {
            System.Collections.Generic.List<string> l = new System.Collections.Generic.List<string>();
            while (r.dr.Read())
                l.Add(db.readLanguage(r).LangName);
            r.Close();
            return l.ToArray();
        }

        [Fact]
        public void TextTranslatedFromTheTranslationMenuShowsInTheMenuOfTheChosenUILanguage()
        {
            frmMain main = OpenApp();
            // A copy of the epUI.mdb template becomes the UI-text database, and German is added to
            // it under ID 1031, which the rest of the test refers to.
            string ui = TestFiles.CopyOf("epUI.mdb", "epUI.mdb");
            frmMain.objUIText.Open(ui, false);
            clsAppGlobals.objUIText = frmMain.objUIText;
            frmMain.objUIText.SaveLanguage(new clsLanguage { LangID = 1031, LangCode = "de", LangName = "Deutsch" });

            // Tools > Translation: the item offers the main menu's texts and hands itself to the program.
            clsUIMenuitem item = null;
            // OnTranslate is how the menu item hands itself to the program; this delegate only
            // captures the item, so no translation window opens.
            clsAppGlobals.OnTranslate = delegate (clsUIMenuitem m) { item = m; };
            frmMain.objUIText.CreateUIMenuItem(new IUIText[] { frmMain.objUIMenu }, main).PerformClick();
            Assert.NotNull(item);
            // On a separate connection the test checks that the main menu's category and subset
            // already have default texts to translate.
            int cn = frmMain.objUIText.GetNewConnect();
            var r = frmMain.objUIText.LoadDefaultText(frmMain.objUIMenu.CategoryID, frmMain.objUIMenu.SubsetID, cn);
            Assert.True(r.Read());
            r.Close();
            frmMain.objUIText.CloseConnect(cn);
            // Stores the German text for the menu's first text ID, which GetText(menu, 0) should
            // return once German is the UI language.
            frmMain.objUIText.SaveText(1031, (uint)frmMain.objUIMenu.TextID(0), "&Datei");

            // Tools > UI Language: German is chosen.
            dlgSelUILang dlg = new dlgSelUILang();
            dlg.Show();
            ListBox lst = null;
            Button ok = null;
            // Finds the list box and the first button among the dialog's direct controls.
            foreach (Control c in dlg.Controls)
            {
                if (c is ListBox) lst = (ListBox)c;
                if (c is Button && ok == null) ok = (Button)c; // OK comes before Cancel
            }
            for (int i = 0; i < lst.Items.Count; i++)
            {
                if (((clsLanguage)lst.Items[i]).LangID == 1031)
                    lst.SelectedIndex = i;
            }
            ok.PerformClick();
            // Clicking OK stores the chosen language's ID on the application object.
            Assert.Equal(1031, frmMain.objApp.nUILangID);
            Assert.Equal("&Datei", frmMain.objUIText.GetText(frmMain.objUIMenu, 0));
            frmMain.objUIText.CloseMainDB();
        }
    }
}
