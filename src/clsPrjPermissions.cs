// clsPrjPermissions: the rights of a user or group on one project (a PrjAccess / GroupPrjAccess row)
// and the page rights below it.
namespace EP
{
	public class clsPrjPermissions
	{
		public int prjID = 0;
		public stPermissions permissions;
		public clsPagePermissions[] pagePermissions = null;
		public clsPrjPermissions()
		{
		}
	}
}
