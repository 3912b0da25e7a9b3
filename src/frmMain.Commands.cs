/*
 * Connects content pages to the main window and carries out the menu commands of an editor that
 * has a design mode and a run mode, chosen by clsAppGlobals.RunMode. setupPage wires each page's
 * close and activate callbacks back to RemovePage and OnActivatePage and registers the page in
 * objPageRing; page open and close events are passed on to objMap and to each pageMaps entry. When
 * the last visible page goes away in run mode, the exit is not done at once: byTmFunc is set to 7
 * and timer1 is started. CloseApp tears down the project state, and ReStart followed by FirstShow
 * builds it again; mnuNew and ExitApp run these steps in that order.
 */
namespace EP
{
    using System;
	using System.ComponentModel;
    using System.Drawing;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;

	using WindowsUtility;
    using EPControl;
    using Performer;

	internal partial class frmMain : System.Windows.Forms.Form
	{
        #region untility function
        /// <summary>
        /// Runs as the page's OnEPFormClose callback, set in setupPage. It sends OnPageClosed to
        /// objMap and to each non-null pageMaps entry, saves the page if it reports Changed, and in
        /// design mode closes the property window when that window belongs to this page. It returns
        /// true only when objPageRing actually removed the page, and false for a caller that is not
        /// an EPForm.
        /// </summary>
        public bool RemovePage(object caller)
        {
            EPForm Page = caller as EPForm;

            if (Page != null)
            {
                if (objMap != null) objMap.OnPageClosed(Page);
                if (pageMaps != null)
                {
                    for (int i = 0; i < pageMaps.Length; ++i)
                        if (pageMaps[i] != null) pageMaps[i].OnPageClosed(Page);
                }

                if (((IProperties)Page).Changed == true)
                {
                    objPrj.SavePage(Page);
                }

                if (EPControl.clsAppGlobals.RunMode == false)
                {
                    if (clsEPDesignTools.objPropertyOwner == Page)
                    {
                        clsEPDesignTools.closePropertyWindow();
                    }
                }

                // The exit is handed to timer1 with byTmFunc 7 after 500 ms instead of closing
                // here, because this code is still running inside the page's own close callback.
                if (objPageRing.RemovePage(Page) != false)
                {
                    if (EPControl.clsAppGlobals.RunMode == true)
                    {
                        if (objApp.AllowHidden == true)
                        {
                            // With AllowHidden, a hidden page still counts as alive, so the exit
                            // starts only once the ring reports a negative start index, not when
                            // every page is merely hidden.
                            if (objPageRing.getStartIndex() < 0)
                            {
                                byTmFunc = 7;   //application end
                                bExiting = true;
                                timer1.Interval = 500;
                                timer1.Enabled = true;
                            }
                        }

                        else if (objPageRing.AllHidden() != false)
                        {
                            byTmFunc = 7; //application end
                            bExiting = true;
                            timer1.Interval = 500;
                            timer1.Enabled = true;
                        }
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true to allow a hide only when AllowHidden is set. Otherwise it refuses the hide
        /// and, if every page is already hidden, schedules the byTmFunc 7 exit after 1000 ms.
        /// Unlike RemovePage, it does not set bExiting here.
        /// </summary>
        private bool onHidePage(object sender)
        {
            if (bClosing == false)
            {
                if (objApp.AllowHidden == true)
                {
                    return true;    // return true to indicate that the page is allowed to be hidden
                }

                else if (objPageRing.AllHidden() != false)
                {
                    byTmFunc = 7;   //application end
                    timer1.Interval = 1000;
                    timer1.Enabled = true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs as the page's OnEPFormActivate callback. In design mode, for a live page the user
        /// has permission for, it enters design mode only when GetPageDesigner finds no designer,
        /// so activating a page again does not attach a second designer. It then points the
        /// property window at the page if that window is shown. The return value comes straight
        /// from objPageRing.SetCurPage.
        /// </summary>
        public bool OnActivatePage(object caller)
        {
            bool bViewed = false;
            EPForm Page = caller as EPForm;

            if (Page != null)
            {
                //if the framwork with property browser enabled, set the property browser window correctly
                if (Page.IsDisposed == false && clsAppGlobals.RunMode == false && HasPagePermission(Page) != false)
                {
                    clsEPFormDesigner Designer = clsEPDesigner.Designer.GetPageDesigner(Page);
                    if (Designer == null)
                    {
                        clsEPDesigner.Designer.EnterDesignMode(Page, new NotifyFramework(this.OnPageMove), objConfig.objFormGrid);
                    }

                    if (clsEPDesignTools.PropertyOnShow == true)
                    {
                        clsEPDesignTools.setPropertyWindow(Page, true);
                        clsEPDesignTools.showPropertyWindow();
                        clsEPDesignTools.objPropertyOwner = Page;
                    }
                }

                bViewed = objPageRing.SetCurPage(Page, false);
            }

            return bViewed;
        }

        /// <summary>
        /// Forwards a page's load-completed event to OnPageOpened; senders that are not EPForm are
        /// ignored.
        /// </summary>
        public void OnPageLoadCompleted(object sender, EventArgs e)
        {
            EPForm Page = sender as EPForm;

            if (Page != null)
            {
                OnPageOpened(Page);
            }
        }

        /// <summary>
        /// Sends the opened notification to the same listeners, in the same order, that RemovePage
        /// uses for closing.
        /// </summary>
        public void OnPageOpened(EPForm frm)
        {
            if (objMap != null) objMap.OnPageOpened(frm);

            if (pageMaps != null)
            {
                for (int i = 0; i < pageMaps.Length; ++i)
                {
                    if (pageMaps[i] != null) pageMaps[i].OnPageOpened(frm);
                }
            }
        }

        /// <summary>
        /// The page is always made a top-level form. The main form becomes its owner only while the
        /// main form is visible, because WinForms hides and minimizes owned forms together with
        /// their owner. A negative PageIndex appends the page to the ring; any other value puts the
        /// page in that slot, which lets ReplacePage(int) keep the page's position. Designer
        /// attachment waits until bAppLoaded is set. Exceptions are reported through
        /// NotifyException and are not thrown again.
        /// </summary>
        public void setupPage(EPForm frm, int PageIndex)
        {
			try
			{
				if (Visible)
				{
					frm.Parent = null;
					frm.TopLevel = true;
					frm.Owner = this;
				}

				else
				{
					frm.Parent = null;
					frm.TopLevel = true;
					frm.Owner = null;
				}

				frm.OnEPFormClose = new NotifyFramework(this.RemovePage);
				frm.OnEPFormActivate = new NotifyFramework(this.OnActivatePage);
				if (PageIndex < 0) objPageRing.AddPage(frm);
				else objPageRing.setPageByIndex(PageIndex, frm);

				if (bAppLoaded != false && clsAppGlobals.RunMode == false && HasPagePermission(frm) != false)
				{
					clsEPDesigner.Designer.EnterDesignMode(frm, new NotifyFramework(this.OnPageMove), objConfig.objFormGrid);

					if (clsEPDesignTools.PropertyOnShow == true)
					{
						clsEPDesignTools.setPropertyWindow(frm, true);
						clsEPDesignTools.showPropertyWindow();
						clsEPDesignTools.objPropertyOwner = frm;
					}
				}
			}

			catch (System.Exception exp)
			{
				EPControl.clsAppGlobals.NotifyException(this, exp);
			}
		}


		private void addPageToPageRing(EPForm page, IPerformer item)
		{
			objPageRing.AddPage(page);
		}

		/// <summary>
		/// Character 27 is ESC, so pressing ESC while the main form has focus closes it.
		/// </summary>
		private void frmMain_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == 27)
			{
				Close();
			}
		}

		/// <summary>
		/// Closes the splash form if it is still open. bClosing is set before Close so that a
		/// second call does not close it again.
		/// </summary>
		protected override void OnClosed(System.EventArgs e)
		{
			if (objSplash != null && objSplash.IsDisposed == false)
			{
				if (objSplash.bClosing == false)
				{
					objSplash.bClosing = true;
					objSplash.Close();
					objSplash = null;
				}
			}
		}
		#endregion

		#region overrides
		/// <summary>
		/// Minimizing saves the main form through objMainForm.Save, hides the design window, the
		/// toolbox and the language indicator, and tells each page through onPageHide. A disposed
		/// indicator is dropped instead of hidden. Any other resize, including a normal
		/// drag-resize, takes the restore branch and shows them all again.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (WindowState == FormWindowState.Minimized)
			{
				try
				{
					objMainForm.Save();

					clsEPDesignTools.OnAppMinimize();

					if (objDesignMain != null && objDesignMain.IsDisposed == false)
					{
						objDesignMain.Hide();
					}

					if (objToolBox != null && objToolBox.IsDisposed == false)
					{
						objToolBox.Hide();
					}

					objPageRing.ActOnAllPages(new fnPageWork(onPageHide));

					if (langIndicator != null)
					{
						if (langIndicator.IsDisposed == true)
						{
							langIndicator = null;
						}

						else langIndicator.Hide();
					}
				}

				catch (System.Exception exp)
				{
					EPControl.clsAppGlobals.NotifyException(this, exp);
				}
			}
				
			else
			{
				clsEPDesignTools.OnAppRestore();

				if (objDesignMain != null && objDesignMain.IsDisposed == false)
				{
					objDesignMain.Show();
				}

				if (objToolBox != null && objToolBox.IsDisposed == false)
				{
					objToolBox.Show();
					// TopMost is set again after Show so the toolbox stays above the pages.
					objToolBox.TopMost = true;
				}

				objPageRing.ActOnAllPages(new fnPageWork(onPageShow));
				ShowLangIndicator();
			}
		}

		private void onPageHide(EPForm page)
		{
			page.FireOnPageWindowStateChange(false);
		}

		private void onPageShow(EPForm page)
		{
			page.FireOnPageWindowStateChange(true);
		}

		/// <summary>
		/// While the design window is auto-hidden in design mode, this draws a marker on its docked
		/// edge: a 3 px red line at the edge, then 1 px white, yellow and blue lines at 3, 4 and 5
		/// px in. This marks the strip where OnMouseMove brings the window back.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (bDesignMainHidden == true && clsAppGlobals.RunMode == false)
			{
				if (objDesignMain != null && objDesignMain.IsDisposed == false)
				{
					Pen dockPen = new Pen(Color.Red, 3);
					switch (objDesignMain.DockType)
					{
						case frmDesignMain.enumDockType.Left:
							e.Graphics.DrawLine(dockPen, 0, 0, 0, Height);
							dockPen = new Pen(Color.White, 1);
							e.Graphics.DrawLine(dockPen, 3, 0, 3, Height);
							dockPen = new Pen(Color.Yellow, 1);
							e.Graphics.DrawLine(dockPen, 4, 0, 4, Height);
							dockPen = new Pen(Color.Blue, 1);
							e.Graphics.DrawLine(dockPen, 5, 0, 5, Height);
							break;

						case frmDesignMain.enumDockType.Top:
							e.Graphics.DrawLine(dockPen, 0, 0, Width, 0);
							dockPen = new Pen(Color.White, 1);
							e.Graphics.DrawLine(dockPen, 0, 3, Width, 3);
							dockPen = new Pen(Color.Yellow, 1);
							e.Graphics.DrawLine(dockPen, 0, 4, Width, 4);
							dockPen = new Pen(Color.Blue, 1);
							e.Graphics.DrawLine(dockPen, 0, 5, Width, 5);
							break;

						case frmDesignMain.enumDockType.Right:
							e.Graphics.DrawLine(dockPen, Width, 0, Width, Height);
							dockPen = new Pen(Color.White, 1);
							e.Graphics.DrawLine(dockPen, Width - 3, 0, Width - 3, Height);
							dockPen = new Pen(Color.Yellow, 1);
							e.Graphics.DrawLine(dockPen, Width - 4, 0, Width - 4, Height);
							dockPen = new Pen(Color.Blue, 1);
							e.Graphics.DrawLine(dockPen, Width - 5, 0, Width - 5, Height);
							break;

						case frmDesignMain.enumDockType.Bottom:
							e.Graphics.DrawLine(dockPen, 0, Height, Width, Height);
							dockPen = new Pen(Color.White, 1);
							e.Graphics.DrawLine(dockPen, 0, Height - 3, Width, Height - 3);
							dockPen = new Pen(Color.Yellow, 1);
							e.Graphics.DrawLine(dockPen, 0, Height - 4, Width, Height - 4);
							dockPen = new Pen(Color.Blue, 1);
							e.Graphics.DrawLine(dockPen, 0, Height - 5, Width, Height - 5);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Moving the mouse within 3 px of the docked edge, in client coordinates, clears
		/// bDesignMainHidden and shows the design window. For example, with Right docking and
		/// ClientSize.Width 800, any X of 797 or more triggers it.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (bDesignMainHidden == true && clsAppGlobals.RunMode == false)
			{
				switch (objDesignMain.DockType)
				{
					case frmDesignMain.enumDockType.Left:
						if (e.X <= 3)
						{
							bDesignMainHidden = false;
							if (objDesignMain != null) objDesignMain.Show();
						}
						break;

					case frmDesignMain.enumDockType.Top:
						if (e.Y <= 3)
						{
							bDesignMainHidden = false;
							if (objDesignMain != null) objDesignMain.Show();
						}
						break;

					case frmDesignMain.enumDockType.Right:
						if (e.X >= (ClientSize.Width - 3))
						{
							bDesignMainHidden = false;
							if (objDesignMain != null) objDesignMain.Show();
						}
						break;

					case frmDesignMain.enumDockType.Bottom:
						if (e.Y >= (ClientSize.Height - 3))
						{
							bDesignMainHidden = false;
							if (objDesignMain != null) objDesignMain.Show();
						}
						break;
				}
			}
		}

		private void hideDesignWindow()
		{
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
		}

		#endregion

		#region command menu functions
		/// <summary>
		/// Adds a page record to the current project through objPrj.CreatePage, opens it, and flags
		/// the new form bDirty. Nothing happens if the record or the form could not be created.
		/// </summary>
		public void CreatNewPage(System.Object sender, System.EventArgs e)
		{
			clsPageHeader obj = objPrj.CreatePage(objPrj.objPrj.nPrjID);

			if (obj != null)
			{
				EPForm frm = OpenShowPage(obj.pageID);
				if (frm != null) frm.bDirty = true;
			}
		}

		/// <summary>
		/// When bRegOK is already set, only the unregister dialog runs and the method returns.
		/// Otherwise the create-license dialog runs when bRegReady is false. The install step below
		/// is a separate check, so it runs whenever bRegReady is true at that point, even right
		/// after the create step. Errors in either dialog are logged with a separator line and the
		/// stack trace.
		/// </summary>
		public void RegApp(System.Object sender, System.EventArgs e)
		{
			if (bRegOK == true)
			{
				dlgUnReg obj = new dlgUnReg();
				clsAppGlobals.ShowModule(obj, this);
				obj.Dispose();
				return;
			}

			else if (bRegReady == false)
			{
				try
				{
					dlgCreateLic obj = new dlgCreateLic();
					obj.Start(this);
				}

				catch (System.Exception exp)
				{
					string s;
					s = "\r\n***********************************\r\n";
					s += exp.Message + "\r\n" + exp.StackTrace;
					logError(s, this);
				}
			}

			if (bRegReady == true)		//else if is not added
			{
				try
				{
					dlgInstLic obj = new dlgInstLic();
					obj.Start(this);
				}

				catch (System.Exception exp)
				{
					string s;
					s = "\r\n***********************************\r\n";
					s += exp.Message + "\r\n" + exp.StackTrace;
					logError(s, this);
				}
			}

            // If registration now succeeded, the user is told, and property 37 of objApp is made
            // writable.
            if (bRegOK == true)
            {
                clsAppGlobals.MsgBox(this, objUIText.GetText(clsUIep.objMainMsg, 14));
                ((IProperties)objApp)[37].bReadOnly = false;
            }
		}

		/// <summary>
		/// Exits the application. Tear-down order: confirm (unless sender is null), set bExiting,
		/// close dialogs, call the app's OnClosing, close the trace, ask the screen-recording
		/// window to close, stop every timer, then Close. Stopping the timers first keeps timer
		/// ticks from running during the close.
		/// </summary>
		public void ExitApp(System.Object sender, System.EventArgs e)
		{
			if (sender != null)		//the sender is null when being closed from the system menu or an alt-F4 keypress
			{
				if (clsAppGlobals.MsgBox(this, objUIText.GetText(ep.objMsg, 1),
					objUIText.GetText(ep.objMsg, 0), MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) == DialogResult.No)
				{
					return;
				}
			}

			bExiting = true;
			EPControl.clsAppGlobals.CloseAllDialog();
			if (objApp != null)
			{
                ((IPerformer)objApp).OnClosing();
                objApp.CloseTrace();
			}

            // close screen recoding
            clsScreenUpload Obj = new clsScreenUpload();
			int handle = Obj.hWnd;
            if (handle != 0)
            {
                // PostMessage returns without waiting, so the recording window closes on its own
                // thread of work.
                WinUtil.PostMessage((IntPtr)handle, WindowsUtility.WinUtil.WM_CLOSE, 0, 0);
                Obj.hWnd = 0;
            }

			if (!IsDisposed)
			{
                timer1.Enabled = false;

                tmAds.Enabled = false;
				tmKiosk.Enabled = false;
                tmDeltaReceiver.Enabled = false;
                tmApplyDelta.Enabled = false;

				// These flags are set before Close() so the closing path sees an unconditional,
				// silent close. The bClosing guard makes FireStartEnd(false) run only once.
				bUnconditionalClose = true;

				if (objApp != null && bClosing == false)
				{
					bClosing = true;
					objApp.FireStartEnd(false);
				}

				bShowMsgBox = false;
				Close();
			}

		}

		#endregion

		#region misc menu functions

		/// <summary>
		/// Only logs the delta when a page with that ID is already open; the delta is not applied
		/// anywhere here. It returns true whether or not the page is open, and false only when the
		/// lookup throws.
		/// </summary>
		public bool OnPageDelta(string pageID, string pageDelta)
		{
			try
			{
				EPForm frm = objPageRing.FindPageByID(pageID);
				if (frm != null)
				{	//already open, do not have to use this delta
					Debug.Write("receive delta about an already opened page: pageID" + pageID + 
						": pageTitle: " +frm.cntPage.sPageTitle + ":\r\n" + pageDelta);
				}
			}

			catch	(Exception exp)
			{
				clsAppGlobals.NotifyException(this, exp);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Swaps an open page for another form with the same ID; Undo and Redo use it. The old
		/// form's callbacks are cleared first, so closing it later does not run RemovePage, which
		/// would save it and touch the ring. The new form is appended, placed from its stored
		/// nLeft/nTop/nWidth/nHeight and, if shown, deserialized again. The ring holds both forms
		/// until the old one is removed and closed at the end.
		/// </summary>
		private void ReplacePage(EPControl.EPForm frm)
		{
			if(frm != null)
			{
				EPForm FoundPage = objPageRing.FindPageByID(((Iepid)frm).ID);
				if(FoundPage != null)
				{
					FoundPage.OnEPFormActivate = null;
					FoundPage.OnEPFormClose = null;
				}
				objPrj.LoadPageEventHandlers(frm);
				setupPage(frm, -1);

				frm.Left = frm.nLeft;
				frm.Top = frm.nTop;
				frm.ClientSize = new System.Drawing.Size(frm.nWidth, frm.nHeight);
				if (clsAppGlobals.ShowNonModule(frm) != false)
				{
					frm.BringToFront();
					frm.ResetDeserialize2();
					frm.OnDeserialize2();
				}

				if(FoundPage != null) objPageRing.RemovePage(FoundPage);
				if(FoundPage != null) FoundPage.Close();
			}
		}

		/// <summary>
		/// Reloads a page from the project by ID and puts it into the old page's ring index through
		/// setupPage. Because of that, the old form is only closed here and not removed from the
		/// ring separately. Its callbacks are cleared first for the same reason as in the overload
		/// above.
		/// </summary>
		private void ReplacePage(int PageID)
		{
			int nInx = objPageRing.FindPageIndexByID(PageID);
			EPForm FoundPage = objPageRing.FindPageByID(PageID);
			if(FoundPage != null)
			{
				FoundPage.OnEPFormActivate = null;
				FoundPage.OnEPFormClose = null;
			}
			EPForm frm = objPrj.readPageObj(PageID);
			objPrj.LoadPageEventHandlers(frm);
			setupPage(frm, nInx);
			frm.Left = frm.nLeft;
			frm.Top = frm.nTop;
			frm.ClientSize = new System.Drawing.Size(frm.nWidth, frm.nHeight);
			if (clsAppGlobals.ShowNonModule(frm) != false)
			{
				frm.BringToFront();
			}
			if(FoundPage != null) FoundPage.Close();
		}

		/// <summary>
		/// A null result from the undo ring means there is nothing to undo, and nothing changes.
		/// </summary>
		public void Undo(System.Object sender, System.EventArgs e)
		{
			EPForm frm = objUndoRing.getUndo();
			if(frm != null) this.ReplacePage(frm);
		}
		public void Redo(System.Object sender, System.EventArgs e)
		{
			EPForm frm = objUndoRing.getRedo();
			if(frm != null) this.ReplacePage(frm);
		}
		/// <summary>
		/// The project explorer is created once, with the project file added to its title, and
		/// reused after that. When the sender is a clsIDMenuItem, the explorer selects the project
		/// with that item's ID; nAttributes 2 also selects the page templates.
		/// </summary>
		public void ShowPrjExplorer(object sender, System.EventArgs e)
		{
			if(prjExplorer == null)
			{
				Cursor.Current = Cursors.WaitCursor;
				prjExplorer = new frmPrjExplorer();
				prjExplorer.Parent = null;
				prjExplorer.TopLevel = true;
				prjExplorer.Owner = this;
					
				prjExplorer.Text += " - " + sPrjFile;
				Cursor.Current = Cursors.Default;
				clsAppGlobals.ShowNonModule(prjExplorer);
			}

			else
			{
				clsAppGlobals.ShowNonModule(prjExplorer);
			}
						
			prjExplorer.BringToFront();
			clsAppGlobals.frmActive = prjExplorer;

			clsIDMenuItem FoundPage = sender as clsIDMenuItem;
			if (FoundPage != null)
			{
				prjExplorer.LocateProject(FoundPage.ID);
				if (FoundPage.nAttributes == 2) prjExplorer.LocatePageTemplates();
				prjExplorer.ExpandCurrent();
			}
		}
		/// <summary>
		/// A disposed library form is dropped and created again. A new form is centered on the
		/// primary screen after it is shown; for example, a 1920 px wide screen and a 600 px wide
		/// form give Left = 660.
		/// </summary>
		public void ShowLib(object sender, EventArgs e)
		{
			if(this.objLib != null)
			{
				if(this.objLib.IsDisposed == true)
				{
					this.objLib = null;
				}
			}

			if(this.objLib == null)
			{
				Cursor.Current = Cursors.WaitCursor;
				this.objLib = new frmLib();
				this.objLib.Parent = null;
				this.objLib.TopLevel = true;
				this.objLib.Owner = this;
				Cursor.Current = Cursors.Default;

				clsAppGlobals.ShowNonModule(this.objLib);

				this.objLib.Left = (Screen.PrimaryScreen.Bounds.Width - this.objLib.Width)/2;
				this.objLib.Top = (Screen.PrimaryScreen.Bounds.Height - this.objLib.Height)/2;
			}
			
			else
			{
				clsAppGlobals.ShowNonModule(this.objLib);
			}

			this.objLib.BringToFront();
			clsAppGlobals.frmActive = this.objLib;
		}

        #region Login

        /// <summary>
        /// Any exception from the dialog is logged in the same format RegApp uses, not shown to the
        /// user.
        /// </summary>
        public void ChangePassword(System.Object sender, System.EventArgs e)
		{
			frmChangePass obj = new frmChangePass();
			try
			{
				obj.Start(this);
			}

			catch (System.Exception exp)
			{
				string s;
				s = "\r\n***********************************\r\n";
				s += exp.Message + "\r\n" + exp.StackTrace;
				logError(s, this);
			}

		}

		/// <summary>
		/// Toggles the login state. Logging on prompts through objPrj.login and, on success,
		/// refreshes which properties are read-only. Logging off builds the message before objUser
		/// is cleared, since it needs AccName, closes the user list, and shows the message and
		/// refreshes the read-only state only when not closing and a project is loaded.
		/// </summary>
		public void LogOnOff(object sender, System.EventArgs e)
		{
			if (objUser == null)
			{
                objUser = objPrj.login(objUIText.GetText(clsUIep.objMainMsg, 21), (Form)null);

				if (objUser != null)
				{
					RetPropertyReadOnlyBySecurity();
				}
			}

			else
			{
				String LogoutMsg;
				LogoutMsg = "User ";
				LogoutMsg += objUser.AccName;
				LogoutMsg += " logged off";
				objUser = null;

				if (objUserList != null)
				{
					objUserList.Close();
					objUserList = null;
				}
				
				if (bClosing == false && this.objPrj != null)
				{

                    EPControl.clsAppGlobals.MsgBox(null, LogoutMsg, objUIText.GetText(clsUIep.objMainMsg, 15));
					RetPropertyReadOnlyBySecurity();
				}
			}
		}
		#endregion

		/// <summary>
		/// DefaultObject is loaded before the dialog is filled and loaded again after the modal
		/// dialog closes, so it then holds the stored values and not whatever was edited in the
		/// dialog.
		/// </summary>
		private void mnuDefaultProperties(object sender, System.EventArgs e)
		{
			dlgDefaultValues dlg = new dlgDefaultValues();

			DefaultObject.LoadData();
			dlg.LoadData(DefaultObject);

			clsAppGlobals.ShowModule(dlg, this);

			DefaultObject.LoadData();
		}

		/// <summary>
		/// A disposed debugger is replaced by a new one; the window is then shown and kept on top.
		/// </summary>
		private void mnuDebug(object sender, System.EventArgs e)
		{
			if (objDebugger != null && objDebugger.IsDisposed == true)
			{
				objDebugger = null;
			}
			if (objDebugger == null)
			{
				objDebugger = new frmDebugger();
			}
			objDebugger.Show();
			objDebugger.showButton();
			objDebugger.TopMost = true;
		}

		private void mnuSave(object sender, System.EventArgs e)
		{
			Save();
			frmMsg.ShowMsg("Application saved");
		}

		private void mnuSaveAs(object sender, System.EventArgs e)
		{
			if(SaveAs())
			{
				frmMsg.ShowMsg("Application saved");
			}
		}

		/// <summary>
		/// Switches to another project. The file comes from getFromURM; if that fails and os is
		/// true, the file dialog is used instead. Choosing the current file (compared without case)
		/// does nothing. After the user confirms, CloseApp runs, a missing file is created as a new
		/// project, and the app restarts on the new path. If creation fails, os (now set by
		/// CreatePrj) decides: true restarts on the unchanged sPrjFile, so the previous project
		/// reopens; false closes the window.
		/// </summary>
		private void mnuNew(object sender, System.EventArgs e)
		{
			String sFile;
            bool os, cancel;

			bool ok = getFromURM(out sFile, out os, out cancel);
			if(ok == false)
			{
				if(os == true)
				{
					ok = getFileFromDlg(ref sFile);
				}
			}	
			if(ok == true)
			{
				if(sFile.ToLower() != sPrjFile.ToLower())
				{
					if (clsAppGlobals.MsgBox(this, objUIText.GetText(ep.objMsg, 1),
						objUIText.GetText(ep.objMsg, 0), MessageBoxButtons.YesNo,
						MessageBoxIcon.Question) == DialogResult.Yes)
					{
						CloseApp();

						if(File.Exists(sFile) == false)
						{
							ok = CreatePrj(sFile, out os);
						}

						if(ok == true)
						{
							sPrjFile = sFile;
							clsAppGlobals.sAppFolder = Path.GetDirectoryName(sPrjFile);
							ReStart();
						}

						else
						{
							if(os == true)
							{
								ReStart();
							}
							else
							{
								this.Close();
							}
						}
					}
				}
			}
			return;
		}

		/// <summary>
		/// Design mode and FirstShow run only if StartEPApp(true) succeeds.
		/// </summary>
		public void ReStart()
		{
			if(this.StartEPApp(true))
			{
				this.SetDesignMode(true);
				this.FirstShow();
			}
		}

		/// <summary>
		/// Saves the config, makes an automatic backup of the project file before the pages, app
		/// data and project are written, and then clears the project's bDirty flag. Nothing happens
		/// if no project is loaded.
		/// </summary>
		public void Save()
		{
			if(objPrj != null)
			{
				objPrj.SaveConfig(objConfig);
				Backup Bkup = new Backup();
				Bkup.AutoBackup(sPrjFile);
                objPrj.SaveAllPages();
                objPrj.SaveAppData(objApp);

                objPrj.SaveCurPrj();
                objPrj.objPrj.bDirty = false;
			}

		}

		/// <summary>
		/// Keeps the project path statics in step. For example, "Apps\DEMO.EZP" gives the folder
		/// "Apps" and the app name "DEMO".
		/// </summary>
		private static void initProject(string newFile)
		{
			sPrjFile = newFile;
			clsAppReg.sPrjFile = sPrjFile;
			clsAppGlobals.sAppFolder = Path.GetDirectoryName(sPrjFile);
            clsAppGlobals.sAppName = Path.GetFileNameWithoutExtension(sPrjFile);
		}

		/// <summary>
		/// Returns true only when the project file was copied and saved under a new name. A
		/// cancelled dialog, the same file (compared without case), no loaded project or an
		/// exception each return false.
		/// </summary>
		public bool SaveAs()
		{
			if(objPrj != null)
			{
				//Opens the SaveFileDialog
				SaveFileDialog SaveFile = new SaveFileDialog();
        
				SaveFile.Title = "Save the application to a new file";
				SaveFile.ValidateNames=true;
				SaveFile.CheckPathExists=true;
				SaveFile.CheckFileExists=false;
				SaveFile.DefaultExt = "ezp";
				SaveFile.OverwritePrompt = true;
				SaveFile.FileName = sPrjFile;
        	
				if (clsAppGlobals.ShowModule(SaveFile, this) == DialogResult.OK)
				{
					// Only the file-name part is upper-cased; for example, "Apps\demo.ezp" becomes
					// "Apps\DEMO.EZP".
					string newFile = Path.Combine(Path.GetDirectoryName(SaveFile.FileName), Path.GetFileName(SaveFile.FileName).ToUpper());
					if(sPrjFile.ToUpper() != newFile.ToUpper())
					{
						try
						{
							string sprvFolder = Path.GetDirectoryName(sPrjFile);
							FileInfo FI = new FileInfo(sPrjFile);
							// The project file is copied first, and then the globals and the
							// project source switch to the new path, so the pages and app data
							// saved below go to the new location. The old folder is recorded with
							// AddPreviousFolder.
							FI.CopyTo(newFile, true);	//copy project file - overwrite if the file already exists

							initProject(newFile);
							this.objPrj.SetSource(sPrjFile);
							this.objPrj.AddPreviousFolder(sprvFolder);
				
							objPrj.SaveAllPages();
                            objPrj.SaveAppData(objApp);

							objPrj.SaveCurPrj();
                            objPrj.objPrj.bDirty = false;
							clsMRU.SetMRU(sPrjFile, true);
							return true;
						}
						catch(Exception exp)
						{
                            clsAppGlobals.NotifyException(this, exp);
                            return false;
						}
					}
				}
			}
			
			return false;
		}

        /// <summary>
        /// The ESC hotkey is unregistered only when bHotkeyESC shows it was registered.
        /// </summary>
        private void removeRuntimeHotkeys()
        {
            if (bHotkeyESC == true)
            {
                NativeWIN32.UnregisterHotKey(this.Handle, nHotkeyESC);
            }
        }

		/// <summary>
		/// Tears down the loaded project so another one can be started. Hotkeys and the health
		/// monitor are removed first. Design mode then saves, while run mode closes the trace and
		/// leaves kiosk mode. The page ring is cleared before the project is closed. The config and
		/// a dirty project are saved again only in design mode and when objPrj is not already
		/// closing. Finally the design windows and the debugger are released, and the UI language
		/// goes back to the machine default.
		/// </summary>
		public void CloseApp()
		{
			objRecentPages = null;

			// The F2 hotkey is unregistered only if its registration succeeded, and the flag is
			// reset so this does not happen twice.
			if (bF2success == true)
			{
				bF2success = false;
				NativeWIN32.UnregisterHotKey(this.Handle, nHotkeyF2);
			}

			removeDesignHotKeys();
			removeHealthMonitorTimer();

			clsAppGlobals.NotifyAppClosing();

			if(clsAppGlobals.RunMode == false)
			{
				Save();
			}

			else if (objApp != null)
			{
				objApp.CloseTrace();

                if (objApp.AppType == enumAppTypes.Kiosk)
                {
                    tmKiosk.Enabled = false;
                    WinUtil.Exitkiosk();
                }
            }

            if (objApp != null) ((IPerformer)objApp).OnClosing();

            if (objPageRing != null)
            {
                objPageRing.ClearPages();
            }

            if (objPrj != null)
			{

				if (clsAppGlobals.RunMode == false && objPrj.bClosing == false)
				{
					objPrj.SaveConfig(objConfig);
					if(objPrj.objPrj.bDirty == true)
					{
						objPrj.SaveCurPrj();
						objPrj.objPrj.bDirty = false;
					}
				}

                objPrj.Close(objApp);
                objPrj = null;
			}

			clearDesignWindows();

			if(objDebugger != null)
			{
				if(objDebugger.IsDisposed == false)
				{
					objDebugger.Close();
				}
				objDebugger = null;
			}
			objApp = null;
			objConfig = null;
			// Events are turned off while the language is reset so the change does not raise them.
			objUIText.bEnableEvent = false;
			objUIText.CurrentLangID = objUIText.GetMachineUILangID();
			objUIText.bEnableEvent = true;
		}

		/// <summary>
		/// Shows the first page after a start. In run mode, event handlers are loaded for the app
		/// and every page, the ring's current page is used, and, when the app is not a kiosk and
		/// has no background, the main form shrinks to a 1x1 normal window that still owns the
		/// page. In design mode, the home page and the toolbox are opened. With no page, a message
		/// is shown; otherwise the page is shown, its Changed flag is reset, and its location is
		/// taken from property descriptors 1 and 2.
		/// </summary>
		public void FirstShow()
		{
			EPForm Page = null;
			if(clsAppGlobals.RunMode != false)
			{
				objApp.OpenTrace();
				objPrj.LoadPageEventHandlers(objApp);
				objPageRing.ActOnAllPages(new fnPageWork(LoadPageEventhandler));

				if(this.Visible != false)
				{
					this.Invalidate();
					this.Focus();
				}


                
                Page = objPageRing.GetCurPage();

                if (objApp.AppType != enumAppTypes.Kiosk)
                {
                    if (objApp.UseBackGround == false)
                    {
                        objMainForm.WindowState = FormWindowState.Normal;
                        objMainForm.Width = 1;
                        objMainForm.Height = 1;
                    }
                }
                if (Page != null) Page.Owner = objMainForm;
			}
			else
			{
				Page = OpenShowPage(objPrj.objPrj.nHomePageID);
				OpenToolBox();
			}

			if(Page == null)
			{
				clsAppGlobals.MsgBox(this, objUIText.GetText(clsUIep.objMainMsg, 18));
			}

			else
			{
				clsAppGlobals.ShowNonModule(Page);
				((IProperties)Page).Changed = false;
				Page.Location = new Point(clsProperty.ToInt(((IProperties)Page).GetDescObject(1).objProperty.getCoreValue()),
					clsProperty.ToInt(((IProperties)Page).GetDescObject(2).objProperty.getCoreValue()));
			}
            setOpacity();
			ShowLangIndicator();
		}

		/// <summary>
		/// bChangingRunDesignState is true only while resumeRun runs. Run does the same, but only
		/// when the app is in design mode.
		/// </summary>
		private void mnuRun(object sender, System.EventArgs e)
		{
			bChangingRunDesignState = true;
			resumeRun();
			bChangingRunDesignState = false;
		}

		public void Run()
		{
			if(clsAppGlobals.RunMode == false)
			{
				bChangingRunDesignState = true;
				resumeRun();
				bChangingRunDesignState = false;
			}
		}

		private void mnuCreateShortcut(System.Object sender, System.EventArgs e)
		{
			dlgCreateAppShortcut dlg = new dlgCreateAppShortcut();
			clsAppGlobals.ShowModule(dlg, this);
		}

		/// <summary>
		/// Shows the folder selection dialog. On OK, the install dialog is loaded with that folder
		/// and flagged bFromProgram, and the selection dialog is disposed before the install dialog
		/// is shown. Both dialogs are disposed on every path.
		/// </summary>
		private void mnuInstall(System.Object sender, System.EventArgs e)
		{
			dlgSelCabFolder dlg = new dlgSelCabFolder();

			if(clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
			{
				dlgInstallApps dlg1 = new dlgInstallApps();
				dlg1.LoadData(dlg.sFolder);
				dlg1.bFromProgram = true;
				dlg.Dispose();
				clsAppGlobals.ShowModule(dlg1, this);
				dlg1.Close();
				dlg1.Dispose();
				dlg1 = null;
			}

			else
			{
				dlg.Dispose();
				dlg = null;
			}
		}
		#endregion
		/// <summary>
		/// The page is always top-level and brought to the front. Its owner is the main form in
		/// every case except run mode without a background, where it has no owner. For example, in
		/// run mode with UseBackGround true, the page is owned by the main form.
		/// </summary>
		public void SetPageParent(EPForm page)
		{
			if (objApp.UseBackGround == false)
			{
				if (clsAppGlobals.RunMode != false)
				{
					page.Parent = null;
					page.TopLevel = true;
					page.Owner = null;
				}

				else
				{
					page.Parent = null;
					page.TopLevel = true;
					page.Owner = this;
				}
				page.BringToFront();
			}

			else
			{
				page.Parent = null;
				page.TopLevel = true;
				page.Owner = this;
				page.BringToFront();
			}
		}
	}
}
