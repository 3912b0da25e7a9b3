// clsPagePermissions: the rights of a user or group on one page of a project
// (a PageAccess / GroupPageAccess row, read by clsPrjDB.ReadUser / ReadUserGroup).
namespace EP
{
	public class clsPagePermissions
	{
		public int PageID = 0;
		public stPermissions permissions;
		public clsPagePermissions()
		{
		}
	}
}
