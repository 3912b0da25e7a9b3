// frmEditUser: edits the details of one account (name, login name, e-mail, telephone, address) in the
// users window. setUser names the account (its AccID), Start shows the dialog; after OK the saved
// details are in objUserDetail, after Cancel objUserDetail is null.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// setUser must run before Start, since it sets objUser and nAccRights, which btOK_Click uses.
	/// </summary>
	public class frmEditUser : System.Windows.Forms.Form
	{
		public clsUserDetail objUserDetail = null;
		private clsUser objUser = null;
		/// <summary>
		/// Rights read in setUser and passed back unchanged to UpdateUser; the dialog has no field
		/// for them.
		/// </summary>
		private int nAccRights = 0;
		/// <summary>
		/// The error caught in btOK_Click, which Start rethrows after the dialog has closed.
		/// </summary>
		private Exception excp = null;
		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lbLogin;
		private System.Windows.Forms.TextBox txtLogin;
		private System.Windows.Forms.Label lbEmail;
		private System.Windows.Forms.TextBox txtEmail;
		private System.Windows.Forms.Label lbTel;
		private System.Windows.Forms.TextBox txtTel;
		private System.Windows.Forms.Label lbAddress;
		private System.Windows.Forms.TextBox txtAddress;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(10, 0, "System", 7240, "Edit user");

		public frmEditUser()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "User details");
			objMsg.SetDefault(1, "Name");
			objMsg.SetDefault(2, "Log in name");
			objMsg.SetDefault(3, "E-mail");
			objMsg.SetDefault(4, "Telephone");
			objMsg.SetDefault(5, "Address");
			objMsg.SetDefault(6, "Please enter the name and the log in name");
			objMsg.SetDefault(7, "Another user has this name");
			objMsg.SetDefault(8, "Another user has this log in name");
			objMsg.SetDefault(9, "The name or the log in name is too long");
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			lbName.Text = frmMain.objUIText.GetText(objMsg, 1);
			lbLogin.Text = frmMain.objUIText.GetText(objMsg, 2);
			lbEmail.Text = frmMain.objUIText.GetText(objMsg, 3);
			lbTel.Text = frmMain.objUIText.GetText(objMsg, 4);
			lbAddress.Text = frmMain.objUIText.GetText(objMsg, 5);
			btOK.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 2);
			btCancel.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 3);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lbName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lbLogin = new System.Windows.Forms.Label();
			this.txtLogin = new System.Windows.Forms.TextBox();
			this.lbEmail = new System.Windows.Forms.Label();
			this.txtEmail = new System.Windows.Forms.TextBox();
			this.lbTel = new System.Windows.Forms.Label();
			this.txtTel = new System.Windows.Forms.TextBox();
			this.lbAddress = new System.Windows.Forms.Label();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			Label[] labels = new Label[] { lbName, lbLogin, lbEmail, lbTel, lbAddress };
			TextBox[] boxes = new TextBox[] { txtName, txtLogin, txtEmail, txtTel, txtAddress };
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i].Location = new System.Drawing.Point(12, 16 + i * 28);
				labels[i].Size = new System.Drawing.Size(90, 20);
				boxes[i].Location = new System.Drawing.Point(104, 14 + i * 28);
				boxes[i].Size = new System.Drawing.Size(220, 20);
				boxes[i].TabIndex = i;
				boxes[i].MaxLength = 50;
				this.Controls.Add(labels[i]);
				this.Controls.Add(boxes[i]);
			}
			this.txtAddress.MaxLength = 32767;
			this.txtAddress.Multiline = true;
			this.txtAddress.Size = new System.Drawing.Size(220, 60);
			this.btOK.Location = new System.Drawing.Point(188, 196);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 5;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(260, 196);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 6;
			this.btCancel.Text = "Cancel";
			this.CancelButton = this.btCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(338, 232);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmEditUser";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Reads the stored details of the account (AccName, Login, email, tel, Address, AccRights).
		/// </summary>
		public void setUser(clsUser user)
		{
			objUser = user;
			clsRec rc = frmMain.objMainForm.objPrj.ReadUserByID(user.AccID);
			// If no row is found, the boxes keep their current text (empty on a new form) and
			// nAccRights stays 0.
			if (rc.dr.Read())
			{
				txtName.Text = clsADODB.safeRecString(rc.dr, 0);
				txtLogin.Text = clsADODB.safeRecString(rc.dr, 1);
				txtEmail.Text = clsADODB.safeRecString(rc.dr, 2);
				txtTel.Text = clsADODB.safeRecString(rc.dr, 3);
				txtAddress.Text = clsADODB.safeRecString(rc.dr, 4);
				nAccRights = clsADODB.safeRecInt32(rc.dr, 5);
			}
			rc.Close();
			// An empty AccName on the passed user is filled in from the stored name.
			if (objUser.AccName == null || objUser.AccName.Length == 0)
				objUser.AccName = txtName.Text;
		}

		public void Start(Form owner)
		{
			// Reset so that Cancel, any other way of closing, or an error leaves it null.
			objUserDetail = null;
			EPControl.clsAppGlobals.ShowModule(this, owner);
			if (excp != null)
				throw excp;
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			try
			{
				string name = txtName.Text.Trim();
				string login = txtLogin.Text.Trim();
				string caption = this.Text;
				// The checks run in order, and the first one that fails shows its message and
				// keeps the dialog open: empty fields, then a length over 50, then a name in use,
				// then a login in use.
				if (name.Length == 0 || login.Length == 0)
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 6), caption);
					return;
				}
				// The same 50-character limit as the MaxLength of the name and login boxes.
				if (name.Length > 50 || login.Length > 50)
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 9), caption);
					return;
				}
				if (!frmMain.objMainForm.objPrj.CanChangeToNewUserName(objUser.AccID, name))
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 7), caption);
					return;
				}
				if (!frmMain.objMainForm.objPrj.CanChangeToNewUserLogin(objUser.AccID, login))
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 8), caption);
					return;
				}
				frmMain.objMainForm.objPrj.UpdateUser(name, login, txtEmail.Text, txtTel.Text, txtAddress.Text,
					nAccRights, objUser.AccID);
				// The passed clsUser is changed in place, so the caller's object shows the new
				// name as well.
				objUser.AccName = name;
				// objUserDetail is built only after UpdateUser has succeeded. E-mail and telephone
				// are kept trimmed and the address as typed.
				objUserDetail = new clsUserDetail();
				objUserDetail.objUser = objUser;
				objUserDetail.login = login;
				objUserDetail.email = txtEmail.Text.Trim();
				objUserDetail.tel = txtTel.Text.Trim();
				objUserDetail.address = txtAddress.Text;
				this.DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				// The dialog closes without DialogResult OK and objUserDetail stays null; Start
				// rethrows this error.
				excp = new Exception("\r\n***********************************\r\n" + ex.Message + "\r\n" + ex.StackTrace);
				Close();
			}
		}
	}
}
