// ep: the text tables shared by all windows of the program (messages, form texts, buttons, menus,
// performer categories) with their default texts; clsUIText.GetText gives them in the current UI language.
using System;

namespace EPControl
{
	/// <summary>
	/// Holds five clsUIMessages tables, all in category 0 "System", each with its own subset ID.
	/// Since TextID is category + subset + index, the tables use IDs 6000–6099, 6100–6189,
	/// 6200–6237, 6250–6270 and 6280. The ranges stay apart only while no SetDefault grows a table
	/// past the start of the next subset.
	/// </summary>
	public static class ep
	{
		/// <summary>
		/// Messages: 100 entries at indices 0..99, each stored under ID 6000 + index. For example,
		/// index 71 "Error" becomes text ID 6071 in UITexts and UITranslations.
		/// </summary>
		private static clsUIMessages msg = new clsUIMessages(100, 0, "System", 6000, "Messages");
		/// <summary>
		/// Form texts: 90 entries, IDs 6100 + index. Index 89 (ID 6189) is the last one before the
		/// buttons start at 6200.
		/// </summary>
		private static clsUIMessages uiForms = new clsUIMessages(90, 0, "System", 6100, "Form texts");
		/// <summary>
		/// Buttons and tree node texts: 38 entries, IDs 6200..6237. The next subset starts at 6250.
		/// </summary>
		private static clsUIMessages buttons = new clsUIMessages(38, 0, "System", 6200, "Buttons");
		/// <summary>
		/// Menu texts: 21 entries, indices 0..20, matching the highest index set below. They take
		/// IDs 6250..6270.
		/// </summary>
		private static clsUIMessages menus = new clsUIMessages(21, 0, "System", 6250, "Menus");
		/// <summary>
		/// A single entry, so its only text ID is 6280 + 0 = 6280.
		/// </summary>
		private static clsUIMessages ctrlTypes = new clsUIMessages(1, 0, "System", 6280, "Performer categories");

		/// <summary>
		/// Runs once, before the first use of any member of ep. The defaults are therefore set
		/// before GetText, SetupMultiUI or CheckDefaultText read a table. An index that gets no
		/// SetDefault stays null: DefaultText gives "" for it, CheckDefaultText skips it, and
		/// GetText shows "" unless the database has a translation for that ID.
		/// </summary>
		static ep()
		{
			msg.SetDefault(0, "Exit");
			msg.SetDefault(1, "Do you want to exit the program?");
			msg.SetDefault(12, "Close");
			msg.SetDefault(30, "Non-visual performers");
			msg.SetDefault(31, "Properties");
			msg.SetDefault(34, "You do not have permission to open this page.");
			msg.SetDefault(35, "Permission");
			msg.SetDefault(37, "The page name cannot be empty.");
			msg.SetDefault(38, "Page template");
			msg.SetDefault(39, "The page name is already in use. Please enter another name.");
			msg.SetDefault(40, "Page name");
			msg.SetDefault(41, "The project name cannot be empty.");
			msg.SetDefault(42, "Project");
			msg.SetDefault(43, "The project name is already in use. Please enter another name.");
			msg.SetDefault(44, "Delete");
			msg.SetDefault(45, "The application cannot be deleted.");
			msg.SetDefault(46, "Delete performer");
			msg.SetDefault(51, "Do you want to delete the selected action?");
			msg.SetDefault(54, "User rights");
			msg.SetDefault(55, "You do not have administrator rights over this account.");
			msg.SetDefault(56, "You cannot delete the account you are logged on with.");
			msg.SetDefault(57, "This account is the only administrator and cannot be deleted.");
			// The trailing space belongs to the default text and is written to the database and
			// shown as it stands.
			msg.SetDefault(58, "Do you want to delete the account ");
			msg.SetDefault(59, "You do not have administrator rights over this account. Do you want to remove it from the projects you administer?");
			msg.SetDefault(60, "Only a user group without sub groups can be deleted.");
			msg.SetDefault(61, "The user group holds the only administrator and cannot be deleted.");
			msg.SetDefault(62, "Do you want to delete the selected user group?");
			msg.SetDefault(63, "This account belongs to a user group. Do you want to edit the rights of the account itself?");
			msg.SetDefault(64, "You do not have administrator rights for this operation.");
			msg.SetDefault(65, "You do not have administrator rights over the target user group.");
			msg.SetDefault(66, "This account is the only administrator and cannot be moved.");
			msg.SetDefault(67, "You are the only administrator of the application and cannot lower your own rights.");
			msg.SetDefault(68, "You do not have permission to change these rights.");
			msg.SetDefault(69, "The rights cannot be higher than the rights of the");
			msg.SetDefault(71, "Error");
			msg.SetDefault(72, "Do you want to see further error messages?");
			msg.SetDefault(73, "The error has been written to the log file");
			msg.SetDefault(74, "The error could not be written to the log file: ");
			// These indices come from IUIMsg.Msg. Any value of 100 or more makes SetDefault
			// enlarge the table, which raises Count and gives IDs from 6100 upward, already used
			// by the form texts.
			msg.SetDefault((int)IUIMsg.Msg.l_CheckHomepage, "Checking whether the page is the home page...");
			msg.SetDefault((int)IUIMsg.Msg.l_PageIsHomepage, "The page cannot be deleted because it is the home page of ");
			msg.SetDefault((int)IUIMsg.Msg.l_CheckTemplate, "Checking whether the page is used as a page template...");
			msg.SetDefault((int)IUIMsg.Msg.l_CheckAction, "Checking whether actions use the page...");
			msg.SetDefault((int)IUIMsg.Msg.l_PageIsTemplate, "The page is used as a page template.");
			msg.SetDefault((int)IUIMsg.Msg.l_DontDelete, "It cannot be deleted.");
			msg.SetDefault((int)IUIMsg.Msg.l_CheckActParam, "Checking whether action parameters refer to the page...");
			msg.SetDefault((int)IUIMsg.Msg.l_PageIsUsed, "The page cannot be deleted because an action uses it");
			msg.SetDefault((int)IUIMsg.Msg.l_CheckDataSource, "Checking whether data sources refer to the page...");
			msg.SetDefault((int)IUIMsg.Msg.l_PageDelete, "The page can be deleted. Press OK to delete it.");
			msg.SetDefault((int)IUIMsg.Msg.l_PageIsUsed2, "The page cannot be deleted because an action parameter refers to it");
			msg.SetDefault((int)IUIMsg.Msg.l_TemplateDelete, "The check is finished.");
			msg.SetDefault((int)IUIMsg.Msg.l_TemplatDelete2, "The page template can be deleted. Press OK to delete it.");
			msg.SetDefault(96, "Select the folder");
			msg.SetDefault(97, "Page templates");
			msg.SetDefault(98, "Open page");

			// Indices 0, 1 and the other unset ones are gaps with no text. Only the indices set
			// here reach the database through CheckDefaultText.
			uiForms.SetDefault(2, "OK");
			uiForms.SetDefault(3, "Cancel");
			uiForms.SetDefault(4, "Performers");
			uiForms.SetDefault(13, "File copy errors");
			uiForms.SetDefault(30, "Delete language");
			uiForms.SetDefault(50, "Languages");
			uiForms.SetDefault(51, "Move a language between the lists to use it or not");
			uiForms.SetDefault(52, "Languages used by the application");
			uiForms.SetDefault(53, "Languages not used");
			uiForms.SetDefault(54, "Do you want to delete the selected language?");
			uiForms.SetDefault(58, "Performer types");
			uiForms.SetDefault(59, "Properties");
			uiForms.SetDefault(60, "Methods");
			uiForms.SetDefault(61, "Events");
			uiForms.SetDefault(62, "New");
			uiForms.SetDefault(63, "The performer file is in use");
			uiForms.SetDefault(64, "Performer file:");
			uiForms.SetDefault(65, "Used by:");
			uiForms.SetDefault(70, "Select page");
			uiForms.SetDefault(79, "Page instance name:");
			uiForms.SetDefault(80, "Project browser");
			uiForms.SetDefault(81, "Delete action");
			uiForms.SetDefault(82, "User list");
			uiForms.SetDefault(83, "User rights");
			// The values of IUIForms.Msg decide where these land. An index of 90 or more enlarges
			// the table in the same way, and one of 100 or more gives IDs from 6200 upward, which
			// the buttons use.
			uiForms.SetDefault((int)IUIForms.Msg.t_DeletePageHd, "Delete page");
			uiForms.SetDefault((int)IUIForms.Msg.t_DeletePageTplHd, "Delete page template");
			uiForms.SetDefault((int)IUIForms.Msg.l_PageName, "Page name:");
			uiForms.SetDefault((int)IUIForms.Msg.l_CheckPageStatus, "Checking page status, please wait...");
			uiForms.SetDefault((int)IUIForms.Msg.b_OK, "OK");
			uiForms.SetDefault((int)IUIForms.Msg.b_Cancel, "Cancel");

			buttons.SetDefault(0, "New");
			buttons.SetDefault(1, "Edit");
			buttons.SetDefault(2, "Delete");
			buttons.SetDefault(3, "Finish");
			buttons.SetDefault(4, "Back");
			buttons.SetDefault(5, "Help");
			buttons.SetDefault(6, "Next");
			buttons.SetDefault(7, "Add");
			buttons.SetDefault(9, "Select");
			buttons.SetDefault(10, "Rights");
			buttons.SetDefault(11, "Admin");
			buttons.SetDefault(12, "Designer");
			buttons.SetDefault(13, "Viewer");
			// Indices 30 and 31 share the default "Application" but have separate IDs (6230 and
			// 6231), so each can be translated on its own.
			buttons.SetDefault(30, "Application");
			buttons.SetDefault(31, "Application");
			buttons.SetDefault(32, "Stencil");
			buttons.SetDefault(33, "Tasks");
			buttons.SetDefault(34, "Action group");
			buttons.SetDefault(35, "All projects");
			buttons.SetDefault(36, "Users");
			buttons.SetDefault(37, "Top Level");

			menus.SetDefault(0, "Create action");
			menus.SetDefault(1, "Assign actions");
			menus.SetDefault(2, "More events...");
			// clsUIText.CreateUIMenuItem reads index 3 as the caption of the item that opens the
			// translation dialog, so this index must keep its meaning.
			menus.SetDefault(3, "Translate texts...");
			menus.SetDefault(4, "Properties");
			menus.SetDefault(5, "Delete");
			menus.SetDefault(6, "Copy");
			menus.SetDefault(7, "Paste");
			menus.SetDefault(8, "Page map");
			menus.SetDefault(13, "The action name is already in use. Please enter another name.");
			menus.SetDefault(14, "Action name");
			// enumEPMenu.AdjustSubControlsH is 15 and AdjustSubControlsV is 16. They fill the
			// indices between 14 and 17, giving IDs 6265 and 6266.
			menus.SetDefault((int)enumEPMenu.AdjustSubControlsH, "Adjust sub controls horizontally");
			menus.SetDefault((int)enumEPMenu.AdjustSubControlsV, "Adjust sub controls vertically");
			menus.SetDefault(17, "Close page");
			menus.SetDefault(18, "Performers");
			menus.SetDefault(19, "Events using the action");
			menus.SetDefault(20, "Tasks using the action");

			// The only performer category text, under ID 6280.
			ctrlTypes.SetDefault(0, "System");
		}
		/// <summary>Messages.</summary>
		public static IUIText objMsg { get { return msg; } }
		/// <summary>Texts of forms (titles, labels, common buttons of dialogs).</summary>
		public static IUIText objUIForms { get { return uiForms; } }
		/// <summary>Button and tree node texts.</summary>
		public static IUIText objButtons { get { return buttons; } }
		/// <summary>Menu texts.</summary>
		public static IUIText objMenus { get { return menus; } }
		/// <summary>Categories of performer types.</summary>
		public static IUIText objCtrlTypes { get { return ctrlTypes; } }
	}
}
