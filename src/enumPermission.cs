/*
 * Permission bits are Admin 1, Designer 2 and Viewer 4, plus three integer rights fields.
 */
namespace EP
{
	public enum enumPermission
	{
		None			= 0,
		Admin			= 1,
		Designer	= 2,
		Viewer    = 4
	}

    public struct stPermissions
    {
        public int AccRights;
        public int AccRights2;
        public int AccRights3;
    }
}
