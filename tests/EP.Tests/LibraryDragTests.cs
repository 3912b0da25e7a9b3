using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>Library items dragged from the library window onto a design page (job 34).</summary>
    public class LibraryDragTests
    {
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
            clsEPFormDesigner designer = clsEPDesigner.Designer.EnterDesignMode(page, null, new clsFormGrid());
            bool isControl;
            designer.AddNewPerformer(Performer.Performer.CreatePerformer(2, page, typeof(Button)), out isControl);
            designer.ctrlDesigners[0].Selected = true;
            clsAppGlobals.frmActive = page;
            main.mnuCopy(null, EventArgs.Empty);
            PerformerSaver copied = frmMain.GetClipboardData();
            Assert.Equal(1, copied.Count);

            LibItem lib = new LibItem();
            lib.Name = "drag" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(frmLib.LibDir());
            File.Copy(TestFiles.ProgramFile("epLib.mdb"), lib.DBFile);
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
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(page, new object[] { new DragEventArgs(drag, 0, 150, 150, DragDropEffects.Copy, DragDropEffects.Copy) });
            Assert.Equal(before + 1, page.GetAllPerformers().Length);
            Assert.False(db.CheckNewActGroupName(null, "LIB_OK button"));
            File.Delete(lib.DBFile);
        }
    }
}
