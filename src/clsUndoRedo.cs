using System;
using System.Collections;
using EPControl;

namespace EP
{
    /// <summary>
    /// Undo and redo of page edits in the designer. Before every change of a page the main window
    /// calls setUndo with the page, which stores a snapshot of it (its serialized contents and
    /// identity) and clears the redo list. getUndo takes the newest snapshot back as a rebuilt page
    /// and keeps a snapshot of the page as it is now for redo; getRedo does the reverse. The main
    /// window replaces the open page with the page returned.
    /// </summary>
    public class clsUndoRedo
    {
        /// <summary>
        /// Most snapshots kept in each list; the oldest is dropped beyond this.
        /// </summary>
        private const int MAXCOUNT = 30;

        /// <summary>
        /// A saved state of one page: everything EPForm.GetFromMem needs to rebuild it.
        /// </summary>
        public class clsPageSnapshot
        {
            public byte[] data;
            public int PageTemplateID;
            public int PrjID;
            public int PageID;
            public string Name;
            public string PageTemplateName;

            public clsPageSnapshot(EPForm page)
            {
                data = page.CopyToMem();
                PageTemplateID = page.PageTemplateID;
                PrjID = page.PrjID;
                PageID = page.ID;
                Name = page.InstanceName;
                PageTemplateName = page.PageTemplateName;
            }

            public EPForm GetPage()
            {
                EPForm frm = EPForm.GetFromMem(data, PageTemplateID, PrjID, PageID, Name, PageTemplateName);
                if (frm != null)
                {
                    // GetFromMem leaves the rebuilt page in the load buffer, as for a page read from
                    // the file; it is taken out again here the same way clsPrjDB.readPageObj does.
                    clsAppGlobals.pageLoadBuffer.RemovePage(PageID);
                }
                return frm;
            }
        }

        /// <summary>
        /// A bounded stack of snapshots, newest on top.
        /// </summary>
        public class clsSnapshotStack
        {
            private ArrayList items = new ArrayList();

            public bool IsEmpty
            {
                get { return items.Count == 0; }
            }

            public int Count
            {
                get { return items.Count; }
            }

            public void Push(clsPageSnapshot s)
            {
                items.Add(s);
                if (items.Count > MAXCOUNT)
                    items.RemoveAt(0);
            }

            public clsPageSnapshot Pop()
            {
                if (items.Count == 0)
                    return null;
                clsPageSnapshot s = (clsPageSnapshot)items[items.Count - 1];
                items.RemoveAt(items.Count - 1);
                return s;
            }

            public void Clear()
            {
                items.Clear();
            }
        }

        public clsSnapshotStack objsUndo = new clsSnapshotStack();
        public clsSnapshotStack objsRedo = new clsSnapshotStack();

        public clsUndoRedo()
        {
        }

        /// <summary>
        /// Records the page as it is before a change. A new change makes the redo list invalid.
        /// </summary>
        public void setUndo(EPForm sender)
        {
            if (sender == null || sender.IsDisposed)
                return;
            objsUndo.Push(new clsPageSnapshot(sender));
            objsRedo.Clear();
        }

        /// <summary>
        /// Returns the page as it was before the last change, or null when there is nothing to
        /// undo. The current state of that page goes to the redo list.
        /// </summary>
        public EPForm getUndo()
        {
            return move(objsUndo, objsRedo);
        }

        /// <summary>
        /// Returns the page as it was before the last undo, or null when there is nothing to redo.
        /// The current state of that page goes back to the undo list.
        /// </summary>
        public EPForm getRedo()
        {
            return move(objsRedo, objsUndo);
        }

        private EPForm move(clsSnapshotStack from, clsSnapshotStack to)
        {
            clsPageSnapshot s = from.Pop();
            if (s == null)
                return null;
            if (frmMain.objMainForm != null)
            {
                EPForm cur = frmMain.objMainForm.objPageRing.FindPageByID(s.PageID);
                if (cur != null && !cur.IsDisposed)
                {
                    to.Push(new clsPageSnapshot(cur));
                }
            }
            return s.GetPage();
        }
    }
}
