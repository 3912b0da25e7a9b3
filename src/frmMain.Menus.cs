/*
 * Builds the form's main context menu and handles several of the commands it offers. Each menu
 * label is looked up by index in the objUIMenu text table, and each item's Click is wired to a
 * handler on this form. Labels and enabled states are read from current state (logged-on user,
 * registration, undo/redo stacks, clipboard, desktop cover, language count) only while the menu is
 * being built. The database dialog is run between PrepareDBDesign and FinishDBDesign, which take
 * down and then restore the design pages around it. The file also keeps the language indicator
 * window, scans assemblies for types that supply UI texts, and implements copy and paste
 * availability and copying into clipboardData.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Data.OleDb;
using System.Reflection;
using System.Diagnostics;

using EPControl;
using Performer;
using AxSHDocVw;

namespace EP
{
	/// <summary>
	/// Summary description for main project module
	/// </summary>
	internal partial class frmMain : System.Windows.Forms.Form
	{
		#region context menus

		/// <summary>
		/// Adds six top-level submenus (Project, Edit, Extras, Options, Distribution, Help) to the
		/// given menu, creating one when null, and returns that same instance. Items are appended,
		/// so passing a menu that already has items keeps them ahead of these. Because labels and
		/// Enabled flags are fixed here, the menu must be rebuilt to show later state changes.
		/// </summary>
		public ContextMenu createMainMenu(ContextMenu menu)
		{
			if (menu == null)
			{
				menu = new ContextMenu();
			}

			MenuItem submenu;
			MenuItem item;


			// Project
			submenu = new MenuItem(objUIText.GetText(objUIMenu, 0));
			
			// new project
			item = new MenuItem(objUIText.GetText(objUIMenu, 1));
			item.Click += new EventHandler(mnuNew);
			submenu.MenuItems.Add(item);

			// save project
			item = new MenuItem(objUIText.GetText(objUIMenu, 2));
			item.Click += new EventHandler(mnuSave);
			submenu.MenuItems.Add(item);

			// save project as
			item = new MenuItem(objUIText.GetText(objUIMenu, 69));
			item.Click += new EventHandler(mnuSaveAs);
			submenu.MenuItems.Add(item);

			// run
			item = new MenuItem(objUIText.GetText(objUIMenu, 4));
			item.Click += new EventHandler(mnuRun);
			submenu.MenuItems.Add(item);

			// create shortcut
			item = new MenuItem(objUIText.GetText(objUIMenu, 54));
			item.Click += new EventHandler(mnuCreateShortcut);
			submenu.MenuItems.Add(item);

			// install
			item = new MenuItem(objUIText.GetText(objUIMenu, 52));
			item.Click +=new EventHandler(mnuInstall);
			submenu.MenuItems.Add(item);

            item = new MenuItem(objUIText.GetText(objUIMenu, 57));
			item.Click += new EventHandler(ShowLib);
			submenu.MenuItems.Add(item);

			item = new MenuItem(objUIText.GetText(objUIMenu, 64));
			item.Click +=new EventHandler(InstallTutorial);
			submenu.MenuItems.Add(item);

			submenu.MenuItems.Add(new MenuItem("-"));

			// user logon
			string strUser;
			// Logon label is text 5 when nobody is logged on, otherwise text 6 plus the account
			// name, e.g. "<text6> admin"; both cases use the LogOnOff handler.
			if (objUser == null)
			{
				strUser = objUIText.GetText(objUIMenu, 5);
			}
			else
			{
				strUser = objUIText.GetText(objUIMenu, 6) + " " + objUser.AccName;
			}

			item = new MenuItem(strUser);
			item.Click +=new EventHandler(LogOnOff);
			submenu.MenuItems.Add(item);

			// change password
			item = new MenuItem(objUIText.GetText(objUIMenu, 7));
			item.Click +=new EventHandler(ChangePassword);
			submenu.MenuItems.Add(item);

			submenu.MenuItems.Add(new MenuItem("-"));

			// register
			if (bRegOK)
			{
				item = new MenuItem(objUIText.GetText(objUIMenu, 8));
			}
			else
			{
				item = new MenuItem(objUIText.GetText(objUIMenu, 9));
			}

			// The registration label depends on bRegOK (text 8 or text 9), but both variants open
			// the same RegApp handler.
			item.Click += new EventHandler(RegApp);
			submenu.MenuItems.Add(item);

			submenu.MenuItems.Add(new MenuItem("-"));

			// exit
			item = new MenuItem(objUIText.GetText(objUIMenu, 10));
			item.Click += new EventHandler(ExitApp);
			submenu.MenuItems.Add(item);

			menu.MenuItems.Add(submenu);


			// edit
			submenu = new MenuItem(objUIText.GetText(objUIMenu, 11));

			// undo
			item = new MenuItem(objUIText.GetText(objUIMenu, 12));
			item.Click += new EventHandler(Undo);
			// Undo and Redo are disabled when their stacks in objUndoRing are empty at build time.
			if (objUndoRing.objsUndo.IsEmpty) item.Enabled = false;
			submenu.MenuItems.Add(item);

			// redo
			item = new MenuItem(objUIText.GetText(objUIMenu, 13));
			item.Click += new EventHandler(Redo);
			if (objUndoRing.objsRedo.IsEmpty) item.Enabled = false;
			submenu.MenuItems.Add(item);

			submenu.MenuItems.Add(new MenuItem("-"));

			// copy
			item = new MenuItem(objUIText.GetText(objUIMenu, 14));
			item.Click += new EventHandler(mnuCopy);
			// Copy is enabled whenever the active form has a page designer, even with nothing
			// selected, because mnuCopy then copies the whole page.
			if (!HasObjectsToCopy()) item.Enabled = false;
			submenu.MenuItems.Add(item);

			// paste
			item = new MenuItem(objUIText.GetText(objUIMenu, 15));
			item.Click += new EventHandler(mnuPaste);
			if (!HasObjectsToPaste()) item.Enabled = false;
			submenu.MenuItems.Add(item);

			menu.MenuItems.Add(submenu);


			// extras
			submenu = new MenuItem(objUIText.GetText(objUIMenu, 16)); 

			// project explorer
			item = new MenuItem(objUIText.GetText(objUIMenu, 17));
			item.Click += new EventHandler(ShowPrjExplorer);
			submenu.MenuItems.Add(item);

            // tasklist
            item = new MenuItem(objUIText.GetText(objUIMenu, 19));
            item.Click += new EventHandler(showTasks);
            submenu.MenuItems.Add(item);

			// user manager
			item = new MenuItem(objUIText.GetText(objUIMenu, 18));
			item.Click +=new EventHandler(showUserList);
			submenu.MenuItems.Add(item);

			// map viewer
			item = new MenuItem(objUIText.GetText(objUIMenu, 58));
			item.Click +=new EventHandler(showMap);
			submenu.MenuItems.Add(item);

			// debugger
			item = new MenuItem(objUIText.GetText(objUIMenu, 62));
			item.Click += new EventHandler(mnuDebug);
			submenu.MenuItems.Add(item);

			//set default properties
			item = new MenuItem(objUIText.GetText(objUIMenu, 67));
			item.Click +=new EventHandler(mnuDefaultProperties);
			submenu.MenuItems.Add(item);

			submenu.MenuItems.Add(new MenuItem("-"));

            //assemblies
			item = new MenuItem(objUIText.GetText(objUIMenu, 20));
			item.Click +=new EventHandler(AddPerformers);
			submenu.MenuItems.Add(item);

			//database
			item = new MenuItem(objUIText.GetText(objUIMenu, 21));
			item.Click +=new EventHandler(databases);
			submenu.MenuItems.Add(item);

            // create language
			item = new MenuItem(objUIText.GetText(objUIMenu, 22));
			item.Click +=new EventHandler(AddLanguage);
			submenu.MenuItems.Add(item);

			submenu.MenuItems.Add(new MenuItem("-"));
            
			item = new MenuItem(objUIText.GetText(objUIMenu, 31));
			item.Click +=new EventHandler(OnScheduleDeltaUpdate);
			submenu.MenuItems.Add(item);

			menu.MenuItems.Add(submenu);


			// options
			submenu = new MenuItem(objUIText.GetText(objUIMenu, 23));

			//toolbox
			item = new MenuItem(objUIText.GetText(objUIMenu, 24));
			item.Click +=new EventHandler(onOpenToolBox);
			submenu.MenuItems.Add(item);

			//properties
			item = new MenuItem(objUIText.GetText(objUIMenu, 25));
			item.Click +=new EventHandler(OpenProperties);
			submenu.MenuItems.Add(item);

			//grid
			item = new MenuItem(objUIText.GetText(objUIMenu, 26));
			item.Click +=new EventHandler(SetGrid);
			submenu.MenuItems.Add(item);

			// toggle desktop  
			if (objApp.bCoverDesktop)
			{
				item = new MenuItem(objUIText.GetText(objUIMenu, 40));
			}
			else
			{
				item = new MenuItem(objUIText.GetText(objUIMenu, 39));
			}

			// Label 40 is shown while the desktop is covered and label 39 otherwise; the handler
			// flips the flag.
			item.Click +=new EventHandler(toggleDesktop);
			submenu.MenuItems.Add(item);


			// toggle language indicator
			if (clsPropLanguageDesc.LanguageCount > 1)
			{
				// The language indicator toggle is offered only when more than one language is
				// defined; with one language there is nothing to indicate.
				if (objConfig.bShowLanguage)
				{
					item = new MenuItem(objUIText.GetText(objUIMenu, 48));
				}
				else
				{
					item = new MenuItem(objUIText.GetText(objUIMenu, 49));
				}

				item.Click +=new EventHandler(toggleLangIndicator);
				submenu.MenuItems.Add(item);
			}


			submenu.MenuItems.Add(new MenuItem("-"));

			//
			// languages and translation
			//
			item = new MenuItem(objUIText.GetText(objUIMenu, 27));
			// When nLang is 0 the item opens the UI language dialog; for any other value it goes
			// to menuSubItem_Click.
			if (nLang == 0)
			{
				item.Click += new EventHandler(UISelLanguage);
			}
			else
			{
				item.Click += new System.EventHandler(menuSubItem_Click);
			}
			submenu.MenuItems.Add(item);

			//
			// translate
			//
			if(objUIText.ReadOnly)
			{
				// A read-only text store gets a disabled, untranslated "Translation" placeholder
				// instead of the translation menu.
				item = new MenuItem("Translation");
				item.Enabled = false;
				submenu.MenuItems.Add(item);
			}
			else
			{
				// Six fixed tables fill slots 0–5, then application texts, then project tables.
				// With 3 application tables and 2 project tables, the array has 11 slots: 6–8 for
				// the application and 9–10 for the project. nTablesUsed must equal the number of
				// fixed assignments below, or slots go unset or overflow.
				int nTablesUsed = 6;
				int i;
				IUIText[] allProjectTables = frmMain.objMainForm.objPrj.objPrj.GetUITexts();
				IUIText[] allAppTexts = frmMain.objApp.GetUITexts();
				int nTables = nTablesUsed + allAppTexts.Length + allProjectTables.Length;
				IUIText[] allmenus = new IUIText[nTables];
				allmenus[0] = objUIMenu;
				allmenus[1] = ep.objMsg;
				allmenus[2] = ep.objUIForms;
				allmenus[3] = clsUIep.objMainMsg;
				allmenus[4] = ep.objButtons;
				allmenus[5] = ep.objCtrlTypes;

				for(i = 0; i < allAppTexts.Length; i++)
				{
					allmenus[nTablesUsed + i] = allAppTexts[i];
				}

				for(i = 0; i < allProjectTables.Length; i++)
				{
					allmenus[nTablesUsed + allAppTexts.Length + i] = allProjectTables[i];
				}

				// The translation submenu is built by the text store from every collected table,
				// with this form passed along.
				clsUIMenuitem item1 = objUIText.CreateUIMenuItem(allmenus, this);
				submenu.MenuItems.Add(item1);
			}


			// 
			// load all UI elements
			//
			if (objDesignMain != null)
			{
				// These two maintenance items appear only when a design main object exists and its
				// bShowHomeMenu flag is set.
				if (objDesignMain.bShowHomeMenu)
				{
					item = new MenuItem("Load all UI elements");
					item.Click += new EventHandler(loadAllUIelements);
					submenu.MenuItems.Add(item);

					item = new MenuItem("Create performer references");
					item.Click += new EventHandler(createPerformerReference);
					submenu.MenuItems.Add(item);
				}
			}


			menu.MenuItems.Add(submenu);



			//Application Distribution
			submenu = new MenuItem(objUIText.GetText(objUIMenu, 28));
            item = new MenuItem(objUIText.GetText(objUIMenu, 29));
			item.Click +=new EventHandler(OnDistribution);
			submenu.MenuItems.Add(item);

			//setup wizard
            item = new MenuItem(objUIText.GetText(objUIMenu, 63));
			item.Click +=new EventHandler(OnSetupWizard);
			submenu.MenuItems.Add(item);

			//DBDistribution
			item = new MenuItem(objUIText.GetText(objUIMenu, 30));
			item.Click +=new EventHandler(OnDeltaDistribution);
			submenu.MenuItems.Add(item);
			menu.MenuItems.Add(submenu);


			// help
			submenu = new MenuItem(objUIText.GetText(objUIMenu, 32));
			item = new MenuItem(objUIText.GetText(objUIMenu, 33));
			item.Click +=new EventHandler(HelpContents);
            submenu.MenuItems.Add(item);

			item = new MenuItem(objUIText.GetText(objUIMenu, 55));
			item.Click += new EventHandler(Reference);
			submenu.MenuItems.Add(item);

			item = new MenuItem(objUIText.GetText(objUIMenu, 50));
			item.Click += new EventHandler(Tutorial);
			submenu.MenuItems.Add(item);

			item = new MenuItem(objUIText.GetText(objUIMenu, 34));
			item.Click +=new EventHandler(About);
			submenu.MenuItems.Add(item);
			menu.MenuItems.Add(submenu);


			return menu;
		} //createMainMenu

        
		/// <summary>
		/// Saves the open design pages, clears the page ring and closes the Jet database in that
		/// order. It must be paired with FinishDBDesign, which restores the pages afterward.
		/// </summary>
		public void PrepareDBDesign()
		{
			objMainForm.saveDesignPages();
			objMainForm.objPageRing.ClearPages();
			objApp.CloseJet();
		}


		/// <summary>
		/// Restores the design pages. A project explorer that has been disposed is dropped; a live
		/// one reloads its database connections so it reflects edits made in the dialog.
		/// </summary>
		public void FinishDBDesign()
		{
			restoreDesignPages();

			if (prjExplorer != null)
			{
				if(prjExplorer.IsDisposed == true)
				{
					prjExplorer = null;
				}
				else
				{
					prjExplorer.ReloadDBConnections();
				}
			}
		}


		// 
		// database connections
		//
		public void databases(
			System.Object __sender, 
			System.EventArgs e)
		{
			// The pages are taken down before the modal connection dialog and restored after it is
			// disposed.
			PrepareDBDesign();

			dlgConnect dlg = new dlgConnect();
			dlg.LoadConnections();
			dlg.NoSelect();
			clsAppGlobals.ShowModule(dlg, this);
			dlg.Dispose();

			FinishDBDesign();
		} //databases


		// toggle desktop
		private void toggleDesktop(System.Object __sender, EventArgs e)
		{
			// Flips the cover-desktop flag, marks the application as changed, and applies the new
			// state through setOpacity.
			objApp.bCoverDesktop = !(objApp.bCoverDesktop);
			objApp.Changed = true;
			setOpacity();
		} //toggleDesktop

		/// <summary>
		/// Shows the indicator only when enabled in the config, more than one language exists and
		/// the application is not in run mode; otherwise it closes and forgets any existing window.
		/// Returns at once while the config is not yet loaded.
		/// </summary>
		public void ShowLangIndicator()
		{
			if(objConfig == null)
			{
				return;
			}

			if(objConfig.bShowLanguage && clsPropLanguageDesc.LanguageCount > 1 && !clsAppGlobals.RunMode)
			{
				// A missing or disposed window is replaced. Its position is set after Show, at the
				// top edge and flush with the right edge of the primary screen.
				if(langIndicator == null)
				{
					langIndicator = new frmLang();
					langIndicator.Show();

					langIndicator.Top = 0;
					langIndicator.Left = Screen.PrimaryScreen.Bounds.Width - langIndicator.Width;
				}
				else
				{
					if(langIndicator.Disposing || langIndicator.IsDisposed)
					{
						langIndicator = new frmLang();
						langIndicator.Show();

						langIndicator.Top = 0;
						langIndicator.Left = Screen.PrimaryScreen.Bounds.Width - langIndicator.Width;
					}
				}


				stPropertySelection sel = clsPropLanguageDesc.GetCurrentLang();
				// The current language's Attributes are passed as an image; any non-Image value
				// becomes null.
				langIndicator.ShowLang(sel.sName, (sel.Attributes as Image));
				langIndicator.TopMost = true;
				langIndicator.Show();
			}
			else
			{
				if(langIndicator != null)
				{
					// Errors from closing the window are swallowed, and the reference is cleared
					// in every case so a new window is created next time.
					try
					{
						if(!langIndicator.Disposing)
						{
							langIndicator.Close();
						}
					}
					catch{}

					langIndicator = null;
				}
			}
		}

		private void toggleLangIndicator(System.Object __sender, EventArgs e)
		{
			// Marks the config dirty after flipping the flag, then refreshes the indicator to
			// match.
			objConfig.bShowLanguage = !(objConfig.bShowLanguage);
			objConfig.bDirty = true;
			ShowLangIndicator();
		} //toggleLangIndicator

		/// <summary>
		/// Scans an assembly's exported types for concrete, non-array, non-COM classes implementing
		/// IUIText or IUIResource (matched by interface name), skipping clsUIMessages and
		/// clsUIMethodParam. Each one is created through its parameterless constructor, and its
		/// texts are passed to CheckDefaultText with true. A failing type is reported in a message
		/// box, and the scan continues with the next type.
		/// </summary>
		private void loadAssemblyUIelements(Assembly ab)
		{
			int i;
			object instance;
			Type[] an = ab.GetExportedTypes();
			if (an != null)
			{
				for (i=0; i < an.Length; i++)
				{
					if (an[i].IsClass == true && 
						an[i].IsAbstract == false && 
						an[i].IsArray == false && 
						an[i].IsCOMObject == false)
					{
						if (an[i].GetInterface("IUIText") != null ||
							an[i].GetInterface("IUIResource") != null)
						{
							if ( an[i].Equals( typeof(clsUIMessages) ) == false && 
								an[i].Equals( typeof(clsUIMethodParam) ) == false)
							{
								try
								{
									instance = Activator.CreateInstance(an[i]);
                                    IUIText tu = instance as IUIText;
									if (tu != null)
									{
										IUIText[] at = tu.GetAllUI();
										objUIText.CheckDefaultText(at, true);
									}

									IUIResource ir = instance as IUIResource;
									if (ir != null)
									{
										IUIText[] ct = ir.GetUITexts();
										if (ct != null)
										{
											objUIText.CheckDefaultText(ct, true);
										}
									}
								}
								catch(Exception ex)
								{
									clsAppGlobals.MsgBox(this, an[i].ToString() + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
								}
							}
						}
					}
				}
			}
		}

		private void loadAllUIelements(System.Object __sender, System.EventArgs e)
		{
			// The wait cursor covers the scan of every assembly already loaded in the application
			// domain.
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			// get all types for texts in all loaded assemblies
			Assembly[] ab = AppDomain.CurrentDomain.GetAssemblies();
			for (int i=0; i < ab.Length; i++)
			{
				loadAssemblyUIelements(ab[i]);
			}

			// These six fixed tables differ from the translation list: this one includes
			// ep.objMenus and leaves out ep.objCtrlTypes.
			IUIText[] menu = new IUIText[6];
			menu[0] = ep.objButtons;
			menu[1] = ep.objMsg;
			menu[2] = ep.objUIForms;
			menu[3] = clsUIep.objMainMsg;
			menu[4] = objUIMenu;
			menu[5] = ep.objMenus;

			try
			{
				objUIText.CheckDefaultText(menu, true);
			}
			catch(Exception ex)
			{
				clsAppGlobals.MsgBox(this, ex.Message + "\r\n" + ex.StackTrace);
			}

			// Assemblies held in objLoadables are scanned as well, after the fixed tables.
			if (objLoadables != null)
			{
				for (int i=0; i < objLoadables.Count; i ++)
				{
					loadAssemblyUIelements(objLoadables[i].LoadedAssembly);
				}
			}
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}


		private void UISelLanguage(System.Object __sender, System.EventArgs e)
		{
			// The language dialog opens only when the text database is available. Otherwise a
			// message is shown, but only in design mode.
			if (objUIText.DBOK)
			{
				dlgSelUILang dlg = new dlgSelUILang();
				clsAppGlobals.ShowModule(dlg, this);
				dlg.Dispose();
			}
			else
			{
                if (!clsAppGlobals.RunMode)
                {
                    clsAppGlobals.MsgBox(this, "Lanuage database, epUI.mdb, is missing or locked. Please contact the technical support.");
                }
			}
		}



		#endregion context menus






		#region "mnuEdit Functions"
	
		/// <summary>
		/// Returns true when the active form is an EPForm that has a page designer; the current
		/// selection is not checked.
		/// </summary>
		public bool HasObjectsToCopy()
		{
			bool bHasCopyObjects = false;

			EPForm objActiveForm0 = clsAppGlobals.frmActive as EPForm;
			if (objActiveForm0 != null) 
			{
				clsEPFormDesigner designer = clsEPDesigner.Designer.GetPageDesigner(objActiveForm0);
				if (designer != null) 
				{
					bHasCopyObjects = true;
				}
			}

			return bHasCopyObjects;
		}


		/// <summary>
		/// A copied whole page (PageData) can always be pasted. Copied controls can be pasted only
		/// into an active EPForm with a designer, and only when at least one was copied.
		/// </summary>
		public bool HasObjectsToPaste()
		{
			bool bHasCopyObjects = false;

			if (clipboardData != null)
			{
				if (clipboardData is PageData)
				{
					bHasCopyObjects = true;
				}
				else
				{
					EPForm objActiveForm0 = clsAppGlobals.frmActive as EPForm;
					if (objActiveForm0 != null) 
					{
						clsEPFormDesigner designer = clsEPDesigner.Designer.GetPageDesigner(objActiveForm0);
						if (designer != null) 
						{
							bHasCopyObjects = clipboardData.Count > 0;
						}
					}
				}
			} 

			return bHasCopyObjects;
		}
	
		/// <summary>
		/// Replaces clipboardData with the selected controls and their sub-controls, or with the
		/// whole page when the designer returns no selection, then stamps the source page ID.
		/// Nothing changes when there is no active EPForm or no designer.
		/// </summary>
		public void mnuCopy(Object sender, System.EventArgs e)
		{
			EPForm objActiveForm = clsAppGlobals.frmActive as EPForm;
			if (objActiveForm != null) 
			{
				clsEPFormDesigner designer = clsEPDesigner.Designer.GetPageDesigner(objActiveForm);
				if (designer != null) 
				{
					IPerformer[] performers = designer.getSelectedControlsWithSub();
					if (performers == null) 
					{
						clipboardData = new PageData(objActiveForm);
					} 
					else 
					{
						clipboardData = new PerformerSaver(performers, objActiveForm.ID);
					} 
					
					clipboardData.PageID = objActiveForm.ID;
				}
			}
		} 

		#endregion
	}
} //namespace
