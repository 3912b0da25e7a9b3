/*
 * Supports form design mode with drag payloads, user permission checks, a registry of page
 * designers and static coordination of the property window. clsUser answers permission questions
 * by testing bit masks at global, project and page level, and clsEditRights lets a user group run
 * through the same checks. DesignerManager keeps one static array of clsEPFormDesigner, one entry
 * per EPForm in design mode, which grows on EnterDesignMode and shrinks on QuitDesignMode.
 * clsEPDesignTools holds a single static property form plus a performer collection, feeds the
 * current page designer's selection into that form, and hides and restores tool windows when the
 * application is minimized or restored. A multiple selection is built by calling
 * beginSetAPcollect, then addToAPcollect for each performer, then finishSetAPcollect.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using EPControl;

namespace EP
{
	/// <summary>
	///  the major problem here is that we want to confine operations 
	///  to only EP controls on EPForm.
	/// </summary>
    public class clsDragData
    {
        public clsDragData()
        {
        }
    }

    /// <summary>
    /// Drag payload for an account: AccID plus the group it belongs to; clsDragUserGroupData
    /// derives from it and adds no members.
    /// </summary>
    public class clsDragUserData : clsDragData
    {
        public int AccID = 0;
        public clsUserGroup objGroup = null;
        public clsDragUserData()
        {
        }
    }
    
    public class clsDragUserGroupData : clsDragUserData
    {
        public clsDragUserGroupData()
        {
        }
    }
    /// <summary>
    /// Drag payload for project content; the action and task subclasses add an id and name to the
    /// project id and group.
    /// </summary>
    public class clsDragActData : clsDragData
    {
        public int PrjID = 0;
        public clsActGroup objGroup = null;
        public clsDragActData()
        {
        }
    }
    public class clsDragDataAction : clsDragActData
    {
        public int ActionID = 0;
        public string ActionName = "";
        public clsDragDataAction()
        {
        }
    }
    public class clsDragDataTask : clsDragActData
    {
        public int TaskID = 0;
        public string TaskName = "";
        public clsDragDataTask()
        {
        }
    }
    /// <summary>
    /// Rights are held in three mask words (AccRights, AccRights2, AccRights3); on AccRights, bit 1
    /// is tested as admin, bit 2 as designer and bit 4 as viewer.
    /// </summary>
    public class clsUser
    {
        public stPermissions permissions;
        public int AccID = 0;
        public int GroupID = 0;
        public string AccName = "";
        public clsPrjPermissions[] prjPermissions = null;
        public clsUser()
        {
        }
        static public string PermissionString(int nPermission)
        {
            string s = "";
            // Lower bits are tested first, so combined values report the strongest role: 3 gives
            // "Admin", 6 gives "Designer". Every value from 1 to 7 has one of the three bits set,
            // so s is never left empty.
            if (nPermission <= 0 || nPermission > 7)
                s = "None";
            else if ((nPermission & 1) != 0)
                s = "Admin";
            else if ((nPermission & 2) != 0)
                s = "Designer";
            else if ((nPermission & 4) != 0)
                s = "Viewer";
            return s;
        }
        public bool isAppAdmin()
        {
            // Only the global mask is read; admin rights held on a project do not count here.
            if ((permissions.AccRights & 1) != 0)
                return true;
            return false;
        }
        public bool CanDoConfig()
        {
            // The three tests together are the same as (AccRights & 7) != 0; project entries are
            // not consulted.
            if ((permissions.AccRights & 1) != 0)
                return true;
            if ((permissions.AccRights & 2) != 0)
                return true;
            if ((permissions.AccRights & 4) != 0)
                return true;
            return false;
        }
        public int FindUserPrj()
        {
            // Falls back to project 1 when prjPermissions is null or no entry has the admin or
            // designer bit (mask 3).
            int rz = 1;//assume base
            if (prjPermissions != null)
            {
                for (int i = 0; i < prjPermissions.Length; i++)
                {
                    // The first matching entry in array order wins, and its prjID is returned.
                    if ((prjPermissions[i].permissions.AccRights & 3) != 0)
                    {
                        rz = prjPermissions[i].prjID;
                        break;
                    }
                }
            }
            return rz;
        }
        public bool isPrjAdmin(int PrjID)
        {
            // PageID 0 skips page entries, so only the global and project masks decide.
            return hasPermissions(PrjID, 0, enumPermission.Admin);
        }
        public bool isPrjDesiner(int PrjID)
        {
            // The Designer role maps to mask 3, so a project admin also passes this check.
            return hasPermissions(PrjID, 0, enumPermission.Designer);
        }
        // returns -1 if not admin
        // returns 0 if global admin
        // returns the project index if project admin rights exist
        public int isAdmin()
        {
            // The loop returns the position i inside prjPermissions, not a prjID, so callers must
            // index the array with it.
            int rz = -1;
            if ((permissions.AccRights & 1) != 0)
                rz = 0;
            else if (prjPermissions != null)
            {
                for (int i = 0; i < prjPermissions.Length; i++)
                {
                    if ((prjPermissions[i].permissions.AccRights & 1) != 0)
                    {
                        rz = i;
                        break;
                    }
                }
            }
            return rz;
        }
        public int isDesigner()
        {
            int rz = -1;
            // Mask 3 accepts admin or designer, so any admin also counts as a designer.
            if ((permissions.AccRights & 3) != 0)
                rz = 0;
            else if (prjPermissions != null)
            {
                for (int i = 0; i < prjPermissions.Length; i++)
                {
                    if ((prjPermissions[i].permissions.AccRights & 3) != 0)
                    {
                        rz = i;
                        break;
                    }
                }
            }
            return rz;
        }
        public bool hasPermissions(int prjID, int PageID, enumPermission permissionsToCheck)
        {
            bool bYes = false;
            // Roles map to cumulative masks: Admin 1, Designer 3, Viewer 7. Any other enum value
            // leaves n2C at 0, and the method returns false without checking anything.
            int n2C = 0;

            if (permissionsToCheck == enumPermission.Admin) 
                n2C = 1;
            else if (permissionsToCheck == enumPermission.Designer) 
                n2C = 3;
            else if (permissionsToCheck == enumPermission.Viewer) 
                n2C = 7;

            if (n2C > 0)
                bYes = hasPermissions(0, prjID, PageID, n2C);
            return bYes;
        }
        public bool hasPermissions(byte bType, int prjID, int PageID, int permissionsToCheck)
        {
            // bType selects the mask word: 0 is AccRights, 1 is AccRights2, 2 is AccRights3. Any
            // other value tests nothing at the global level and falls through to the project
            // entries.
            bool bYes = false;
            //! 1st: global.admin gets all permission
            //  2nd: see if we have permissions at global level
            //  3rd: deal with project level permissions
            if ((permissions.AccRights & 1) != 0)
                bYes = true;
            else
            {
                switch (bType)
                {
                    case (byte)0:
                        bYes = ((permissions.AccRights & permissionsToCheck) != 0);
                        break;
                    case (byte)1:
                        bYes = ((permissions.AccRights2 & permissionsToCheck) != 0);
                        break;
                    case (byte)2:
                        bYes = ((permissions.AccRights3 & permissionsToCheck) != 0);
                        break;
                }
                // Project entries are walked in array order until one grants. Example: the global
                // mask is 0 and the only entry is project 5 with AccRights 4 and page 9 with
                // AccRights 2. A Designer check (mask 3) for project 5, page 9 fails at the global
                // and project levels, then page 9 gives 2 & 3 != 0, which is true.
                if (bYes == false && prjPermissions != null)
                {
                    for (int i = 0; i < prjPermissions.Length; i++)
                    {
                        // 3.) admin at project level trumps all other checks
                        if ((prjPermissions[i].permissions.AccRights & 1) != 0)
                        {
                            // The project admin bit in AccRights grants access whatever bType is.
                            // It applies to the same project, or to any project that
                            // objPrj.IsChild reports as a child, which needs
                            // frmMain.objMainForm.objPrj to be set.
                            if (prjPermissions[i].prjID == prjID)
                                bYes = true;
                            else // is this the child of a project that is admin?
                                // scan all those which are in prjPermission[i] list, see if we have a Match
                                bYes = EP.frmMain.objMainForm.objPrj.IsChild(prjPermissions[i].prjID, prjID);
                        }
                        // 4.) project level right superceeds page level
                        if (bYes == false)
                        {
                            // The project mask for the chosen word grants on an exact project
                            // match or on a child project, the same way the admin bit does.
                            switch (bType)
                            {
                                case (byte)0:
                                    if ((prjPermissions[i].permissions.AccRights & permissionsToCheck) != 0)
                                    {
                                        if (prjPermissions[i].prjID == prjID)
                                        {
                                            bYes = true;
                                        }
                                        else
                                        {	// is this the child of a project that is admin? yes if we have a match
                                            // scan all those which are in prjPermission[i] list, see if we have a Match
                                            bYes = EP.frmMain.objMainForm.objPrj.IsChild(prjPermissions[i].prjID, prjID);
                                        }
                                     }

                                    break;
                                case (byte)1:
                                    if ((prjPermissions[i].permissions.AccRights2 & permissionsToCheck) != 0)
                                    {
                                        if (prjPermissions[i].prjID == prjID)
                                        {
                                            bYes = true;
                                        }
                                        else
                                        {	// is this the child of a project that is admin? yes if we have a match
                                            // scan all those which are in prjPermission[i] list, see if we have a Match
                                            bYes = EP.frmMain.objMainForm.objPrj.IsChild(prjPermissions[i].prjID, prjID);
                                        }
                                    }
                                    break;
                                case (byte)2:
                                    if ((prjPermissions[i].permissions.AccRights3 & permissionsToCheck) != 0)
                                    {
                                        if (prjPermissions[i].prjID == prjID)
                                        {
                                            bYes = true;
                                        }
                                        else
                                        {	// is this the child of a project that is admin? yes if we have a match
                                            // scan all those which are in prjPermission[i] list, see if we have a Match
                                            bYes = EP.frmMain.objMainForm.objPrj.IsChild(prjPermissions[i].prjID, prjID);
                                        }

                                    }
                                    break;
                            }
                            // Page entries are read only while still denied, with PageID > 0, and
                            // only for the exact project; children do not inherit page rights.
                            if (bYes == false && PageID > 0)
                            {
                                if (prjPermissions[i].prjID == prjID)
                                {	// try page first, then project permissions
                                    if (prjPermissions[i].pagePermissions != null)
                                    {
                                        for (int j = 0; j < prjPermissions[i].pagePermissions.Length; j++)
                                        {
                                            // A matching page ends the whole call with that page's
                                            // result, even when the result is false, so later
                                            // project entries are never tried.
                                            if (prjPermissions[i].pagePermissions[j].PageID == PageID)
                                            {
                                                // The page entry's own masks decide for that page.
                                                switch (bType)
                                                {
                                                    case (byte)0:
                                                        bYes = ((prjPermissions[i].pagePermissions[j].permissions.AccRights & permissionsToCheck) != 0);
                                                        break;
                                                    case (byte)1:
                                                        bYes = ((prjPermissions[i].pagePermissions[j].permissions.AccRights2 & permissionsToCheck) != 0);
                                                        break;
                                                    case (byte)2:
                                                        bYes = ((prjPermissions[i].pagePermissions[j].permissions.AccRights3 & permissionsToCheck) != 0);
                                                        break;
                                                }
                                                return bYes;	// the page entry decides
                                            }
                                        }
                                        // If the project has a page list but none of its entries
                                        // matches PageID, the project loop stops here and the
                                        // result stays false.
                                        break;	// break out of i (project) loop
                                    }
                                }
                            }
                        }
                        // Stops at the first entry that grants.
                        if (bYes == true)
                            break;	// break out of i (project) loop
                    }
                }
            }
            return bYes;
        }
    }
    /// <summary>
    /// Presents a user group as a clsUser so the same permission checks and editors work on the
    /// group. prjPermissions refers to the group's own array, so changes made through either object
    /// are seen by both.
    /// </summary>
    public class clsEditRights : clsUser
    {
        clsUserGroup objGroup = null;
        public clsEditRights(clsUserGroup v)
        {
            objGroup = v;
            AccID = v.GroupID;
            AccName = v.GroupName;

            permissions = v.permissions;
            prjPermissions = v.prjPermissions;
        }
    }

    /// <summary>
    /// The registry array is static, so every DesignerManager instance and the static lookup share
    /// the same set of page designers.
    /// </summary>
    public class DesignerManager
    {
        public DesignerManager()
        {
        }
        public static int PageCount
        {
            get
            {
                // A null array means no page is in design mode.
                return pageDesigners == null ? 0 : pageDesigners.Length;
            }
        }

        public bool InDesignMode(EPForm page)
        {
            return (this.GetPageDesigner(page) != null);
        }
        public clsEPFormDesigner EnterDesignMode(EPForm page, NotifyFramework onMove, clsFormGrid objGrid)
        {
            // Calling this again for a page already in design mode reuses its designer and only
            // rebinds the grid, the page and the move handler.
            clsEPFormDesigner pd = GetPageDesigner(page);
            if (pd == null)
            {
                int n = PageCount;

                //Grow array
                clsEPFormDesigner[] temp = new clsEPFormDesigner[n + 1];
                // The array grows by exactly one slot; existing designers are copied in order and
                // the new one goes last.
                for (int i = 0; i < n; i++)
                    temp[i] = pageDesigners[i];
                pageDesigners = temp;

                //Add a new designer.
                pageDesigners[n] = new clsEPFormDesigner();
                pd = pageDesigners[n];
            }

            // The grid is assigned before SetDesigner is called for the page.
            pd.objFormGrid = objGrid;
            pd.SetDesigner(page);
            pd.onFormMove = onMove;
            return pd;
        }
        public void QuitDesignMode(EPForm page)
        {
            clsEPFormDesigner pd = GetPageDesigner(page);
            if (pd != null)
            {
                int n = PageCount;
                // removeDesigner runs before the array shrinks, while pd is still registered.
                pd.removeDesigner();

                //Shrink Array
                if (n <= 1)
                {
                    // Removing the last designer resets the array to null, so PageCount goes back
                    // to 0.
                    pageDesigners = null;
                }
                else if (n > 1)
                {
                    clsEPFormDesigner[] temp = new clsEPFormDesigner[n - 1];
                    int j = 0, k = 0;
                    // Entries are compared by reference, so only pd is dropped. For example,
                    // removing B from [A,B,C] gives [A,C].
                    for (; j < n; ++j)
                        if (pageDesigners[j] != pd)
                            temp[k++] = pageDesigners[j];
                    pageDesigners = temp;
                }

                // Repaints the page once the designer is gone.
                page.Refresh();
            }
        }

        // This is used to hook up a OnPageMove handle in the PerformerDesigner for the
        // the specified page.
        public void hookPageMove(EPForm page, NotifyFramework a)
        {
            clsEPFormDesigner pd = GetPageDesigner(page);
            if (pd != null)
                pd.onFormMove = a;
        }

        /// <summary>
        /// Matches by reference on the designer's performer and returns the first hit, or null when
        /// the page is not in design mode.
        /// </summary>
        public clsEPFormDesigner GetPageDesigner(EPForm page)
        {
            int n = PageCount;
            for (int i = 0; i < n; ++i)
                if (pageDesigners[i].performer == page)
                    return pageDesigners[i];
            return null;
        }
        public static clsEPFormDesigner GetPageDesigner(int pageTemplateID)
        {
            int n = PageCount;
            for (int i = 0; i < n; ++i)
            {
                // Performers that are not EPForm are skipped; the first designer whose form has
                // the given PageTemplateID is returned.
                EPForm p = pageDesigners[i].performer as EPForm;
                if (p != null && p.PageTemplateID == pageTemplateID)
                    return pageDesigners[i];
            }
            return null;
        }
        public int GetNewPerformerID(EPForm page)
        {
            clsEPFormDesigner pd = this.GetPageDesigner(page);
            if (pd != null)
                return pd.UseMaxID();

            // A page with no designer gets the fixed value 10.
            return 10;	// min performer ID
        }
        protected static clsEPFormDesigner[] pageDesigners = null;
    }

    /// <summary>
    /// Carries the performer whose selection changed; the Performer property can be reassigned
    /// after construction.
    /// </summary>
    public class SelectChangeEventArgs : EventArgs
    {
        private IPerformer p = null;
        public SelectChangeEventArgs(IPerformer p0)
        {
            p = p0;
        }
        public IPerformer Performer
        {
            get { return p; }
            set { p = value; }
        }
    }

    /// <summary>
    /// Carries the control type picked in the tool selection.
    /// </summary>
    public class ToolSelectChangeEventArgs : EventArgs
    {
        private clsControlType p = null;
        public ToolSelectChangeEventArgs(clsControlType p0)
        {
            p = p0;
        }
        public clsControlType ControlType
        {
            get { return p; }
            set { p = value; }
        }
    }

    /// <summary>
    /// All members are static, so one property window and one selection collection serve every
    /// page; a disposed property form is set to null wherever it is found.
    /// </summary>
    public class clsEPDesignTools
    {
		#region APP_MINIMIZE_
		//if app is minimizing, onAppMinimize is true and the 
		// event is fired back to all registered parties. This allows
		// the document manager, for instance, to hide any open document
		// windows that are still open in design mode.
		// if app is restored up, onAppMinimize is false and the subscribers
		// get that the app is restored up.
		public static event EventHandler OnNotifyAppMinimize = null;

		/// <summary>
		/// Drops the multiple-selection collection without removing it from the property form.
		/// </summary>
		public static void removeCollection()
		{
			objAPcollect = null;
		}
		public static void RestoreWindowsStates( DesignWindowsStates stt)
		{
			// The property window is shown again, and for TopMostVisible also set topmost; a
			// disposed form is set to null instead.
			if( stt.Property == enumWinState.Visible)
			{
				if( frmProperty != null)
				{
					if( frmProperty.IsDisposed == true)
						frmProperty = null;
					else
						clsAppGlobals.ShowNonModule( frmProperty);
				}
			}
			else if( stt.Property == enumWinState.TopMostVisible)
			{
				if ( frmProperty != null)
				{
					if( frmProperty.IsDisposed == true)
						frmProperty = null;
					else
					{
						clsAppGlobals.ShowNonModule( frmProperty);
						frmProperty.TopMost = true;
					}
				}
			}

			// Each saved topmost window that is neither null nor disposed is shown and made
			// topmost again.
			if( stt.TopMosts != null)
			{
				for( int i=0; i<stt.TopMosts.Length; i++)
				{
					if ( stt.TopMosts[i] != null && stt.TopMosts[i].IsDisposed == false)
					{
						stt.TopMosts[i].Show();
						stt.TopMosts[i].TopMost = true;
					}
				}
			}
		}
		public static void SetOnAppMinimize( EventHandler eh)
		{
			// Handlers are added, never replaced, so subscribing twice means two calls per event.
			OnNotifyAppMinimize += eh;
		}
		public static void OnAppMinimize()
		{
			if( OnNotifyAppMinimize != null)
			{
				// The sender is the boxed value true (false on restore) and the event args are
				// null, so subscribers read the sender to tell minimize from restore.
				OnNotifyAppMinimize.Invoke( true, null);
			}

			// The toolbox and property window visibility are recorded before hiding, so
			// OnAppRestore reopens only the windows that were showing.
			if( clsAppGlobals.ToolboxOnShow != null)
				bToolBoxOnSHow = clsAppGlobals.ToolboxOnShow.Invoke( null);
			bPropertyOnShow = PropertyOnShow;

			if( frmProperty != null)
			{
				if( frmProperty.IsDisposed == true)
				{
					frmProperty = null;
					// A disposed form is set to null and not hidden.
					return;
				}
				frmProperty.Hide();
			}
		}
		public static void OnAppRestore()
		{
			// Windows are restored first, and subscribers are told about the restore afterwards.
			if( bToolBoxOnSHow == true)
			{
				frmMain.RestoreToolbox();
			}
			if( bPropertyOnShow == true && frmProperty != null)
			{
				if( frmProperty.IsDisposed == true)
					frmProperty = null;
				else
					clsAppGlobals.ShowNonModule( frmProperty);
			}

			if( OnNotifyAppMinimize != null)
			{
				OnNotifyAppMinimize.Invoke( false, null);
			}

		}
		#endregion APP_MINIMIZE_

		public static void	requestRefreshSelection()
		{	// To pick up the control property changes like (DepartmentID)
			//	which is reset by code behind once performer is actually loaded.
			if( PropertyOnShow == true)
			{
				frmProperty.requestSelectionRefresh();
			}
		}

		/// <summary>
		/// Copied into frmProperty.bDisablePerformerChange while a selection is pushed into the
		/// form; the form's previous value is put back afterwards.
		/// </summary>
		public static bool bDisableCallback = false;
		public static FRMproperty frmProperty = null;	// callback defines where to put the value
		public static object objPropertyOwner = null;	// it is generic object for callback owner

		public static void setPropertyWindow( IPerformer[] performers, bool bForecCreate)
		{
			// A new form is created only when none is showing and bForecCreate is true; an
			// existing hidden form is still refilled.
			if( PropertyOnShow == false)
			{
				if( bForecCreate == true)
					frmProperty = new FRMproperty();
			}

			if( frmProperty != null)
			{
				// The form is cleared before the performers are added one by one; performers must
				// not be null.
				objAPcollect = null;
				frmProperty.resetAll();
				for( int i=0; i<performers.Length; i++)
				{
					frmProperty.addPerformer( performers[i]);
				}
			}
		}
		public static bool IsPerformerIn(IPerformer p)
		{
			if( PropertyOnShow == true)
			{
				return frmProperty.IsPerformerIn(p);
			}
			return false;
		}

		/// <summary>
		/// frmProperty must exist before this is called, because it is read without a check.
		/// </summary>
		public static void setMultipleSelection(EPForm frm)
		{
			if ( frm == null)
				return;

			clsEPFormDesigner d = clsEPDesigner.Designer.GetPageDesigner(frm);
			if( d == null)
				return;

			bool bf = frmProperty.bDisablePerformerChange;
			frmProperty.bDisablePerformerChange = bDisableCallback;

			if( d.hasSelection())
			{
				// The first selected control becomes SelectedCurrent and every other selected one
				// is cleared; all of them go into the collection, which finishSetAPcollect then
				// hands to the form as one performer.
				if( d.multipleSelection())
				{
					bool bFirst = true;
					beginSetAPcollect(null);
					for( int i=0; i<d.ctrlDesigners.Length; i++)
					{
						if( d.ctrlDesigners[i].Selected == true)
						{
							if( bFirst == true)
							{
								bFirst = false;
								d.ctrlDesigners[i].SelectedCurrent = true;	// register p activated,etc. false later
							}
							else
								d.ctrlDesigners[i].SelectedCurrent = false;
							addToAPcollect( d.ctrlDesigners[i].performer);

						}
					}
					finishSetAPcollect();
				}
				else
				{	// single selection
					// A single selection shows the first selected control's performer directly.
					for( int i=0; i<d.ctrlDesigners.Length; i++)
					{
						if( d.ctrlDesigners[i].Selected == true)
						{
							frmProperty.showPerformer( d.ctrlDesigners[i].performer);
							break;
						}
					}
				}
			}
			else
			{	// no controls
				// With nothing selected, the chosen non-UI child is shown when its id is above 0;
				// otherwise showPerformer(0) is called.
				if( frm.Children == null)
				{
					frmProperty.showPerformer( 0);
				}
				else
				{
					// show the current one
					if( d.nSelectedNonUIChildID > 0)
					{
						frmProperty.showPerformer( frm.GetNonUIChild(d.nSelectedNonUIChildID));
					}
					else
						frmProperty.showPerformer( 0);
				}
			}

			frmProperty.bDisablePerformerChange = bf;
		}


		public static void setPropertyWindow( EPForm frm, bool bForecCreate)
		{
			if( PropertyOnShow == false)
			{
				if( bForecCreate == true)
					frmProperty = new FRMproperty();
			}

			// The rebuild is skipped when the form already holds frm, so repeated calls for the
			// same page keep the current list.
			if (
				frmProperty != null && 
				frmProperty.IsPerformerIn(frm) == false
				)
			{
				objAPcollect = null;
				frmProperty.resetAll();
				if( frm != null)
				{
					frmProperty.addPerformers( frm);
					setMultipleSelection(frm);
					
					// now we hook the property change on the fly:
					clsEPFormDesigner d = clsEPDesigner.Designer.GetPageDesigner(frm);
					if( d != null)
						d.HookupNonUINameChange( frmProperty.lstProperty);
				}
			}



		}

		/// <summary>
		/// Replaces the property list with one performer while callbacks are suppressed according
		/// to bDisableCallback.
		/// </summary>
		public static void setPropertyWindow( IPerformer p, bool bForecCreate)
		{
			if( PropertyOnShow == false)
			{
				if( bForecCreate == true)
					frmProperty = new FRMproperty();
			}

			if( frmProperty != null)
			{
				bool bf = frmProperty.bDisablePerformerChange;
				frmProperty.bDisablePerformerChange = bDisableCallback;
				objAPcollect = null;
				frmProperty.resetAll();
				frmProperty.addPerformer( p);
				frmProperty.bDisablePerformerChange = bf;
			}
		}
		public static void setCallback( EPSelectChangeEvent eh, EventHandler eh2)
		{
			// The owner callbacks are set only on a visible form.
			if( PropertyOnShow == true)
			{
				frmProperty.setOwner( eh, eh2);
			}
		}
		public static void addPerformer( IPerformer p)
		{
			if( PropertyOnShow == true)
			{
				frmProperty.addPerformer( p);
			}
		}
		public static void removeMultiSelection()
		{	// regular selection does not implicate collect 
			// because its being appended as a single performer
			// but the need to update properties with the collect
			// may appear unexpected while raising property form.
			if( objAPcollect != null)	// then we are doing multiple selection
			{
				// The collection is removed from the form and then dropped, so the next
				// beginSetAPcollect starts a new one.
				if( frmProperty != null)
					frmProperty.removePerformer( objAPcollect);
				objAPcollect = null;
			}
		}
		public static void removePerformerFromPropertyList( IPerformer p)
		{
			if( frmProperty != null)
			{
				frmProperty.removePerformer( p);
			}
		}
		public static bool showPerformer( IPerformer p)
		{
			if( PropertyOnShow == true)
			{
				// Any multiple selection is cleared first, so the single performer replaces it.
				removeMultiSelection();
				return frmProperty.showPerformer( p);
			}
			return false;
		}
		public static void showPropertyWindow()
		{
			if( frmProperty != null)
			{
				if( frmProperty.IsDisposed == true)
					frmProperty = null;
				else
					clsAppGlobals.ShowNonModule( frmProperty);
			}
		}
		public static void closePropertyWindow()
		{
			if( frmProperty == null)
				return;

			// A disposed form is only set to null; a live one is cleared, closed and then set to
			// null.
			if( frmProperty.IsDisposed == true)
			{
				frmProperty = null;
				return;
			}

			objAPcollect = null;
			frmProperty.resetAll();
			frmProperty.	Close();
			frmProperty	= null;
		}
		public static bool PropertyOnShow
		{
			get
			{
				// Reading this property also sets a disposed form to null. Callers use a true
				// result as permission to call frmProperty directly.
				if( frmProperty == null)
					return false;

				if( frmProperty.IsDisposed == true)
				{
					frmProperty = null;
					return false;
				}

				return( frmProperty.Visible);
			}
		}

		public static void RedrawEvents()
		{
			if( PropertyOnShow == true)
			{
				frmProperty.RedrawEvents();
			}
		}

		public static void RefreshEvents()
		{
			if( PropertyOnShow == true)
			{
				frmProperty.RefreshEvents();
			}
		}

		public static void PropWinNotOnTop()
		{
			// Does nothing in run mode; otherwise it drops TopMost on the property window and the
			// toolbox when each is showing.
			if( clsAppGlobals.RunMode == true)
				return;
			if( PropertyOnShow == true)
			{
				frmProperty.TopMost = false;
			}
			if( frmMain.ToolboxOnShow == true)
			{
				frmMain.objToolBox.TopMost = false;
			}
		}
		public static void SetControlDesigner( Control parent, Control ctrl)
		{
			// Finds the EPForm hosting the parent and its page designer.
			EPForm frm = parent.FindForm() as EPForm;
			if( frm == null )
				frm = parent.FindForm() as EPForm;
			if( frm != null)
			{
				clsEPFormDesigner d = clsEPDesigner.Designer.GetPageDesigner(frm);
				IPerformer p = ctrl as IPerformer;
				if( p != null)
				{
					// The new control is attached only when both the control and its parent are
					// performers; the parent's designer is looked up by its Iepid ID.
					IPerformer pp = parent as IPerformer;
					if( pp != null)
					{
						clsEPDesigner ep = d.FindDesigner(((Iepid)pp).ID);
						if( ep != null)
							ep.AddSubControl(ctrl);
					}
				}

			}
		}

		public static EventHandler onShowToolBox = null;

		/// <summary>
		/// Set only while a multiple selection is being built or shown; it is cleared whenever the
		/// property form is reset.
		/// </summary>
		private static clsPerformerCollect objAPcollect = null;
		/// <summary>
		/// Visibility snapshots taken by OnAppMinimize and read by OnAppRestore.
		/// </summary>
		private static bool bToolBoxOnSHow = false;
		private static bool bPropertyOnShow = false;

		public static void beginSetAPcollect( IPerformer p)
		{
			// An existing collection is reused after it is cleared; p, when not null, becomes its
			// first entry.
			if( objAPcollect == null)
				objAPcollect = new clsPerformerCollect();

			objAPcollect.clear();
			if( p != null)
				objAPcollect.addPerformer( p);
		}
		public static void addToAPcollect( IPerformer p)
		{			
			// beginSetAPcollect must run first, or objAPcollect is still null.
			objAPcollect.addPerformer( p);
		}
		public static void finishSetAPcollect()
		{
			// Unlike the setPropertyWindow overloads, this creates the property form whenever it
			// is missing.
			if( frmProperty == null)
				frmProperty = new FRMproperty();
			
			if( frmProperty != null)
			{
				frmProperty.addPerformer(objAPcollect);
				frmProperty.showPerformer(objAPcollect);
			}
		}
	}
}
