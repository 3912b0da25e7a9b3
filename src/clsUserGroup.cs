// clsUserGroup: a user group (UserGroup row) with its application rights and project rights;
// the data of the USERGROUP/USERLIST nodes of the users window.
namespace EP
{
	public class clsUserGroup
	{
		public int GroupID = 0;
		public string GroupName = "";
		public int ParentID = 0;
		public stPermissions permissions;
		public clsPrjPermissions[] prjPermissions = null;
		public clsUserGroup()
		{
		}
	}
}
