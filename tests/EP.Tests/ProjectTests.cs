using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>
    /// Pages, page templates and sub-projects as the explorer's dialogs keep them in a
    /// copy of EP.PRJ0 through clsPrjDB, and the project explorer itself.
    /// </summary>
    public class ProjectTests
    {
        /// <summary>The main window (not shown) on a new application made from EP.PRJ0, its base project loaded.</summary>
        internal static frmMain OpenApp()
        {
            string f = TestFiles.CopyOf("EP.PRJ0", "app.ezp");
            frmMain main = new frmMain();
            frmMain.objMainForm = main;
            frmMain.sPrjFile = f;
            WindowsUtility.clsAppReg.sPrjFile = "t" + Guid.NewGuid().ToString("N");
            frmMain.objApp = new clsApp();
            clsAppGlobals.RunMode = false;
            clsAppGlobals.bRunOnly = false;
            string msg;
            // a new file has no application object yet: its type is asked (dlgAppType, OK)
            using (new DialogDriver().Step("dlgAppType"))
                Assert.True(main.objPrj.Open(f, out msg), msg);
            Assert.True(main.objPrj.loadPrj(1));
            main.objPrj.SaveCurPrj();
            return main;
        }

        /// <summary>A page instance of a template, as frmNewPage makes it.</summary>
        private static clsPageHeader NewInstance(clsPrjDB db, clsPageTemplateHeader template, string name)
        {
            Assert.True(db.CheckNewPageName(name));
            clsPageHeader ph = new clsPageHeader();
            ph.objTemplate = template;
            ph.pageName = name;
            db.CreatePageInstance(ref ph);
            return ph;
        }

        [Fact]
        public void PageInstanceIsMadeRenamedAndDeletedButTheHomePageStays()
        {
            clsPrjDB db = OpenApp().objPrj;
            int home = db.objPrj.nHomePageID;
            clsPageTemplateHeader template = db.CreatePage(1).objTemplate;
            clsPageHeader ph = NewInstance(db, template, "Second");
            Assert.False(db.CheckNewPageName("Second"));
            // frmPageNameEdit: a name another page has is refused, a free one is stored
            Assert.False(db.CanChangeToNewPageName(ph.pageID, db.GetPageNameByInstanceID(home)));
            Assert.True(db.CanChangeToNewPageName(ph.pageID, "Renamed"));
            db.UpdatePageName(ph.pageID, "Renamed");
            Assert.Equal("Renamed", db.GetPageNameByInstanceID(ph.pageID));
            // frmDeletePage: the home page is refused with its project's name, the other page goes
            string prjName;
            Assert.False(db.DELcheckHomePage(home, out prjName));
            Assert.Equal("Base project", prjName);
            Assert.True(db.DELcheckHomePage(ph.pageID, out prjName));
            db.DeletePageInstance(ph.pageID);
            Assert.True(db.CheckNewPageName("Renamed"));
            Assert.False(db.CheckNewPageName(db.GetPageNameByInstanceID(home)));
        }

        [Fact]
        public void PageTemplateIsDeletedWithItsPages()
        {
            clsPrjDB db = OpenApp().objPrj;
            clsPageHeader first = db.CreatePage(1);
            clsPageHeader second = NewInstance(db, first.objTemplate, "Other");
            int templateID = first.objTemplate.pageTemplateID;
            // a template with two pages has pages besides its own
            Assert.True(db.DELcheckTemplatePageID(templateID));
            Label info = new Label(), step = new Label();
            Assert.True(db.DELcheckTemplatePage(templateID, true, info, step));
            db.DeleteTemplatePage(templateID);
            Assert.True(db.CheckNewPageName(first.pageName));
            Assert.True(db.CheckNewPageName("Other"));
            Assert.False(db.IsProjHomePage(templateID));
            // the base project's home template is refused
            int homeTemplate = db.GetPageTemplateID(db.objPrj.nHomePageID);
            Assert.False(db.DELcheckTemplatePage(homeTemplate, true, info, step));
            Assert.Contains("Base project", info.Text);
        }

        [Fact]
        public void SubProjectIsMadeRenamedMovedAndDeleted()
        {
            clsPrjDB db = OpenApp().objPrj;
            Assert.False(db.CheckNewPrjName("Base project"));
            clsPrj a = db.CreateProject(1, "SubA");
            clsPrj b = db.CreateProject(1, "SubB");
            // a rename to a name in use is refused
            Assert.False(db.CheckPrjNewName(b.nPrjID, "SubA"));
            Assert.True(db.CheckPrjNewName(b.nPrjID, "SubC"));
            db.UpdatePrjName(b.nPrjID, "SubC");
            Assert.False(db.CheckNewPrjName("SubC"));
            // the explorer's drop: B under A; A may then not go under B, its own child
            Assert.False(db.IsChild(b.nPrjID, a.nPrjID) || db.IsDirectChild(a.nPrjID, b.nPrjID));
            db.setParentPrj(a.nPrjID, b.nPrjID);
            Assert.True(db.IsDirectChild(a.nPrjID, b.nPrjID));
            Assert.True(db.IsChild(a.nPrjID, b.nPrjID));
            // frmDelPrj: the root and a project with children are refused, a leaf goes with its pages
            Label info = new Label(), step = new Label();
            Assert.False(db.DELcheckPrj(1, info, step));
            Assert.False(db.DELcheckPrj(a.nPrjID, info, step));
            Assert.True(db.DELcheckPrj(b.nPrjID, info, step));
            db.DeletePrj(b.nPrjID);
            Assert.True(db.CheckNewPrjName("SubC"));
            Assert.False(db.IsDirectChild(a.nPrjID, b.nPrjID));
            Assert.True(db.DELcheckPrj(a.nPrjID, info, step));
        }

        [Fact]
        public void ExplorerShowsTheProjectTreeAndSelectionDrivesThePropertyWindow()
        {
            frmMain main = OpenApp();
            clsPrj sub = main.objPrj.CreateProject(1, "SubA");
            clsEPDesignTools.frmProperty = new FRMproperty();
            clsEPDesignTools.frmProperty.Show();
            frmPrjExplorer explorer = new frmPrjExplorer();
            try
            {
                TreeView tree = null;
                foreach (Control c in explorer.Controls)
                    if (c is TreeView)
                        tree = (TreeView)c;
                TreeNode root = null;
                foreach (TreeNode nd in tree.Nodes)
                    if (((clsObjNodeType)nd.Tag).type == enumObjNodeTypes.PRJ)
                        root = nd;
                Assert.Equal(1, ((clsPrj)((clsObjNodeType)root.Tag).data).nPrjID);
                root.Expand();
                TreeNode subNode = null;
                foreach (TreeNode nd in root.Nodes)
                {
                    clsObjNodeType t = (clsObjNodeType)nd.Tag;
                    if (t.type == enumObjNodeTypes.PRJ && ((clsPrj)t.data).nPrjID == sub.nPrjID)
                        subNode = nd;
                }
                Assert.NotNull(subNode);
                explorer.OnSelectNode(subNode);
                Assert.True(clsEPDesignTools.frmProperty.IsPerformerIn((IPerformer)((clsObjNodeType)subNode.Tag).data));
            }
            finally
            {
                explorer.Dispose();
                clsEPDesignTools.frmProperty.Close();
                clsEPDesignTools.frmProperty = null;
            }
        }
    }

    /// <summary>
    /// Answers the program's modal dialogs while a call runs: each step fills text boxes of the
    /// next dialog of its type and presses its OK; message boxes are closed and counted.
    /// </summary>
    internal sealed class DialogDriver : IDisposable
    {
        private readonly Queue<KeyValuePair<string, string[]>> steps = new Queue<KeyValuePair<string, string[]>>();
        private readonly Timer timer = new Timer();
        private readonly DateTime until = DateTime.Now.AddSeconds(30);
        public int Boxes;

        /// <summary>A step: the dialog's class name, then field name / text pairs.</summary>
        public DialogDriver Step(string form, params string[] fields)
        {
            steps.Enqueue(new KeyValuePair<string, string[]>(form, fields));
            return this;
        }

        public DialogDriver()
        {
            timer.Interval = 200;
            timer.Tick += delegate
            {
                List<Form> forms = new List<Form>();
                foreach (Form f0 in Application.OpenForms)
                    forms.Add(f0);
                foreach (Form f in forms)
                {
                    if (!f.Visible || f.IsDisposed)
                        continue;
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        Boxes++;
                        f.DialogResult = DialogResult.OK;
                        return;
                    }
                    if (DateTime.Now > until && f.Modal)
                    {
                        f.Close();
                        return;
                    }
                    if (steps.Count > 0 && steps.Peek().Key == f.GetType().Name)
                    {
                        string[] fields = steps.Dequeue().Value;
                        for (int i = 0; i < fields.Length; i += 2)
                            ((TextBox)Field(f, fields[i])).Text = fields[i + 1];
                        // posted, so the tick returns before the dialog's OK opens a message box
                        f.BeginInvoke(new MethodInvoker(delegate
                        {
                            f.GetType().GetMethod("btOK_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                                .Invoke(f, new object[] { null, EventArgs.Empty });
                        }));
                        return;
                    }
                }
            };
            timer.Start();
        }

        private static object Field(Form f, string name)
        {
            return f.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
        }

        public void Dispose()
        {
            timer.Stop();
            Assert.Empty(steps);
        }
    }
}
