/*
 * Defines node kinds, numbered from zero and then given explicit values, and two upload methods
 * numbered from one.
 */
namespace EP
{
	public enum enumObjNodeTypes
	{
		APP,
		PRJ,
        PAGETEMPLATELIST,
		PAGETEMPLATE,
		PAGE,
		CONTROL,
		PROPERTYLIST,
		PROPERTY,
		USER,
		TASKLIST,
		ACTIONLIST,
		ACTIONGROUP,
		EVENTLIST,
		EVENT,
		EVENTHASHANDLER,
		METHODLIST,
		METHOD,
        METHODAction,
        METHODHASACT,
        INEVENTS,
        INTASKS,
        INEVENT,
        INTASK, 
        /// <summary>
        /// Members before USERGROUP run from 0 (APP) to 22 (INTASK), so casting any value from 23
        /// to 49 gives no named member.
        /// </summary>
        USERGROUP = 50,
        USERLIST = 51,
		PERFORMER = 52,
        DATABASES = 55,
        DATABASE = 56,
        LIBNAME = 60,
        LIBDESC = 61,
        ASSEMBLY = 100,
		PERFORMERTYPE = 101,
		ALL = 102,
		TOBELOADED = 103
	}

    /// <summary>
    /// No member is zero, so a default value matches neither method.
    /// </summary>
    public enum enumUploadMethod
    {
        Email = 1,
        FTP = 2
    }
}
