/*
 * Fills one shared message table with its default texts the first time the class is used. After
 * that the table is only read, and each text is found by its index, so an entry's index is what
 * every caller depends on.
 */
using EPControl;

namespace EP
{
    /// <summary>
    /// The main message table of the program: messages and titles shown by the main window while
    /// opening, creating and running applications. Main hands it to the shared runtime
    /// (clsAppGlobals.objMainMsg); texts are read with objUIText.GetText(clsUIep.objMainMsg, n)
    /// and can be translated through the UI text database like the other tables.
    /// </summary>
    public class clsUIep
    {
        /// <summary>
        /// Static and public, so every part of the program reads the same instance; the first
        /// argument, 35, matches the indices 0 to 34 given defaults below.
        /// </summary>
        public static clsUIMessages objMainMsg = new clsUIMessages(35, 0, "System", 5760, "Main messages");

        /// <summary>
        /// A static constructor runs once, before the first access to objMainMsg through clsUIep,
        /// so no caller can see the table before these defaults are set.
        /// </summary>
        static clsUIep()
        {
            // Index 0 holds the table's own title, the same text as the last constructor argument.
            objMainMsg.SetDefault(0, "Main messages");
            objMainMsg.SetDefault(1, "Application file not found: ");
            objMainMsg.SetDefault(2, "Open application");
            objMainMsg.SetDefault(3, "Error opening the application file ");
            objMainMsg.SetDefault(4, "Error creating the application file. ");
            objMainMsg.SetDefault(5, "New application");
            objMainMsg.SetDefault(6, "The read-only attribute cannot be removed from ");
            objMainMsg.SetDefault(7, "Application file");
            objMainMsg.SetDefault(8, "The new application file is missing or empty: ");
            objMainMsg.SetDefault(9, "New application");
            objMainMsg.SetDefault(10, "Error checking the new application file ");
            objMainMsg.SetDefault(11, "Application template not found: ");
            objMainMsg.SetDefault(12, "The application is already open in another designer. It runs here in run mode only.");
            objMainMsg.SetDefault(13, "A hot key cannot be registered. Another program may be using it.");
            objMainMsg.SetDefault(14, "Registration completed.");
            objMainMsg.SetDefault(15, "Log off");
            // Slots 16, 17, 28, 30 and 32 get empty texts so that every index from 0 to 34 still
            // has a default; since each line names its index, changing a number moves that text to
            // a different caller.
            objMainMsg.SetDefault(16, "");
            objMainMsg.SetDefault(17, "");
            objMainMsg.SetDefault(18, "The home page cannot be opened.");
            objMainMsg.SetDefault(19, "The project name is empty or already used by another project.");
            objMainMsg.SetDefault(20, "Project name");
            objMainMsg.SetDefault(21, "Log on");
            objMainMsg.SetDefault(22, "Log on to manage users");
            objMainMsg.SetDefault(23, "Log on to change the runtime settings");
            objMainMsg.SetDefault(24, "Action name");
            objMainMsg.SetDefault(25, "Action created:");
            objMainMsg.SetDefault(26, "Event handler assigned");
            objMainMsg.SetDefault(27, "The update schedule is not set up correctly.");
            objMainMsg.SetDefault(28, "");
            objMainMsg.SetDefault(29, "Loading performer types...");
            objMainMsg.SetDefault(30, "");
            objMainMsg.SetDefault(31, "Log on to view the page");
            objMainMsg.SetDefault(32, "");
            objMainMsg.SetDefault(33, "Name");
            objMainMsg.SetDefault(34, "The name is empty or already used.");
        }
    }
}
