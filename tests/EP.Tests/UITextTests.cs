/*
 * Tests the UI-text object that frmMain exposes as a static member, and the main window's page
 * ring. The first test works on a copy of epUI.mdb and checks that a menu text keeps its default
 * until a translation is saved for the current language. Because the text object is shared by
 * every test, the test closes it and resets the language to 1033 when it ends. The second test
 * checks that a page shown in design mode becomes the main window's current page.
 */
using System;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>The main window's texts in the UI language (epUI.mdb) and its hand-over of handlers to the globals.</summary>
    public class UITextTests
    {
        [Fact]
        public void MenuTextIsDefaultUntilTranslatedAndUnknownIdIsEmpty()
        {
            string db = TestFiles.CopyOf("epUI.mdb", "epUI.mdb");
            clsUIText t = frmMain.objUIText;
            t.Open(db, false);
            try
            {
                t.CurrentLangID = 1031;
                Assert.Equal("&File", t.GetText(frmMain.objUIMenu, 0));
                t.SaveText(1031, frmMain.objUIMenu.TextID(0), "&Datei");
                Assert.Equal("&Datei", t.GetText(frmMain.objUIMenu, 0));
                Assert.Equal("&New application", t.GetText(frmMain.objUIMenu, 1));
                // The test expects an index with no text entry to give the empty string rather
                // than an exception.
                Assert.Equal("", t.GetText(frmMain.objUIMenu, 500));
                t.CurrentLangID = 1033;
                Assert.Equal("&File", t.GetText(frmMain.objUIMenu, 0));
                // The translation is kept in the database: a read-only reopen finds it.
                t.Open(db, true);
                t.CurrentLangID = 1031;
                Assert.Equal("&Datei", t.GetText(frmMain.objUIMenu, 0));
            }
            finally
            {
                // Closing the database and resetting the language in finally keep the shared
                // object from carrying the database or language 1031 into other tests.
                t.CloseMainDB();
                t.CurrentLangID = 1033;
            }
        }

        [Fact]
        public void ShownPageBecomesCurrentPageOfMainWindow()
        {
            frmMain main = new frmMain();
            EPForm a = new EPForm();
            EPForm b = new EPForm();
            try
            {
                clsAppGlobals.RunMode = false;
                a.ID = 11;
                b.ID = 12;
                main.objPageRing.AddPage(a);
                main.objPageRing.AddPage(b);
                // Before any page is shown, the page added last is the current one.
                Assert.Same(b, main.objPageRing.GetCurPage());
                a.Show();
                Assert.Same(a, main.objPageRing.GetCurPage());
            }
            finally
            {
                a.Dispose();
                b.Dispose();
                main.Dispose();
            }
        }
    }
}
