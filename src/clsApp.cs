/*
 * Holds the application-wide performer: a fixed table of 38 property descriptors, 16 callable
 * methods, two events and a list of application-level child performers. Property values live in
 * the descriptors. The typed accessors, the IProperties members and DO all read them through
 * getCoreValue and write them through setProperty. Storage runs through CopyToMem and GetFromMem,
 * which hand the object to BinaryFormatter. GetObjectData writes the values and each child's bytes
 * with its type's assembly file, and the serialization constructor loads those types before
 * reading each child back. The action log and debug trace are append-only writers that are opened
 * on demand and closed by OnClosing, while the icon picture and the events are rebuilt rather than
 * stored.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// The application performer: the one object of an application file that stands for the
	/// application as a whole (frmMain.objApp; page 0, performer 0). It has the application's
	/// properties (name, type, kiosk exit code, security, debug trace, action log, UI language,
	/// run data, icon ...), the methods actions can call on the application, the events Started
	/// and Closing, and the application-level performers (children that belong to no page, e.g.
	/// database connections). It is kept in the AppData row 1 of the file through CopyToMem and
	/// GetFromMem. Same shape as clsPrj (the project performer).
	/// </summary>
	[Serializable]
	public class clsApp : IPerformer, Iepid, IProperties, IUIResource, ISerializable
	{
		#region Constants
		/// <summary>
		/// Returned by the Version property of IPerformer; it is separate from DATA_VERSION, the
		/// layout number written into the stored form.
		/// </summary>
		private const short VERSION = 1;
		/// <summary>Layout version of the stored form (CopyToMem).</summary>
		private const int DATA_VERSION = 1;

		// Property indexes. Several are read by number elsewhere: 0 (name), 2 (type), 3 (show the
		// main window), 4 (kiosk exit code), 5 and 6 (enumAppProps), 8 (enumProperties.et_Security),
		// 11 (run data), 20 (icon), 37 (notice picture).
		public const int ID_Name = 0;
		public const int ID_Description = 1;
		public const int ID_AppType = 2;
		public const int ID_ShowMainWindow = 3;
		public const int ID_ExitCode = 4;
		public const int ID_LogActions = 5;
		public const int ID_DataCheck = 6;
		public const int ID_Debug = 7;
		public const int ID_Security = 8;
		public const int ID_UseBackground = 9;
		public const int ID_UILanguage = 10;
		public const int ID_RunData = 11;
		public const int ID_CoverDesktop = 12;
		public const int ID_AllowHidden = 13;
		public const int ID_DisableF2 = 14;
		public const int ID_ActionLogFile = 15;
		public const int ID_TraceFile = 16;
		public const int ID_Version = 17;
		public const int ID_Company = 18;
		public const int ID_Copyright = 19;
		public const int ID_Icon = 20;
		public const int ID_Author = 21;
		public const int ID_WebSite = 22;
		public const int ID_Email = 23;
		public const int ID_Telephone = 24;
		public const int ID_Address = 25;
		public const int ID_Comments = 26;
		public const int ID_ProductName = 27;
		public const int ID_ProductCode = 28;
		public const int ID_HelpFile = 29;
		public const int ID_ReadMeFile = 30;
		public const int ID_LicenseFile = 31;
		public const int ID_ReleaseDate = 32;
		public const int ID_SupportSite = 33;
		public const int ID_Keywords = 34;
		public const int ID_Title = 35;
		public const int ID_Category = 36;
		public const int ID_NoticeImage = 37;
		/// <summary>
		/// Length of propDescs and of the two property text tables, and the bound every IProperties
		/// index check compares against. A new property needs an ID here, an entry in
		/// createProperties, and a name and description in the static constructor.
		/// </summary>
		public const int PropertyCount = 38;

		// Methods (clsAction.nMethodID). 15 is what the language sign calls on a right click.
		public const int MT_Exit = 0;
		public const int MT_GotoHomePage = 1;
		public const int MT_ShowPage = 2;
		public const int MT_LogOn = 3;
		public const int MT_LogOff = 4;
		public const int MT_ChangePassword = 5;
		public const int MT_RuntimeSettings = 6;
		public const int MT_StartTrace = 7;
		public const int MT_StopTrace = 8;
		public const int MT_WriteTrace = 9;
		public const int MT_StartActionLog = 10;
		public const int MT_StopActionLog = 11;
		public const int MT_SetRunData = 12;
		public const int MT_Minimize = 13;
		public const int MT_Restore = 14;
		public const int MT_SwitchLanguage = 15;
		/// <summary>
		/// objUIMethod holds two texts per method, the name at 2i and the description at 2i+1,
		/// which is why it is sized MethodCount * 2; SwitchLanguage (15) uses slots 30 and 31.
		/// </summary>
		public const int MethodCount = 16;

		// Events.
		public const int EV_Started = 0;
		public const int EV_Closing = 1;
		/// <summary>
		/// Event IDs double as indexes into events and, doubled, into objUIEvent.
		/// </summary>
		public const int EventCount = 2;

		/// <summary>
		/// Dialog filters given to the file descriptors: FILE_FILTER for the log, trace, help,
		/// read-me and licence files, IMAGE_FILTER for the icon and the notice picture.
		/// </summary>
		private const string FILE_FILTER = "All files (*.*)|*.*";
		private const string IMAGE_FILTER = "Images (*.bmp;*.jpg;*.gif;*.png;*.ico)|*.bmp;*.jpg;*.gif;*.png;*.ico|All files (*.*)|*.*";
		#endregion

		#region declarations
		/// <summary>
		/// Text tables shared by every instance. The static constructor fills in English defaults,
		/// and clsAppGlobals.objUIText looks up the current language's text in them by slot.
		/// </summary>
		private static clsUIMessages objUIType = new clsUIMessages(2, 0, "System", 5770, "Application type");
		private static clsUIMessages objUIProperty = new clsUIMessages(PropertyCount, 0, "System", 5772, "Application properties");
		private static clsUIMessages objUIPropertyDesc = new clsUIMessages(PropertyCount, 0, "System", 5810, "Application property descriptions");
		private static clsUIMessages objUIMethod = new clsUIMessages(MethodCount * 2, 0, "System", 5850, "Application methods");
		private static clsUIMessages objUIEvent = new clsUIMessages(EventCount * 2, 0, "System", 5884, "Application events");
		/// <summary>
		/// Built once by getMethods and then shared, so the method names and descriptions are those
		/// of the language current at the first call.
		/// </summary>
		private static clsMethod[] methods = null;
		/// <summary>
		/// Blank 16x16 picture that ImageIcon returns when no icon file can be loaded; it is made
		/// on first need and shared by all instances.
		/// </summary>
		private static Image DefImg = null;

		/// <summary>
		/// One descriptor per property, indexed by the ID_ constants; the descriptor's objProperty
		/// holds the value itself.
		/// </summary>
		private clsPropertyDesc[] propDescs;
		/// <summary>
		/// Application-level performers, held as IPerformer. GetObjectData stores them one by one
		/// rather than as a list.
		/// </summary>
		private ArrayList children = new ArrayList();
		[NonSerialized]
		private clsEPEvent[] events;
		[NonSerialized]
		private IEPUIDesigner grpOwner = null;
		[NonSerialized]
		private StreamWriter swLog = null;
		[NonSerialized]
		private StreamWriter swTrace = null;
		[NonSerialized]
		private Image instImg = null;
		/// <summary>
		/// GetObjectData does not write this, so a loaded application starts with ParentID 0;
		/// nAppID, in contrast, is stored under "id".
		/// </summary>
		private int nParentID = 0;
		private int nAppID = 0;
		/// <summary>
		/// Set by every property, run data or child change and cleared by OnDeserialize; callers
		/// read and reset it through Changed.
		/// </summary>
		private bool bDirty = false;
		/// <summary>
		/// Not stored, so a loaded application starts with false until IsOriginalApp is set.
		/// </summary>
		private bool bOriginalApp = false;
		#endregion

		#region constructors
		/// <summary>
		/// The names and descs arrays must list exactly PropertyCount entries in ID order. The loop
		/// indexes both by property ID, so a shorter array throws when the type is first used.
		/// </summary>
		static clsApp()
		{
			objUIType.SetDefault(0, "Application");
			objUIType.SetDefault(1, "The application: its settings, its methods and events, and its application-level performers");
			string[] names = new string[] {
				"Name", "Description", "Type", "ShowMainWindow", "ExitCode", "LogActions", "DataCheck",
				"Debug", "Security", "UseBackground", "UILanguage", "RunData", "CoverDesktop",
				"AllowHidden", "DisableF2", "ActionLogFile", "TraceFile", "Version", "Company",
				"Copyright", "Icon", "Author", "WebSite", "Email", "Telephone", "Address", "Comments",
				"ProductName", "ProductCode", "HelpFile", "ReadMeFile", "LicenseFile", "ReleaseDate",
				"SupportSite", "Keywords", "Title", "Category", "NoticeImage" };
			string[] descs = new string[] {
				"Name of the application",
				"What the application does",
				"Desktop, kiosk or web site application",
				"Show the main window while the application runs",
				"Code that must be entered to leave a kiosk application",
				"Write every action that runs to the action log file",
				"Project data check",
				"Write the debug trace while the application runs",
				"Security of the application",
				"Cover the desktop with the main window as the background while running",
				"Language of the program's own texts",
				"Named values kept with the application",
				"Cover the desktop with the main window while designing",
				"The application keeps running when all its pages are hidden",
				"F2 does not switch a running application back to design",
				"File the action log is written to (empty: <application>_actions.log)",
				"File the debug trace is written to (empty: <application>_trace.log)",
				"Version of the application",
				"Company that makes the application",
				"Copyright notice",
				"Icon of the application (shortcuts)",
				"Author of the application",
				"Web site of the application",
				"Contact e-mail address",
				"Contact telephone number",
				"Contact address",
				"Comments",
				"Product name",
				"Product code",
				"Help file of the application",
				"Read-me file of the application",
				"Licence text file of the application",
				"Release date",
				"Support web site",
				"Keywords",
				"Title of the application",
				"Category of the application",
				"Picture shown by the notice of an unlicensed copy" };
			for (int i = 0; i < PropertyCount; i++)
			{
				objUIProperty.SetDefault(i, names[i]);
				objUIPropertyDesc.SetDefault(i, descs[i]);
			}
			// mnames and mdescs follow the MT_ order, and each method fills two slots in
			// objUIMethod.
			string[] mnames = new string[] {
				"Exit", "GotoHomePage", "ShowPage", "LogOn", "LogOff", "ChangePassword",
				"RuntimeSettings", "StartTrace", "StopTrace", "WriteTrace", "StartActionLog",
				"StopActionLog", "SetRunData", "Minimize", "Restore", "SwitchLanguage" };
			string[] mdescs = new string[] {
				"Close the application",
				"Show the home page",
				"Show a page",
				"Ask the user to log on",
				"Log the current user off",
				"Change the password of a user",
				"Show the runtime settings",
				"Start writing the debug trace",
				"Stop writing the debug trace",
				"Write a line to the debug trace",
				"Start writing the action log",
				"Stop writing the action log",
				"Set a named run data value",
				"Minimize the application",
				"Restore the application",
				"Switch to the next language in use" };
			for (int i = 0; i < MethodCount; i++)
			{
				objUIMethod.SetDefault(i * 2, mnames[i]);
				objUIMethod.SetDefault(i * 2 + 1, mdescs[i]);
			}
			// Started takes slots 0 and 1 and Closing takes slots 2 and 3.
			objUIEvent.SetDefault(EV_Started * 2, "Started");
			objUIEvent.SetDefault(EV_Started * 2 + 1, "The application has started running");
			objUIEvent.SetDefault(EV_Closing * 2, "Closing");
			objUIEvent.SetDefault(EV_Closing * 2 + 1, "The application is closing");
		}

		/// <summary>
		/// A new application has every property at its default, its two events, no children and ID
		/// 0.
		/// </summary>
		public clsApp()
		{
			createProperties();
			createEvents();
		}

		/// <summary>
		/// Rebuilds the application from its stored form: the property values and the
		/// application-level performers. Values that do not fit a property keep the default.
		/// </summary>
		protected clsApp(SerializationInfo info, StreamingContext context)
		{
			// Defaults and events are made first, so any entry that is missing or rejected below
			// still leaves a working property in place.
			createProperties();
			createEvents();
			object[] values = null;
			// A stored form without a values entry throws here, and the empty catch keeps the
			// defaults for every property.
			try
			{
				values = (object[])info.GetValue("values", typeof(object[]));
			}
			catch
			{
			}
			if (values != null)
			{
				// Values are matched by position, so stored files stay readable only while
				// property IDs keep their numbers. A shorter array leaves the later properties at
				// their defaults, and extra entries are ignored.
				for (int i = 0; i < values.Length && i < PropertyCount; i++)
				{
					if (values[i] == null)
						continue;
					try
					{
						// Run data is stored as a clsRunData array but held by a clsPropRunData,
						// so it is put back name by name rather than assigned whole; null items
						// are skipped.
						if (i == ID_RunData)
						{
							clsRunData[] rds = values[i] as clsRunData[];
							clsPropRunData p = propDescs[ID_RunData].objProperty as clsPropRunData;
							if (rds != null && p != null)
							{
								for (int k = 0; k < rds.Length; k++)
								{
									if (rds[k] != null)
										p.SetRunData(rds[k].sDataName, rds[k].data);
								}
							}
						}
						else
						{
							// A value the property refuses throws and is caught below, leaving
							// that property at its default.
							propDescs[i].objProperty.setProperty(values[i]);
						}
					}
					catch
					{
					}
				}
			}
			// data and types are paired by index: types[i] holds the six strings GetObjectData
			// wrote for child i, which means two FindType calls per child.
			byte[][] data = null;
			string[][] types = null;
			try
			{
				data = (byte[][])info.GetValue("childData", typeof(byte[][]));
				types = (string[][])info.GetValue("childTypes", typeof(string[][]));
			}
			catch
			{
			}
			// Each child is read in its own try. A child that fails to load is reported through
			// NotifyException and left out, while the rest still load.
			for (int i = 0; data != null && i < data.Length; i++)
			{
				try
				{
					// FindType loads the DLL of the child's type (and of the object it wraps) from
					// its file when it is not loaded yet.
					for (int k = 0; k < types[i].Length; k += 3)
						PerformerSaver.FindType(types[i][k], types[i][k + 1], types[i][k + 2]);
					IPerformer p = PerformerSaver.Deserialize(data[i]) as IPerformer;
					if (p != null)
					{
						// The child makes its events now, so the handlers loaded with the
						// application (clsPrjDB.LoadAppObject) find them.
						p.OnDeserialize();
						children.Add(p);
					}
				}
				catch (Exception ex)
				{
					clsAppGlobals.NotifyException(this, ex);
				}
			}
			// Without an id entry the application keeps ID 0.
			try
			{
				nAppID = info.GetInt32("id");
			}
			catch
			{
			}
		}

		/// <summary>
		/// Replaces the whole descriptor table, so values, read-only flags and any references held
		/// to the old descriptors are dropped. The second argument is true only for the notice
		/// picture.
		/// </summary>
		private void createProperties()
		{
			propDescs = new clsPropertyDesc[PropertyCount];
			propDescs[ID_Name] = new clsPropertyDesc(ID_Name, false, "Application");
			propDescs[ID_Description] = new clsPropertyDesc(ID_Description, false, "");
			propDescs[ID_AppType] = new clsPropertyDesc(ID_AppType, false, enumAppTypes.Desktop);
			propDescs[ID_ShowMainWindow] = new clsPropertyDesc(ID_ShowMainWindow, false, false);
			propDescs[ID_ExitCode] = new clsPropertyDesc(ID_ExitCode, false, "");
			propDescs[ID_LogActions] = new clsPropertyDesc(ID_LogActions, false, false);
			propDescs[ID_DataCheck] = new clsPropertyDesc(ID_DataCheck, false, "");
			propDescs[ID_Debug] = new clsPropertyDesc(ID_Debug, false, false);
			propDescs[ID_Security] = new clsPropSecurityDesc(ID_Security, false, enumSecurityTypes.notSecured);
			propDescs[ID_UseBackground] = new clsPropertyDesc(ID_UseBackground, false, false);
			propDescs[ID_UILanguage] = new clsPropertyDesc(ID_UILanguage, false, 0);
			propDescs[ID_RunData] = new clsPropertyDesc(ID_RunData, false, new clsPropRunData());
			propDescs[ID_CoverDesktop] = new clsPropertyDesc(ID_CoverDesktop, false, false);
			propDescs[ID_AllowHidden] = new clsPropertyDesc(ID_AllowHidden, false, false);
			propDescs[ID_DisableF2] = new clsPropertyDesc(ID_DisableF2, false, false);
			propDescs[ID_ActionLogFile] = new clsPropFileDesc(ID_ActionLogFile, false, "", FILE_FILTER);
			propDescs[ID_TraceFile] = new clsPropFileDesc(ID_TraceFile, false, "", FILE_FILTER);
			propDescs[ID_Version] = new clsPropertyDesc(ID_Version, false, "1.0");
			propDescs[ID_Company] = new clsPropertyDesc(ID_Company, false, "");
			propDescs[ID_Copyright] = new clsPropertyDesc(ID_Copyright, false, "");
			propDescs[ID_Icon] = new clsPropFileDesc(ID_Icon, false, "", IMAGE_FILTER);
			propDescs[ID_Author] = new clsPropertyDesc(ID_Author, false, "");
			propDescs[ID_WebSite] = new clsPropertyDesc(ID_WebSite, false, "");
			propDescs[ID_Email] = new clsPropertyDesc(ID_Email, false, "");
			propDescs[ID_Telephone] = new clsPropertyDesc(ID_Telephone, false, "");
			propDescs[ID_Address] = new clsPropertyDesc(ID_Address, false, "");
			propDescs[ID_Comments] = new clsPropertyDesc(ID_Comments, false, "");
			propDescs[ID_ProductName] = new clsPropertyDesc(ID_ProductName, false, "");
			propDescs[ID_ProductCode] = new clsPropertyDesc(ID_ProductCode, false, "");
			propDescs[ID_HelpFile] = new clsPropFileDesc(ID_HelpFile, false, "", FILE_FILTER);
			propDescs[ID_ReadMeFile] = new clsPropFileDesc(ID_ReadMeFile, false, "", FILE_FILTER);
			propDescs[ID_LicenseFile] = new clsPropFileDesc(ID_LicenseFile, false, "", FILE_FILTER);
			propDescs[ID_ReleaseDate] = new clsPropertyDesc(ID_ReleaseDate, false, "");
			propDescs[ID_SupportSite] = new clsPropertyDesc(ID_SupportSite, false, "");
			propDescs[ID_Keywords] = new clsPropertyDesc(ID_Keywords, false, "");
			propDescs[ID_Title] = new clsPropertyDesc(ID_Title, false, "");
			propDescs[ID_Category] = new clsPropertyDesc(ID_Category, false, "");
			// The notice picture can be changed only once the copy is registered (frmMain clears
			// the flag then).
			propDescs[ID_NoticeImage] = new clsPropFileDesc(ID_NoticeImage, true, "", IMAGE_FILTER);
			// The owner is set on each descriptor here, so setDefault, which rebuilds the table,
			// also gives the new descriptors this application as owner.
			for (int i = 0; i < PropertyCount; i++)
			{
				propDescs[i].SetOwner(this);
			}
		}

		/// <summary>
		/// One clsEPEvent per event ID. An event's index equals its ID, and getEventByID relies on
		/// that.
		/// </summary>
		private void createEvents()
		{
			events = new clsEPEvent[EventCount];
			for (int i = 0; i < EventCount; i++)
			{
				events[i] = new clsEPEvent(i);
			}
		}

		/// <summary>
		/// Builds the method table on the first call and caches it in the static field. Texts come
		/// from clsAppGlobals.objUIText when it exists, and otherwise from the English defaults.
		/// </summary>
		private static clsMethod[] getMethods()
		{
			if (methods == null)
			{
				clsMethod[] ms = new clsMethod[MethodCount];
				for (int i = 0; i < MethodCount; i++)
				{
					string sName = clsAppGlobals.objUIText == null ? objUIMethod.DefaultText((ushort)(i * 2)) : clsAppGlobals.objUIText.GetText(objUIMethod, i * 2);
					string sDesc = clsAppGlobals.objUIText == null ? objUIMethod.DefaultText((ushort)(i * 2 + 1)) : clsAppGlobals.objUIText.GetText(objUIMethod, i * 2 + 1);
					switch (i)
					{
						// Only three methods take parameters. The parameter descriptor numbers 0
						// and 1 match the GetParameterValue(0) and GetParameterValue(1) reads in
						// DO.
						case MT_ShowPage:
							ms[i] = new clsMethod(i, sName, sDesc,
								new clsPropertyDesc[] { new clsPropPageDesc(0, false, null) },
								new string[] { "Page" }, new string[] { "The page to show" });
							break;
						case MT_WriteTrace:
							ms[i] = new clsMethod(i, sName, sDesc,
								new clsPropertyDesc[] { new clsPropertyDesc(0, false, "") },
								new string[] { "Text" }, new string[] { "The line to write" });
							break;
						// DO ignores a SetRunData call whose Name parameter is empty.
						case MT_SetRunData:
							ms[i] = new clsMethod(i, sName, sDesc,
								new clsPropertyDesc[] { new clsPropertyDesc(0, false, ""), new clsPropertyDesc(1, false, "") },
								new string[] { "Name", "Value" }, new string[] { "Name of the value", "The value" });
							break;
						default:
							ms[i] = new clsMethod(i, sName, sDesc);
							break;
					}
				}
				methods = ms;
			}
			return methods;
		}
		#endregion

		#region storage
		/// <summary>
		/// The stored form of the application (AppData row 1). Property values and children that
		/// cannot be stored (not serializable) are left out.
		/// </summary>
		public byte[] CopyToMem()
		{
			// BinaryFormatter calls GetObjectData because the class implements ISerializable, so
			// the bytes hold only what that method writes.
			MemoryStream ms = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(ms, this);
			byte[] bs = ms.ToArray();
			ms.Close();
			return bs;
		}

		/// <summary>
		/// Rebuilds an application from CopyToMem's bytes; null when the bytes do not hold one.
		/// </summary>
		public static clsApp GetFromMem(byte[] bs)
		{
			// Null or empty input gives null without reading. Bytes holding another object type
			// give null through the as cast, and a reading failure is reported through
			// NotifyException and also gives null.
			if (bs == null || bs.Length == 0)
				return null;
			try
			{
				MemoryStream ms = new MemoryStream(bs);
				BinaryFormatter formatter = new BinaryFormatter();
				clsApp app = formatter.Deserialize(ms) as clsApp;
				ms.Close();
				return app;
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(null, ex);
				return null;
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The entries are version, id, values, childData and childTypes. The serialization
			// constructor reads them by these names, so renaming one loses that part of every
			// stored file.
			info.AddValue("version", DATA_VERSION);
			info.AddValue("id", nAppID);
			object[] values = new object[PropertyCount];
			for (int i = 0; i < PropertyCount; i++)
			{
				object v = null;
				// A property whose value cannot be read is stored as null, which the constructor
				// skips, so it loads back at its default.
				try
				{
					v = propDescs[i].objProperty.getCoreValue();
				}
				catch
				{
				}
				// Run data entries are copied into new clsRunData objects, and entries whose value
				// type is not serializable are dropped. One unstorable value therefore does not
				// prevent the others from being stored.
				if (i == ID_RunData)
				{
					clsRunData[] rds = v as clsRunData[];
					if (rds != null)
					{
						ArrayList keep = new ArrayList();
						for (int k = 0; k < rds.Length; k++)
						{
							if (rds[k] != null && isStorable(rds[k].data))
								keep.Add(new clsRunData(rds[k].sDataName, rds[k].data));
						}
						v = (clsRunData[])keep.ToArray(typeof(clsRunData));
					}
				}
				// Any other value whose type is not serializable is stored as null; isStorable
				// lets null through.
				values[i] = isStorable(v) ? v : null;
			}
			info.AddValue("values", values);
			// Each child apart, with its type's name, assembly and file, so that a child of a
			// performer DLL is read back before that DLL is loaded, as a page's performers are.
			ArrayList kids = new ArrayList();
			// kids and types grow together, one entry per stored child, which keeps the index
			// pairing the constructor depends on.
			ArrayList types = new ArrayList();
			for (int i = 0; i < children.Count; i++)
			{
				IPerformer p = children[i] as IPerformer;
				// A child whose type is not serializable is left out of the stored form entirely
				// and is gone after the next load.
				if (p != null && p.GetType().IsSerializable)
				{
					Type t = p.GetType();
					// Each value is read fresh, as PerformerSaver does for a page's performers: the
					// property window edits the wrapped object itself.
					for (int k = 0; k < p.Count; k++)
						p.getProperty(k, null);
					object o = PerformerWrapper.WrappedObject(p);
					// When the performer wraps an object, the second triple names that object's
					// type; otherwise it repeats the performer's own type. Each triple is type
					// name, assembly name and assembly file, in the order the constructor passes
					// them to FindType.
					Type tw = o == null ? t : o.GetType();
					kids.Add(PerformerSaver.Serialize(p));
					types.Add(new string[] { t.FullName, t.Assembly.FullName, t.Assembly.Location, tw.FullName, tw.Assembly.FullName, tw.Assembly.Location });
				}
			}
			info.AddValue("childData", kids.ToArray(typeof(byte[])));
			info.AddValue("childTypes", types.ToArray(typeof(string[])));
		}

		/// <summary>
		/// A null value counts as storable. For arrays only the element type is checked, so a
		/// clsRunData[] passes when clsRunData is serializable.
		/// </summary>
		private static bool isStorable(object v)
		{
			if (v == null)
				return true;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Type te = t.GetElementType();
				return te.IsSerializable;
			}
			return t.IsSerializable;
		}
		#endregion

		#region application settings
		/// <summary>
		/// Accepts the enum itself or anything clsProperty.ToInt turns into a number. A number
		/// outside the range from Desktop to WebSite gives Desktop.
		/// </summary>
		public enumAppTypes AppType
		{
			get
			{
				object v = propDescs[ID_AppType].objProperty.getCoreValue();
				if (v is enumAppTypes)
					return (enumAppTypes)v;
				int n = clsProperty.ToInt(v);
				if (n < (int)enumAppTypes.Desktop || n > (int)enumAppTypes.WebSite)
					return enumAppTypes.Desktop;
				return (enumAppTypes)n;
			}
		}

		public enumSecurityTypes security
		{
			get
			{
				// A stored value that is not a value type reaches ToSecurityType as null.
				object v = propDescs[ID_Security].objProperty.getCoreValue();
				return clsPropSecurity.ToSecurityType(v as ValueType);
			}
			set
			{
				propDescs[ID_Security].objProperty.setProperty(value);
			}
		}

		/// <summary>The code typed to leave a kiosk application.</summary>
		public string ExitCode()
		{
			return clsProperty.ToString(propDescs[ID_ExitCode].objProperty.getCoreValue());
		}

		public int nUILangID
		{
			// Converted with clsProperty.ToInt, so a stored value of another type still gives a
			// number.
			get { return clsProperty.ToInt(propDescs[ID_UILanguage].objProperty.getCoreValue()); }
			set { propDescs[ID_UILanguage].objProperty.setProperty(value); }
		}

		public bool UseDebug
		{
			get { return getBool(ID_Debug); }
		}

		public bool UseBackGround
		{
			get { return getBool(ID_UseBackground); }
		}

		public bool bCoverDesktop
		{
			get { return getBool(ID_CoverDesktop); }
			set { propDescs[ID_CoverDesktop].objProperty.setProperty(value); }
		}

		public bool AllowHidden
		{
			get { return getBool(ID_AllowHidden); }
		}

		public bool DisableF2
		{
			get { return getBool(ID_DisableF2); }
		}

		/// <summary>The application runs on the computer it was made on.</summary>
		public bool IsOriginalApp
		{
			get { return bOriginalApp; }
			set { bOriginalApp = value; }
		}

		/// <summary>
		/// Converts with clsProperty.ToBool, so the stored value need not be a bool.
		/// </summary>
		private bool getBool(int index)
		{
			return clsProperty.ToBool(propDescs[index].objProperty.getCoreValue());
		}

		/// <summary>
		/// Makes the properties read-only for a user who may not administer the application (the
		/// root project), and writable again for one who may. The notice picture and the data
		/// check keep the read-only state the main window gives them.
		/// </summary>
		public void RetPropertyReadOnlyBySecurity()
		{
			// Outside design mode, or when there is no main form, every property becomes writable;
			// HasAdminPermission is asked only while designing.
			bool bReadOnly = false;
			if (!clsAppGlobals.RunMode && frmMain.objMainForm != null)
			{
				bReadOnly = !frmMain.objMainForm.HasAdminPermission(1, false, frmMain.objMainForm);
			}
			for (int i = 0; i < PropertyCount; i++)
			{
				if (i == ID_NoticeImage || i == ID_DataCheck)
					continue;
				propDescs[i].bReadOnly = bReadOnly;
			}
		}

		/// <summary>
		/// Everything the application holds on to while it runs through the Jet engine is let go,
		/// so the database files can be changed (design mode, database settings).
		/// </summary>
		public void CloseJet()
		{
			// ReleaseObjectPool asks the OLE DB provider to let go of its pooled resources. Any
			// failure is ignored, so callers always continue.
			try
			{
				System.Data.OleDb.OleDbConnection.ReleaseObjectPool();
			}
			catch
			{
			}
		}

		/// <summary>Fires Started (bStart) or Closing.</summary>
		public void FireStartEnd(bool bStart)
		{
			// The event's own ID goes into the arguments, so the handlers receive which of the two
			// events fired.
			clsEPEvent ev = events[bStart ? EV_Started : EV_Closing];
			EPSTDEventArgs e = new EPSTDEventArgs();
			e.EventID = ev.ID;
			ev.Fire(this, e);
		}
		#endregion

		#region action log and debug trace
		/// <summary>
		/// An empty property, or one GetFilePath turns into an empty path, falls back to the
		/// application folder (or the program's start folder) and the application name (or
		/// "application") plus the suffix. For example, name Shop with suffix "_actions.log" gives
		/// Shop_actions.log in that folder.
		/// </summary>
		private string defaultFile(int index, string suffix)
		{
			string s = clsProperty.ToString(propDescs[index].objProperty.getCoreValue());
			if (s.Length > 0)
			{
				s = clsPropFile.GetFilePath(s);
				if (s.Length > 0)
					return s;
			}
			string folder = clsAppGlobals.sAppFolder;
			if (folder == null || folder.Length == 0)
				folder = Application.StartupPath;
			string name = clsAppGlobals.sAppName;
			if (name == null || name.Length == 0)
				name = "application";
			return Path.Combine(folder, name + suffix);
		}

		/// <summary>
		/// Opens sFile for appending and creates it when it is missing. AutoFlush puts each line on
		/// disk at once, so the file is complete even when the program ends without CloseLog or
		/// CloseTrace.
		/// </summary>
		private static StreamWriter openWriter(string sFile)
		{
			StreamWriter sw = new StreamWriter(sFile, true);
			sw.AutoFlush = true;
			return sw;
		}

		/// <summary>Opens the action log file for appending.</summary>
		public void OpenLog()
		{
			// A second OpenLog while the log is open does nothing, so the start line is written
			// once per opening.
			if (swLog != null)
				return;
			try
			{
				swLog = openWriter(defaultFile(ID_ActionLogFile, "_actions.log"));
				swLog.WriteLine(DateTime.Now.ToString("u") + "\t" + InstanceName + " started");
			}
			catch (Exception ex)
			{
				// On failure the writer stays null, so LogAct keeps skipping until an OpenLog
				// succeeds.
				swLog = null;
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		public void CloseLog()
		{
			if (swLog != null)
			{
				try
				{
					swLog.Close();
				}
				catch
				{
				}
				// Cleared even when Close throws, so the next OpenLog opens a fresh writer.
				swLog = null;
			}
		}

		/// <summary>One line per action run: time, the object that raised it, performer, method.</summary>
		public void LogAct(object sender, IPerformer performer, string methodName)
		{
			if (swLog == null)
				return;
			// The sender is named by its performer name, then by a control's Name, then by its
			// type name; a null sender gives an empty column.
			string sSender = "";
			Iepid id = sender as Iepid;
			if (id != null)
				sSender = id.InstanceName;
			else if (sender is Control)
				sSender = ((Control)sender).Name;
			else if (sender != null)
				sSender = sender.GetType().Name;
			string sPerformer = performer == null ? "" : performer.InstanceName;
			try
			{
				// Writes a tab-separated line. A failed write is ignored, so logging never stops
				// the action that is running.
				swLog.WriteLine(DateTime.Now.ToString("u") + "\t" + sSender + "\t" + sPerformer + "\t" + methodName);
			}
			catch
			{
			}
		}

		/// <summary>Opens the debug trace file for appending.</summary>
		public void OpenTrace()
		{
			// Already open means nothing to do, so repeated StartTrace actions reuse the same
			// writer.
			if (swTrace != null)
				return;
			try
			{
				swTrace = openWriter(defaultFile(ID_TraceFile, "_trace.log"));
			}
			catch (Exception ex)
			{
				// On failure the writer stays null, and WriteTraceNoTime tries to open it again on
				// its next call.
				swTrace = null;
				clsAppGlobals.NotifyException(this, ex);
			}
		}

		public void CloseTrace()
		{
			if (swTrace != null)
			{
				try
				{
					swTrace.Close();
				}
				catch
				{
				}
				// Cleared even when Close throws, so a later write opens a new writer.
				swTrace = null;
			}
		}

		/// <summary>A trace line with the time in front; the trace is opened when needed.</summary>
		public void WriteTrace(string sMsg)
		{
			// The time carries milliseconds and is followed by one space and then the message.
			WriteTraceNoTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + sMsg);
		}

		public void WriteTraceNoTime(string sMsg)
		{
			// Opens the trace even when the Debug property is off. If the opening fails, the line
			// is dropped.
			if (swTrace == null)
				OpenTrace();
			if (swTrace == null)
				return;
			try
			{
				swTrace.WriteLine(sMsg);
			}
			catch
			{
			}
		}
		#endregion

		#region children (application-level performers)
		public int ControlCount
		{
			get { return children.Count; }
		}

		public IPerformer GetChild(int index)
		{
			// An index out of range gives null rather than throwing.
			if (index < 0 || index >= children.Count)
				return null;
			return (IPerformer)children[index];
		}

		public IPerformer GetChildByID(int id)
		{
			// Returns the first child with that ID; AddNewChild keeps IDs unique among the
			// children.
			for (int i = 0; i < children.Count; i++)
			{
				IPerformer p = (IPerformer)children[i];
				if (p != null && p.ID == id)
					return p;
			}
			return null;
		}

		public IPerformer[] GetChildren()
		{
			// Returns a copy, so changing the array does not change the child list.
			IPerformer[] ps = new IPerformer[children.Count];
			children.CopyTo(ps);
			return ps;
		}

		/// <summary>
		/// Adds an application-level performer. A performer without an ID, or with the ID of one
		/// already there, is given the next free ID; one without a name a name no other child has.
		/// </summary>
		public void AddNewChild(IPerformer p)
		{
			// Works out the highest ID and whether p's ID is taken. For example, with children 1
			// and 3, a new performer with ID 3 (a clash) or ID 0 gets ID 4.
			if (p == null)
				return;
			int nMax = 0;
			bool bClash = false;
			for (int i = 0; i < children.Count; i++)
			{
				IPerformer c = (IPerformer)children[i];
				if (c == null)
					continue;
				if (c.ID > nMax)
					nMax = c.ID;
				if (c.ID == p.ID)
					bClash = true;
			}
			if (p.ID <= 0 || bClash)
				p.ID = nMax + 1;
			// A new one is named as on pages: type name and ID.
			if (p.InstanceName == null || p.InstanceName.Length == 0)
				p.InstanceName = EPForm.NewPerformerName(p.StaticTypeName, p.ID, delegate (string s) { return !CheckNewChildName(p, s); });
			// Children added here, and children loaded through OnDeserialize, get ParentID 0.
			p.ParentID = 0;
			children.Add(p);
			bDirty = true;
		}

		public bool DeleteChildByID(int id)
		{
			for (int i = 0; i < children.Count; i++)
			{
				IPerformer p = (IPerformer)children[i];
				if (p != null && p.ID == id)
				{
					try
					{
						// The child is told it is closing before it is removed. A failure there is
						// ignored, so the removal still happens.
						p.OnClosing();
					}
					catch
					{
					}
					children.RemoveAt(i);
					bDirty = true;
					return true;
				}
			}
			return false;
		}

		/// <summary>A child may take sNewName when it is not empty and no other child has it.</summary>
		public bool CheckNewChildName(IPerformer objChild, string sNewName)
		{
			// Null, empty or whitespace-only names are refused. The comparison ignores case, and
			// objChild itself is skipped, so a child may keep its own name.
			if (sNewName == null || sNewName.Trim().Length == 0)
				return false;
			for (int i = 0; i < children.Count; i++)
			{
				IPerformer p = (IPerformer)children[i];
				if (p == null || p == objChild)
					continue;
				if (string.Compare(p.InstanceName, sNewName, true) == 0)
					return false;
			}
			return true;
		}
		#endregion

		#region Iepid
		public string StaticTypeName
		{
			// The text comes in the current UI language, and the setter ignores any value.
			get { return clsAppGlobals.objUIText.GetText(objUIType, 0); }
			set { }
		}
		public string StaticParentCategory
		{
			get { return ""; }
		}
		public string StaticCategory
		{
			get { return clsAppGlobals.objUIText.GetText(ep.objCtrlTypes, 0); }
		}
		public string StaticDescription
		{
			get { return clsAppGlobals.objUIText.GetText(objUIType, 1); }
			set { }
		}
		public Image ImageIcon
		{
			get
			{
				if (instImg != null)
					return instImg;
				// GetFilePath turns the stored value into a path. When the file is missing or
				// cannot be loaded, the blank picture is returned, and the load is tried again on
				// the next call because nothing was cached.
				string s = clsPropFile.GetFilePath(clsProperty.ToString(propDescs[ID_Icon].objProperty.getCoreValue()));
				if (s.Length > 0 && File.Exists(s))
				{
					try
					{
						instImg = Image.FromFile(s);
						return instImg;
					}
					catch
					{
					}
				}
				if (DefImg == null)
					DefImg = new Bitmap(16, 16);
				return DefImg;
			}
			set { instImg = value; }
		}
		/// <summary>The application's name (property 0).</summary>
		public string InstanceName
		{
			get { return clsProperty.ToString(propDescs[ID_Name].objProperty.getCoreValue()); }
			set { propDescs[ID_Name].objProperty.setProperty(value == null ? "" : value); }
		}
		public int ID
		{
			// nAppID is the only ID state; it is stored and read back under "id".
			get { return nAppID; }
			set { nAppID = value; }
		}
		#endregion

		#region IProperties
		public bool Changed
		{
			get { return bDirty; }
			set { bDirty = value; }
		}

		public int Count
		{
			get { return PropertyCount; }
		}

		public string GetPropertyName(int index)
		{
			if (index < 0 || index >= PropertyCount)
				return "";
			return clsAppGlobals.objUIText.GetText(objUIProperty, index);
		}

		public string GetPropertyDesc(int index)
		{
			if (index < 0 || index >= PropertyCount)
				return "";
			return clsAppGlobals.objUIText.GetText(objUIPropertyDesc, index);
		}

		public clsPropertyDesc GetDescObject(int index)
		{
			if (index < 0 || index >= PropertyCount)
				return null;
			return propDescs[index];
		}

		public clsPropertyDesc this[int index]
		{
			get { return GetDescObject(index); }
		}

		public void setProperty(int index, object key, object oValue)
		{
			if (index < 0 || index >= PropertyCount)
				return;
			// For run data, a string key sets that one named value. Any other key is ignored, and
			// the value goes to the property as a whole.
			if (index == ID_RunData && key is string)
			{
				clsPropRunData p = propDescs[ID_RunData].objProperty as clsPropRunData;
				if (p != null)
					p.SetRunData((string)key, oValue);
			}
			else
			{
				propDescs[index].objProperty.setProperty(oValue);
			}
			// Any change to the icon drops the cached picture, so ImageIcon loads the new file.
			if (index == ID_Icon)
				instImg = null;
			bDirty = true;
		}

		public object getProperty(int index, object key)
		{
			if (index < 0 || index >= PropertyCount)
				return null;
			// With no key the whole value comes back; with a key the property picks the keyed
			// part, such as one named run data value.
			if (key == null)
				return propDescs[index].objProperty.getCoreValue();
			return propDescs[index].objProperty.getCoreValue(key);
		}

		/// <summary>
		/// A value changed in the property window: the application is marked changed, and a change
		/// that has an effect now takes it (UI language, debug trace while running, icon).
		/// </summary>
		public void OnPropertyChange(int index, object rawData, ref bool bReload)
		{
			// bReload is left as the caller set it. The UI language takes effect on frmMain's
			// texts at once. The debug trace opens or closes only in run mode, and the icon cache
			// is dropped.
			switch (index)
			{
				case ID_UILanguage:
					if (frmMain.objUIText != null)
						frmMain.objUIText.CurrentLangID = nUILangID;
					break;
				case ID_Debug:
					if (clsAppGlobals.RunMode)
					{
						if (UseDebug)
							OpenTrace();
						else
							CloseTrace();
					}
					break;
				case ID_Icon:
					instImg = null;
					break;
			}
			bDirty = true;
		}
		#endregion

		#region IPerformer
		public short Version
		{
			get { return VERSION; }
		}
		public IEPUIDesigner GroupOwner
		{
			get { return grpOwner; }
			set { grpOwner = value; }
		}
		public int ParentID
		{
			get { return nParentID; }
			set { nParentID = value; }
		}

		/// <summary>The application closes: the log and trace are closed and every child is told.</summary>
		public void OnClosing()
		{
			// Log and trace are closed first. Each child then gets its own try, so one child's
			// failure is reported and does not keep the others from closing.
			CloseLog();
			CloseTrace();
			for (int i = 0; i < children.Count; i++)
			{
				try
				{
					((IPerformer)children[i]).OnClosing();
				}
				catch (Exception ex)
				{
					clsAppGlobals.NotifyException(this, ex);
				}
			}
		}

		public void OnRebindData()
		{
			// There is no try here: an exception from one child stops the loop and reaches the
			// caller. The same holds for OnLanguageChange and OnModeChange.
			for (int i = 0; i < children.Count; i++)
				((IPerformer)children[i]).OnRebindData();
		}

		public void OnLanguageChange()
		{
			for (int i = 0; i < children.Count; i++)
				((IPerformer)children[i]).OnLanguageChange();
		}

		/// <summary>Puts every property back to its default value.</summary>
		public void setDefault()
		{
			// Only the properties are reset; children, events, ID and any open log or trace stay
			// as they are. The read-only flags go back to those createProperties gives.
			createProperties();
			instImg = null;
			bDirty = true;
		}

		public void OnModeChange(bool bRun)
		{
			for (int i = 0; i < children.Count; i++)
				((IPerformer)children[i]).OnModeChange(bRun);
		}

		/// <summary>After loading: the events are new and every child finishes its own loading.</summary>
		public void OnDeserialize()
		{
			// Events are created only when missing, so handlers already bound to existing events
			// stay attached.
			if (events == null)
				createEvents();
			for (int i = 0; i < children.Count; i++)
			{
				IPerformer p = (IPerformer)children[i];
				p.ParentID = 0;
				p.OnDeserialize();
			}
			// A freshly loaded application counts as unchanged.
			bDirty = false;
		}

		public void setRunData(string dataName, object data)
		{
			// Does nothing, and leaves the changed flag alone, when the run data property is not a
			// clsPropRunData.
			clsPropRunData p = propDescs[ID_RunData].objProperty as clsPropRunData;
			if (p != null)
			{
				p.SetRunData(dataName, data);
				bDirty = true;
			}
		}

		public object getRunData(string dataName)
		{
			clsPropRunData p = propDescs[ID_RunData].objProperty as clsPropRunData;
			if (p == null)
				return null;
			return p.GetRunData(dataName);
		}

		public int getMethodCount()
		{
			return MethodCount;
		}

		public clsMethod getMethod(int index)
		{
			// Out-of-range indexes give null.
			clsMethod[] ms = getMethods();
			if (index < 0 || index >= ms.Length)
				return null;
			return ms[index];
		}

		public void OnSetMethodParameter(clsMethod Method)
		{
		}

		/// <summary>The parameters are edited in the shared action editor.</summary>
		public DialogResult SetActionParameters(clsMethod Method, clsAction objAct)
		{
			// No dialog of its own is shown; Retry is returned for every method.
			return DialogResult.Retry;
		}

		/// <summary>Runs one of the application's methods for an action.</summary>
		public void DO(clsAction objAction, object sender, EPSTDEventArgs e)
		{
			if (objAction == null)
				return;
			// frmMain.objMainForm can be null, so every case that needs the main form checks it
			// first. The trace, log and run data cases work without it.
			frmMain main = frmMain.objMainForm;
			switch (objAction.nMethodID)
			{
				case MT_Exit:
					if (main != null)
						main.ExitApp(null, null);
					break;
				case MT_GotoHomePage:
					if (main != null && main.objPrj != null)
						main.OpenShowPage(main.objPrj.HomePageID);
					break;
				case MT_ShowPage:
					if (main != null)
					{
						// Parameter 0 is the page ID from the clsPropPageDesc set up in
						// getMethods; a value of 0 or less does nothing.
						int nPageID = clsProperty.ToInt(objAction.GetParameterValue(0));
						if (nPageID > 0)
							main.OpenShowPage(nPageID);
					}
					break;
				case MT_LogOn:
					// LogOnOff serves both directions, and the Loggedin check lets each method act
					// only from the matching state.
					if (main != null && !main.Loggedin())
						main.LogOnOff(this, EventArgs.Empty);
					break;
				case MT_LogOff:
					if (main != null && main.Loggedin())
						main.LogOnOff(this, EventArgs.Empty);
					break;
				case MT_ChangePassword:
					if (main != null)
						main.ChangePassword(this, EventArgs.Empty);
					break;
				case MT_RuntimeSettings:
					if (main != null)
						main.ShowConfig();
					break;
				case MT_StartTrace:
					// Debug is set as well, so the property agrees with the trace that is now open
					// or closed.
					propDescs[ID_Debug].objProperty.setProperty(true);
					OpenTrace();
					break;
				case MT_StopTrace:
					propDescs[ID_Debug].objProperty.setProperty(false);
					CloseTrace();
					break;
				case MT_WriteTrace:
					WriteTrace(clsProperty.ToString(objAction.GetParameterValue(0)));
					break;
				case MT_StartActionLog:
					OpenLog();
					break;
				case MT_StopActionLog:
					CloseLog();
					break;
				case MT_SetRunData:
					{
						string sName = clsProperty.ToString(objAction.GetParameterValue(0));
						if (sName.Length > 0)
							setRunData(sName, objAction.GetParameterValue(1));
					}
					break;
				case MT_Minimize:
					if (main != null)
						main.WindowState = FormWindowState.Minimized;
					break;
				case MT_Restore:
					if (main != null)
					{
						// Restore brings the main window back maximized and then gives it focus.
						main.WindowState = FormWindowState.Maximized;
						main.Activate();
					}
					break;
				case MT_SwitchLanguage:
					switchLanguage(main);
					break;
			}
		}

		/// <summary>
		/// Makes the next language in use the current one (after the last comes the first), tells
		/// the open pages and the application-level performers, and updates the language sign.
		/// </summary>
		private void switchLanguage(frmMain main)
		{
			// Fewer than two languages in use means there is nothing to switch to.
			stPropertySelection[] sels = clsPropLanguageDesc.languageSels;
			if (sels == null || sels.Length < 2)
				return;
			int nCur = clsProperty.ToInt(clsPropLanguageDesc.GetCurrentLang().Value);
			// k becomes the index after the current language. For example, with values 1, 2 and 5
			// in use and 5 current, k = 3, which wraps to 0 and picks 1. When the current value is
			// not found, k stays 0 and the first language is picked.
			int k = 0;
			for (int i = 0; i < sels.Length; i++)
			{
				if (clsProperty.ToInt(sels[i].Value) == nCur)
				{
					k = i + 1;
					break;
				}
			}
			if (k >= sels.Length)
				k = 0;
			clsPropLanguageDesc.CurrentLangID = clsProperty.ToInt(sels[k].Value);
			if (main != null)
			{
				// Each open page is told first, then the application's own children, and the
				// language sign is redrawn last.
				main.objPageRing.ActOnAllPages(new fnPageWork(onPageLanguageChange));
			}
			OnLanguageChange();
			if (main != null)
			{
				main.ShowLangIndicator();
			}
		}

		private static void onPageLanguageChange(EPForm page)
		{
			// Pages already disposed are skipped.
			if (page != null && !page.IsDisposed)
				((IPerformer)page).OnLanguageChange();
		}

		public int getEventCount()
		{
			return EventCount;
		}

		public IEvent getEventByIndex(int Index)
		{
			if (Index < 0 || Index >= EventCount)
				return null;
			return events[Index];
		}

		public IEvent getEventByID(int eventID)
		{
			// Event IDs equal their indexes, because createEvents numbers them that way.
			return getEventByIndex(eventID);
		}

		public string getEventNameByID(int eventID)
		{
			if (eventID < 0 || eventID >= EventCount)
				return "";
			// The name is at slot 2 × ID and the description at the next slot; Closing (1) uses
			// slots 2 and 3.
			return clsAppGlobals.objUIText.GetText(objUIEvent, eventID * 2);
		}

		public string getEventDescByID(int eventID)
		{
			if (eventID < 0 || eventID >= EventCount)
				return "";
			return clsAppGlobals.objUIText.GetText(objUIEvent, eventID * 2 + 1);
		}
		#endregion

		#region IUIResource
		public IUIText[] GetUITexts()
		{
			// Returns all five shared tables, so their texts can be translated together.
			return new IUIText[] { objUIType, objUIProperty, objUIPropertyDesc, objUIMethod, objUIEvent };
		}
		#endregion
	}
}
