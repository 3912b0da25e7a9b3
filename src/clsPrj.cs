/*
 * clsPrj lets the designer's property grid show and edit one project's name, home page and
 * security setting. The static constructor builds the localizable text sets that all instances
 * share. The instance constructor fills propDescs with the three descriptor objects. The indexer
 * copies the current field values into those descriptors before handing them out. OnPropertyChange
 * reads edited values back from the descriptors and passes accepted changes to
 * frmMain.objMainForm.objPrj. The method and event members of IPerformer report none and return
 * empty results.
 */
using System.Drawing;
using System;
using EPControl;
using System.Web.UI.WebControls;
using System.Web;
using System.Drawing.Imaging;
using System.Data.OleDb;
using System.Web.UI;
using System.Reflection.Emit;

namespace EP
{
	/// <summary>
	/// Zusammenfassung für clsPrj.
	/// </summary>
	public class clsPrj : EPControl.IPerformer, EPControl.Iepid, EPControl.IProperties, EPControl.IUIResource
	{
		#region Constants
		private const short VERSION=1;
		private const ushort CatID		=3;
		private const short MethodCount	=0;
		#endregion

		/// <summary>
		/// The descriptor array order must match ID_Name, ID_HomePage and ID_Protected, because
		/// GetDescObject indexes it by those IDs.
		/// </summary>
		// The type's texts, property names and descriptions (the fields of the Iepid region).
		static clsPrj(){
			// objUIType holds two texts: index 0 is read by StaticTypeName and index 1 by
			// StaticDescription. Both PROPNames and PROPDescs need at least PropertyCount (3)
			// entries, or the loop below throws IndexOutOfRangeException.
			objUIType = new EPControl.clsUIMessages(2, 0, "System", 5900, "Project type");
			objUIType.SetDefault(0, "Project");
			objUIType.SetDefault(1, "A project of the application: a group of pages");
			PROPNames = new string[]{"Name", "HomePage", "Protected"};
			PROPDescs = new string[]{"Name of the project", "The page shown when the project is opened", "Who may use the project"};
			objUIProperty = new EPControl.clsUIMessages(PropertyCount, 0, "System", 5902, "Project properties");
			objUIPropertyDesc = new EPControl.clsUIMessages(PropertyCount, 0, "System", 5905, "Project property descriptions");
			for(int i = 0; i < PropertyCount; i++){
				objUIProperty.SetDefault(i, PROPNames[i]);
				objUIPropertyDesc.SetDefault(i, PROPDescs[i]);
			}
		}
		public clsPrj(){
			propHomePage.bTemplate = false;
			// Field initializers run before this body, so the three descriptors already exist when
			// they are stored here.
			propDescs[0] = propName;
			propDescs[1] = propHomePage;
			propDescs[2] = propProtected;
		}
	
		#region IPerformer Member
		short EPControl.IPerformer.Version{get{return VERSION;}}
		EPControl.IEPUIDesigner grpOwner=null;
		EPControl.IEPUIDesigner EPControl.IPerformer.GroupOwner{
			get{return grpOwner;}
			set{grpOwner=value;}
		}

		private int nParentID = 0;
		int EPControl.IPerformer.ParentID{
			get{return nParentID;}
			set{nParentID=value;}
		}

		void EPControl.IPerformer.OnClosing(){}
		void EPControl.IPerformer.OnRebindData(){}
		void EPControl.IPerformer.OnLanguageChange(){}
		void EPControl.IPerformer.setRunData(string dataName, object data){}
		object EPControl.IPerformer.getRunData(string dataName){return null;}
		#endregion
		#region Iepid Member
		private static string TYPENAME;
		private static string sDesc;
		private static System.Drawing.Image DefImg;
		private static EPControl.clsUIMessages objUIType;
		private static EPControl.clsUIMessages objUIProperty;
		private static EPControl.clsUIMessages objUIPropertyDesc;

		string EPControl.Iepid.StaticTypeName{
			// The getter always returns localized text 0 of objUIType, whatever value the setter
			// stored in TYPENAME.
			get{return EPControl.clsAppGlobals.objUIText.GetText(objUIType,0);}
			set{TYPENAME=value;}
		}

		string EPControl.Iepid.StaticParentCategory{get{return "";}}
		string EPControl.Iepid.StaticCategory{
			get{
				return EPControl.clsAppGlobals.objUIText.GetText(EPControl.ep.objCtrlTypes,0);
			}
		}

		//Members
		public int nPrjID=0;
		string EPControl.Iepid.InstanceName{
			get{return sPrjName;}
			set{sPrjName=value;}
		}
		public string sPrjName="Project";

		public int nHomePageID=0;
		public string sHomePageName="";
		/// <summary>
		/// A new project starts with the security type 'specified' until the grid or setProperty
		/// changes it.
		/// </summary>
		public EPControl.enumSecurityTypes security=EPControl.enumSecurityTypes.specified;

		private System.Drawing.Image instImg=null;
		System.Drawing.Image EPControl.Iepid.ImageIcon{
			// An icon set on the instance overrides the shared DefImg, and setting null falls back
			// to DefImg.
			get{return instImg!=null? instImg : DefImg;}
			set{instImg = value;}
		}

		string EPControl.Iepid.StaticDescription{
			get{return EPControl.clsAppGlobals.objUIText.GetText(objUIType,1);}
			set{sDesc=value;}
		}

		int EPControl.Iepid.ID{
			get{return nPrjID;}
			set{nPrjID=value;}
		}

		void EPControl.IPerformer.setDefault(){}
		void EPControl.IPerformer.OnModeChange(bool bRun){}
		void EPControl.IPerformer.OnDeserialize(){}
		#endregion
		#region IProperties Member
		public bool bDirty = false;
		bool EPControl.IProperties.Changed{
			get{return bDirty;}
			// In run mode writes through this setter are ignored. Code that assigns bDirty
			// directly, as setProperty does, bypasses this check.
			set{if(!EPControl.clsAppGlobals.RunMode) bDirty = value;}
		}

		private const short ID_Name		=0;
		private const short ID_HomePage		=1;
		private const short ID_Protected =2;
		private const short PropertyCount	=3;

		private static string[] PROPNames;
		private static string[] PROPDescs;

		string EPControl.IProperties.GetPropertyName(int index){
			// An index outside 0..2 gives an empty string instead of throwing, so the ushort cast
			// only ever sees 0, 1 or 2.
			if(index<0 || index>=PROPNames.Length) return "";
			return EPControl.clsAppGlobals.objUIText.GetText(objUIProperty,(ushort)index);
		}
		string EPControl.IProperties.GetPropertyDesc(int index){
			if(index<0 || index>=PROPDescs.Length) return "";
			return EPControl.clsAppGlobals.objUIText.GetText(objUIPropertyDesc,(ushort)index);
		}
		
		/// <summary>
		/// Fixed at 3, matching PropertyCount and the length of propDescs.
		/// </summary>
		int EPControl.IProperties.Count{get{return 3;}}
		EPControl.clsPropertyDesc propName =
			new EPControl.clsPropertyDesc(ID_Name,false,"project");
		EPControl.clsPropPageDesc propHomePage =
			new EPControl.clsPropPageDesc(ID_HomePage,false,null);
		EPControl.clsPropSecurityDesc propProtected = 
			new EPControl.clsPropSecurityDesc(ID_Protected,false,null);

		private EPControl.clsPropertyDesc[] propDescs=new EPControl.clsPropertyDesc[3];

		EPControl.clsPropertyDesc EPControl.IProperties.GetDescObject(int index){
			// Unlike the indexer, this returns the stored descriptor without refreshing its value
			// or its read-only flag.
			return index<0 || propDescs==null || index>=propDescs.Length ? null : propDescs[index];
		}
		
		EPControl.clsPropertyDesc EPControl.IProperties.this[int index]{
			get{
				EPControl.clsPropertyDesc desc=null;
				switch(index){
					case ID_Name:
						// Each case loads the live field into the descriptor before returning it.
						// For index 1 the page name is set before the page ID.
						propName.objProperty.setProperty(sPrjName);
						desc = propName;
						break;
					case ID_HomePage:
						((EPControl.clsPropPage)propHomePage.objProperty).sPageName = sHomePageName;
						propHomePage.objProperty.setProperty(nHomePageID);
						desc = propHomePage;
						break;
					case ID_Protected:
						propProtected.objProperty.setProperty(security);
						desc = propProtected;
						break;
				}
				if(desc!=null){
					// The descriptor is read-only unless the main form reports admin permission
					// for nPrjID. An unknown index returns null and skips this check.
					desc.bReadOnly = !frmMain.objMainForm.HasAdminPermission(nPrjID, false, frmMain.objMainForm);
				}
				return desc;
			}
		}

		void EPControl.IProperties.setProperty(int index,object key,object oValue){
			// A null value changes nothing. Any other value sets bDirty before the switch, so
			// index 1, which has no case here, still marks the object dirty without storing
			// anything.
			if(oValue == null) return;
			this.bDirty = true;
			switch(index){
				case ID_Name:
					sPrjName =(string)oValue;
					propName.objProperty.setProperty(sPrjName);
					break;
				case ID_Protected:
					// The value must be an enumSecurityTypes, otherwise the cast throws.
					security =(EPControl.enumSecurityTypes) oValue;
					propProtected.objProperty.setProperty(security);
					break;
			}
		}

		object EPControl.IProperties.getProperty(int index,object key){
			// The value is read through the indexer, so the descriptor is refreshed from the
			// fields (and the permission re-checked) before getCoreValue is called.
			EPControl.clsPropertyDesc desc=((EPControl.IProperties)this)[index];
			if(desc==null || desc.objProperty==null) return null;
			return desc.objProperty.getCoreValue(key);
		}

		void EPControl.IProperties.OnPropertyChange(int index, object rawData, ref bool bReload){
			// Any exception in this block is swallowed, so the fields and the main form may be
			// left partly updated.
			try{
			bool bChanged = true;
			switch(index){
				case ID_Name:
					// The grid has already written the edited value into the descriptor. An empty
					// name, or one CheckPrjNewName rejects, is replaced there by the old sPrjName.
					string newName = (string) propName.objProperty.getValue();
					if(newName.Length== 0){
						propName.objProperty.setProperty(sPrjName);
					}else if(!frmMain.objMainForm.objPrj.CheckPrjNewName(nPrjID, newName)){
						propName.objProperty.setProperty(sPrjName);
					}else{
						sPrjName = newName;
						frmMain.objMainForm.OnPrjNameChange(nPrjID,sPrjName);
					}
					// This runs in all three branches, with either the old name or the accepted
					// new one.
					frmMain.objMainForm.objPrj.UpdatePrjName(nPrjID, sPrjName);
					break;
				case ID_HomePage:
					// Both the page ID and its name are taken from the descriptor's clsPropPage.
					nHomePageID = (int) propHomePage.objProperty.getValue();
					sHomePageName = ((EPControl.clsPropPage)propHomePage.objProperty).sPageName;
					frmMain.objMainForm.objPrj.UpdatePrjHomePage(this);
					break;
				case ID_Protected:
					security = (EPControl.enumSecurityTypes)propProtected.objProperty.getValue();
					frmMain.objMainForm.objPrj.UpdatePrjSecurity(this);
					break;
				default:
					bChanged = false;
					break;
			}
			// The change is marked through the Changed setter, so in run mode nothing is marked.
			// An unknown index leaves the flag as it is.
			if(bChanged) ((EPControl.IProperties)this).Changed = true;
			}catch{}
		}
		#endregion

		#region IPerformer Properties/Methods
		private static EPControl.clsMethod[] methods = null;
		/// <summary>
		/// The project exposes no actions: the count is 0 and getMethod returns null for every
		/// index.
		/// </summary>
		int EPControl.IPerformer.getMethodCount(){return 0;}
		/// <summary>
		/// Retry is returned for any method and action, because there are no parameters to set.
		/// </summary>
		System.Windows.Forms.DialogResult EPControl.IPerformer.SetActionParameters(EPControl.clsMethod Method, EPControl.clsAction objAct){return System.Windows.Forms.DialogResult.Retry;}
		void EPControl.IPerformer.DO(EPControl.clsAction objAction,System.Object sender,EPControl.EPSTDEventArgs e){}
		void EPControl.IPerformer.OnSetMethodParameter(EPControl.clsMethod Method){}
		EPControl.clsMethod EPControl.IPerformer.getMethod(int index){return null;}
		#endregion
		#region IPerformer Event Members
		static short eventCount=0;
		private static string[] EventNames;
		private static string[] EventDescs;

		/// <summary>
		/// eventCount is 0, and every event lookup returns an empty string or null.
		/// </summary>
		string EPControl.IPerformer.getEventNameByID(int eventID){ return ""; }
		string EPControl.IPerformer.getEventDescByID(int eventID){return "";}
		int EPControl.IPerformer.getEventCount(){return eventCount;}
		EPControl.IEvent EPControl.IPerformer.getEventByIndex(int Index){return null;}
		EPControl.IEvent EPControl.IPerformer.getEventByID(int eventID){return null;}

		#endregion

		#region IUIResource Members

		public EPControl.IUIText[] GetUITexts() {
			// These are the three shared text sets from the static constructor, in the order type
			// texts, property names, property descriptions.
			return new EPControl.IUIText[] { objUIType, objUIProperty, objUIPropertyDesc };
		}

		#endregion

		/// <summary>
		/// The project reports no files to distribute.
		/// </summary>
		public string DistributionFiles() {
			return "";
		}
	}
}
