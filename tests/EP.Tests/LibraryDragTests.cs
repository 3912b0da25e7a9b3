/*
 * Checks the dropping of library items. A new library file is made as NewLibrary does, an item is
 * stored in it through LibDist.Save or the add-item dialog, and a DragLibItem naming the library
 * and item ID is passed to the protected OnDragDrop of a page or the main window. The first test
 * drops copied performers onto a design page. The second drops a page item onto the main window
 * and checks that a new page opens whose handlers run a renamed copy of the action.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>Library items dragged from the library window onto a design page.</summary>
    public class LibraryDragTests
    {
        /// <summary>A new library file under the program's Lib folder, as New Lib makes it.</summary>
        private static LibItem NewLibrary()
        {
            // DBFile is read after Name is set, so a random name gives a new, empty library file
            // copied from the template.
            LibItem lib = new LibItem();
            lib.Name = "drag" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(frmLib.LibDir());
            File.Copy(TestFiles.ProgramFile("epLib.mdb"), lib.DBFile);
            return lib;
        }

        private static void Drop(Control target, DragLibItem drag)
        {
            // Calls Control.OnDragDrop through reflection, with the item as drag data at point
            // (150,150), as a real drop would.
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(target, new object[] { new DragEventArgs(drag, 0, 150, 150, DragDropEffects.Copy, DragDropEffects.Copy) });
        }

        [Fact]
        public void CopiedPerformerStoredAsItemIsAddedToPageWhenDropped()
        {
            clsPrjDB db = new clsPrjDB();
            db.Open(TestFiles.CopyOf("EP.PRJ0", "app.ezp"));
            frmMain main = new frmMain();
            main.objPrj = db;
            frmMain.objMainForm = main;
            frmMain.objApp = new clsApp();
            clsAppGlobals.RunMode = false;
            EPForm page = db.readPageObj(db.CreatePage(1).pageID);
            // Design mode with one Button performer made by CreatePerformer; selecting it and
            // making the page the active form lets mnuCopy put it on the clipboard.
            clsEPFormDesigner designer = clsEPDesigner.Designer.EnterDesignMode(page, null, new clsFormGrid());
            bool isControl;
            designer.AddNewPerformer(Performer.Performer.CreatePerformer(2, page, typeof(Button)), out isControl);
            designer.ctrlDesigners[0].Selected = true;
            clsAppGlobals.frmActive = page;
            main.mnuCopy(null, EventArgs.Empty);
            PerformerSaver copied = frmMain.GetClipboardData();
            Assert.Equal(1, copied.Count);

            LibItem lib = NewLibrary();
            new ADODB(lib.DBFile).ExecuteSQL("INSERT INTO Library (ItemID,ItemName,ItemDescription,ItemType) VALUES (1,'OK button','',0)");
            LibItemData item = new LibItemData();
            item.dbFile = lib.DBFile;
            item.ItemID = 1;
            item.ItemName = "OK button";
            item.Performers = copied.GetPerformers();
            LibDist.Save(item);

            DragLibItem drag = new DragLibItem();
            drag.Cat = lib;
            drag.ItemID = 1;
            int before = page.GetAllPerformers().Length;
            Drop(page, drag);
            Assert.Equal(before + 1, page.GetAllPerformers().Length);
            // After the drop, the name LIB_ plus the item name is no longer reported as a new
            // action-group name.
            Assert.False(db.CheckNewActGroupName(null, "LIB_OK button"));
            File.Delete(lib.DBFile);
        }

        [Fact]
        public void PageItemDroppedOnMainWindowAddsPageWhosePageAndButtonHandlersRunTheActionRenamedOnClash()
        {
            clsPrjDB db = ActionTests.OpenCopy();
            frmMain main = new frmMain();
            main.objPrj = db;
            frmMain.objMainForm = main;
            frmMain.objApp = new clsApp();
            clsAppGlobals.RunMode = false;
            EPForm page = db.readPageObj(db.CreatePage(1).pageID);
            bool isControl;
            clsEPDesigner.Designer.EnterDesignMode(page, null, new clsFormGrid()).AddNewPerformer(Performer.Performer.CreatePerformer(2, page, typeof(Button)), out isControl);
            clsAction act = new clsAction();
            act.PrjID = 1;
            act.sName = "Hide";
            act.nPageID = page.ID;
            db.SaveAction(act);
            // The second argument is the performer ID: 0 for the page and 2 for the button made
            // above; both handlers run the same action.
            db.SaveEventHandler(page.ID, 0, 6, act.nID, 1);
            db.SaveEventHandler(page.ID, 2, 0, act.nID, 1);
            // Add Obj with the page on the clipboard: the item takes the page's and its button's handler and action
            LibItem lib = NewLibrary();
            dlgAddLibItem add = new dlgAddLibItem();
            add.LoadData(new PageData(page), 0, lib.DBFile);
            // The OK handler is called directly and stores the page, with its handlers and action,
            // as item 1.
            typeof(dlgAddLibItem).GetMethod("btOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(add, new object[] { null, EventArgs.Empty });

            DragLibItem drag = new DragLibItem();
            drag.Cat = lib;
            drag.ItemID = 1;
            bool started = clsAppGlobals.bOnStartedFired;
            // bOnStartedFired is static, so it is set only for the drop and restored in the
            // finally block.
            clsAppGlobals.bOnStartedFired = true;
            try
            {
                Drop(main, drag);
            }
            finally
            {
                clsAppGlobals.bOnStartedFired = started;
            }
            EPForm added = null;
            // The added page is the open EPForm whose ID differs from the source page's ID.
            foreach (Form f in Application.OpenForms)
                if (f is EPForm && ((EPForm)f).ID != page.ID)
                    added = (EPForm)f;
            Assert.NotNull(added);
            EventMap[] handlers = db.GetEventMaps(added.ID, 0);
            Assert.Single(handlers);
            // The handler runs a copy of the action, not the original; because Hide already
            // exists, the copy is named Hide_Lib0 and tied to the new page, while the original
            // keeps its name.
            Assert.NotEqual(act.nID, handlers[0].TaskID);
            clsAction copy = db.LoadAction(null, handlers[0].TaskID);
            Assert.Equal(handlers[0].TaskID, Assert.Single(db.GetEventMaps(added.ID, 2)).TaskID);
            Assert.Equal("Hide_Lib0", copy.sName);
            Assert.Equal(added.ID, copy.nPageID);
            Assert.Equal("Hide", db.LoadAction(null, act.nID).sName);
            File.Delete(lib.DBFile);
        }
    }
}
