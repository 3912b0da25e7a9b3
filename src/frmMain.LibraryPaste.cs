/*
 * Pastes library items, single pages and clipboard controls into the open project, and handles the
 * main form's menus, window messages and tool windows. CreateObjectsFromLib copies a library item
 * in a fixed order: database connections, application children and run data, then pages or
 * controls, then actions, tasks, task actions and event handlers. Each saved object gets a new ID,
 * and the item is told the old and new ID so later objects refer to the new ones. The order
 * matters because each step relies on IDs remapped by the steps before it. Alongside this are page
 * opening and context menus, hotkey and activation handling in WndProc, the close prompt, and
 * opening the toolbox and property window.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
    internal partial class frmMain : Form
    {
        /// <summary>
        /// Create design time objects from a lib item
        /// </summary>
        /// <param name="designer">The design surface. It is used only for creating a widget</param>
        /// <param name="ps">The LibItem to copy from </param>
        /// <param name="x">Position to create an widget</param>
        /// <param name="y">Position to create an widget</param>
        public void CreateObjectsFromLib(clsEPFormDesigner designer, EPControl.LibItemData ps, int x, int y)
        {
            // Any exception is passed to NotifyException, and the steps already done before it
            // stay in the project.
            try
            {

                if (ps!= null)
                {
                    // The counters are reused across stages. k indexes the arrays, j holds an old
                    // ID or a name suffix, and m is the suffix for action and task names.
                    int i, j, k, m;
                    string actionName;
                    // page is set only on the control paste path (ItemType 0). It is the target
                    // page whose event handlers are reloaded at the end.
                    EPControl.EPForm page = null;
                    int id = 0;
                    int id2 = 0;
                    // When ItemType is 0, the performers are controls placed through
                    // designer.FindContainer, so that path cannot run without a designer.
                    if (designer == null && ps.ItemType == 0)
                        return;
                    // If the item carries an application object, its children become the enablers
                    // that are added to the current application below.
                    clsApp app = ps.objApp as clsApp;
                    if (app != null)
                        ps.Enablers = app.GetChildren();
                    // The task window is closed and dropped so it is not left showing data from
                    // before the paste.
                    if (objTasks != null)
                    {
                        if (objTasks.IsDisposed)
                            objTasks = null;
                        else
                        {
                            objTasks.Close();
                            objTasks = null;
                        }
                    }
                    // The project explorer is closed and released for the same reason, since it
                    // would not show the new pages, actions and tasks.
                    if (prjExplorer != null)
                    {
                        if (prjExplorer.IsDisposed)
                            prjExplorer = null;
                        else
                        {
                            prjExplorer.Close();
                            prjExplorer = null;
                        }
                    }
                    if (ps.DBConnects != null)
                    {
                        // Each connection's ConnectionID is reset to 0 before saving so
                        // SaveConnectionStrings stores it under a new ID. The old ID is kept in id
                        // so AdjustConnectionID can point the item's references from the old value
                        // to the new one.
                        for (k = 0; k < ps.DBConnects.Length; k++)
                        {
                            id = ps.DBConnects[k].ConnectionID;
                            ps.DBConnects[k].ConnectionID = 0;
                            actionName = ps.DBConnects[k].Name;
                            // Only the base for suffixed names is cut to 40 characters. The first
                            // duplicate check uses the name as stored.
                            if (actionName.Length > 40)
                                actionName = actionName.Substring(0, 40);
                            // Suffixes start at 2. For a clashing "Orders", the name becomes
                            // "Orders2", then "Orders3", and so on until ConnectionNameDuplicate
                            // returns false.
                            j = 1;
                            while (objPrj.ConnectionNameDuplicate(ps.DBConnects[k]))
                            {
                                j++;
                                ps.DBConnects[k].Name = actionName + j.ToString();
                            }
                            objPrj.SaveConnectionStrings(ps.DBConnects[k]);
                            id2 = ps.DBConnects[k].ConnectionID;
                            ps.AdjustConnectionID(id, id2);
                        }
                    }
                    if (app != null)
                    {
                        // The library application's run data (descriptor 11 of the item's app) is
                        // copied entry by entry into the same descriptor of the current
                        // frmMain.objApp. Entries go through SetRunData by name.
                        EPControl.clsRunData[] rDs = app.GetDescObject(11).objProperty.getCoreValue() as EPControl.clsRunData[];
                        if (rDs != null)
                        {
                            EPControl.clsPropRunData p = objApp.GetDescObject(11).objProperty as EPControl.clsPropRunData;
                            if (p != null)
                            {
                                for (k = 0; k < rDs.Length; k++)
                                    p.SetRunData(rDs[k].sDataName, rDs[k].data);
                            }
                        }
                        if (ps.Enablers != null)
                        {
                            for (k = 0; k < ps.Enablers.Length; k++)
                            {
                                // The ID is read before and after AddNewChild because adding the
                                // child to the current application gives it a new ID.
                                // setSubObjPageID then maps the old ID to the new one within the
                                // item.
                                id = ((EPControl.Iepid)ps.Enablers[k]).ID;
                                objApp.AddNewChild(ps.Enablers[k]);
                                id2 = ((EPControl.Iepid)ps.Enablers[k]).ID;
                                ps.setSubObjPageID(ps.Enablers[k], id, id2);
                            }
                        }
                    }
                    if (ps.Performers != null)
                    {
                        // container is set only on the control path. It is the design container
                        // found under the drop point (x, y).
                        clsEPDesigner container = null;
                        if (ps.Performers.Length > 0)
                        {
                            //create pages
                            if (ps.ItemType != 0)
                            {

                                // Any non-zero ItemType is handled as a set of pages. Each EPForm
                                // performer is created as a new project page, and performers that
                                // are not EPForm are skipped.
                                for (i = 0; i < ps.Performers.Length; i++)
                                {
                                    EPControl.EPForm temp = ps.Performers[i] as EPControl.EPForm;
                                    if (temp != null)
                                    {
                                        id = ((EPControl.Iepid)ps.Performers[i]).ID;
                                        // CreatePageFromLib returns the page reopened from the
                                        // project, not the library object. That is why the array
                                        // slot is replaced, so the later event reload and refresh
                                        // act on the shown page.
                                        temp = CreatePageFromLib(temp);
                                        if (temp != null)
                                        {
                                            id2 = ((EPControl.Iepid)temp).ID;
                                            ps.Performers[i] = temp;
                                            // SetPageID takes the new ID first and the old one
                                            // second. This order is the reverse of
                                            // AdjustConnectionID.
                                            ps.SetPageID(id2, id);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //create controls
                                id = 1;//the container page
                                // ID 1 is the item's own page on the control path. Once the real
                                // page under the point is found, its ID id2 replaces 1 in every
                                // reference through SetPageID.
                                container = designer.FindContainer(x, y);
                                if (container != null)
                                {
                                    page = container.Findform();
                                    if (page != null)
                                    {
                                        id2 = ((EPControl.Iepid)page).ID;
                                        // A page ID of 0 means the page has no saved project ID,
                                        // so no controls are pasted.
                                        if (id2 != 0)
                                        {
                                            // The callback is attached only while pasting. Any
                                            // sub-control IDs the designer reassigns are then
                                            // reported to the item, and it is detached once the
                                            // loop is done.
                                            EPControl.fnOnAdjustControlID cb = new EPControl.fnOnAdjustControlID(ps.onAdjustControlID);

                                            ps.SetPageID(id2, id);
                                            designer.clearControlSelection();
                                            designer.OnSetSubControlID += cb;
                                            for (k = 0; k < ps.Performers.Length; k++)
                                            {
                                                // j keeps each control's library ID before
                                                // PasteControl gives it a new one. SetControlID then
                                                // records the page, the old ID and the new ID so
                                                // event handlers find the pasted control.
                                                j = ((EPControl.Iepid)ps.Performers[k]).ID;
                                                designer.PasteControl(ps.Performers[k]);
                                                ps.SetControlID(id2,j, ((EPControl.Iepid)ps.Performers[k]).ID);
                                            }
                                            designer.OnSetSubControlID -= cb;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //now the actions and tasks

                    //get a new action group name 
                    actionName = "LIB_" + ps.ItemName;
                    // The first candidate is the full "LIB_" + ItemName. If that name is taken,
                    // later tries use the prefix cut to 40 characters plus a counter starting at
                    // 2, for example "LIB_Grid2".
                    string name = actionName;
                    if (actionName.Length > 40)
                        actionName = actionName.Substring(0, 40);
                    k = 1;
                    while (!frmMain.objMainForm.objPrj.CheckNewActGroupName(null, name))
                    {
                        k++;
                        name = actionName + k.ToString();
                    }
                    // The group is made on the main form's project, and every new action and task
                    // below is added to it.
                    clsActGroup grp = frmMain.objMainForm.objPrj.CreateActGroup(null, name);

                    //save the new actions
                    //but avoid duplicate names
                    if (ps.Actions != null)
                    {
                        for (k = 0; k < ps.Actions.Length; k++)
                        {
                            // The old ID is kept in j, and nID and PrjID are set to -1 before
                            // SaveAction so the action is stored as a new record. After the save,
                            // nID holds the new ID that SetActionID maps to.
                            j = ps.Actions[k].nID;
                            ps.Actions[k].nID = -1;
                            ps.Actions[k].PrjID = -1;
                            frmMain.objMainForm.objPrj.SaveAction(ps.Actions[k]);
                            // On a clash the name is cut to 40 characters and gets "_Lib" plus a
                            // counter starting at 0. For example, "Save" becomes "Save_Lib0", then
                            // "Save_Lib1". The action is already stored, so the final name is
                            // written with UpdateActionName.
                            if (!frmMain.objMainForm.objPrj.CheckNewActionName(ps.Actions[k]))
                            {
                                m = 0;
                                actionName = ps.Actions[k].sName;
                                if (actionName.Length > 40)
                                    actionName = actionName.Substring(0, 40);
                                actionName = actionName + "_Lib";
                                ps.Actions[k].sName = actionName + m.ToString();
                                while (!frmMain.objMainForm.objPrj.CheckNewActionName(ps.Actions[k]))
                                {
                                    m++;
                                    ps.Actions[k].sName = actionName + m.ToString();
                                }
                                frmMain.objMainForm.objPrj.UpdateActionName(ps.Actions[k]);
                            }
                            // The new action joins the group, and SetActionID points the item's
                            // references at the new ID before the next action is handled.
                            frmMain.objMainForm.objPrj.AddActionToGroup(ps.Actions[k].nID, grp.GroupID);
                            ps.SetActionID(j, ps.Actions[k].nID);
                        }
                        //now we save the reference controllers
                        for (k = 0; k < ps.Actions.Length; k++)
                        {
                            // The second pass saves each action again after every old-to-new ID
                            // mapping has been applied. References between actions are then stored
                            // with the final IDs, which the first pass could not know for actions
                            // later in the array.
                            frmMain.objMainForm.objPrj.SaveAction(ps.Actions[k]);
                        }
                    }

                    //save the tasks
                    if (ps.Tasks != null)
                    {
                        for (k = 0; k < ps.Tasks.Length; k++)
                        {
                            // Task names get the same "_Lib" counter renaming as actions, with the
                            // counter starting at 0. Unlike actions, the name is settled before
                            // the task is created.
                            if (!frmMain.objMainForm.objPrj.CheckNewTaskName(ps.Tasks[k].TaskName))
                            {
                                m = 0;
                                actionName = ps.Tasks[k].TaskName;
                                if (actionName.Length > 40)
                                    actionName = actionName.Substring(0, 40);
                                actionName = actionName + "_Lib";
                                ps.Tasks[k].TaskName = actionName + m.ToString();
                                while (!frmMain.objMainForm.objPrj.CheckNewTaskName(ps.Tasks[k].TaskName))
                                {
                                    m++;
                                    ps.Tasks[k].TaskName = actionName + m.ToString();
                                }
                            }
                            j = frmMain.objMainForm.objPrj.CreateTask(-1, ps.Tasks[k].TaskName);
                            frmMain.objMainForm.objPrj.UpdateTaskController(j, ps.Tasks[k].WriteController());
                            ps.SetTaskID(ps.Tasks[k].TaskID, j);
                            ps.Tasks[k].TaskID = j;
                            frmMain.objMainForm.objPrj.AddTaskToGroup(j, grp.GroupID);
                        }
                    }
                    //save the task actions
                    if (ps.TaskActions != null)
                    {
                        for (k = 0; k < ps.TaskActions.Length; k++)
                        {
                            // Task actions use the task and action IDs as remapped by the earlier
                            // steps. The third argument is true exactly when ActionID is negative.
                            frmMain.objMainForm.objPrj.AddAction2task(ps.TaskActions[k].TaskID, ps.TaskActions[k].ActionID, ps.TaskActions[k].ActionID < 0, ps.TaskActions[k].IsElse);
                        }
                    }

                    //save the event handlers
                    if (ps.Events != null)
                    {
                        for (k = 0; k < ps.Events.Length; k++)
                        {
                            // IsAction is passed to SaveEventHandler as a byte flag, 1 for true
                            // and 0 for false.
                            byte b;
                            if (ps.Events[k].IsAction)
                                b = 1;
                            else
                                b = 0;
                            frmMain.objMainForm.objPrj.SaveEventHandler(ps.Events[k].PageID, ps.Events[k].ControlID, ps.Events[k].EventID, ps.Events[k].TaskID, b);
                        }
                    }
                    //refresh the designer
                    if (ps.ItemType == 0)
                    {
                        // On the control path only the target page reloads its handlers. page
                        // stays null if no container or page was found, and then the reload is
                        // skipped.
                        if (page != null)
                        {
                            frmMain.objMainForm.objPrj.LoadPageEventHandlers(page);
                            page.Refresh();
                        }
                    }
                    else
                    {
                        // On the page path every performer that is an EPForm was replaced by its
                        // reopened page. Each one loads the handlers saved above and is redrawn.
                        for (i = 0; i < ps.Performers.Length; i++)
                        {
                            page = ps.Performers[i] as EPControl.EPForm;
                            if (page != null)
                            {
                                frmMain.objMainForm.objPrj.LoadPageEventHandlers(page);
                                page.Refresh();
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                EPControl.clsAppGlobals.NotifyException(this, ex);
            }
        }
        /// <summary>
        /// Create a page from a lib item 
        /// </summary>
        /// <param name="page">The page from the LibItem to copy from</param>
        public EPControl.EPForm CreatePageFromLib(EPControl.EPForm page)
        {
            if (page != null)
            {
                // CreatePage adds a page under the current project (objPrj.objPrj.nPrjID) and
                // returns a header holding the new template and page IDs. A null header means
                // nothing is created and null is returned.
                clsPageHeader h = objPrj.CreatePage(objPrj.objPrj.nPrjID);
                if (h != null)
                {
                    // The library page takes the new template ID, template name, page ID and
                    // instance name, and is marked dirty so SavePage writes it under those
                    // identities.
                    page.PageTemplateID = h.objTemplate.pageTemplateID;
                    page.PageTemplateName = h.objTemplate.pageName;
                    page.ID = h.pageID;
                    page.InstanceName = h.pageName;
                    page.bDirty = true;
                    objPrj.SavePage(page);
                    // The library object is dropped after saving. The page returned is the one
                    // OpenShowPage loads from the project by the new ID, shifted by 5 pixels right
                    // and down.
                    page = null;

                    //open and show the page
                    page = OpenShowPage(h.pageID, true);
                    page.Left += 5;
                    page.Top += 5;
                    //close project explorer because the page events are loaded
                    if (prjExplorer != null)
                    {
                        if (!prjExplorer.IsDisposed)
                            prjExplorer.Close();
                        prjExplorer = null;
                    }
                    return page;
                }
            }
            return null;
        }
        /// <summary>
        /// Paste a page to project tree
        /// </summary>
        /// <param name="data">The stored page data</param>
        public void PastePage(EPControl.PageData data)
        {
            if (data != null)
            {
                // Works like CreatePageFromLib, except the page comes from stored PageData and
                // nothing is returned. If the header or the page is null, nothing is shown.
                clsPageHeader h = objPrj.CreatePage(objPrj.objPrj.nPrjID);
                if (h != null)
                {
                    EPControl.EPForm page = data.GetPage();
                    if (page != null)
                    {
                        page.PageTemplateID = h.objTemplate.pageTemplateID;
                        page.PageTemplateName = h.objTemplate.pageName;
                        page.ID = h.pageID;
                        page.InstanceName = h.pageName;
                        page.bDirty = true;
                        objPrj.SavePage(page);
                        page = null;
                        page = OpenShowPage(h.pageID, true);
                        page.Left += 5;
                        page.Top += 5;
                        //close project explorer because the page events are loaded
                        if (prjExplorer != null)
                        {
                            if (!prjExplorer.IsDisposed)
                                prjExplorer.Close();
                            prjExplorer = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Callback function for the Paste menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void mnuPaste(object sender, System.EventArgs e)
        {
            // Page clipboard data is pasted as a new project page. Any other non-empty clipboard
            // data is pasted as controls into the designer of the active page, and only if that
            // page has a form designer.
            if (clipboardData != null)
            {

                if (clipboardData is EPControl.PageData)
                    PastePage((EPControl.PageData)clipboardData);
                else if(clipboardData.Count > 0)
                {
                    EPControl.EPForm page = EPControl.clsAppGlobals.frmActive as EPControl.EPForm;
                    if (page != null)
                    {
                        clsEPFormDesigner designer = clsEPDesigner.Designer.GetPageDesigner(page) as clsEPFormDesigner;
                        if (designer != null)
                            designer.PasteControls(clipboardData);
                    }
                }
            }
        }
        /// <summary>
        /// Show the main menu with the page menus on a right click in design mode
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The menu appears only in design mode on a right click, at the click point in this
            // form's client coordinates.
            if (!EPControl.clsAppGlobals.RunMode && e.Button == MouseButtons.Right)
            {
                // The main menu is built first, and the page menus are then inserted at the top by
                // index.
                ContextMenu menu = createMainMenu(null);
                addPageMenus(menu);
                menu.Show(this, new Point(e.X, e.Y));
            }
        }
        /// <summary>
        /// Inserts at positions 0 to 4 the application menu, a separator, the recent-pages menu,
        /// the pages menu and a second separator, and adds the minimize item at the end.
        /// </summary>
        private void addPageMenus(ContextMenu menu)
        {
            //add application menu
            MenuItem iMnuApp = new MenuItem(objUIText.GetText(objUIMenu, 42));
            MenuItem submenu;
            // The application submenu always has the properties item. Method and event submenus
            // are added only when the application has at least one method or event.
            submenu = new MenuItem(objUIText.GetText(objUIMenu, 25));
            submenu.Click += new System.EventHandler(mnuShowAppProperties);
            iMnuApp.MenuItems.Add(submenu);
            MenuItem pMuApp;
            EPControl.IPerformer p1 = frmMain.objApp;
            int i, n = p1.getMethodCount();
            EPControl.clsMethodMenuItem mi;
            EPControl.clsMethod method;
            if (n > 0)
            {
                pMuApp = new MenuItem(frmMain.objUIText.GetText(EPControl.ep.objMenus, 0));
                for (i = 0; i < n; i++)
                {
                    // Each method item carries the performer, the method and this form, so
                    // OnCreateAction knows what the action is for.
                    method = p1.getMethod(i);
                    mi = new EPControl.clsMethodMenuItem(method.MethodName);
                    mi.p = p1;
                    mi.method = method;
                    mi.frmCaller = this;
                    mi.Click += new EventHandler(EPControl.clsAppGlobals.OnCreateAction);
                    pMuApp.MenuItems.Add(mi);
                }
                iMnuApp.MenuItems.Add(pMuApp);
            }
            n = p1.getEventCount();
            EPControl.clsEventMenuItem mi1;
            EPControl.IEvent @event;
            if (n > 0)
            {
                pMuApp = new MenuItem(frmMain.objUIText.GetText(EPControl.ep.objMenus, 1));
                for (i = 0; i < n; i++)
                {
                    // Each event item is labeled with the event's name as looked up by its ID and
                    // carries the event, so OnAssignActions can attach actions to it.
                    @event = p1.getEventByIndex(i);
                    mi1 = new EPControl.clsEventMenuItem(p1.getEventNameByID(@event.ID));
                    mi1.p = p1;
                    mi1.e = @event;
                    mi1.frmCaller = this;
                    mi1.Click += new EventHandler(EPControl.clsAppGlobals.OnAssignActions);
                    pMuApp.MenuItems.Add(mi1);
                }
                iMnuApp.MenuItems.Add(pMuApp);
            }
            menu.MenuItems.Add(0,iMnuApp);
            menu.MenuItems.Add(1, new MenuItem("-"));
            iMnuApp = new MenuItem(objUIText.GetText(objUIMenu, 43));
            i = 0;
            clsIDMenuItem mItem;
            // Recent pages are read from index 0 upward. The list ends at the first null entry or
            // the first entry with a PageID of 0 or less.
            clsPageItem item = objRecentPages[i];
            while (item != null)
            {

                if (item.PageID <= 0)
                    break;
                mItem = new clsIDMenuItem(item.PageName);
                mItem.ID = item.PageID;
                mItem.frmCaller = this;
                mItem.Click += new EventHandler(mnuOpenPage);
                iMnuApp.MenuItems.Add(mItem);
                i++;
                item = objRecentPages[i];
            }
            menu.MenuItems.Add(2, iMnuApp);
            iMnuApp = new MenuItem(objUIText.GetText(objUIMenu, 44));
            int nLevel = 0;
            // The page tree starts at project ID 1 with nesting level 0.
            addPagesMenu(iMnuApp, 1, nLevel);
            menu.MenuItems.Add(3, iMnuApp);
            menu.MenuItems.Add(4, new MenuItem("-"));
            iMnuApp = new MenuItem(objUIText.GetText(objUIMenu, 56));
            iMnuApp.Click += new EventHandler(onMinimizeApp);
            menu.MenuItems.Add(iMnuApp);
        }
        /// <summary>
        /// Builds one project's menu recursively. It starts with a new-page item holding the
        /// project ID, then up to 11 page templates, then up to 11 sub-projects, each as a nested
        /// menu of the same form.
        /// </summary>
        private void addPagesMenu(MenuItem menu, int PrjID, int nPrjLevel)
        {
            int i = 0;
            clsIDMenuItem mnuPage = new clsIDMenuItem(objUIText.GetText(objUIMenu, 47));
            mnuPage.ID = PrjID;
            mnuPage.Click += new EventHandler(addNewPageTemplate);
            menu.MenuItems.Add(mnuPage);
            MenuItem mMenu;
            clsRec recs = objPrj.readPageTemplatesForPrj(PrjID);
            clsPageTemplateHeader h;
            // A record that fails to read is skipped by the outer catch. If the name column cannot
            // be cast to string, the inner catch leaves the name empty, and it then falls back to
            // "Page " plus the template ID, for example "Page 17".
            while (recs.dr.Read())
            {
                try
                {
                    h = new clsPageTemplateHeader();
                    h.pageName = "";
                    h.pageTemplateID = (int)recs.dr[0];
                    h.PrjID = PrjID;
                    try
                    {
                        h.pageName = (string)recs.dr[1];
                    }
                    catch { }
                    if (h.pageName == null)
                        h.pageName = "";
                    if (h.pageName.Length == 0)
                        h.pageName = "Page "+h.pageTemplateID.ToString();
                    // The separator goes in only before the first template, so a project without
                    // templates shows only the new-page item.
                    if (i == 0)
                        menu.MenuItems.Add(new MenuItem("-"));
                    mnuPage = new clsIDMenuItem(h.pageName);
                    mnuPage.ID = h.pageTemplateID;
                    mnuPage.frmCaller = this;
                    mnuPage.Click += new EventHandler(mnuOpenPage);
                    menu.MenuItems.Add(mnuPage);
                    i++;
                    // i is counted after each item is added, so the link to the project explorer
                    // (nAttributes 2) is added after the eleventh template and reading stops.
                    if (i > 10)
                    {
                        mnuPage = new clsIDMenuItem(objUIText.GetText(objUIMenu, 45));
                        mnuPage.ID = PrjID;
                        mnuPage.nAttributes = 2;
                        mnuPage.Click += new EventHandler(ShowPrjExplorer);
                        menu.MenuItems.Add(mnuPage);
                        break;
                    }
                }
                catch { }
            }
            // The template reader is closed before sub-projects are read, because recs is then
            // reused for a new query.
            recs.Close();
            // Depth is capped. The call from addPageMenus starts at level 0, so sub-projects are
            // expanded down to level 5. A level-6 menu gets a link to the project explorer
            // (nAttributes 1) instead of more sub-menus.
            if (nPrjLevel > 5)
            {
                mnuPage = new clsIDMenuItem(objUIText.GetText(objUIMenu, 46));
                mnuPage.ID = PrjID;//sub projects
                mnuPage.nAttributes = 1;
                mnuPage.Click += new EventHandler(ShowPrjExplorer);
                menu.MenuItems.Add(mnuPage);
                return;
            }
            i = 0;
            recs = objMainForm.objPrj.readSubPrjs(PrjID);
            while (recs.dr.Read())
            {
                clsPrj subPrj = clsPrjDB.readPrj(recs);
                if (i == 0)
                    menu.MenuItems.Add(new MenuItem("-"));
                mMenu = new MenuItem(subPrj.sPrjName);
                // Each sub-project gets its own nested menu built by the same method at the next
                // level.
                addPagesMenu(mMenu, subPrj.nPrjID, nPrjLevel + 1);
                menu.MenuItems.Add(mMenu);
                i++;
                // As with templates, after the eleventh sub-project an explorer link is added and
                // the loop stops.
                if (i > 10)
                {
                    mnuPage = new clsIDMenuItem(objUIText.GetText(objUIMenu, 46));
                    mnuPage.ID = PrjID;//sub projects
                    mnuPage.nAttributes = 1;
                    mnuPage.Click += new EventHandler(ShowPrjExplorer);
                    menu.MenuItems.Add(mnuPage);
                    break;
                }
            }
            recs.Close();
        }
        //used from page menu
        void addNewPageTemplate(object sender, System.EventArgs e)
        {
            try
            {
                // The sender's ID is a project ID here, set by addPagesMenu. A page is created in
                // that project, then its template is loaded and shown.
                clsIDMenuItem mnu = (clsIDMenuItem)sender;

                clsPageHeader h = objPrj.CreatePage(mnu.ID);
                if (h != null)
                {
                    EPControl.EPForm page = objPrj.LoadPageTemplate(h.objTemplate.pageTemplateID);
                    // The page comes to the front only when ShowNonModule returns true, but it is
                    // marked loaded either way.
                    if (EPControl.clsAppGlobals.ShowNonModule(page))
                        page.BringToFront();
                    page.bLoaded = true;
                }
            }
            catch (Exception ex)
            {
                EPControl.clsAppGlobals.NotifyException(this, ex);
            }
        }
        void mnuOpenPage(object sender, System.EventArgs e)
        {
            try
            {
                // The sender's ID is a page template ID from the recent-pages or pages menu.
                clsIDMenuItem item = (clsIDMenuItem)sender;

                EPControl.EPForm page = objPrj.LoadPageTemplate(item.ID);

                if (page != null)
                {
                    // bLoaded is false while the page is shown, DoEvents is processed, and the
                    // stored size and position plus each control's size are applied. It is set to
                    // true only after that.
                    page.bLoaded = false;
                    EPControl.clsAppGlobals.ShowNonModule(page);
                    Application.DoEvents();
                    page.ClientSize = new Size(page.nWidth, page.nHeight);
                    page.Location = new Point(page.nLeft, page.nTop);
                    for (int i = 0; i < page.Controls.Count; i++)
                        EPControl.EPForm.setControlSize(page.Controls[i]);
                    page.BringToFront();
                    page.bLoaded = true;
                    page.OnDeserialize2();
                    page.SetRansColor();
                    page.Changed = false;//important otherwise may open doc to update due to color chanes made by OnDeserialize2
                    // A stored negative left position is clamped to 0 so the page's left edge is
                    // not placed off screen.
                    if (page.Left < 0)
                        page.Left = 0;
                }
            }
            catch (Exception ex)
            {
                EPControl.clsAppGlobals.NotifyException(this, ex);
            }
        }
        void mnuShowAppProperties(object sender, System.EventArgs e)
        {
            //check permission for property viewing
            if (HasAppPermission())
            {
                OpenProperties(sender, e);
                // OpenProperties may choose a page or another object, so the property window is
                // set to the application afterwards.
                clsEPDesignTools.setPropertyWindow(objApp, true);
            }
            else
                EPControl.clsAppGlobals.MsgBox("You do not have permission to view Application property");

        }
        //used to switch between run mode and design mode, show the window list and open help window files
        //as the command menu and short cut keys for each option are handled globally
        //all process functions are consolidated here and toggled by visible windows
        protected override void WndProc(ref Message m)
        {
            try
            {
                // While closing, the message is not handled here, but it is still passed to the
                // base window procedure.
                if (!bClosing)
                {
                    switch (m.Msg)
                    {
                        case EPControl.NativeWIN32.WM_HOTKEY:
                            // Hotkeys are acted on only while the application is active. F2
                            // toggles design and run mode, W shows the window list and F1 opens
                            // help.
                            if (bActivated)
                            {

                                if ((int)m.WParam == nHotkeyF2)
                                    toggleDesignRun();
                                else if ((int)m.WParam == nHotkeyW)
                                    showWindowList();
                                else if ((int)m.WParam == nHotkeyF1)
                                    openHelp();
                            }
                            break;
                        // A non-zero wParam in WM_ACTIVATEAPP means the application is being
                        // activated. A zero value means it is being deactivated.
                        case 0x001C://WM_ACTIVATEAPP
                            if ((int)m.WParam != 0)
                            {
                                restoreDesignState();//when leaving, the states are preserved
                                setDesignHotKeys();
                                // F2 is registered only if it is not already registered.
                                // bF2success records whether it is held so it is not registered
                                // twice.
                                if (!bF2success)
                                    bF2success = EPControl.NativeWIN32.RegisterHotKey(Handle, nHotkeyF2, EPControl.NativeWIN32.KeyModifiers.None, Keys.F2);
                                bActivated = true;
                            }
                            else
                            {
                                // On deactivation the window states are saved for
                                // restoreDesignState, and the design hotkeys are released so other
                                // applications get those keys.
                                GetWindowsStates(objDesignerStates);
                                bActivated = false;
                                removeDesignHotKeys();
                                // F2 stays registered when a Kiosk application is in run mode, so
                                // it still reaches this form while another application is active.
                                if (bF2success && !(EPControl.clsAppGlobals.RunMode && objApp.AppType == enumAppTypes.Kiosk))
                                {
                                    bF2success = false;
                                    EPControl.NativeWIN32.UnregisterHotKey(Handle, nHotkeyF2);
                                }
                            }
                            break;
                    }
                }
                base.WndProc(ref m);
            }
            catch(Exception ex)
            {
                // Exceptions here are reported with no owner window.
                EPControl.clsAppGlobals.NotifyException(null, ex);
            }
      
        }
        void onSwitchWindow(object sender, System.EventArgs e)
        {
            clsMenuItemPage mnu = sender as clsMenuItemPage;
            if (mnu != null)
            {
                EPControl.EPForm page = mnu.page;
                if (page != null)
                    page.BringToFront();
            }
        }
        private void openHelp()
        {
            // Help defaults to the "page" topic. If the current object has an ID, its
            // StaticTypeName is read with clsUIText.UseDefault set to true, and the flag is set
            // back to false afterwards.
            string reference = "page";// the default reference
            //but there is a case that the current page is not the one that has focus
            //like PrjTree or ToolBox
            EPControl.Iepid obj = EPControl.clsAppGlobals.CurrentObject as EPControl.Iepid;
            if (obj != null)
            {
                EPControl.clsUIText.UseDefault = true;
                reference = obj.StaticTypeName;
                EPControl.clsUIText.UseDefault = false;
            }
            showReference(reference);
        }
        void showWindowList()
        {
            Form frm = this;
            ContextMenu menu = new ContextMenu();
            clsMenuItemPage mi;
            EPControl.EPForm page;
            int k = 0;
            // Walks the page ring from its start index until getNextIndex returns a negative
            // index. Items are numbered with an accelerator, for example "&1. Main", so the first
            // page is chosen with 1.
            int i = objPageRing.getStartIndex();
            while (i >= 0)
            {
                k++;
                page = objPageRing.getPageByIndex(i);
                mi = new clsMenuItemPage("&" + k.ToString() + ". " + page.InstanceName);
                mi.page = page;
                mi.Click += onMenuSwitchWindow;
                menu.MenuItems.Add(mi);
                // The menu is shown on this form unless it is hidden. In that case it is shown on
                // the last visible page in ring order.
                if (!frm.Visible && page.Visible)//ensure there is this(frmMain) in the menu
                    frm = page;
                i = objPageRing.getNextIndex(i);
            }
            // The menu appears at (100, 100) in the chosen form's client coordinates.
            menu.Show(frm, new Point(100, 100));
        }
        #region Closing
        /// <summary>
        /// Confirm closing and close the application.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The frmOwner2 form is closed and released first, whether or not the close goes
            // ahead.
            if (frmOwner2 != null)
            {
                if (!frmOwner2.IsDisposed)
                    frmOwner2.Close();
                frmOwner2 = null;
            }
            // bUnconditionalClose skips every prompt. Without it, a Kiosk application in run mode
            // needs OK in the exit dialog, and other run-mode applications close at once.
            if (objApp != null && bUnconditionalClose == false)
            {
                if (EPControl.clsAppGlobals.RunMode)
                {
                    if (objApp.AppType == enumAppTypes.Kiosk)
                    {
                        dlgAskKiskExit dlg = new dlgAskKiskExit();
                        if (EPControl.clsAppGlobals.ShowModule(dlg, null) != DialogResult.OK)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                else
                {
                    //if not unconditionally close, we'll prompt to exit app
                    //prompt to save job
                    byTmFunc = 8;
                    timer1.Enabled = true;
                    e.Cancel = true;
                    return;
                }
            }
            // bClosing is set before CloseApp, so WndProc stops handling hotkeys and activation
            // during shutdown.
            bClosing = true;
            bExiting = true;
            CloseApp();
        }
        #endregion
        private void LoadTypes()
        {
            // Assemblies are loaded only once. While objLoadables is null, LoadAssemblies runs
            // through dlgAutoTask with a progress message.
            if (objLoadables == null)
            {
                dlgAutoTask dlg = new dlgAutoTask();
                dlg.Start(EPControl.clsAppGlobals.objUIText.GetText(clsUIep.objMainMsg, 29), new fpAutoTask(LoadAssemblies), null, this);
            }
        }
        /// <summary>
        /// Get a semicolon-delimited file path string from all known distributable performers
        /// </summary>
        /// <param name="t">The type that derives from the most base class for all performers</param>
        /// <returns>The semicolon-delimited file path list </returns>
        public string GetDIstributionFiles(Type t)
        {
            // The toolbox is opened first because the file list comes from objToolBox.
            OpenToolBox();
            string[] packageNames = objToolBox.GetFiles(t);
            string files = "";
            // Paths are joined with ";" and nothing is added after the last one. For example,
            // ["a.dll", "b.dll"] becomes "a.dll;b.dll", and a null or empty list gives "".
            if (packageNames != null && packageNames.Length > 0)
            {
                files = packageNames[0];
                for (int i = 1; i < packageNames.Length; i++)
                {
                    files += ";";
                    files += packageNames[i];
                }
            }
            return files;
        }
        #region OpenForm
        private void onOpenToolBox(object sender, System.EventArgs e)
        {
            OpenToolBox();
        }
        /// <summary>
        /// Opens the toolbox from the toolbox open menu item or
        /// from the code below; in run mode the toolbox is closed
        /// </summary>
        public void OpenToolBox()
        {
            try
            {
                // In run mode the toolbox is closed instead and nothing is shown.
                if (EPControl.clsAppGlobals.RunMode)
                {
                    CloseToolbox();
                    return;
                }
                // A disposed toolbox is replaced by a new one owned by this form. An existing one
                // is reused, then shown, brought to the front and kept on top.
                if (objToolBox != null)
                {
                    if (objToolBox.IsDisposed == true)
                        objToolBox = null;
                }
                if (objToolBox == null)
                {
                    objToolBox = new frmToolBox();
                    objToolBox.Owner = this;
                }
                objToolBox.Show();
                objToolBox.BringToFront();
                objToolBox.TopMost = true;
            }
            catch (Exception ex)
            {
                EPControl.clsAppGlobals.NotifyException(this, ex);
            }
        }
        /// <summary>
        /// 
        /// Callback function and generic procedure for opening proper property windows
        /// This is actually a show or hide window based on if the form has been created
        /// </summary>
        /// <param name="sender">Normally unused. If it is MenuItemObject, get form from its object</param>
        /// <param name="e">Unused</param>
        /// <remarks>Property window needs to be Modal to ChooseFile, etc., but not for the parent window
        /// so when the window is circled in call circle, it's ok, in parent window it is not. Need not make caller show tooBox because parent is main window
        /// </remarks>
        public void OpenProperties(object sender, System.EventArgs e)
        {
            try
            {
                // The window is set up only if it is not already showing. Callbacks are turned off
                // during setup, and bDisableCallback is set back to its earlier value at the end.
                if (!clsEPDesignTools.PropertyOnShow)
                {
                    EPControl.EPForm page = null;
                    bool b = clsEPDesignTools.bDisableCallback;
                    clsEPDesignTools.bDisableCallback = true;
                    clsEPDesignTools.setPropertyWindow((EPControl.EPForm)null, true);
                    clsEPDesignTools.frmProperty.TopLevel = true;
                    clsEPDesignTools.frmProperty.Owner = this;
                    clsEPDesignTools.frmProperty.SuspendLayout();
                    clsEPDesignTools.showPropertyWindow();

                    // flg records whether a target was found from the active window. If the
                    // project explorer is active, its selected node is shown. If a page in design
                    // mode is active, that page is shown.
                    bool flg = false;
                    if (EPControl.clsAppGlobals.frmActive != null)
                    {
                        if (!EPControl.clsAppGlobals.frmActive.Disposing)
                        {
                            frmPrjExplorer prj = EPControl.clsAppGlobals.frmActive as frmPrjExplorer;
                            if (prj != null)
                            {
                                try
                                {
                                    prj.OnSelectNode();
                                    flg = true;
                                }
                                catch { }
                            }
                            else
                            {
                                page = EPControl.clsAppGlobals.frmActive as EPControl.EPForm;
                                if (page != null)
                                {
                                    try
                                    {
                                        if (clsEPDesigner.Designer.InDesignMode(page) == true)
                                        {
                                            clsEPDesignTools.setPropertyWindow(page, true);
                                            clsEPDesignTools.objPropertyOwner = page;
                                            flg = true;
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }

                    // Otherwise, the current page in the page ring is used if it is in design
                    // mode. In every other case the application object is shown.
                    if (!flg)
                    {
                        page = objPageRing.GetCurPage();
                        if (page != null)
                        {
                            if (clsEPDesigner.Designer.InDesignMode(page) == true)
                            {
                                flg = true;
                            }
                            else
                                page = null;
                            if (flg)
                            {
                                clsEPDesignTools.setPropertyWindow(page, true);
                                clsEPDesignTools.objPropertyOwner = page;
                            }
                            else
                            {
                                clsEPDesignTools.setPropertyWindow(objApp, true);
                            }
                        }
                        else
                        {
                            clsEPDesignTools.setPropertyWindow(objApp, true);
                            clsEPDesignTools.frmProperty.ForceRefresh();
                        }
                    }
                    // checkNewName is subscribed so property-list renames are checked before they
                    // are applied. A handler is added each time this setup runs.
                    clsEPDesignTools.frmProperty.lstProperty.OnBeforeNameChange += new EPControl.fnBeforeNamechange(checkNewName);
                    if (page != null)
                    {
                        // If some container on the page has selected child controls,
                        // OnSelectionChange is raised on it so the property window shows that
                        // selection instead of the page.
                        clsEPFormDesigner designer = clsEPDesigner.Designer.GetPageDesigner(page);
                        clsEPDesigner designer1 = designer.FindContainerWithChildSelection();
                        if (designer1 != null)
                            designer1.OnSelectionChange();
                    }
                    clsEPDesignTools.bDisableCallback = b;
                    clsEPDesignTools.frmProperty.ForceRefresh();
                    clsEPDesignTools.frmProperty.ResumeLayout(false);
                }
                // Each call, whether or not setup ran, shows the performer carried by a
                // MenuItemObject sender.
                EPControl.MenuItemObject mi = sender as EPControl.MenuItemObject;
                if (mi != null)
                {
                    EPControl.IPerformer p = mi.data as EPControl.IPerformer;
                    if (p != null)
                        clsEPDesignTools.showPerformer(p);
                }
                clsEPDesignTools.showPropertyWindow();
                clsEPDesignTools.frmProperty.BringToFront();
                clsEPDesignTools.frmProperty.TopMost = true;
                Application.DoEvents();
                // After DoEvents, the width grows by one pixel, which makes the window resize and
                // lay out its content again. Each call makes it one pixel wider.
                clsEPDesignTools.frmProperty.Width = clsEPDesignTools.frmProperty.Width + 1;
            }
            catch (Exception ex)
            {
                // Failures here are logged with the message and stack trace through logError
                // instead of being shown by NotifyException.
                string str = "\r\n***********************************\r\n";
                str = str + ex.Message + "\r\n" + ex.StackTrace;
                logError(str, this);
            }
        }
        #endregion
    }
}
