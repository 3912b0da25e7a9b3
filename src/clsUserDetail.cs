// clsUserDetail: the account details that the user editor (frmEditUser) returns for one row of the
// users list: the account, its login, e-mail, telephone and address.
namespace EP
{
	public class clsUserDetail
	{
		public clsUser objUser = null;
		public string login = "";
		public string email = "";
		public string tel = "";
		public string address = "";
		public clsUserDetail()
		{
		}
	}
}
