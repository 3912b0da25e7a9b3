using System;
using System.Windows.Forms;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>
    /// Log on and off and passwords through frmMain.LogOnOff and its dialogs; users,
    /// groups and rights as the users window keeps them through clsPrjDB.
    /// </summary>
    public class UserTests
    {
        [Fact]
        public void FirstLogOnMakesAdministratorThenLogOffOnAndPasswordChange()
        {
            frmMain main = ProjectTests.OpenApp();
            DialogDriver d = new DialogDriver()
                .Step("frmNewLogin", "txtLogin", "admin", "txtPassword", "secret", "txtPassword2", "other")
                .Step("frmNewLogin", "txtPassword2", "secret");
            using (d)
                main.LogOnOff(null, null);
            Assert.Equal(1, d.Boxes); // the mismatched repeat was refused
            Assert.True(main.Loggedin());
            Assert.True(main.IsAppAdmin());
            using (d = new DialogDriver())
                main.LogOnOff(null, null);
            Assert.False(main.Loggedin());
            // frmLogin: a wrong password is refused and the dialog stays for another try
            d = new DialogDriver()
                .Step("frmLogin", "txtLogin", "admin", "txtPassword", "wrong")
                .Step("frmLogin", "txtPassword", "secret");
            using (d)
                main.LogOnOff(null, null);
            Assert.Equal(1, d.Boxes);
            Assert.True(main.Loggedin());
            // frmChangePass: a mismatched new password is refused, a matching one is stored
            d = new DialogDriver()
                .Step("frmChangePass", "txtLogin", "admin", "txtPassword", "secret", "txtNewPass", "new1", "txtNewPass2", "new2")
                .Step("frmChangePass", "txtNewPass2", "new1");
            using (d)
                main.ChangePassword(null, null);
            Assert.Equal(2, d.Boxes);
            Assert.Null(main.objPrj.login("admin", "secret"));
            Assert.NotNull(main.objPrj.login("admin", "new1"));
        }

        private static clsUser AddUser(clsPrjDB db, int id, string login, int rights)
        {
            Assert.True(db.CheckNewLogin(login));
            clsUser u = new clsUser();
            u.AccID = id;
            u.AccName = login;
            u.permissions.AccRights = rights;
            db.AddUser(u, login, login + "pw");
            return u;
        }

        [Fact]
        public void GroupGetsDesignerRightsOnSubProjectAndViewerCannotDesign()
        {
            frmMain main = ProjectTests.OpenApp();
            clsPrjDB db = main.objPrj;
            clsPrj sub = db.CreateProject(1, "SubA");
            AddUser(db, 11, "admin", 1);
            AddUser(db, 22, "bob", 0);
            AddUser(db, 33, "vic", 0);
            Assert.False(db.CheckNewLogin("bob"));
            int g = db.CreateUserGroup(0, "Designers");
            db.AddUserToGroup(22, g);
            Assert.Equal(g, db.getUserGroupID(22));
            // a sub-group dropped on the top level of the users window is listed there again
            int sg = db.CreateUserGroup(g, "Sub");
            db.SetGroupParent(0, sg);
            clsRec rc = db.readSubUserGroup(0);
            bool top = false;
            while (rc.dr.Read())
                top |= (int)rc.dr[0] == sg;
            rc.Close();
            Assert.True(top);
            db.AddNewProjectRights(sub.nPrjID, g, (int)enumPermission.Designer, true);
            db.UpdateUserAppRights(33, (int)enumPermission.Viewer, false);
            clsUser bob = db.login("bob", "bobpw");
            Assert.True(bob.isDesigner() >= 0);
            Assert.True(bob.hasPermissions(sub.nPrjID, 0, enumPermission.Designer));
            Assert.False(bob.hasPermissions(1, 0, enumPermission.Designer));
            clsUser vic = db.login("vic", "vicpw");
            Assert.True(vic.isDesigner() < 0);
            Assert.True(vic.hasPermissions(1, 0, enumPermission.Viewer));
            Assert.Null(db.login("vic", "wrong"));
            // rights on one page only: that page's own rights decide, other pages are refused
            clsPageHeader ph = db.CreatePage(1);
            EPForm page = db.readPageObj(ph.pageID), other = db.readPageObj(db.CreatePage(1).pageID);
            page.security = other.security = enumSecurityTypes.Active;
            db.AddNewProjectRights(1, 33, (int)enumPermission.None, false);
            db.AddPagePermission(33, ph.objTemplate.pageTemplateID, (int)enumPermission.Designer, false);
            using (new DialogDriver().Step("frmLogin", "txtLogin", "vic", "txtPassword", "vicpw"))
                main.LogOnOff(null, null);
            Assert.True(main.HasPagePermission(page));
            Assert.False(main.HasPagePermission(other));
        }

        [Fact]
        public void LastAdministratorIsKnownWhetherAloneOrInAGroup()
        {
            clsPrjDB db = ProjectTests.OpenApp().objPrj;
            AddUser(db, 11, "admin", 1);
            AddUser(db, 22, "bob", 0);
            Assert.True(db.IsOnlyAdmin(11));
            Assert.False(db.IsOnlyAdmin(22));
            // an administrators' group makes its member a second administrator
            int g = db.CreateUserGroup(0, "Admins");
            db.UpdateUserAppRights(g, (int)enumPermission.Admin, true);
            db.AddUserToGroup(22, g);
            Assert.True(db.IsUserAdmin(22));
            Assert.False(db.IsOnlyAdmin(11));
            // the admin moved into a group without rights is no longer one
            int plain = db.CreateUserGroup(0, "Plain");
            db.AddUserToGroup(11, plain);
            Assert.False(db.IsUserAdmin(11));
            Assert.True(db.IsOnlyAdmin(22));
        }
    }
}
