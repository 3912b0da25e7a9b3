/*
 * Holds the main form's menu and helper handlers for switching from design mode to run mode,
 * running the distribution and setup wizards, opening help, reference and tutorial windows,
 * finding performers in the designer, and building a performer context menu. Before the page ring
 * is cleared, saveDesignPages records the IDs of pages that are in design mode into the shared
 * anDesignPages field. The distribution handlers follow the same sequence: Save, saveDesignPages,
 * ClearPages, the wizard, then restoreDesignPages and restoreDesignTools. The help windows
 * objHelpWin, objRef and objTutorial are cached fields that are reused until they are disposed,
 * and a reused window keeps the page it already shows. Performer lookups search the current page
 * first, then every page in the ring, and otherwise fall back to the project explorer.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;

using WindowsUtility;


using EPControl;

namespace EP {
    partial class frmMain : Form {

        /// <summary>
        /// add given page's ID to design page array, to be used in saveDesignPages (below)
        /// </summary>
        /// <param name="ID"></param>
        private void addToDesignPageArray(int ID)
        {
            // cnt ends up as the index of the new last slot: 0 for a fresh array, otherwise the
            // old length.
            int cnt;
            if (anDesignPages == null)
            {
                cnt = 0;
                anDesignPages = new int[1];
            }
            else
            {
                // The array grows by exactly one element per call. For example, with [4, 7] and ID
                // 9, cnt is 2, a length-3 array receives 4 and 7, and slot 2 gets 9.
                cnt = anDesignPages.Length;
                int[] ent = new int[cnt + 1];
                for (int i = 0; i < cnt; i++)
                {
                    ent[i] = anDesignPages[i];
                }
                anDesignPages = ent;
            }
            anDesignPages[cnt] = ID;
        }

        /// <summary>
        /// Store all page IDs whose page are in design mode. 
        /// !GLOBAL variable! anDesignPages is being set here.
        /// </summary>
        public void saveDesignPages()
        {
            // Reset first, so a page that has left design mode is not carried over. If no page
            // qualifies, the field stays null rather than becoming an empty array.
            anDesignPages = null;
            //Get All pages that are in DesignMode
            lock(objPageRing) {
                // The ring is walked by index: getStartIndex gives the first index, getNextIndex
                // gives the next, and a negative index ends the walk. Holding the lock on
                // objPageRing keeps out any code that also locks that object during the walk.
                for (int i = objPageRing.getStartIndex(); i >= 0; i = objPageRing.getNextIndex(i))
                {
                    EPForm page = objPageRing.getPageByIndex(i);
                    // Null slots are skipped, and only pages the designer reports as in design
                    // mode are recorded.
                    if (page != null && clsEPDesigner.Designer.InDesignMode(page))
                    {
                        addToDesignPageArray(((Iepid)page).ID);
                    }
                }
            }
        }

        /// <summary>
        /// Switches the application into run mode. It runs an optional kiosk prompt, saves design
        /// state when leaving design mode, clears the page ring, sets RunMode, and, when a project
        /// is loaded, attaches page event handlers and turns off design mode.
        /// </summary>
        public void resumeRun() 
        { 
			// The debug callbacks are dropped unless map debugging is on or the map debugger is in
			// the RUN state.
			if (!bMapDebug && frmMap.DebugState != enumMapDebugState.RUN)
            {
                OnDebug = null;
                OnDebugTaskFinish = null;
            }
            bClosing = false;
            bExiting = false;

            // For kiosk applications, any answer other than Yes returns before the cursor, the
            // pages or RunMode are touched.
            if (objApp.AppType == enumAppTypes.Kiosk)
            {
                using (dlgKioskPrompt objKiosk = new dlgKioskPrompt())
                {
                    if (clsAppGlobals.ShowModule(objKiosk, this) != DialogResult.Yes)
                    {
                        return;
                    }
                }
            }
            else
            {
                clsAppGlobals.bKiosk = false;
            }
            Cursor = Cursors.WaitCursor;
            // This runs only when coming from design mode. The design pages are recorded before
            // ClearPages below empties the ring, because saveDesignPages reads the ring.
            if (!clsAppGlobals.RunMode)
            {
                if (!bClosing)
                {
                    saveDesignPages();
                }
                Save();
            }
            // Pages are cleared and RunMode is set even when no project is loaded.
            objPageRing.ClearPages();
            clsAppGlobals.RunMode = true;
            if (!bClosing && objPrj != null)
            {
                // The trace is opened before the page event handlers are loaded.
                objApp.OpenTrace();
                //Modify Page EventHandler
                objPrj.LoadPageEventHandlers(objApp);
                Invalidate();
                // set focus to the main form to capture the keyboard events
                Focus();
                ShowLangIndicator();
                SetDesignMode(false);
                EPForm page = objPageRing.GetCurPage();
                if (page != null)
                {
                    // Restores the current page's horizontal position from its stored nLeft value.
                    page.Left = page.nLeft;
                }
                Cursor = Cursors.Default;
                bLoading = false;
            }
        }

        /// <summary>
        /// Loads event codes for the given page (in run mode)
        /// </summary>
        /// <param name="page"></param>
        public void LoadPageEventhandler(EPForm page)
        {
            objPrj.LoadPageEventHandlers(page);
        }

        private void mnuRestart(Object sender, EventArgs e)
        {
            // Restart simply runs the same handler as the Run menu item.
            mnuRun(sender, e);

        }

        public void RefreshPage(EPForm page)
        {
            page.Refresh();
        }

        private void OnScheduleDeltaUpdate(Object sender, EventArgs e)
        {
            ShowConfig();
        }

        /// <summary>
        /// Opens the run monitor dialog when configuration is allowed. In design mode it is always
        /// allowed. In run mode the current user must pass CanDoConfig; otherwise a login prompt
        /// runs, and the user it returns is checked instead.
        /// </summary>
        public void ShowConfig()
        {
            bool bSetup = false;
            if (clsAppGlobals.RunMode)
            {
                if (objUser != null)
                {
                    if (objUser.CanDoConfig())
                    {
                        bSetup = true;
                    }
                }

                if (!bSetup)
                {
                    
                    // objUser is replaced by the login result, so a failed login leaves objUser
                    // null for later calls.
                    objUser = objPrj.login(objUIText.GetText(clsUIep.objMainMsg, 23), (Form)null);

                    if (objUser != null)
                    {
                        bSetup = objUser.CanDoConfig();
                    }
                }
            }
            else
            {
                bSetup = true;
            }
            if (bSetup)
            {
                //Config
                using (dlgRunMonitor objRun = new dlgRunMonitor())
                {
                    // An Abort result from the run monitor exits the whole application.
                    if (clsAppGlobals.ShowModule(objRun, this) == DialogResult.Abort)
                    {
                        ExitApp(null, null);
                        return;
                    }
                }
            }
            else
            {
                // Shown when configuration is not permitted for the user, including after a failed
                // login.
                clsAppGlobals.MsgBox(objUIText.GetText(objUIMenu, 61));
            }
        }

        private void OnDeltaDistribution(Object sender, EventArgs e)
        {
            // Saves, records the design pages and clears the ring before the wizard, matching
            // OnDistribution.
            Save();
            saveDesignPages();
            objPageRing.ClearPages();
            DialogResult ret = DialogResult.Retry;
            // The three wizard dialogs are created once, reused across every retry, and disposed
            // by the using blocks.
            using (dlgDistDelta dlg1 = new dlgDistDelta())
            {
                using (dlgDistDeltas dlg2 = new dlgDistDeltas())
                {
                    using (dlgDistSend dlg3 = new dlgDistSend())
                    {
                        // How the loops resolve: a non-OK from dlg1 ends everything. A Retry from
                        // dlg2 leaves ret as Retry, so dlg1 is shown again, while any other non-OK
                        // from dlg2 ends the wizard. A Retry from dlg3 shows dlg2 again, and any
                        // other dlg3 result ends both loops.
                        while (ret == DialogResult.Retry)
                        {
                            ret = clsAppGlobals.ShowModule(dlg1, this);
                            if (ret != DialogResult.OK)
                            {
                                break;
                            }
                            // ret is reset after dlg1 returns OK, so the inner loop runs at least
                            // once.
                            ret = DialogResult.Retry;
                            while (ret == DialogResult.Retry)
                            {
                                // dlg2 is reloaded on every pass from dlg1's result and database,
                                // so changes made in dlg1 on a retry carry through.
                                dlg2.LoadData(dlg1.objRet, dlg1.objDB);
                                ret = clsAppGlobals.ShowModule(dlg2, this);
                                if (ret != DialogResult.OK)
                                {
                                    break;
                                }
                                dlg3.LoadData(dlg1.objRet, dlg2.sFile, dlg1.sMethod);
                                ret = clsAppGlobals.ShowModule(dlg3, this);
                            }
                        }
                        // The database opened through dlg1 is closed once the wizard ends,
                        // whichever dialog ended it.
                        dlg1.objDB.Close();
                    }
                }
            }
            restoreDesignPages();
            restoreDesignTools();
        }

        /// <summary>
        /// Shows the design window again with this form as its owner, then refreshes the language
        /// indicator.
        /// </summary>
        private void restoreDesignTools()
        {
            objDesignMain.Show();
            objDesignMain.Owner = this;
            ShowLangIndicator();
        }

        private void OnDistribution(Object sender, EventArgs e)
        {
            Save();
            saveDesignPages();
            objPageRing.ClearPages();
            clsDistribution objDist = new clsDistribution();
            // Runs the full distribution using this form, between the same save, clear and restore
            // steps as the delta wizard.
            objDist.MakeFullDistribution(this);
            restoreDesignPages();
            restoreDesignTools();
        }

        /// <summary>
        /// MENU "Setup Wizard"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSetupWizard(Object sender, EventArgs e)
        {
            // The project is saved before the setup wizard runs.
            Save();
            SetupWizard objSetup = new SetupWizard();
            objSetup.CreateSetup(this);
        }
        
        /// <summary>
        /// Shows the grid configuration and refreshes all pages if it was changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetGrid(Object sender, EventArgs e)
        {
            frmGridConfig objGrid = new frmGridConfig();
            // Pages are refreshed only when Start reports a change. The refresh goes through the
            // static objMainForm's ring, not through this instance.
            if (objGrid.Start(this))
            {
                frmMain.objMainForm.objPageRing.ActOnAllPages(RefreshPage);
            }
        }

        /// <summary>
        /// MENU "Help Contents"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpContents(Object sender, EventArgs e)
        {
            // setLoc stays true only when a new window is created, and only then is the start page
            // loaded.
            bool setLoc = true;

            //Find lang. code
            string sLang = objUIText.GetLangCode();

            //Build file source
            string base_file_name = Path.GetDirectoryName(Application.ExecutablePath);
            // The menu page name embeds the language code, for example Menu plus the code plus
            // .htm in the executable's folder.
            string start_html_path = WinUtil.MakePath(base_file_name) + "Menu" + sLang + ".htm";

            //Verify HTML file exists
            if (!File.Exists(start_html_path))
            {
                // The English file is used without checking that it exists.
                start_html_path = WinUtil.MakePath(base_file_name) + "MenuEng.htm";	//If not there, always use the English tutorial menu file.
            }

            // A new window is created when none exists or the previous one was disposed. A live
            // window is reused and keeps its current page.
            if (objHelpWin == null)
            {
                objHelpWin = new frmTutorial();
            }

            else if (objHelpWin.IsDisposed)
            {
                objHelpWin = new frmTutorial();
            }
            else
            {
                setLoc = false;
            }
            objHelpWin.WindowState = System.Windows.Forms.FormWindowState.Normal;
            objHelpWin.Owner = this;
            objHelpWin.Text = "Help";
			// BringToFront is called only when ShowNonModule returns true.
			if (clsAppGlobals.ShowNonModule(objHelpWin))
			{
				objHelpWin.BringToFront();
			}
            // Setting Width one pixel larger and then back forces the form to handle two size
            // changes while ending at its original width.
            int nWidth = objHelpWin.Width;
            objHelpWin.Width = nWidth + 1;
            objHelpWin.Width = nWidth;
            if (setLoc)
            {
                objHelpWin.LoadData(start_html_path);
            }

        } //HelpContents

        /// <summary>
        /// method for showing references
        /// </summary>
        private void showReference(System.String sFile)
        {
            // With a null or empty sFile the default page name PerformerRef is used. The path is
            // built as ref, then the language code, then the name with .html, under the
            // executable's folder.
            bool setLoc = true;
            
            //Build file source
            string base_file_name = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string sLang = objUIText.GetLangCode();
                
            // check for the file name passed in and use else defaulted into the Perf. Reference
            string name = "";
            if (sFile != null)
            {
                name = sFile;
            }
            if (name.Length == 0)
                name = "PerformerRef";

            string perfRef_path = Path.Combine(base_file_name, "ref", sLang, name + ".html");

            //Verify the Perf. Ref file exists, if not put it in.
            if (!File.Exists(perfRef_path))
            {
                // When the page is missing, the install dialog is offered for PerformerRef.cab and
                // disposed after it closes.
                dlgInstTutorial objInstall = new dlgInstTutorial();
                objInstall.SetFilename("PerformerRef.cab");
                clsAppGlobals.ShowModule(objInstall, this);
                objInstall.Dispose();
                // double check to make sure it went there now.
                perfRef_path = Path.Combine(base_file_name, "ref", sLang, name + ".html");
                if (!File.Exists(perfRef_path))
                {
                    // If the page is still missing, the English folder is tried. If it is not
                    // there either, no window is opened.
                    perfRef_path = Path.Combine(base_file_name, "ref", "eng", name + ".html");	//If not there, always use the English tutorial menu file.
                    if (!File.Exists(perfRef_path))
                    {
                        return;
                    }
                }
            }

            // A disposed cached window is discarded so that a new one is created. A live window is
            // reused and keeps its current page unless a specific file was requested.
            if (objRef != null)
            {
                if (objRef.IsDisposed)
                {
                    objRef = null;
                }
                else
                {
                    setLoc = false;
                }
            }
            if (objRef == null)
            {
                objRef = new frmTutorial();
            }
            objRef.WindowState = System.Windows.Forms.FormWindowState.Normal;
            objRef.Owner = this;
            if (clsAppGlobals.ShowNonModule(objRef))
            {
                objRef.BringToFront();
            }
            int nWidth = objRef.Width;
            objRef.Width = nWidth + 1;
            objRef.Width = nWidth;
            // A reused window reloads only when sFile is given. The Reference menu passes null, so
            // it leaves an existing window's page alone.
            if (setLoc || sFile!=null)
            {
                objRef.LoadData(perfRef_path);
            }
            objRef.Owner = this;
        } // showReference

        /// <summary>
        /// put toolbox listbox cursor to point the given performer
        /// </summary>
        /// <param name="sName">performer name</param>
        public void LocatePerformerInToolbox(string sName)
        {
            // The name Application is not a toolbox entry, so the first node of the project
            // explorer is selected instead.
            if (sName == "Application")
            {
                ShowPrjExplorer(this, null);
                prjExplorer.SelectFirstNode();
                return;
            }
            // If the toolbox cannot select the name, it is added as a child of the application in
            // the project explorer. If objToolBox is null, nothing happens.
            OpenToolBox();
            if (objToolBox != null)
            {
                if (!objToolBox.SelectPerformer(sName))
                {
                    ShowPrjExplorer(this, null);
                    prjExplorer.AddChildToApp(sName);
                }
            }
        }

        /// <summary>
        /// open tutorial file with the given file name. Does nothing if the given name does not exist neither in the current folder nor in the eng folder
        /// </summary>
        /// <param name="sParm"></param>
        public void LocateTutorial(string sParm)
        {
	        
		    //Get parameters out of "sParm" array.
            int nSharp = sParm.IndexOf('#');

            //Build file source
            string base_file_name = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string sLang = objUIText.GetLangCode();
                
            string start_html_path = Path.Combine(base_file_name, "tutorial", sLang, sParm);
            // With no '#' (IndexOf gives -1) or a leading '#', no existence check is made and the
            // language path is used as is.
            if (nSharp > 0)
            {
                string start2_html_path = Path.Combine(base_file_name, "tutorial", sLang, sParm.Substring(0, nSharp));
                if (!File.Exists(start2_html_path))
                {
                    start2_html_path = Path.Combine(base_file_name, "tutorial", "eng", sParm.Substring(0, nSharp));	//If not there, always use the English tutorial menu file.
                    if (File.Exists(start2_html_path))
                    {
                        start_html_path = Path.Combine(base_file_name, "tutorial", "eng", sParm);
                    }
                }
            }

            // Tutorial opens or reuses the tutorial window, possibly running the install dialog.
            // If it returns before creating a window, objTutorial may be null, and then nothing is
            // loaded.
            Tutorial(null, null);

            if (objTutorial != null)
            {
                objTutorial.LoadData(start_html_path);
            }
        }

        /// <summary>
        /// look for a performer specified by sName and locates it on design environment if found
        /// </summary>
        /// <param name="sName">performer name. if its "Application", selects model and expand the tree.</param>
        public void LocatePerformerInstance(string sName)
        {
            // The name is upper-cased once here because the search helpers compare it with
            // upper-cased StaticTypeName values.
            if (sName == "Application")
            {
                ShowPrjExplorer(this, null);
                prjExplorer.SelectFirstNode();
                return;
            }
            string sInput = sName.ToUpper();

            EPForm page = objPageRing.GetCurPage();
            // The current page is searched first, including its non-UI performers. The ring walk
            // then searches UI controls only, and this also covers the current page again.
            if (!SelectPerformerByTypeName(page, sInput, true))
            {
                bool bFound = false;
                for (int i = objPageRing.getStartIndex(); i >= 0; i = objPageRing.getNextIndex(i))
                {
                    page = objPageRing.getPageByIndex(i);
                    bFound = SelectPerformerByTypeName(page, sInput, false);
                    if (bFound)
                    {
                        break;
                    }
                }
                if (!bFound)
                {
                    ShowPrjExplorer(this, null);
                    // The project explorer receives the upper-cased name, not the name as given.
                    prjExplorer.FinsChildInApp(sInput);
                }
            }
        }

        /// <summary>
        /// select a performer specified by sName within a collection of controls in the page
        /// </summary>
        /// <param name="page">page owning collect</param>
        /// <param name="collect">control collection</param>
        /// <param name="sName">performer name (actual type)</param>
        /// <returns>true if found successfully and selected on the environment; otherwise, false</returns>
        private static bool SelectPerformerByTypeName(EPForm page, Control.ControlCollection collect, string sName)
        {
            // Depth-first search: a control matches only if it is both an IPerformer and an Iepid
            // with the same upper-cased type name. Otherwise its child controls are searched
            // before moving to the next sibling.
            bool bFound = false;
            if (collect != null)
            {
                for (int i = 0; i < collect.Count; i++)
                {
                    IPerformer p = collect[i] as IPerformer;
					Iepid pID = collect[i] as Iepid;
                    if (p != null && pID!=null && pID.StaticTypeName.ToUpper() == sName)
                    {
                        // The match counts as found even if the page has no designer, in which
                        // case nothing is selected.
                        clsEPFormDesigner d = clsEPDesigner.Designer.GetPageDesigner(page);
                        if (d != null)
                        {
                            d.setControlSelection(p);
                        }
                        bFound = true;
                        break;
                    }
                    else
                    {
                        bFound = SelectPerformerByTypeName(page, collect[i].Controls, sName);
                        if (bFound)
                        {
                            break;
                        }
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// wrapping method of SelectPerformerByTypeName
        /// </summary>
        /// <param name="page">page</param>
        /// <param name="sName">performer name</param>
        /// <param name="bIsCurrent">whether given page is the current page displayed on the screen</param>
        /// <returns>true if found successfully and selected on the environment; otherwise, false</returns>
        private static bool SelectPerformerByTypeName(EPForm page, string sName, bool bIsCurrent)
        {
            // Only pages with a designer are searched. The UI control tree is tried first, and
            // then, for the current page only, the non-UI Children array.
            bool bFound = false;
            if (page != null)
            {
                clsEPFormDesigner d = clsEPDesigner.Designer.GetPageDesigner(page);
                if (d != null)
                {
                    bFound = SelectPerformerByTypeName(page, page.Controls, sName);
                    if (!bFound)
                    {
                        if (bIsCurrent)
                        {
                            IPerformer[] arIP = page.Children;
                            if (arIP != null)
                            {
                                for (int i = 0; i < arIP.Length; i++)
                                {
                                    if (arIP[i].StaticTypeName.ToUpper() == sName)
                                    {
                                        // The non-UI component window is shown before the
                                        // selection is set in it.
                                        d.ShowNonUI();
                                        d.frmNonUIComponents.SetSelection(arIP[i]);
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// MENU "Help Reference" * method to show references
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Reference(Object sender, EventArgs e)
        {
            showReference(null);
        } // Reference

        /// <summary>
        /// MENU "Help Install Tutorial"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InstallTutorial(Object sender, EventArgs e)
        {
            // The modal install dialog is disposed explicitly once it closes.
            dlgInstTutorial objInstall = new dlgInstTutorial();
            clsAppGlobals.ShowModule(objInstall, this);
            objInstall.Dispose();
        }

        /// <summary>
        /// MENU "Help Tutorial" *a method to show the Tutorials with interactive exercise to understand the concepts of EP.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tutorial(Object sender, EventArgs e)
        {
            // Opens the tutorial start page named after the language code. If it is missing, it
            // offers installation, rechecks, falls back to English, and returns without a window
            // if even that is absent.
            bool setLoc = true;

            //Build file source
            string base_file_name = Path.GetDirectoryName(Application.ExecutablePath);
            string sLang = objUIText.GetLangCode();
            string start_html_path = Path.Combine(base_file_name, "tutorial", sLang,
                "tutorial_" + sLang + ".htm");

            //Verify HTML file exists
            if (!File.Exists(start_html_path))
            {
                dlgInstTutorial objInstall = new dlgInstTutorial();
                clsAppGlobals.ShowModule(objInstall, this);
                objInstall.Dispose();
                // double check to make sure it went there now.
                start_html_path = Path.Combine(base_file_name, "tutorial", sLang,
                    "tutorial_" + sLang + ".htm");
                if (!File.Exists(start_html_path))
                {
                    start_html_path = Path.Combine(base_file_name, "tutorial", "eng", "tutorial_eng.htm");	//If not there, always use the English tutorial menu file.
                    if (!File.Exists(start_html_path))
                    {
                        return;
                    }
                }
            }

            // A disposed window is discarded and recreated. A live window is reused without
            // reloading, so it stays on its current page.
            if (objTutorial != null)
            {
                if (objTutorial.IsDisposed)
                {
                    objTutorial = null;
                }
                else
                {
                    setLoc = false;
                }
            }
            if (objTutorial == null)
            {
                objTutorial = new frmTutorial();
            }
            objTutorial.WindowState = System.Windows.Forms.FormWindowState.Normal;
            objTutorial.Owner = this;
            if (clsAppGlobals.ShowNonModule(objTutorial))
            {
                objTutorial.BringToFront();
            }
            int nWidth = objTutorial.Width;
            objTutorial.Width = nWidth + 1;
            objTutorial.Width = nWidth;
            if (setLoc)
            {
                objTutorial.LoadData(start_html_path);
            }
            objTutorial.Owner = this;
        }  //Tutorial

        /// <summary>
        /// MENU "Help About"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void About(Object sender, EventArgs e)
        {
            // The About dialog shows VersionLic and is disposed after closing.
            dlgAbout objAbout = new dlgAbout();
            objAbout.SetData(VersionLic);
            clsAppGlobals.ShowModule(objAbout, this);
            objAbout.Dispose();
        }
        /// <summary>
        /// Click handler for the item added by createPerformerMenu. It reads the performer and
        /// owner form from callerData, edits the performer's object in a modal FormDesigner, and on
        /// OK installs the returned object.
        /// </summary>
        private void editPerformer(object sender, EventArgs e) {
            MenuItemObject mi = sender as MenuItemObject;
            if (mi != null) {
                callerData caller = mi.data as callerData;
                if (caller != null) {
                    Performer.Performer p = caller.p as Performer.Performer;
                    if (p != null) {
                        Object o = p.GetObject();
                        if (o != null) {
                            Loader1.FormDesigner fd = new Loader1.FormDesigner();
                            fd.LoadObject(o);
                            if (clsAppGlobals.ShowModule(fd, caller.form) == DialogResult.OK) {
                                Object o2 = fd.objRet;
                                Control c = o as Control;
                                if (c != null) {
                                   // If the old object is a Control with a parent, it is swapped
                                   // for the new one. Controls.Add appends, so the new control
                                   // goes to the end of the parent's collection rather than the
                                   // old one's position.
                                   Control c2 = c.Parent;
                                   if (c2 != null) {
                                        c2.Controls.Remove(c);
                                        c2.Controls.Add((Control)o2);
                                   }
                                }
                                // The performer is pointed at the new object whether or not a
                                // control swap took place.
                                p.SetObject(o2);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates a menu when none is passed and adds the edit item only for Performer.Performer
        /// instances. The menu is returned, unchanged for other performers, and callerData carries
        /// the performer and owner form to editPerformer.
        /// </summary>
        public ContextMenu createPerformerMenu(ContextMenu menu, IPerformer p, Form frmOwner) {
            Performer.Performer peso = p as Performer.Performer;
            if(menu == null)
                menu = new ContextMenu();
            if (peso != null) {
                MenuItemObject mi = new MenuItemObject(objUIText.GetText(objUIMenu, 68));
                mi.data = new callerData(p, frmOwner);
                mi.Click += new EventHandler(editPerformer);
                menu.MenuItems.Add(mi);
            }
            return menu;
        }
    }
}
