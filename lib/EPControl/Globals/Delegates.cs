// The callback delegate types through which the library calls back into the main program
// (clsAppGlobals holds one field of each; frmMain fills them when it starts).
using System;
using System.Reflection;
using System.Windows.Forms;

namespace EPControl
{
	/// <summary>Tells the framework about an object; the handler returns whether it acted.</summary>
	public delegate bool NotifyFramework(object sender);
	/// <summary>Reports an error: sInfo goes to the log, sMsgUser is what the user sees.</summary>
	public delegate void NotifyInfo(object sender, string sInfo, string sMsgUser);
	/// <summary>A plain framework call with event arguments.</summary>
	public delegate void CallFramework(object sender, EventArgs e);
	/// <summary>Passes an object with some data (e.g. a designer and the performer it added).</summary>
	public delegate void fnNotify(object sender, object data);
	/// <summary>Selects or removes the handler of an event of a performer.</summary>
	public delegate bool SelectHandler(IPerformer p, IEvent ev);
	/// <summary>A performer of a loaded assembly type was added (bAdding) or deleted.</summary>
	public delegate void NotifyFrameworkControlChange(IPerformer sender, int nAssemblyIndex, int nTypeIndex, bool bAdding);
	public delegate void fnAddPageMenus(ContextMenu menu);
	/// <summary>Switches something on or off (e.g. the screen saver of a kiosk application).</summary>
	public delegate void fnBoolNotify(bool bOn);
	/// <summary>Returns the names of the pages ("Application" for the application) that use an assembly.</summary>
	public delegate string[] fnCheckAssemblyUsed(clsTypeAssembly objFile, dlgDelType dlg);
	public delegate ContextMenu fnCreateMenu(ContextMenu menu);
	public delegate ContextMenu fnCreatePerformerMenu(ContextMenu menu, IPerformer p, Form frmOwner);
	public delegate string fnDBgetActionTaskname(int ID, bool IsTask);
	public delegate clsTask fnFillTask(int nTaskID);
	public delegate EPForm fnFindPageByHandle(IntPtr hWnd);
	public delegate IPerformer fnFindPerformer(int PageID, int ctrlID, bool bCreate, bool bShow);
	public delegate void fnFindPerformerID(IPerformer p, out int PageID, out int ctrlID);
	public delegate clsAction fnGetAction(Form caller, clsAction action);
	public delegate clsPerformerActions[] fnGetActions(Form caller);
	public delegate bool fnGetBool();
	public delegate int fnGetIntInfo(object sender);
	public delegate stPropertySelection[] fnGetLanuagesInUse();
	public delegate clsAction[] fnGetMethodActions(int nPageID, int nControlID, int nMethodID);
	public delegate string fnGetnameByID(int pageID);
	public delegate EPForm fnGetPageByID(int nPageID);
	public delegate clsPerformer[] fnGetPerformers(Form caller);
	public delegate Form fnGetSpecialFormByID(int ID);
	public delegate IEPUIDesigner fnGetUIdesigner(IPerformer pr, EPForm page);
	public delegate void fnGetWindowsStates(DesignWindowsStates stt);
	public delegate void fnHookSimpleEvent(EventHandler eh);
	public delegate void fnIntNotify(int nID);
	/// <summary>Fills objConn (by its ConnectionID) from the project's connections; false when not found.</summary>
	public delegate bool fnLoadConnectionString(EPConnectionString objConn);
	public delegate clsTask fnLoadEventHandler(bool IsAction, int ID);
	public delegate void fnMakeControlRelation(Control parent, Control ctrl);
	public delegate void fnNotifyFramework(EPForm page, IPerformer item);
	public delegate void fnNotifyFrameworkByPage(EPForm frm);
	/// <summary>Called while loading with every assembly whose types are being created.</summary>
	public delegate void fnOnAssemblyUsed(Assembly objAssembly);
	public delegate void fnOnEPFormResize(EPForm page, FormWindowState previousState);
	public delegate void fnOnSaveAssemblies(clsTypeAssembly[] objAssemblies);
	public delegate int fnRegistertypes(clsTypes objTypes);
	public delegate void fnRemoveAssembly(int AssemblyID);
	public delegate bool fnRequestActions(Form frmOwner, clsPropActionsDesc propDesc, ref object retValue);
	public delegate bool fnRequestPage(Form frmOwner, clsPropPageDesc prop, ref object retValue);
	public delegate bool fnRequestPerformer(Form frmOwner, clsPropPerformerDesc prop, Type tp, ref object retValue);
	public delegate bool fnRequestProperty(Form frmOwner, IPerformer owner, ref clsPropPerformerProp objProperty, ref object retValue);
	public delegate void fnSaveClientSetting(PropClientSettingsDesc obj);
	public delegate bool fnSelectProperty(Form frmOwner, IPerformer owner, ref clsPerformerProp objProperty);
	public delegate void fnSendDesignKey(object sender, EPForm page, int keyType, EPKeyEventArgs epArgs);
	/// <summary>Shows the connection dialog for objConn owned by frmOwner; true when the user accepted it.</summary>
	public delegate bool fnShowDialogConnectionString(Form frmOwner, EPConnectionString objConn);
	public delegate bool fnShowSelectionDialog(Form form, ref object flag);
	public delegate void fnSimpleNotify();
	public delegate void fnSingString(string s);
	public delegate void fnTranslate(clsUIMenuitem menuItem);
}
