using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>
    /// The program's start and restart on an application file, in this process. The dialogs they open
    /// (application type, messages, the file dialog of Save as) are answered by a timer; the windows are
    /// closed at the end.
    /// </summary>
    public class StartTests
    {
        private static readonly List<string> answered = new List<string>();
        private static string saveAsName = null;

        private static void answer(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms)
            {
                if (!f.Modal || f.IsDisposed)
                    continue;
                ComboBox name = find(f, c => c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown) as ComboBox;
                Button save = find(f, c => c is Button && c.Text == "Save") as Button;
                if (name != null && save != null && saveAsName != null)
                {
                    name.Text = saveAsName;
                    save.PerformClick();
                }
                else if (f is dlgAppType || f.GetType().Name == "MessageBoxForm")
                {
                    answered.Add(f.GetType().Name + ":" + f.Text);
                    f.DialogResult = DialogResult.OK;
                }
                return;
            }
        }

        private static Control find(Control parent, Predicate<Control> p)
        {
            foreach (Control c in parent.Controls)
            {
                Control r = p(c) ? c : find(c, p);
                if (r != null)
                    return r;
            }
            return null;
        }

        /// <summary>Runs work with the dialogs answered, then checks the main window's home page.</summary>
        private static void run(string file, Action work)
        {
            frmMain.sPrjFile = file;
            clsAppGlobals.RunMode = false;
            clsAppGlobals.bRunOnly = false;
            answered.Clear();
            Timer t = new Timer();
            t.Interval = 200;
            t.Tick += answer;
            t.Start();
            try
            {
                work();
            }
            finally
            {
                t.Stop();
                t.Dispose();
            }
            frmMain main = frmMain.objMainForm;
            Assert.NotNull(main);
            EPForm page = main.objPageRing.GetCurPage();
            Assert.NotNull(page);
            Assert.True(page.Visible);
            Assert.NotEqual(0, page.ID);
            Assert.Equal(main.objPrj.objPrj.nHomePageID, page.ID);
        }

        private static void closeAll()
        {
            foreach (Form f in new List<Form>(openForms()))
                f.Dispose();
            frmMain.objMainForm = null;
            clsAppGlobals.RunMode = false;
            clsAppGlobals.bRunOnly = false;
        }

        private static IEnumerable<Form> openForms()
        {
            foreach (Form f in Application.OpenForms)
                yield return f;
        }

        /// <summary>A new application as File ▸ New application makes it: a copy of EP.PRJ0 that the
        /// main window restarts on (ReStart) in design mode; it is saved and closed.</summary>
        private static string newApp(string name)
        {
            string f = TestFiles.CopyOf("EP.PRJ0", name);
            try
            {
                run(f, delegate
                {
                    frmMain.objMainForm = new frmMain();
                    frmMain.objMainForm.ReStart();
                });
                Assert.Contains("dlgAppType:Application type", answered);
                Assert.False(clsAppGlobals.RunMode);
                Assert.True(frmMain.objMainForm.Visible);
                frmMain.objMainForm.Save();
            }
            finally
            {
                closeAll();
            }
            return f;
        }

        [Fact]
        public void NewApplicationOpensForDesignThenStartsInRunModeOnItsHomePage()
        {
            string f = newApp("shop.ezp");
            try
            {
                bool ok = false;
                run(f, delegate { ok = new EPApp("").Start(); });
                Assert.True(ok);
                Assert.Empty(answered);
                Assert.True(clsAppGlobals.RunMode);
                Assert.False(clsAppGlobals.bRunOnly);
            }
            finally
            {
                closeAll();
            }
        }

        [Fact]
        public void ReadOnlyApplicationStartsRunOnly()
        {
            string f = newApp("kiosk.ezp");
            File.SetAttributes(f, FileAttributes.ReadOnly);
            try
            {
                run(f, delegate { Assert.True(new EPApp("").Start()); });
                Assert.True(clsAppGlobals.RunMode);
                Assert.True(clsAppGlobals.bRunOnly);
            }
            finally
            {
                closeAll();
                File.SetAttributes(f, FileAttributes.Normal);
            }
        }

        [Fact]
        public void SaveAsCopiesUnderUpperCasedNameInTheChosenFolder()
        {
            string f = newApp("shop.ezp");
            string dir = Path.GetDirectoryName(f);
            try
            {
                bool ok = false;
                run(f, delegate
                {
                    frmMain.objMainForm = new frmMain();
                    frmMain.objMainForm.ReStart();
                    saveAsName = Path.Combine(dir, "shop2.ezp");
                    ok = frmMain.objMainForm.SaveAs();
                });
                Assert.True(ok);
                Assert.Equal(Path.Combine(dir, "SHOP2.EZP"), frmMain.sPrjFile);
                Assert.True(File.Exists(frmMain.sPrjFile));
                Assert.True(File.Exists(f));
            }
            finally
            {
                saveAsName = null;
                closeAll();
            }
        }
    }
}
