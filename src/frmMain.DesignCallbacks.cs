/*
 * Connects the main window to the page designer, the project store and the selection dialogs, and
 * holds the program's entry point. The callbacks take a page or performer, look up its
 * clsEPFormDesigner through clsEPDesigner.Designer, and then change designer state (selection, the
 * non-UI components window, design mode) or project data (deleted actions, linked control types,
 * the project explorer tree). The selection methods each build a DLGselPage, frmTasks or
 * dlgSelProp dialog, preselect the current value, run it modally and turn the result into
 * EPControl objects. Main works out the project file and splash image from the executable name and
 * the arguments, then opens the UI text database before the application starts. The static
 * logError reports failures; a shared bShowMsgBox flag lets the user turn off its message boxes
 * for the rest of the process.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using EPControl;

namespace EP
{
    ///<summary>
    ///Summary description for frmMain.
    ///</summary>
    internal partial class frmMain : System.Windows.Forms.Form
    {
        #region functions
        /// <summary>
        /// Finds the UI designer object for one performer on a page. It returns null when the page
        /// has no designer (it is not in design mode), when no control designer holds the
        /// performer, or when the designer's Ctrl does not implement IEPUIDesigner.
        /// </summary>
        private IEPUIDesigner getUIdesigner(IPerformer pr, EPControl.EPForm page)
        {
            clsEPFormDesigner dp = clsEPDesigner.Designer.GetPageDesigner(page);
            if (dp != null)
            {
                clsEPDesigner d = null;
                clsControlDesigner c = null;
                // FindControlDesigner fills d and c by reference, so d can only be used when the
                // call returns true.
                if (dp.FindControlDesigner(pr, ref d, ref c))
                {
                    return d.Ctrl as IEPUIDesigner;
                }
            }
            return null;
        }
        /// <summary>
        /// Clears the designer's control selection when sender is a page that is in design mode.
        /// Any other sender does nothing. The return value is always 0.
        /// </summary>
        public int OnClearControlSelection(object sender)
        {
            EPControl.EPForm page = sender as EPControl.EPForm;
            if (page != null)
            {
                clsEPFormDesigner d = clsEPDesigner.Designer.GetPageDesigner(page);
                if (d != null)
                {
                    d.clearControlSelection();
                }
            }
            return 0;
        }
        private void onRefreshEvents()
        {
            clsEPDesignTools.RefreshEvents();
        }
        /// <summary>
        /// return 0,10,or ID of a performer
        /// if return 0, parent page should be in design but is not
        /// if return 10, should specify parent page to get the ID
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        public int OnGetNewPerformerID(object sender)
        {
            // A page passed directly is the quickest case. Otherwise sender may hold a page ID in
            // any form Convert.ToInt32 accepts. For example, the string "5" becomes 5 and that
            // page is looked up, while a value that cannot be converted leaves PageID at -1 and
            // gives 10.
            EPControl.EPForm page = sender as EPControl.EPForm;
            if (page != null)
            {
                return clsEPDesigner.Designer.GetNewPerformerID(page);
            }
            int PageID = -1;
            try
            {
                PageID = Convert.ToInt32(sender);
            }
            catch
            {
            }
            if (PageID > 0)
            {
                page = findPerformer(PageID, 0, false, false) as EPControl.EPForm;
                if (page != null)
                {
                    return clsEPDesigner.Designer.GetNewPerformerID(page);
                }
            }
            return 10;
        }
        /// <summary>
        /// Puts the page's non-UI components window back to the visibility stored in bNonUIvisible.
        /// A non-null e means children were added, and the window is restored only if the page now
        /// has at least one child. A null e means the page form closed, and the window is restored
        /// in every case. Nothing happens if the window is missing or already disposed.
        /// </summary>
        private void onDesignPageStateChange(object sender, EventArgs e)
        {
            EPControl.EPForm page = sender as EPControl.EPForm;
            if (page != null)
            {
                bool bChildrenAdded = (e != null);
                clsEPFormDesigner dp = clsEPDesigner.Designer.GetPageDesigner(page);
                if (dp != null && dp.frmNonUIComponents != null && !dp.frmNonUIComponents.IsDisposed)
                {
                    if (bChildrenAdded)
                    {
                        if (page.Children != null && page.Children.Length > 0)
                        {
                            dp.frmNonUIComponents.Visible = dp.bNonUIvisible;
                        }
                    }
                    else
                    {
                        //form closed
                        dp.frmNonUIComponents.Visible = dp.bNonUIvisible;
                    }
                }
            }
        }
        /// <summary>
        /// Takes a page out of design mode while it closes. Returns true only when sender is an
        /// EPForm, so the caller can tell whether a page was handled.
        /// </summary>
        private bool onDesignPageClosing(object sender)
        {
            EPControl.EPForm page = sender as EPControl.EPForm;
            if (page != null)
            {
                clsEPDesigner.Designer.QuitDesignMode(page);
                return true;
            }
            return false;
        }
        /// <summary>
        /// True only when sender is an EPForm that the shared designer reports as being in design
        /// mode. Any other sender gives false.
        /// </summary>
        public bool pageInDesign(object sender)
        {
            EPControl.EPForm page = sender as EPControl.EPForm;
            return (page != null && clsEPDesigner.Designer.InDesignMode(page));
        }
        /// <summary>
        /// Opens the page dialog in performer mode with multiple selection, scoped to the current
        /// library item. Returns the chosen performers, or null if the dialog is cancelled.
        /// </summary>
        public EPControl.clsPerformer[] SelectPerformers(Form caller)
        {
            DLGselPage dlg = new DLGselPage();
            dlg.permission = enumPermission.None;
            dlg.objLib = objLibItem;
            dlg.LoadData(enumPageDlgSelect.Performer, null, null);
            dlg.SetMultipleSelection();
            if (dlg.Start(caller))
            {
                return dlg.SelectedPerformers;
            }
            return null;
        }
        public EPControl.clsAction SelectAction(Form caller, EPControl.clsAction action)
        {
            // The dialog is first loaded in Tasks mode. frm.dlgUsage is read again after Start,
            // because a value of Select at that point marks the result as a task and not an
            // action.
            frmTasks frm = new frmTasks();
            frm.objLib = objLibItem;
            frm.dlgUsage = EPControl.enumTaskSelect.Tasks;
            frm.loadData();
            if (action != null)
            {
                if (action.nMethodID == -100)
                {
                    //task
                    if (action.objTask != null)
                    {
                        frm.LocateTask(action.objTask.nTaskID);
                    }
                }
                else
                {
                    frm.LocateAction(-1, action.nID);
                }
            }
            frm.Start(caller);
            // When the dialog returns one ID but no result list, a one-element list is built so
            // the code below handles both cases the same way.
            if (frm.objRets == null && frm.nRetID != 0)
            {
                frm.objRets = new TaskActSelect[1];
                frm.objRets[0] = new TaskActSelect();
                frm.objRets[0].ActID = frm.nRetID;
                frm.objRets[0].Name = frm.sRetName;
                frm.objRets[0].IsTask = (frm.dlgUsage == EPControl.enumTaskSelect.Select);
            }
            // Only the first result is used, even if several were selected.
            if (frm.objRets != null && frm.objRets.Length > 0)
            {
                if (frm.objRets[0].IsTask)
                {
                    //a task
                    EPControl.clsAction act = new EPControl.clsAction();
                    act.nMethodID = -100;
                    // With no library item, the task is loaded from the project root. With a
                    // library item, it is loaded from that library. The same rule applies to plain
                    // actions below.
                    if (frm.objLib == null)
                    {
                        act.objTask = objPrj.LoadRootTask(frm.objRets[0].ActID);
                    }
                    else
                    {
                        act.objTask = frm.objLib.GetTask(frm.objRets[0].ActID, false);
                    }
                    act.nID = frm.objRets[0].ActID;
                    act.sName = act.objTask.sTaskName;
                    return act;
                }
                else
                {
                    if (frm.objLib == null)
                    {
                        return objPrj.LoadAction(null, frm.objRets[0].ActID);
                    }
                    else
                    {
                        return frm.objLib.GetAction(frm.objRets[0].ActID);
                    }
                }
            }
            return null;
        }
        public EPControl.clsPerformerActions[] SelectActions(Form caller)
        {
            // Works like SelectAction, except that no current action is preselected and every
            // returned entry is converted, not just the first.
            frmTasks frm = new frmTasks();
            frm.objLib = objLibItem;
            frm.dlgUsage = EPControl.enumTaskSelect.Tasks;
            frm.loadData();
            frm.Start(caller);
            if (frm.objRets == null && frm.nRetID != 0)
            {
                frm.objRets = new TaskActSelect[1];
                frm.objRets[0] = new TaskActSelect();
                frm.objRets[0].ActID = frm.nRetID;
                frm.objRets[0].Name = frm.sRetName;
                frm.objRets[0].IsTask = (frm.dlgUsage == EPControl.enumTaskSelect.Select);
            }
            if (frm.objRets != null && frm.objRets.Length > 0)
            {
                // Each result becomes a clsPerformerActions carrying only the ID and the task
                // flag. Names are not copied.
                EPControl.clsPerformerActions[] ret = new EPControl.clsPerformerActions[frm.objRets.Length];
                for (int i = 0; i < frm.objRets.Length; i++)
                {
                    ret[i] = new EPControl.clsPerformerActions();
                    ret[i].ActionID = frm.objRets[i].ActID;
                    ret[i].bIsTask = frm.objRets[i].IsTask;
                }
                return ret;
            }
            return null;
        }
        protected override void OnDragEnter(DragEventArgs e)
        {
            // The effect starts as None, so any check that fails below refuses the drop. Copy is
            // allowed only in design mode (RunMode false), for "EPLibItem" data that is a
            // DragLibItem with a non-zero ItemType.
            e.Effect = DragDropEffects.None;
            if (EPControl.clsAppGlobals.RunMode == false)
            {
                if (e.Data.GetDataPresent("EPLibItem"))
                {
                    EPControl.DataObjectLibItem dobj = e.Data.GetData("EPLibItem") as EPControl.DataObjectLibItem;
                    if (dobj != null)
                    {
                        DragLibItem dli = dobj as DragLibItem;
                        if (dli != null)
                        {
                            if (dli.ItemType != 0)
                            {
                                e.Effect = DragDropEffects.Copy;
                            }
                        }
                    }
                }
            }
        }
        protected override void OnDragDrop(DragEventArgs e)
        {
            // The checks are repeated on drop. Here the item comes from GetPerformer(true) rather
            // than a cast to DragLibItem. The new objects are placed at e.X and e.Y, which
            // WinForms gives in screen coordinates.
            if (EPControl.clsAppGlobals.RunMode == false)
            {
                if (e.Data.GetDataPresent("EPLibItem"))
                {
                    EPControl.DataObjectLibItem dobj = e.Data.GetData("EPLibItem") as EPControl.DataObjectLibItem;
                    if (dobj != null)
                    {
                        EPControl.LibItemData item = dobj.GetPerformer(true);
                        if (item != null && item.ItemType != 0)
                        {
                            CreateObjectsFromLib(null, item, e.X, e.Y);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removes stored actions for a page and everything on it. First come the page-level
        /// actions (control ID 0), then the actions of every nested control found recursively, then
        /// the actions of every entry in frm.Children, keyed by the page ID and the child's ID.
        /// </summary>
        public void DeletePageAction(EPControl.EPForm frm)
        {
            objPrj.DeleteActions(frm.ID, 0);
            for (int i = 0; i < frm.Controls.Count; i++)
            {
                OnDeleteSubComponent(frm.Controls[i]);
            }
            EPControl.IPerformer[] children = frm.Children;
            if (children != null)
            {
                for (int i = 0; i < children.Length; i++)
                {
                    objPrj.DeleteActions(frm.ID, children[i].ID);
                }
            }
        }
        /// <summary>
        /// Keeps the project explorer tree in step with deletions. If the explorer window has been
        /// disposed, the field is cleared so later calls skip it, and no node is removed.
        /// </summary>
        private void removePerformerNode(int pageID, int id)
        {
            if (prjExplorer != null)
            {
                if (prjExplorer.IsDisposed)
                {
                    prjExplorer = null;
                    return;
                }
                else
                {
                    prjExplorer.RemoveSubPerformerNode(pageID, id);
                }
            }
        }
        /// <summary>
        /// Deletes a performer's actions and its explorer node, using its ParentID as the page ID.
        /// If the performer is a Control itself, or is a Performer.Performer wrapping a control
        /// (IsControl), the nested controls are then cleaned up as well.
        /// </summary>
        public void OnDeleteComponent(EPControl.EPForm frm, IPerformer item)
        {
            if (item != null)
            {
                objPrj.DeleteActions(item.ParentID, item.ID);
                removePerformerNode(item.ParentID, item.ID);
                Control ctrl = item as Control;
                if (ctrl == null)
                {
                    Performer.Performer p = item as Performer.Performer;
                    if (p != null)
                    {
                        if (p.IsControl)
                        {
                            ctrl = p.GetObject() as Control;
                        }
                    }
                }
                if (ctrl != null)
                {
                    OnDeleteSubComponent(ctrl);
                }
            }
        }
        /// <summary>
        /// Walks the control tree depth first. For each nested control that is an IPerformer, its
        /// actions and explorer node are removed. Controls that are not performers are still
        /// searched, so performers inside plain containers are found too.
        /// </summary>
        private void OnDeleteSubComponent(Control ctrl)
        {
            if (ctrl == null)
            {
                return;
            }

            for (int i = 0; i < ctrl.Controls.Count; i++)
            {
                IPerformer child = ctrl.Controls[i] as IPerformer;
                if (child != null)
                {
                    objPrj.DeleteActions(child.ParentID, child.ID);
                    removePerformerNode(child.ParentID, child.ID);
                }
                OnDeleteSubComponent(ctrl.Controls[i]);
            }
        }
        public Form OnRequestMainForm(int ID)
        {
            // ID 0 asks for this main window. ID 1 asks for the owner window used by dialogs. Any
            // other ID gives null.
            switch (ID)
            {
                case 0:
                    return this;
                case 1:
                    //owner
                    if (frmOwner2 != null && frmOwner2.IsDisposed)
                    {
                        frmOwner2 = null;
                    }
                    if (frmOwner2 == null)
                    {
                        frmOwner2 = new FRMdialogOwner();
                    }
                    frmOwner2.Show();
                    frmOwner2.TopMost = true;
                    frmOwner2.ShowInTaskbar = false;
                    return frmOwner2;
                default:
                    return null;
            }
        }
        public void OnShowPage(int nID)
        {
            this.objPageRing.OnShowPage(nID);
        }
        public EPControl.EPForm FindPageByHandle(IntPtr hWnd)
        {
            return objPageRing.FindPageByHwnd(hWnd);
        }
        /// <summary>
        /// used when the form is shown
        /// called by the interpretor to make UI active when showing the page
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        public bool OnPageActivated(object sender)
        {
            // The cast is a direct cast, so a sender that is not an EPForm throws here, while a
            // null sender passes through. The designer is activated only in design mode. The
            // method always returns true.
            EPControl.EPForm frm = (EPControl.EPForm)sender;
            if (frm != null && EPControl.clsAppGlobals.RunMode == false)
            {
                clsEPFormDesigner dp = clsEPDesigner.Designer.GetPageDesigner(frm);
                if (dp != null)
                {
                    dp.designActivate(frm, null);
                }
            }
            return true;
        }
        /// <summary>
        /// Resolve handler. When the requested name is exactly "EPMath.clsExpression", it returns
        /// the assembly that contains EP.clsApp. Any other name gives null, so the runtime's normal
        /// failure follows.
        /// </summary>
        private static System.Reflection.Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            if (args.Name.CompareTo("EPMath.clsExpression") == 0)
            {
                return typeof(EP.clsApp).Assembly;
            }
            return null;
        }
        /// <summary>
        /// Docks a minimized page inside the main window and undocks it again when it is restored.
        /// Nothing happens while the main window is hidden or has an opacity of 0.5 or less.
        /// </summary>
        private void OnEPFormResize(EPControl.EPForm page, System.Windows.Forms.FormWindowState previousState)
        {
            if (Visible && Opacity > 0.5)
            {
                if (page.WindowState == FormWindowState.Minimized)
                {
                    try
                    {
                        // bLoaded is false while the page is re-parented and is set back to true
                        // at the end. If any step throws, the exception is swallowed and bLoaded
                        // is left false.
                        page.bLoaded = false;
                        // A WinForms Form must stop being top-level before it can be given a
                        // Parent. That is why TopLevel is cleared before Parent is set to this
                        // window. The state is then set to Minimized again for the docked copy.
                        page.TopLevel = false;
                        page.Owner = null;
                        page.Parent = this;
                        page.WindowState = FormWindowState.Minimized;
                        page.FireOnPageWindowStateChange(false);
                        page.bLoaded = true;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Only a page that is currently docked in this window is undocked. Parent is
                    // cleared before TopLevel is set to true, and Owner is cleared and then set to
                    // this window so the floating page stays owned by the main window.
                    if (page.Parent == this)
                    {
                        try
                        {
                            page.bLoaded = false;
                            page.Parent = null;
                            page.Owner = null;
                            page.TopLevel = true;
                            page.Owner = this;
                            if (EPControl.clsAppGlobals.ShowNonModule(page))
                            {
                                page.BringToFront();
                            }
                            page.FireOnPageWindowStateChange(true);
                            page.bLoaded = true;
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        private bool OnHideAllNonUIWindow(object sender)
        {
            // With no page, every page's non-UI window is hidden. With a page, the ring is walked
            // from getStartIndex through getNextIndex until it returns a negative index, and every
            // page except the one with the sender's ID is hidden. The method always returns true.
            EPControl.EPForm page = sender as EPControl.EPForm;
            if (page == null)
            {
                this.objPageRing.ActOnAllPages(this.hideNonUIWindow);
            }
            else
            {
                int pageID = page.ID;
                int n = objPageRing.getStartIndex();
                while (n >= 0)
                {
                    page = objPageRing.getPageByIndex(n);
                    if (page != null && page.ID != pageID)
                    {
                        hideNonUIWindow(page);
                    }
                    n = objPageRing.getNextIndex(n);
                }
            }
            return true;
        }
        /// <summary>
        /// Hides a page's non-UI components window and records it as not visible. Because
        /// bNonUIvisible is cleared, onDesignPageStateChange will keep the window hidden later.
        /// </summary>
        private void hideNonUIWindow(EPControl.EPForm page)
        {
            clsEPFormDesigner dp = clsEPDesigner.Designer.GetPageDesigner(page);
            if (dp != null)
            {
                if (dp.frmNonUIComponents != null)
                {
                    dp.frmNonUIComponents.Hide();
                    dp.bNonUIvisible = false;
                }
            }
        }
        /// <summary>
        /// Adds a clsTypes object to loadableTypes unless one of the same runtime type is already
        /// there, and returns its index. For example, with [A, B] registering a new C grows the
        /// array to three entries and returns 2, while registering another B returns 1 and stores
        /// nothing. If the array is null, a one-slot array is created and index 0 is returned.
        /// </summary>
        private int OnRegisterTypes(EPControl.clsTypes objTypes)
        {
            bool bFound = false;
            int n = 0;
            if (loadableTypes == null)
            {
                loadableTypes = new EPControl.clsTypes[1];
            }
            else
            {
                //check for repeat
                Type typ = objTypes.GetType();
                n = loadableTypes.Length;
                for (int i = 0; i < n; i++)
                {
                    Type typ1 = loadableTypes[i].GetType();
                    if (typ.Equals(typ1))
                    {
                        //already exists.
                        bFound = true;
                        // n is reused to hold the matching index, which becomes the return value.
                        n = i;
                        break;
                    }
                }
                if (!bFound)
                {
                    // The array grows by exactly one slot on each new registration. The old
                    // entries are copied and the new object goes into the last slot, index n.
                    EPControl.clsTypes[] objTp = new EPControl.clsTypes[n + 1];
                    for (int i = 0; i < n; i++)
                    {
                        objTp[i] = loadableTypes[i];
                    }
                    loadableTypes = objTp;
                }
            }
            if (!bFound)
            {
                loadableTypes[n] = objTypes;
            }
            return n;
        }
        private bool OnPageChanging(object sender)
        {
            // Records an undo snapshot of the page before it changes. The direct cast means sender
            // must be an EPForm. The method always returns true.
            objUndoRing.setUndo((EPControl.EPForm)sender);
            return true;
        }
        void OnControlAddDel(IPerformer sender, int nAssemblyIndex, int nTypeIndex, bool bAdding)
        {
            // Turns the factory indexes into the assembly ID and the type name, then links that
            // control type to the page whose ID is sender.ID.
            int nAsmblID = EPControl.clsAppGlobals.PerformerFactory[nAssemblyIndex].AssemblyID;
            String tpName = EPControl.clsAppGlobals.PerformerFactory[nAssemblyIndex][nTypeIndex].ToString();
            objPrj.LinkControlToPage(sender.ID, nAsmblID, tpName);
        }
        /// <summary>
        /// Loads epUI.mdb from the executable's folder (System.IO.Path, so any platform's separators work).
        /// For example, "/opt/ep/ep.exe" gives "/opt/ep/epUI.mdb".
        /// </summary>
        private static void openUIdb(bool bReadOnly)
        {
            // Opens read-only when the caller asks for it or when the file has the read-only
            // attribute. Otherwise, the bRunOnly setting decides. The global objUIText is
            // published only if the file exists and Open does not throw. A missing file or any
            // exception leaves it untouched, with no error shown.
            string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "epUI.mdb");
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(path);
                if (fi.Exists)
                {
                    if (bReadOnly)
                    {
                        objUIText.Open(path, true);
                    }
                    else
                    {
                        if ((fi.Attributes & System.IO.FileAttributes.ReadOnly) != 0)
                        {
                            objUIText.Open(path, true);
                        }
                        else
                        {
                            objUIText.Open(path, EPControl.clsAppGlobals.bRunOnly);
                        }
                    }
                    EPControl.clsAppGlobals.objUIText = objUIText;
                }
            }
            catch
            {
            }
        }
        #endregion
        /// <summary>
        /// Entry point
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool bError = false;
            string sErr = "";
            try
            {
                // An executable renamed from "ep" sets the default project to a file next to it
                // with the lowercased name and ".ezp". For example, "Demo.exe" gives "<exe
                // folder>\demo.ezp". Arguments read below can replace it.
                string s = System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath);
                s = s.ToLower();
                if (s != "ep")
                {
                    sPrjFile = System.IO.Path.Combine(
                        System.IO.Path.GetDirectoryName(Application.ExecutablePath), s) + ".ezp";
                }
                EPStartup su = new EPStartup();
                string sRegUsage = "";
                /*
                 * format:   command [directory] [project file]
                 *           /R     : register this file so that ep.EXE can be used
                 *                    to launch files where it is the directory
                 *                    this file resides
                 *           /u     : directory where ep.exe is. 
                 *                    example of full path: C:\Documents and Settings\yourname\Application Data\ep.exe
                 *           /f     : path to the project file
                 *           /C     : path to where this program is installed
                 *           
                 * if the first character is '/', then it is a flag 
                 * if the first character is not '/', then it is a project file
                 */
                if (args.Length > 0)
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        // Only the first two characters are compared, and CompareTo distinguishes
                        // case, so "/U" and "/u" are different flags. Arguments shorter than two
                        // characters are ignored. Any other argument is taken as a project file,
                        // and each one found replaces sPrjFile and calls initProject again.
                        if (args[i].Length > 1)
                        {
                            string s1 = args[i].Substring(0, 2);
                            if (s1.CompareTo("/U") == 0)
                            {
                                su.RunUpdate = true;
                                su.UpdateCommand = args[i];
                                //also, open the file
                                sPrjFile = args[i].Substring(2);
                                s1 = clsDeltaReceiver.PopUnderscore(ref sPrjFile);
                                su.UpdateHandle = Convert.ToInt32(s1);
                                string sExitCode = clsDeltaReceiver.PopUnderscore(ref sPrjFile);
                                EPControl.clsAppGlobals.SetExitCode(sExitCode);
                                string sKiosk = clsDeltaReceiver.PopUnderscore(ref sPrjFile);
                                sPrjFile = sPrjFile.Replace("\"", "");
                                su.IsKiosk = (sKiosk == "Y");
                                initProject(sPrjFile);
                                break;
                            }
                            else if (s1.CompareTo("/f") == 0)
                            {
                                sPrjFile = args[i].Substring(2);
                                initProject(sPrjFile);
                            }
                            else if (s1.CompareTo("/u") == 0)
                            {
                                sRegUsage = args[i].Substring(2);
                            }
                            else if (s1.CompareTo("/h") == 0)
                            {
                                s1 = args[i].Substring(2);
                                // Parse throws if the text is not an integer, and the exception
                                // goes to the outer catch and is logged.
                                int nParent = int.Parse(s1);
                            }
                            else if (s1.CompareTo("/R") == 0)
                            {
                                // Registration mode. Each step has its own try, so a failure in
                                // one step does not stop the later steps. The method returns at
                                // the end of this block, so no application window is started.
                                EPControl.EPAppReg appReg = null;
                                //
                                try
                                {
                                    appReg = new EPControl.EPAppReg("Release");
                                    appReg.SetRegValue("HideNotes", false);
                                }
                                catch
                                {
                                }
                                //
                                try
                                {
                                    WindowsUtility.WinUtilEP.SetBaseRegValue("Path", Application.StartupPath);
                                }
                                catch (Exception err)
                                {
                                    EPControl.clsAppGlobals.MsgBox(
                                        null, err.Message + "\r\n" + err.StackTrace,
                                            "Register",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                                }
                                //
                                //if it's Windows 98, replace inter-process comm DLL.
                                //for Windows XP and up, nothing needs to be replaced
                                //since our app does not use such an old DLL.
                                //
                                try
                                {
                                    OperatingSystem oos = Environment.OSVersion;
                                    if (oos.Platform == PlatformID.Win32Windows)
                                    {
                                        string sSrc = System.IO.Path.Combine(Application.StartupPath, "InstallLib_98.dll");
                                        string sTgt = System.IO.Path.Combine(Application.StartupPath, "InstallLib.dll");
                                        if (System.IO.File.Exists(sSrc))
                                        {
                                            if (System.IO.File.Exists(sTgt))
                                            {
                                                System.IO.FileInfo fi = new System.IO.FileInfo(sTgt);
                                                if ((fi.Attributes & System.IO.FileAttributes.ReadOnly) != 0)
                                                {
                                                    fi.Attributes = System.IO.FileAttributes.Normal;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            throw new Exception("File not found:" + sSrc);
                                        }
                                        System.IO.File.Copy(sSrc, sTgt, true);
                                    }
                                }
                                catch (Exception err)
                                {
                                    EPControl.clsAppGlobals.MsgBox(
                                        null, err.Message + "\r\n" + err.StackTrace,
                                            "Register",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                                }
                                // Associates ".ezp" files with this executable, using the
                                // executable path from Application.ExecutablePath.
                                WindowsUtility.WinUtil.FileAssociate(".ezp", "Lorvaza file", Application.ExecutablePath, "Lorvaza");
                                return;
                            }
                            else if (s1.CompareTo("/C") == 0)
                            {
                                // Install mode records the install folder and stops reading any
                                // further arguments. su.PreProcess handles it later.
                                su.RunInstall = true;
                                su.InstallDir = args[i].Substring(2);
                                break;
                            }
                            else
                            {
                                //project file path
                                sPrjFile = args[i];
                                initProject(sPrjFile);
                            }
                        }
                    }
                }
                string sSplashImage = "";

                if (sPrjFile.Length > 0)
                {
                    // The search runs back from the end to the last dot and tries the project path
                    // with that extension swapped for "jpg" and then "bmp". For example,
                    // "C:\p\app.ezp" tries "C:\p\app.jpg" and then "C:\p\app.bmp". If neither
                    // exists, the name is cleared and the default image is used.
                    if (sPrjFile.IndexOf(".") > 0)
                    {
                        //name and extension
                        for (int i = sPrjFile.Length - 1; i > 0; i--)
                        {
                            if (sPrjFile[i] == '.')
                            {
                                sSplashImage = sPrjFile.Substring(0, i + 1) + "jpg";
                                if (System.IO.File.Exists(sSplashImage))
                                {
                                    break;
                                }
                                sSplashImage = sPrjFile.Substring(0, i + 1) + "bmp";
                                if (System.IO.File.Exists(sSplashImage))
                                {
                                    break;
                                }
                                sSplashImage = "";
                                break;
                            }
                        }

                    }
                    else
                    {
                        // When there is no dot, or only a leading one, ".jpg" and then ".bmp" are
                        // appended to the full path.
                        sSplashImage = sPrjFile + ".jpg";
                        if (!System.IO.File.Exists(sSplashImage))
                        {
                            sSplashImage = sPrjFile + ".bmp";
                            if (!System.IO.File.Exists(sSplashImage))
                            {
                                sSplashImage = "";
                            }
                        }
                    }
                }
                // Falls back to ep.jpg in the startup folder.
                if (sSplashImage.Length == 0)
                {
                    sSplashImage = WindowsUtility.WinUtil.MakePath(Application.StartupPath) + "ep.jpg";
                }
                //
                EPApp app = new EPApp(sSplashImage);
                //
                EPControl.clsAppGlobals.OnException = new EPControl.NotifyInfo(LogError);
                // Error reporting is connected before any UI work, so failures in the steps that
                // follow are logged. The UI text database is opened read-only here.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(currentDomain_UnhandledException);
                EPControl.clsAppGlobals.objMainMsg = clsUIep.objMainMsg;
                openUIdb(true);
                // Release notes, app.Start and Application.Run only happen if PreProcess returns
                // true, and Application.Run needs app.Start to succeed as well.
                if (su.PreProcess())
                {
                    dlgReleaseNotes.ShowReleaseNotes();
                    if (app.Start())
                    {
                        Application.Run(app);
                    }
                }
            }
            catch (Exception err)
            {
                // A startup exception is logged with no owner window, using a separator line, the
                // message and the stack trace.
                bError = true;
                sErr = "\r\n***********************************\r\n";
                sErr += err.Message + "\r\n" + err.StackTrace;
            }
            if (bError)
            {
                logError(sErr, null);
            }
        }
        #region static
        /// <summary>
        /// Uses the same text for the log entry and for the message shown to the user.
        /// </summary>
        public static void logError(string sMsg, Form caller)
        {
            logError(sMsg, sMsg, caller);
        }
        /// <summary>
        /// Writes sMsg to the log file and, while bShowMsgBox is true, shows sMsgUser to the user.
        /// A disposed caller is replaced by no owner. Answering No in the first Yes/No box turns
        /// off message boxes for the rest of the process, because the flag is static.
        /// </summary>
        public static void logError(string sMsg, string sMsgUser, Form caller)
        {
            Form f = null;
            if (caller != null && !caller.IsDisposed)
            {
                f = caller;
            }
            if (bShowMsgBox)
            {
                if (EPControl.clsAppGlobals.MsgBox(f,
                    sMsgUser + "\r\n\r\n" + objUIText.GetText(EPControl.ep.objMsg, 72),
                    objUIText.GetText(EPControl.ep.objMsg, 71),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
                {
                    bShowMsgBox = false;
                }
            }
            // If writing the log fails, the error is shown only while message boxes are still on.
            // After that, the message is also sent to the application trace when objApp exists and
            // debug is on, and any error there is ignored.
            try
            {
                WindowsUtility.WinUtil.WriteLog(sMsg);
                if (bShowMsgBox)
                {
                    EPControl.clsAppGlobals.MsgBox(f,
                        objUIText.GetText(EPControl.ep.objMsg, 73) + ": <" + WindowsUtility.WinUtil.GetLogFilename() + ">",
                        objUIText.GetText(EPControl.ep.objMsg, 71));
                }

            }
            catch (Exception err)
            {
                if (bShowMsgBox)
                {
                    EPControl.clsAppGlobals.MsgBox(f,
                        objUIText.GetText(EPControl.ep.objMsg, 74) + err.Message,
                        objUIText.GetText(EPControl.ep.objMsg, 71));
                }
            }
            try
            {
                if (objApp != null)
                {
                    if (objApp.UseDebug)
                    {
                        objApp.WriteTrace(sMsg);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Lets the user pick an action or task for an action property, with the current action or
        /// task preselected. If the dialog returns a non-zero ID, the existing value (or a new one
        /// when there is none) is updated and put into retValue. ResetTopMost runs whether or not
        /// something was chosen.
        /// </summary>
        public bool showSelectionDialogActions(Form frmOwner, EPControl.clsPropActionsDesc propDesc, ref object retValue)
        {
            bool ret = false;
            EPControl.clsPropActions prop = propDesc.objProperty as EPControl.clsPropActions;
            EPControl.clsPerformerActions value = prop.getCoreValue() as EPControl.clsPerformerActions;
            frmTasks frm = new frmTasks();
            frm.objLib = objLibItem;
            // The property's own usage is used here instead of a fixed Tasks mode. As in
            // SelectAction, a dlgUsage of Select after Start marks the result as a task.
            frm.dlgUsage = prop.usage;
            frm.loadData();
            if (value != null)
            {
                if (value.objPerformerID != null)
                {
                    frm.SetPerformerID(new EPControl.clsPerformerID(value.objPerformerID.PageID, value.objPerformerID.ControlID));
                }
                if (value.bIsTask)
                {
                    frm.LocateTask(value.ActionID);
                }
                else
                {
                    frm.LocateAction(1, value.ActionID);
                }
            }
            frm.Start(this);
            if (frm.nRetID != 0)
            {
                if (value == null)
                {
                    value = new EPControl.clsPerformerActions();
                }
                value.ActionID = frm.nRetID;
                value.name = frm.sRetName;
                value.bIsTask = (frm.dlgUsage == EPControl.enumTaskSelect.Select);
                retValue = value;
                ret = true;
            }
            ResetTopMost();
            return ret;
        }
        public bool showSelectionDialogPerformer(Form frmOwner, EPControl.clsPropPerformerDesc prop, Type tp, ref object retValue)
        {
            bool ret = false;
            DLGselPage dlg = new DLGselPage();
            dlg.permission = enumPermission.None;
            dlg.objLib = objLibItem;
            dlg.LoadData(enumPageDlgSelect.Performer, tp, null);
            // A stored performer with a negative page or control ID counts as no value. In that
            // case the default points to the property's owner, so the dialog opens on that owner
            // when it has one.
            EPControl.clsPerformer value = prop.objProperty.getValue() as EPControl.clsPerformer;
            if (value != null)
            {
                if (value.PageID < 0 || value.ControlID < 0)
                {
                    value = null;
                }
                else
                {
                    dlg.SetSelection(value.PageID, value.ControlID);
                }
            }
            if (value == null)
            {
                value = new EPControl.clsPerformer();
                if (prop.objProperty.owner != null)
                {
                    value.PageID = prop.objProperty.owner.ParentID;
                    value.ControlID = prop.objProperty.owner.ID;
                    dlg.SetSelection(value.PageID, value.ControlID);
                }
            }
            if (dlg.Start(frmOwner))
            {
                // An APP choice sets both IDs to 0, and a PAGE choice sets only the control ID to
                // 0. Any other node type leaves ret false, so nothing is written back even after
                // OK.
                switch (dlg.retType)
                {
                    case enumObjNodeTypes.APP:
                        value.ControlID = 0;
                        value.PageID = 0;
                        ret = true;
                        break;
                    case enumObjNodeTypes.CONTROL:
                        value.ControlID = dlg.objControl.ControlID;
                        value.PageID = dlg.objControl.objPageHeader.pageID;
                        ret = true;
                        break;
                    case enumObjNodeTypes.PAGE:
                        value.ControlID = 0;
                        value.PageID = dlg.objPageHeader.pageID;
                        ret = true;
                        break;
                }
                if (ret)
                {
                    retValue = value;
                    prop.objProperty.setTypeAndValue(value);
                }
            }
            return ret;
        }
        public bool showSelectionDialogPage(Form frmOwner, EPControl.clsPropPageDesc prop, ref object retValue)
        {
            DLGselPage dlg = new DLGselPage();
            dlg.permission = enumPermission.None;
            dlg.objLib = objLibItem;
            // Template properties show page templates, and other properties show pages. Only a
            // current ID above 0 is preselected. On OK, the chosen ID is returned, stored in the
            // property, and the page name is copied to sPageName.
            if (prop.bTemplate)
            {
                dlg.LoadData(enumPageDlgSelect.PageTemplate, null, null);
            }
            else
            {
                dlg.LoadData(enumPageDlgSelect.Page, null, null);
            }
            int currentPageID = (int)(((EPControl.clsPropPage)prop.objProperty).getValue());
            if (currentPageID > 0)
            {
                dlg.SetSelection(currentPageID);
            }
            if (dlg.Start(frmOwner))
            {
                if (prop.bTemplate)
                {
                    if (dlg.objPageTemplate != null)
                    {
                        retValue = dlg.objPageTemplate.pageTemplateID;
                        prop.objProperty.setProperty(dlg.objPageTemplate.pageTemplateID);
                        ((EPControl.clsPropPage)prop.objProperty).sPageName = dlg.objPageTemplate.pageName;
                        return true;
                    }
                }
                else
                {
                    if (dlg.objPageHeader != null)
                    {
                        retValue = dlg.objPageHeader.pageID;
                        prop.objProperty.setProperty(dlg.objPageHeader.pageID);
                        ((EPControl.clsPropPage)prop.objProperty).sPageName = dlg.objPageHeader.pageName;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// A null owner returns false without changing objProperty. Otherwise a null objProperty is
        /// replaced by a new instance before the dialog opens, so the caller receives that new
        /// object even if the dialog is cancelled. On OK it is replaced with the dialog's result.
        /// </summary>
        public bool SelectionDialogProperty(Form frmOwner, EPControl.IPerformer owner, ref EPControl.clsPerformerProp objProperty)
        {
            bool ret = false;
            if (owner == null)
            {
                return ret;
            }
            if (objProperty == null)
            {
                objProperty = new EPControl.clsPerformerProp();
            }
            dlgSelProp dlg = new dlgSelProp();
            dlg.LoadData(objProperty, objProperty.subProp, owner);
            if (EPControl.clsAppGlobals.ShowModule(dlg, frmOwner) == DialogResult.OK)
            {
                objProperty = dlg.objRet;
                ret = true;
            }
            return ret;
        }
        public bool showSelectionDialogProperty(Form frmOwner, EPControl.IPerformer owner, ref EPControl.clsPropPerformerProp objProperty, ref object retValue)
        {
            DLGselPage dlg = new DLGselPage();
            dlg.objLib = this.objLibItem;
            dlg.LoadData(enumPageDlgSelect.Property, null, owner);
            dlg.permission = enumPermission.None;
            if (objProperty != null)
            {
                dlg.SelectProperty(objProperty);
            }
            if (dlg.Start(frmOwner))
            {
                // A null property is given a new wrapper. A value that is missing, or that cannot
                // be cast to clsPerformerProp, is replaced with a new one.
                if (objProperty == null)
                {
                    EPControl.clsPerformerProp p = new EPControl.clsPerformerProp();
                    objProperty = new EPControl.clsPropPerformerProp(p);
                }
                object o = objProperty.getValue();
                if (o == null)
                {
                    o = new EPControl.clsPerformerProp();
                }
                EPControl.clsPerformerProp pv;
                try
                {
                    pv = (EPControl.clsPerformerProp)o;
                }
                catch
                {
                    o = new EPControl.clsPerformerProp();
                    pv = (EPControl.clsPerformerProp)o;
                }
                // The old page, performer and sub-property are saved so they can be put back if
                // the user cancels the second dialog.
                int nOldPageID = pv.PageID;
                int nOldPerformerID = pv.PerformerID;
                EPControl.SubProperty oldSubProp = pv.subProp;
                pv.PageID = dlg.objProp.objControl.objPageHeader.pageID;
                pv.PerformerID = dlg.objProp.objControl.ControlID;
                IPerformer objP = findPerformer(pv.PageID, pv.PerformerID, true, false);
                // A property that implements IChildProperty needs a second dialog to choose the
                // sub-property, which starts from a new SubProperty holding the property index.
                // Other properties store the index and AdditionalID directly.
                EPControl.IChildProperty c = objP[dlg.objProp.propIndex].objProperty as EPControl.IChildProperty;
                if (c != null)
                {
                    pv.subProp = new EPControl.SubProperty();
                    pv.subProp.nPropIndex = dlg.objProp.propIndex;
                    dlgSelProp sdlg = new dlgSelProp();
                    sdlg.LoadData(pv, pv.subProp, objP);
                    if (EPControl.clsAppGlobals.ShowModule(sdlg, this) != DialogResult.OK)
                    {
                        pv.PageID = nOldPageID;
                        pv.PerformerID = nOldPerformerID;
                        pv.subProp = oldSubProp;
                        return false;
                    }
                }
                else
                {
                    pv.PropertyID = dlg.objProp.propIndex;
                    pv.AdditionalID = dlg.objProp.AdditionalID;
                }
                // Before returning, the wrapper's owner link is cleared and the chosen value is
                // added to DLGselPage's property cache, keyed by its ToString text.
                objProperty.Owner = null;
                retValue = pv;
                DLGselPage.AddPropertyCache(pv, pv.ToString());
                return true;
            }
            return false;
        }
        #endregion
    }
}
