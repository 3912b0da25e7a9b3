using EPControl;

namespace EP
{
    /// <summary>
    /// Designer settings of one application file, kept in the Config row 'CONFIG1' and read and
    /// written by clsPrjDB.ReadConfig/SaveConfig: the page grid, the splitter sizes of the action
    /// list and user windows, the event map height, the language indicator and the database
    /// option. bDirty marks settings that SaveConfig must write.
    /// </summary>
    public class clsConfig
    {
        public bool bDirty = false;
        public clsFormGrid objFormGrid = new clsFormGrid();
        /// <summary>
        /// Width of the tree in the action list window; 230 is also what ReadConfig falls back to.
        /// </summary>
        public int nTaskFormTVsize = 230;
        /// <summary>
        /// Width of the tree in the user list window; 230 is also what ReadConfig falls back to.
        /// </summary>
        public int nUserFormTVsize = 230;
        public bool bShowLanguage = false;
        public bool bUseDatabase = false;
        /// <summary>
        /// Height of the event map strip; 30 is what ReadConfig falls back to.
        /// </summary>
        public int nEventMapHeight = 30;

        public clsConfig()
        {
        }
    }
}
