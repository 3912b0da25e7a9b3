/*
 * Serves as the main window and the hub of shared state: static fields hold the single
 * application, configuration, toolbox, map and registration values that the rest of the program
 * reads, and the static constructor loads the default main-menu texts. The instance constructor
 * builds the project database object and then points each clsAppGlobals callback at a method of
 * this form or of a few helper classes, so other code calls back into the main window through
 * those delegates. Close and shutdown requests are not carried out in place; they store a function
 * code in byTmFunc and arm timer1. The toolbox helpers keep one static toolbox reference and drop
 * it as soon as they find it disposed, while the registration flags are refreshed from objWin by
 * resetX and cleared by resetY.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Performer;
using EPControl;
using WindowsUtility;

namespace EP {
  #region frmMain
  internal partial class frmMain : Form {
    #region API
    /// <summary>
    /// Win32 INI reader: copies the value of lpKeyName in section lpAppName of lpFileName into
    /// lpReturnedString, writing at most nSize characters, uses lpDefault when the key is absent,
    /// and returns the number of characters copied.
    /// </summary>
    [DllImport("kernel32")]
    private static extern uint GetPrivateProfileString(
      string lpAppName,
      string lpKeyName,
      string lpDefault,
      StringBuilder lpReturnedString,
      uint nSize,
      string lpFileName
    );
    #endregion

    /// <summary>
    /// Function codes written to byTmFunc before timer1 is armed; CloseApp stores TMFUNC_CLOSE and
    /// shutdownApp stores TMFUNC_SHUTDOWN, and the values 4 and 5 are not defined here.
    /// </summary>
    private const byte TMFUNC_CLOSE	     = 0;
    private const byte TMFUNC_MODECHANGE     = 1;
    private const byte TMFUNC_SHUTDOWN       = 2;
    private const byte TMFUNC_FAILSHUTDOWN   = 3;
    private const byte TMFUNC_RESTART	     = 6;
    private const byte TMFUNC_TRYCLOSE       = 7;
    private const byte TMFUNC_ASKCLOSE       = 8;

    /// <summary>
    /// Private window messages are placed above WM_USER (0x400) so they cannot clash with system
    /// messages: WM_KIOSKMONITOR is 0x403 and WM_CONFIGCHANGE is 0x465.
    /// </summary>
    private const int WM_USER	              = 0x400;
    private const int WM_KIOSKMONITOR         = WM_USER + 0x03;
    private const int WM_CONFIGCHANGE         = WM_USER + 0x65;

    /// <summary>
    /// Hook method on menu windows handling
    /// </summary>
    private EventHandler onMenuSwitchWindow;		       

    #region static
    public static bool bShowMsgBox	= true;
    public static FRMdialogOwner frmOwner2 = null;
    public static bool bExiting		= false;
    public static int nModuleLevel	= 0;

    public static clsApp objApp 	= null;
    public static string sPrjFile	= "";
    /// <summary>
    /// Static link to the main form; ExecuteAction reaches the project database through it, and
    /// Dispose sets it back to null.
    /// </summary>
    public static frmMain objMainForm	= null;
    public static string[] asArgs	= null;
    public static frmUserList objUserList = null;    
    public static frmToolBox objToolBox = null;
    public static frmTasks objTasks 	= null;
    public static frmMap objMap		= null;
    public static frmMapPage[] pageMaps = null;
    public static bool bMapDebug	= false;
    public static bool bDesignMainHidden = false;

    /// <summary>
    /// Holds the byte table that resetX reads; resetX uses it without a null check, so it must be
    /// assigned before resetX is called.
    /// </summary>
    public static WinUtil objWin	= null;
    public static DesignWindowsStates objDesignerStates = new DesignWindowsStates();

    public static clsConfig  objConfig	= null;
    public static clsUIText  objUIText	= new clsUIText();
    /// <summary>
    /// Main-menu text table whose default entries are filled in by the static constructor.
    /// </summary>
    public static clsUIMessages objUIMenu = new clsUIMessages( 70, 0, "System", 0, "Main menu" );

    /// <summary>
    /// Shared by every instance and handed out unchanged by GetClipboardData; it starts as null, so
    /// readers must allow for that.
    /// </summary>
    private static PerformerSaver clipboardData = null;
    #endregion

    private System.Windows.Forms.Timer timer1;
    private System.ComponentModel.IContainer components;
		
    #region Crash Monitor
    private static System.Threading.Timer tmHealthMonitor = null;
    private static System.Threading.Timer tmCrashMonitor = null;
    #endregion

    #region f(delta update)
    protected static string[] sDirsToDelete = null;
    protected static System.Threading.Timer tmDelDir = null;
    #endregion

    private System.Windows.Forms.Timer tmAds;                  //Advertising waves

    /// <summary>
    /// Registration state derived by resetX from objWin's table and set back to false and 0 by
    /// resetY.
    /// </summary>
    private static bool bRegOK    = false;
    private static bool bRegReady = false;
    private static byte byVersion = 0;
    private static int nLang	  = 0;

    private static frmAds objAds  = null;
    private static int nAdsTmCount= 0;
    private static string v0 = "Not licensed";
    private static string v1 = "Standard";
    private static string v2 = "Professional";
    private static string v3 = "Kiosk";
    private static string v4 = "Web development";
    private static string v5 = "Enterprise";

    private System.Windows.Forms.Timer tmDeltaReceiver;
    private System.Windows.Forms.Timer tmApplyDelta;
    private System.Windows.Forms.Timer tmKiosk;

    public static PerformerDefaults DefaultObject = new PerformerDefaults();

    #region Main menu texts
    /// <summary>
    /// Sets the default English text for each main-menu index from 0 through 69; because this is a
    /// static constructor, the defaults are in place before any instance or static member of
    /// frmMain is first used.
    /// </summary>
    static frmMain() {
      objUIMenu.SetDefault(  0, "&File" );
      objUIMenu.SetDefault(  1, "&New application" );
      objUIMenu.SetDefault(  2, "&Save application" );
      objUIMenu.SetDefault(  3, "Save application &as..." );
      objUIMenu.SetDefault(  4, "&Run application" );
      objUIMenu.SetDefault(  5, "Log on" );
      objUIMenu.SetDefault(  6, "Log off" );
      objUIMenu.SetDefault(  7, "Change password" );
      objUIMenu.SetDefault(  8, "Unregister..." );
      objUIMenu.SetDefault(  9, "Register..." );
      objUIMenu.SetDefault( 10, "E&xit" );
      objUIMenu.SetDefault( 11, "&Edit" );
      objUIMenu.SetDefault( 12, "&Undo" );
      objUIMenu.SetDefault( 13, "&Redo" );
      objUIMenu.SetDefault( 14, "&Copy" );
      objUIMenu.SetDefault( 15, "&Paste" );
      objUIMenu.SetDefault( 16, "Project" );
      objUIMenu.SetDefault( 17, "&Project explorer" );
      objUIMenu.SetDefault( 18, "&Users" );
      objUIMenu.SetDefault( 19, "&Action lists" );
      objUIMenu.SetDefault( 20, "&Performer types..." );
      objUIMenu.SetDefault( 21, "&Databases" );
      objUIMenu.SetDefault( 22, "&Languages..." );
      objUIMenu.SetDefault( 23, "&Tools" );
      objUIMenu.SetDefault( 24, "&Toolbox" );
      objUIMenu.SetDefault( 25, "Properties" );
      objUIMenu.SetDefault( 26, "Set &grid" );
      objUIMenu.SetDefault( 27, "UI Language" );
      objUIMenu.SetDefault( 28, "&Distribution" );
      objUIMenu.SetDefault( 29, "&Full release" );
      objUIMenu.SetDefault( 30, "&Delta release" );
      objUIMenu.SetDefault( 31, "Runtime settings" );
      objUIMenu.SetDefault( 32, "&Help" );
      objUIMenu.SetDefault( 33, "&Contents" );
      objUIMenu.SetDefault( 34, "&About" );
      objUIMenu.SetDefault( 35, "Run" );
      objUIMenu.SetDefault( 36, "Actions" );
      objUIMenu.SetDefault( 37, "Performers" );
      objUIMenu.SetDefault( 38, "Menu" );
      objUIMenu.SetDefault( 39, "Cover desktop" );
      objUIMenu.SetDefault( 40, "Show desktop" );
      objUIMenu.SetDefault( 41, "Translation" );
      objUIMenu.SetDefault( 42, "Application" );
      objUIMenu.SetDefault( 43, "Recent pages" );
      objUIMenu.SetDefault( 44, "Add/Open page" );
      objUIMenu.SetDefault( 45, "More pages..." );
      objUIMenu.SetDefault( 46, "More projects..." );
      objUIMenu.SetDefault( 47, "Add new page template" );
      objUIMenu.SetDefault( 48, "Hide language sign" );
      objUIMenu.SetDefault( 49, "Show language sign" );
      objUIMenu.SetDefault( 50, "Tutorial" );
      objUIMenu.SetDefault( 51, "Main menu" );
      objUIMenu.SetDefault( 52, "Install applications" );
      objUIMenu.SetDefault( 53, "Select the folder containing CAB files" );
      objUIMenu.SetDefault( 54, "Create shortcuts" );
      objUIMenu.SetDefault( 55, "Performer References" );
      objUIMenu.SetDefault( 56, "Minimize" );
      objUIMenu.SetDefault( 57, "Library" );
      objUIMenu.SetDefault( 58, "Application Map" );
      objUIMenu.SetDefault( 59, "Zoom in" );
      objUIMenu.SetDefault( 60, "Refresh" );
      objUIMenu.SetDefault( 61, "You do not have permission for this operation." );
      objUIMenu.SetDefault( 62, "Debugger" );
      objUIMenu.SetDefault( 63, "Application Distribute" );
      objUIMenu.SetDefault( 64, "Install Tutorial" );
      objUIMenu.SetDefault( 65, "Zoom out" );
      objUIMenu.SetDefault( 66, "Link Event to Action" );
      objUIMenu.SetDefault( 67, "Default Properties" );
      objUIMenu.SetDefault( 68, "Edit Performer" );
      objUIMenu.SetDefault( 69, "Save as..." );
    }
    #endregion

    /// <summary>
    /// Interface to the PropertyTypes registation
    /// </summary>
    /// <param name="tp">Type of a class</param>
    /// <returns>The correct clsPropertyDesc for a type</returns>
    public clsPropertyDesc GetPropDesc( Type tp ) {
      // The lookup is delegated to the per-instance PropertyTypes registry, which AddPropType
      // fills.
      return objPropType.GetPropType(tp);
    }	    		

    #region handle default values for any property-window
    /// <summary>
    /// 255 matches none of the TMFUNC codes, so it marks that no timer function has been requested
    /// yet.
    /// </summary>
    private byte byTmFunc = 255;
    private bool bLoading = false;
    private bool bUnconditionalClose = false;
    private PropertyTypes objPropType = new PropertyTypes();

    public void AddPropType( clsPropertyDesc pdc ) {
      objPropType.AddPropType(pdc);
    }
    #endregion

    #region interface for the propery window to return to design mode
    public frmDesignMain  objDesignMain = null;
    public bool ReturnToDesign {
      get {
        return bReturnToDesign;
      }
    }
    #endregion

    #region handle toolbox on main
    /// <summary>
    /// Multiplexed toolbox query: a null sender returns the toolbox's visibility, a boxed 1 clears
    /// TopMost, and a boxed 2 closes and forgets the toolbox; those two return true, and any other
    /// value returns false. For example, passing (object)2 while the toolbox is open closes it and
    /// returns true.
    /// </summary>
    public static bool onToolboxOnShow( object sender ) {
      if( sender == null )
	return ToolboxOnShow;
      int nFn = 0;
      try {
        // A sender that is not a boxed int throws here; the catch leaves nFn at 0, which falls
        // through to return false.
        nFn = (int)sender;
      } catch { }
      if( objToolBox == null )
	return false;
      // A disposed form cannot be shown again, so the stale reference is cleared and later checks
      // see null.
      if( objToolBox.IsDisposed ) {
	objToolBox = null;
	return false;
      }
      if( nFn == 1 ) {
	objToolBox.TopMost = false;
	return true;
      }
      if( nFn == 2 ) {
        objToolBox.Close();
	objToolBox = null;
	return true;
      }
      return false;
    }

    /// <summary>
    /// Reports whether the toolbox is currently visible, clearing the static reference when it
    /// points to a disposed form.
    /// </summary>
    public static bool ToolboxOnShow {
      get {
        if( objToolBox == null )
	  return false;
	if( objToolBox.IsDisposed ) {
	  objToolBox = null;
	  return false;
	}
	return objToolBox.Visible;
      }
    }
	
    public static void RestoreToolbox() {
      if( objToolBox != null ) {
	if( objToolBox.IsDisposed ) {
	  objToolBox = null;
	  return;
	}
        // In run mode the toolbox is closed and dropped; in design mode it is shown again through
        // ShowNonModule.
        if( clsAppGlobals.RunMode ) {
	  objToolBox.Close();
	  objToolBox = null;
	} else {
	  clsAppGlobals.ShowNonModule( objToolBox );
	}
      }
    }

    public static void CloseToolbox() {
      if( objToolBox != null ) {
	if( objToolBox.IsDisposed ) {
	  objToolBox = null;
	  return;
	}
        objToolBox.Close();
        objToolBox.Dispose(); // Mono ignores Close while a modal dialog (Performer types) runs
	objToolBox = null;
      }
    }

    /// <summary>
    /// Records the toolbox and property-window states into stt and hides those windows;
    /// clsAppGlobals.OnRestoreWindowsStates is wired to clsEPDesignTools.RestoreWindowsStates,
    /// which takes the same kind of record.
    /// </summary>
    public void GetWindowsStates( DesignWindowsStates stt ) {
      stt.ToolBox = enumWinState.hidden;
      // Only a visible toolbox that is also TopMost is recorded and hidden; a visible toolbox that
      // is not TopMost stays on screen while its state still reads hidden.
      if( ToolboxOnShow && objToolBox.TopMost ) {
        stt.AddTopMost(objToolBox);
	objToolBox.Hide(); // don't close
      }

      stt.Property = enumWinState.hidden;

      // The property window is graded as hidden, onShow or TopMost, and is hidden whenever it was
      // showing, whatever its grade.
      if (clsEPDesignTools.PropertyOnShow) 
      {
        stt.Property = enumWinState.onShow;
        if( clsEPDesignTools.frmProperty.TopMost ) {
          stt.Property = enumWinState.TopMost;
	}
	clsEPDesignTools.frmProperty.Hide();
      }
    }
    #endregion

    #region Clipboard handling
    public static PerformerSaver GetClipboardData() {
      return clipboardData;
    }
    #endregion

    /// <summary>
    /// Derives the registration flags from byte 44 of objWin.RetBytes. Example: 5 gives bRegOK
    /// true, bRegReady false and byVersion 5; 2 gives bRegReady true and bRegOK false; because the
    /// bytes are signed, a negative value fails the bRegOK test.
    /// </summary>
    public static void resetX() {
      SByte[] buffers = objWin.RetBytes;
      bRegOK    = buffers[44] > 2 && buffers[44] < 100;	// per level MUST be < 100
      byVersion = (byte)buffers[44];
      bRegReady = buffers[44] == 2;
      // Bytes 26 and 27 form a little-endian 16-bit language ID; for example, 9 and 4 give (4 <<
      // 8) + 9 = 1033, which is passed to the application, when there is one, and to objUIText.
      nLang = (buffers[27] << 8) + buffers[26];
      if( objApp != null )
        objApp.nUILangID = nLang;
      objUIText.SetLanguageID( nLang );
    }

    /// <summary>
    /// Clears only the flags and version; nLang and the language already applied to objUIText stay
    /// as they were.
    /// </summary>
    public static void resetY() {
      bRegOK    = false;
      bRegReady = false;
      byVersion = 0;
    }

    public static void ResetAds() {
      objAds = null;
    }

    #region external call
    /// <summary>
    /// Static entry point for outside callers; sender is ignored, and the message goes to logError
    /// with null as its third argument.
    /// </summary>
    public static void LogError( object sender, string sInfo, string sMsgUser ) {
      frmMain.logError( sInfo, sMsgUser, null );
    }

    public bool Loggedin() {
      return objUser != null;
    }

    public string LoggedinUsername() {
      // Returns an empty string rather than null when nobody is logged in.
      if( objUser != null )
	return objUser.AccName;
      return "";
    }

    public int FindUserPrj() {
      // Returns -1 when nobody is logged in; otherwise the logged-in user's FindUserPrj decides
      // the result.
      if( objUser != null )
	return objUser.FindUserPrj();
      return -1;
    }

    public void OnPrjNameChange( int PrjID, string newName ) {
      // Each open window that shows projects gets the new name; a window that is not open is
      // skipped.
      if( prjExplorer != null )
        prjExplorer.changePrjname( PrjID, newName );
      if( objTasks != null )
        objTasks.changePrjname( PrjID, newName );
    }

    public void ReloadPrj( int ParentID, clsPrj objPrj ) {
      if( prjExplorer != null )
        prjExplorer.ReloadPrj( ParentID, objPrj );
      if( objTasks != null )
        objTasks.ReloadPrj( ParentID, objPrj );
    }

    /// <summary>
    /// Returns true at once if closing is already under way, so repeated requests do not re-arm the
    /// timer; otherwise it stores the close code and starts timer1 at 10 ms, leaving the work to
    /// happen after the caller's event has returned.
    /// </summary>
    private bool CloseApp( object sender ){
      if( bClosing )
	return true;
      byTmFunc = TMFUNC_CLOSE;
      timer1.Interval = 10;
      timer1.Enabled = true;
      return true;
    }
    /// <summary>
    /// Same deferral as CloseApp, but it stores the shutdown code.
    /// </summary>
    private bool shutdownApp( object sender ){
      if( bClosing )
	return true;
      byTmFunc = TMFUNC_SHUTDOWN;
      timer1.Interval = 10;
      timer1.Enabled = true;
      return true;
    }
    public bool IsClosing {
      get {
	return bClosing;
      }
    }
    #endregion

    #region DB Connections

    /// <summary>
    /// Collects every connection string of the project into an array; with no rows the result is
    /// null, not an empty array, so callers must check for null.
    /// </summary>
    public EPConnectionString[] GetDBConnections() {
      EPConnectionString[] objConns = null;
      int n;
      clsRec objRec = objPrj.GetAllConnectionStrings();
      if( objRec.dr.Read() ) {
        bool bReading;
        do {
          EPConnectionString objConn = new EPConnectionString();
          // ReadConnectionString's return value decides whether another pass runs; the object
          // filled in this pass is appended either way.
          bReading = ReadConnectionString( objRec, objConn );
          // Only in run mode is a RegDataSource built over the new connection and asked for its
          // connection string.
          if( clsAppGlobals.RunMode ) {
            RegDataSource objSource = new RegDataSource(objConn);
            objSource.GetConnectionString();
          } 
          // The array grows by one slot per row with a full copy; for three rows, arrays of length
          // 1, 2 and 3 are created, copying 0, 1 and then 2 earlier entries.
          if( objConns == null ) {
	    n = 0;
            objConns = new EPConnectionString[1];
          } else { 
            n = objConns.Length;
            EPConnectionString[] ptr = objConns;
            objConns = new EPConnectionString[n+1];
            for( int idx=0; idx<n; idx++ )
              objConns[idx] = ptr[idx];
          }
          objConns[n] = objConn;
        } while( bReading );
      }
      // The record is closed whether rows were found or not, but an exception thrown inside the
      // loop would skip this call.
      objRec.Close();
      return objConns;
    }
    #endregion

    #region Execute Actions from Events

    /// <summary>
    /// Runs the action attached to an event as a task; a null action is ignored. The project is
    /// reached through the static objMainForm, which must be set before this method is called.
    /// </summary>
    public void ExecuteAction( 
      EPControl.clsAction act, 
      object sender, 
      EPControl.EPSTDEventArgs e,
      int nEventID 
    ) {
      if( act == null )
	return;

      clsTask objTask;
      // A method ID of -100 marks an action that stands for a whole task: an already attached task
      // is reused, and otherwise the root task is loaded by the action's nID; any other action is
      // loaded by its nID and wrapped alone in a new one-action task.
      if( act.nMethodID == -100 ) {
        if( act.objTask != null )
          objTask = act.objTask;
        else
          objTask = objMainForm.objPrj.LoadRootTask( act.nID );		// (Load actions also)
      } else {
        objTask = new clsTask();
        objTask.objActions = new clsAction[1];
        objTask.objActions[0] = objMainForm.objPrj.LoadAction( null, act.nID );
      }

      // LoadRootTask may return null, in which case nothing is executed.
      if( objTask != null ) {
	ExecuteTask( objTask, sender, e, nEventID, null );
      }
    }
    #endregion

    #region Trace and Debug(Breakpoints) handling

    public TraceList objTrace = null;
    #endregion

    #region Undo & Redo
    private int nCodeLen = 1;

    private int nHotkeyF1 = 0;
    private int nHotkeyF2 = 0;
    private bool bF2success = false;
    private bool bF1success = false;
    private int nHotkeyW = 0;
    private bool bWsuccess = false;
    private int nHotkeyESC = 0;
    private bool bHotkeyESC = false;
    private clsUndoRedo objUndoRing = new clsUndoRedo();
    #endregion

    #region Delta Receiver
    public clsDeltaReceiver objDeltaReceiver = new clsDeltaReceiver();
    public bool bCannotApplyDelta = false;
    #endregion

    #region Language Indicator
    private frmLang langIndicator = null;			// Local Language indicator
    #endregion

    #region Help and Reference
    public frmTutorial objTutorial	= null;
    private bool bHasTutorial		= false;
    public frmTutorial objHelpWin	= null;
    public frmTutorial objRef		= null;
    private bool bHasRef		= false;
    #endregion

    private bool bShowTutorial = false;

    private bool bReturnToDesign = false;

    private int[] anDesignPages = null;
    private bool logActs = false;
    private int nCallLevel = 0;
    public bool bChangingRunDesignState = false;
    protected bool bSettingMode = false;
    protected EPControl.clsAssemblies objLoadables = null;
    private EPControl.clsTypes[] loadableTypes = null;
    private bool bAppLoaded = false;
    public frmSplash objSplash = null;
    private bool bClosing = false;

    /// <summary>
    /// InitializeComponent runs first so that the timers and other designer fields exist before
    /// anything else touches them.
    /// </summary>
    public frmMain() {
      //
      // Required for Win Form Designer support
      //
      InitializeComponent();

      // The project database must exist before the clsAppGlobals wiring below, because GetActions
      // and RequestSavePage are bound to methods of this object.
      objPrj = new clsPrjDB();

      this.onMenuSwitchWindow = new EventHandler( onSwitchWindow );

      #region AppGlobals (Notify Funcs)
      clsAppGlobals.LoadConnectionString      = new fnLoadConnectionString( LoadConnectionString );
      clsAppGlobals.GetPageByID		      = new fnGetPageByID( OpenShowPage );
      clsAppGlobals.SetupScreenSaver	      = new fnBoolNotify( SetupScreenSaver );
      clsAppGlobals.ExitScreenSaver	      = new fnSimpleNotify( ExitScreenSaver );
      clsAppGlobals.ParsePerformerID	      = new fnFindPerformerID( ParsePerformerID );
      clsAppGlobals.hfnOpenPropertyWindow     = new EventHandler( OpenProperties );
      clsAppGlobals.OnTranslate		      = new fnTranslate( OnTranslate );
      clsAppGlobals.OnSetDeltaSchedule	      = new CallFramework( OnScheduleDeltaUpdate );
      clsAppGlobals.OnCreateAction	      = new EventHandler( OnCreateAction );
      clsAppGlobals.OnAssignActions	      = new EventHandler( OnAssignActions );
      clsAppGlobals.OnAddPageMenus	      = new fnAddPageMenus( addPageMenus );
      clsAppGlobals.BeforeDeleteChild	      = new fnNotifyFramework( BeforeDeleteChild );
      clsAppGlobals.CreateMainMenu	      = new fnCreateMenu( createMainMenu );
      clsAppGlobals.CreatePerformerMenu	      = new fnCreatePerformerMenu( createPerformerMenu );
      clsAppGlobals.OnHidePage		      = new NotifyFramework( onHidePage );
      clsAppGlobals.ShowDialogConnectionString = new fnShowDialogConnectionString( ShowDialogConnectionString );
      clsAppGlobals.WriteLog                   = new fnSingString( WinUtil.WriteLog );
      clsAppGlobals.SetKioskMode	      = new CallFramework( SetKioskMode );
      clsAppGlobals.OnPageShow		      = new NotifyFramework( OnPageShow );
      clsAppGlobals.CheckPagePermission	      = new NotifyFramework( hasPagePermission );
      clsAppGlobals.ShowMainDesignWindow      = new NotifyFramework( showMainDesignWin );
      clsAppGlobals.OnSetHandler	      = new SelectHandler( OnSelectHandler );
      clsAppGlobals.onPerformerNameChange     = new NotifyFramework( OnPerformerNameChange );
      clsAppGlobals.DoCopy		      = new EventHandler( mnuCopy );
      clsAppGlobals.DoPaste		      = new EventHandler( mnuPaste );
      clsAppGlobals.OnShowPageMap	      = new EventHandler( ShowPageMap );
      clsAppGlobals.OnGetWindowsStates	      = new fnGetWindowsStates( GetWindowsStates );
      clsAppGlobals.OnRestoreWindowsStates    = new fnGetWindowsStates( clsEPDesignTools.RestoreWindowsStates );
      clsAppGlobals.OnPageLoadCompleted	      = new EventHandler( OnPageLoadCompleted );
      clsAppGlobals.OnSetFormBounds	      = new fnShowSelectionDialog( setFormBounds );
      clsEPDesignTools.onShowToolBox	      = new EventHandler( onOpenToolBox );
      clsAppGlobals.OnUncoverForm	      = new NotifyFramework( onUncoverForm );
      clsAppGlobals.ToolboxOnShow	      = new NotifyFramework( onToolboxOnShow );
      clsAppGlobals.InDesignMode	      = new NotifyFramework( pageInDesign );
      clsAppGlobals.OnDesignPageClosing	      = new NotifyFramework( onDesignPageClosing );
      clsAppGlobals.OnDesignPageStateChange   = new CallFramework( onDesignPageStateChange );
      clsAppGlobals.GetNewPerformerID	      = new fnGetIntInfo( OnGetNewPerformerID );
      clsAppGlobals.ClearControlSelection     = new fnGetIntInfo( OnClearControlSelection );
      clsAppGlobals.OnRefreshEvents	      = new fnSimpleNotify( onRefreshEvents );
      clsAppGlobals.OnGetUIdesigner	      = new fnGetUIdesigner( getUIdesigner );
      clsAppGlobals.DisableKeyDown	      = new fnNotifyFramework( onDisableKeyDown );
      clsAppGlobals.showPerformerInPropWindow = new NotifyFramework( onShowPerformerInPropWindow );
      clsAppGlobals.Design_DeleteControl      = new fnNotifyFramework( clsEPDesigner.onDesign_DeleteControl );
      clsAppGlobals.OnGetPropertyOnShow	      = new fnGetBool( onGetPropertyOnShow );
      clsAppGlobals.OnAddAppMinimizeHandler   = new fnHookSimpleEvent( clsEPDesignTools.SetOnAppMinimize );
      clsAppGlobals.ClosePropertyWindow	      = new fnSimpleNotify( clsEPDesignTools.closePropertyWindow );
      clsAppGlobals.SetControlDesigner	      = new fnMakeControlRelation( clsEPDesignTools.SetControlDesigner );
      clsAppGlobals.SendDesignKey	      = new fnSendDesignKey( onSendDesignKey );
      // A delegate captures the objPrj instance present at this moment, so assigning a new
      // clsPrjDB to objPrj later leaves these two callbacks on the old one.
      clsAppGlobals.GetActions		      = new fnGetMethodActions( objPrj.GetActions );
      clsAppGlobals.RequestSavePage	      = new fnNotifyFrameworkByPage( objPrj.SavePage );
      #endregion
    }

    /// <summary>
    /// Besides the designer components, the static links objMainForm, objWin and objApp are set to
    /// null on explicit disposal, so any code that reads them afterwards sees null.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        if( components != null )
          components.Dispose();
        if( objMainForm != null )
          objMainForm = null;
        if( objWin != null )
          objWin = null;
        if( objApp != null )
          objApp = null;
      }
      base.Dispose( disposing );
    }

    public EPControl.LibItemData objLibItem = null;

    public EPControl.NotifyFramework OnDebug = null;
    public EPControl.NotifyFramework OnDebugTaskFinish = null;

    public frmLib objLib = null;
    private frmDebugger objDebugger = null;
    public frmPrjExplorer prjExplorer = null; 
    
    private clsUser objUser = null;
    public clsPrjDB objPrj = null;
    public clsRecentPages objRecentPages = null;

    public EPControl.clsPageRing objPageRing = new EPControl.clsPageRing( 180 );

    private bool bActivated = true;
  }
  #endregion
}
