using System;
using System.Drawing;
using System.Windows.Forms;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>
    /// Pages: made, saved and read back through clsPrjDB, snapshots for undo/redo and
    /// copy/paste, and the performer types registered from DLLs (frmMain.LoadAssemblies).
    /// </summary>
    public class PageTests
    {
        private static clsPrjDB openApp()
        {
            clsPrjDB db = new clsPrjDB();
            db.Open(TestFiles.CopyOf("EP.PRJ0", "app.ezp"));
            return db;
        }

        /// <summary>A wrapped check box and a non-visual color dialog placed as the page designer places them.</summary>
        private static IPerformer place(EPForm page, int id, Type t)
        {
            IPerformer p = Performer.Performer.CreatePerformer(id, page, t);
            p.ParentID = page.ID;
            p.InstanceName = page.GetNewControlName(p.StaticTypeName, id);
            Control c = PerformerWrapper.WrappedObject(p) as Control;
            if (c != null)
                page.Controls.Add(c);
            page.AddChildPerformer(p);
            return p;
        }

        [Fact]
        public void NewPageKeepsPlacedPerformersAcrossSaveAndLoad()
        {
            clsPrjDB db = openApp();
            clsPageHeader h = db.CreatePage(1);
            EPForm page = db.readPageObj(h.pageID);
            Assert.NotNull(page);
            Assert.Equal(-1, ((IPerformer)page).ParentID);
            IPerformer cb = place(page, 2, typeof(CheckBox));
            place(page, 3, typeof(ColorDialog));
            CheckBox box = (CheckBox)PerformerWrapper.WrappedObject(cb);
            box.Bounds = new Rectangle(40, 50, 120, 30);
            box.CheckAlign = ContentAlignment.MiddleRight;
            page.Changed = false;
            // A change of a performer (moved, resized, edited) is a change of its page: Save writes it.
            cb.Changed = true;
            Assert.True(page.Changed);
            db.SavePage(page);

            EPForm back = db.readPageObj(h.pageID);
            Assert.NotSame(page, back);
            Assert.Equal(page.InstanceName, back.InstanceName);
            Assert.Equal(page.ClientSize, back.ClientSize);
            IPerformer[] ps = back.GetAllPerformers();
            IPerformer cb2 = Array.Find(ps, p => p.ID == 2);
            CheckBox box2 = (CheckBox)PerformerWrapper.WrappedObject(cb2);
            Assert.Equal(cb.InstanceName, cb2.InstanceName);
            Assert.Equal(new Rectangle(40, 50, 120, 30), box2.Bounds);
            Assert.Equal(ContentAlignment.MiddleRight, box2.CheckAlign);
            Assert.Equal(h.pageID, cb2.ParentID);
            Assert.Contains(back.Children, p => p.ID == 3 && PerformerWrapper.WrappedObject(p) is ColorDialog);
        }

        [Fact]
        public void CopiedPerformersAndUndoSnapshotsComeBackWithTheirValues()
        {
            frmMain.objMainForm = null;
            EPForm page = new EPForm();
            page.ID = 5;
            page.InstanceName = "Page5";
            page.setDefault();
            IPerformer cb = place(page, 2, typeof(CheckBox));
            ((CheckBox)PerformerWrapper.WrappedObject(cb)).Checked = true;

            // Copy: the selected performers are stored; paste makes new ones with the same values.
            PerformerSaver copy = new PerformerSaver(new IPerformer[] { cb }, page.ID);
            Assert.Equal(1, copy.Count);
            copy.RecreatePerformers();
            IPerformer pasted = copy.GetPerformers()[0];
            Assert.NotSame(cb, pasted);
            Assert.True(((CheckBox)PerformerWrapper.WrappedObject(pasted)).Checked);

            // Undo: the page before the change comes back with the deleted performer.
            clsUndoRedo ring = new clsUndoRedo();
            ring.setUndo(page);
            page.DeleteChildPerformerByID(2);
            page.Controls.Remove((Control)PerformerWrapper.WrappedObject(cb));
            EPForm undone = ring.getUndo();
            Assert.Equal(5, undone.ID);
            IPerformer cb2 = Array.Find(undone.GetAllPerformers(), p => p.ID == 2);
            Assert.True(((CheckBox)PerformerWrapper.WrappedObject(cb2)).Checked);
            Assert.Null(ring.getUndo());
        }

        [Fact]
        public void PerformerTypesOfDllsBesideTheProgramAreRegistered()
        {
            frmMain f = new frmMain();
            f.objPrj.Open(TestFiles.CopyOf("EP.PRJ0", "app.ezp"));
            Assert.True(f.LoadAssemblies(null));
            int a, t;
            // TestPerformers.dll lies beside the program.
            Assert.True(clsAppGlobals.PerformerFactory.FindType(typeof(TestLabelPerformer), out a, out t));
            Assert.Contains(clsToolList.ControlTypes, ct => ct.obj is TestLabelPerformer);
            // The wrapper itself and pages are not performer types of the toolbox.
            Assert.False(clsAppGlobals.PerformerFactory.FindType(typeof(Performer.Performer), out a, out t));
            Assert.False(clsAppGlobals.PerformerFactory.FindType(typeof(EPForm), out a, out t));
        }
    }
}
