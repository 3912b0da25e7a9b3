/*
 * A modal dialog that creates a user account, either an administrator or an ordinary user, and can
 * also attach it to a project. The caller may call setOptions and set prjID, then calls Start,
 * which shows the form and rethrows any error the OK handler recorded. btOK_Click checks the
 * input, gives the user a random unused non-zero ID, and adds it to the project held by frmMain.
 * It temporarily clears a read-only project file so it can be written. The result comes back
 * through objUser and sLogin; objUser is null after Cancel or a failed write.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace EP
{
	/// <summary>
	/// Summary description for frmNewLogin.
	/// </summary>
	public class frmNewLogin : System.Windows.Forms.Form, EPControl.IUIText 
	{
		/// <summary>
		/// Base text ID for this form's UI strings; TextID adds the string index to it, so index 3
		/// maps to 1183.
		/// </summary>
		private const ushort nSubsetID = 1180;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label lblPass;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox txtLogin;
		private System.Windows.Forms.Label lbLogin;
		private System.Windows.Forms.TextBox txtPassword2;
		private System.Windows.Forms.Label lbInfo;
		/// <summary>
		/// Set by btOK_Click to the new account on success; left or reset to null when no account
		/// is created.
		/// </summary>
		public clsUser objUser = null;
		/// <summary>
		/// Receives the log-in text only after AddUser has run.
		/// </summary>
		public string sLogin = ""; 
		/// <summary>
		/// Zero means no project: an administrator then gets global rights. A positive value also
		/// adds a per-project permission entry.
		/// </summary>
		public int prjID = 0; 
		private bool bIsAdmin = true;
		/// <summary>
		/// Error captured in btOK_Click so that Start can rethrow it after the dialog returns.
		/// </summary>
		private Exception excp = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Filled by SetupMultiUI through ref in the constructor; the IUIText members read it, so
		/// they need the constructor to have run.
		/// </summary>
		private string [] txtUI = null;
		/// <summary>
		/// Holds eight message slots, filled with defaults at indexes 0 to 7 in the constructor and
		/// read by index in btOK_Click.
		/// </summary>
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(8, 0, "System", 1195, "New account");

		public frmNewLogin()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// UI Text
			objMsg.SetDefault(0, "Set up user account");
			objMsg.SetDefault(1, "Please enter log in name and password");
			objMsg.SetDefault(2, "The log in name is too long");
			objMsg.SetDefault(3, "The password is too long");
			objMsg.SetDefault(4, "Log in name exists. Please choose another name");
			objMsg.SetDefault(5, "Set up administrator");
			objMsg.SetDefault(6, "The password entered twice does not match");
			objMsg.SetDefault(7, "The application is read-only. Is it on a CD-ROM?");
			// Runs after all defaults are set, so the UI text setup sees the complete message
			// table.
			frmMain.objUIText.SetupMultiUI(this, ref txtUI);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Sets the role; the later permission steps depend on it. For a non-administrator it also
		/// clears the explanation label, which only describes administrator accounts.
		/// </summary>
		public void setOptions(bool bAdmin)
		{
			bIsAdmin = bAdmin;
			if(bIsAdmin)
			{
				lbTitle.Text = ("Create administrator");
			}
			else
			{
				lbTitle.Text = ("Create user account");
				lbInfo.Text = "";
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			   System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmNewLogin));
   this.txtLogin = new System.Windows.Forms.TextBox();
   this.txtPassword = new System.Windows.Forms.TextBox();
   this.txtPassword2 = new System.Windows.Forms.TextBox();
   this.pictureBox1 = new System.Windows.Forms.PictureBox();
   this.btCancel = new System.Windows.Forms.Button();
   this.lbTitle = new System.Windows.Forms.Label();
   this.lblPass = new System.Windows.Forms.Label();
   this.groupBox1 = new System.Windows.Forms.GroupBox();
   this.groupBox2 = new System.Windows.Forms.GroupBox();
   this.lbLogin = new System.Windows.Forms.Label();
   this.lbInfo = new System.Windows.Forms.Label();
   this.btOK = new System.Windows.Forms.Button();
   this.groupBox1.SuspendLayout();
   this.groupBox2.SuspendLayout();
   this.SuspendLayout();
   // 
   // txtLogin
   // 
   this.txtLogin.Location = new System.Drawing.Point(32, 32);
   this.txtLogin.Name = "txtLogin";
   this.txtLogin.Size = new System.Drawing.Size(136, 20);
   this.txtLogin.TabIndex = 0;
   this.txtLogin.Text = "";
   // 
   // txtPassword
   // 
   this.txtPassword.Location = new System.Drawing.Point(48, 32);
   this.txtPassword.Name = "txtPassword";
   this.txtPassword.PasswordChar = '*';
   this.txtPassword.Size = new System.Drawing.Size(136, 20);
   this.txtPassword.TabIndex = 1;
   this.txtPassword.Text = "";
   // 
   // txtPassword2
   // 
   this.txtPassword2.Location = new System.Drawing.Point(48, 56);
   this.txtPassword2.Name = "txtPassword2";
   this.txtPassword2.PasswordChar = '*';
   this.txtPassword2.Size = new System.Drawing.Size(136, 20);
   this.txtPassword2.TabIndex = 2;
   this.txtPassword2.Text = "";
   // 
   // pictureBox1
   // 
   this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
   this.pictureBox1.Location = new System.Drawing.Point(64, 16);
   this.pictureBox1.Name = "pictureBox1";
   this.pictureBox1.Size = new System.Drawing.Size(32, 32);
   this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
   this.pictureBox1.TabIndex = 0;
   this.pictureBox1.TabStop = false;
   // 
   // btCancel
   // 
   this.btCancel.Location = new System.Drawing.Point(280, 120);
   this.btCancel.Name = "btCancel";
   this.btCancel.Size = new System.Drawing.Size(64, 24);
   this.btCancel.TabIndex = 4;
   this.btCancel.Text = "Cancel";
   this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
   // 
   // lbTitle
   // 
   this.lbTitle.AutoSize = true;
   this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
   this.lbTitle.Location = new System.Drawing.Point(112, 16);
   this.lbTitle.Name = "lbTitle";
   this.lbTitle.Size = new System.Drawing.Size(162, 22);
   this.lbTitle.TabIndex = 1;
   this.lbTitle.Tag = "1";
   this.lbTitle.Text = "Create administrator";
   // 
   // lblPass
   // 
   this.lblPass.Location = new System.Drawing.Point(24, 88);
   this.lblPass.Name = "lblPass";
   this.lblPass.Size = new System.Drawing.Size(184, 40);
   this.lblPass.TabIndex = 2;
   this.lblPass.Tag = "5";
   this.lblPass.Text = "Type the password of your choice twice into the above two text boxes.";
   // 
   // groupBox1
   // 
   this.groupBox1.Controls.Add(this.lblPass);
   this.groupBox1.Controls.Add(this.txtPassword);
   this.groupBox1.Controls.Add(this.txtPassword2);
   this.groupBox1.Location = new System.Drawing.Point(16, 192);
   this.groupBox1.Name = "groupBox1";
   this.groupBox1.Size = new System.Drawing.Size(224, 144);
   this.groupBox1.TabIndex = 1;
   this.groupBox1.TabStop = false;
   this.groupBox1.Tag = "4";
   this.groupBox1.Text = "Password";
   // 
   // groupBox2
   // 
   this.groupBox2.Controls.Add(this.txtLogin);
   this.groupBox2.Controls.Add(this.lbLogin);
   this.groupBox2.Location = new System.Drawing.Point(16, 64);
   this.groupBox2.Name = "groupBox2";
   this.groupBox2.Size = new System.Drawing.Size(224, 120);
   this.groupBox2.TabIndex = 0;
   this.groupBox2.TabStop = false;
   this.groupBox2.Tag = "2";
   this.groupBox2.Text = "Log in name";
   // 
   // lbLogin
   // 
   this.lbLogin.Location = new System.Drawing.Point(32, 64);
   this.lbLogin.Name = "lbLogin";
   this.lbLogin.Size = new System.Drawing.Size(136, 48);
   this.lbLogin.TabIndex = 2;
   this.lbLogin.Tag = "3";
   this.lbLogin.Text = "Choose an alias as the  log in name for this account";
   // 
   // lbInfo
   // 
   this.lbInfo.Location = new System.Drawing.Point(256, 160);
   this.lbInfo.Name = "lbInfo";
   this.lbInfo.Size = new System.Drawing.Size(104, 160);
   this.lbInfo.TabIndex = 7;
   this.lbInfo.Tag = "6";
   this.lbInfo.Text = "Administrator accounts have the permissions to carry out all activities. To enab" +
   "le security features for your application, there must be at least one administra" +
   "tor account.";
   // 
   // btOK
   // 
   this.btOK.Location = new System.Drawing.Point(280, 80);
   this.btOK.Name = "btOK";
   this.btOK.Size = new System.Drawing.Size(64, 24);
   this.btOK.TabIndex = 3;
   this.btOK.Text = "OK";
   this.btOK.Click += new System.EventHandler(this.btOK_Click);
   // 
   // frmNewLogin
   // 
   this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
   this.ClientSize = new System.Drawing.Size(376, 348);
   this.Controls.Add(this.lbInfo);
   this.Controls.Add(this.groupBox2);
   this.Controls.Add(this.groupBox1);
   this.Controls.Add(this.btCancel);
   this.Controls.Add(this.btOK);
   this.Controls.Add(this.lbTitle);
   this.Controls.Add(this.pictureBox1);
   this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
   this.MaximizeBox = false;
   this.MinimizeBox = false;
   this.Name = "frmNewLogin";
   this.ShowInTaskbar = false;
   this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
   this.Text = "Set up administrator";
   this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmNewLogin_MouseDown);
   this.groupBox1.ResumeLayout(false);
   this.groupBox2.ResumeLayout(false);
   this.ResumeLayout(false);
}
		#endregion

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			objUser = null;
			Close();
		}

		/// <summary>
		/// Checks run in order and stop at the first failure: an empty field, a log-in name longer
		/// than 50 trimmed characters, a password longer than 18 trimmed characters, then a
		/// password mismatch. The mismatch check compares the untrimmed texts.
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				if ((txtLogin.Text.Trim().Length == 0) || 
					(txtPassword.Text.Trim().Length == 0) ||
					(txtPassword2.Text.Length == 0))
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 1), frmMain.objUIText.GetText(objMsg, 0));
				}
				else if(txtLogin.Text.Trim().Length > 50)
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 2), frmMain.objUIText.GetText(objMsg, 0));
				}
				else if(txtPassword.Text.Trim().Length > 18)
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 3), frmMain.objUIText.GetText(objMsg, 0));
				}
				else if(txtPassword.Text.CompareTo(txtPassword2.Text) == 0)
				{
					// A false result means the name is taken; the form then stays open so another
					// name can be entered.
					if(frmMain.objMainForm.objPrj.CheckNewLogin(txtLogin.Text))
					{
						// Create a user with a ramdom ID
						Random objRand = new Random(~(int)DateTime.Now.Ticks);
						objUser = new clsUser();
						objUser.AccID = 0;
						// The inner loop rejects zero, which marks "no ID yet". The outer loop
						// resets the ID to zero when it collides with an existing user, so the
						// loop ends only with a non-zero ID that is not in use.
						do
						{
							do
							{
								objUser.AccID = objRand.Next();
							} while(objUser.AccID == 0);
							if(frmMain.objMainForm.objPrj.UserIDExists((int)objUser.AccID))
							{
								objUser.AccID = 0;
							}
						}
						while(objUser.AccID == 0);

						// Stores the untrimmed text, so surrounding spaces pass validation but are
						// kept in the name.
						objUser.AccName = txtLogin.Text;
						if((prjID == 0) && bIsAdmin)
						{
							objUser.permissions.AccRights = 1;
						}

						bool bCont = true;
						FileInfo fInfo = new FileInfo(frmMain.sPrjFile);
						bool bReadOnly = ((fInfo.Attributes & FileAttributes.ReadOnly)!=0);
						// Tries to clear the read-only attribute and ignores any failure. It then
						// re-reads the attribute, so the result, not the exception, decides
						// whether to continue.
						if (bReadOnly)
						{
							try {fInfo.Attributes = fInfo.Attributes & (~FileAttributes.ReadOnly);}
							catch {}
							if ((fInfo.Attributes & FileAttributes.ReadOnly)!=0)
							{
								// The form still closes below, with objUser null, so the caller
								// sees that no account was created.
								bCont = false;
								objUser = null;
								EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 7), 
									Text, 
									MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							}
						}
						if (bCont)
						{
							// The global flag is cleared only around AddUser and then set back to
							// its earlier value.
							bool bRunOnly = EPControl.clsAppGlobals.bRunOnly;
							EPControl.clsAppGlobals.bRunOnly = false;
							frmMain.objMainForm.objPrj.AddUser(objUser, txtLogin.Text, txtPassword.Text);
							EPControl.clsAppGlobals.bRunOnly = bRunOnly;
							// Adds a per-project entry: rights 1 for an administrator and 2
							// otherwise. It is registered only after AddUser has added the user.
							if(prjID > 0)
							{
								objUser.prjPermissions = new clsPrjPermissions[1];
								objUser.prjPermissions[0] = new clsPrjPermissions();
								objUser.prjPermissions[0].prjID = prjID;
								if (bIsAdmin)
								{
									objUser.prjPermissions[0].permissions.AccRights = 1;
								}
								else
								{
									objUser.prjPermissions[0].permissions.AccRights = 2;
								}
								frmMain.objMainForm.objPrj.AddPrjUser(objUser, prjID);
							}
							sLogin = txtLogin.Text;
							// Puts back the read-only attribute that was cleared above, so the
							// file ends with the attributes it started with.
							if (bReadOnly)
							{
								fInfo.Attributes = fInfo.Attributes | FileAttributes.ReadOnly;
							}
						}
						Close();
					}
					else
					{
						EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 4), frmMain.objUIText.GetText(objMsg, 5));
					}
				}
				else
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 6), frmMain.objUIText.GetText(objMsg, 5));
				}
			}
			catch (Exception ex)
			{
				string strErr;
				// Wraps the message and stack trace under a divider line, so the original location
				// survives in the new exception's message.
				strErr = "\r\n"+"***********************************"+"\r\n";
				strErr = strErr + ex.Message+ "\r\n" + ex.StackTrace;
				excp = new Exception(strErr);
				Close();
			}
		}
		/// <summary>
		/// Rethrows the error recorded by btOK_Click once the dialog has closed, so failures reach
		/// the caller and not the event loop.
		/// </summary>
		public void Start(Form owner)
		{
			EPControl.clsAppGlobals.ShowModule(this, owner);
			if(excp != null)
			{
				throw excp;
			}
		}

		#region UI MANAGEMENT
		/// <summary>
		/// Event handler when mouse click on the form
		/// </summary>
		private void frmNewLogin_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The context menu appears only for a right click when RunMode is false and the UI
			// text store is writable.
			if ((EPControl.clsAppGlobals.RunMode == false) && (e.Button == MouseButtons.Right) &&
				!frmMain.objUIText.ReadOnly)
			{
				EPControl.IUIText[] objUIControls = new EPControl.IUIText[]{this, objMsg};
				ContextMenu objMenu = frmMain.objUIText.CreateUIMenu(objUIControls, this);
				objMenu.Show(this, new Point(e.X, e.Y));
			}
		}

		#region IUIText Members
		public EPControl.IUIText[] GetAllUI()
		{
			EPControl.IUIText[] uiControls = new EPControl.IUIText[]{this, objMsg};
			return uiControls;
		}

		public void SetUIText(object sender, System.EventArgs e)
		{
			if(!this.IsDisposed)
			{
				this.Text = frmMain.objUIText.GetText(this, 0);
				this.btOK.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 2);
				this.btCancel.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 3);
				frmMain.objUIText.SetUIText(this);
			}
		}

		public string SubsetName
		{
			get
			{
				return this.txtUI[0];
			}
		}
		public string CategoryName
		{
			get
			{
				return "System";
			}
		}
		public ushort Count
		{
			get
			{
				return (ushort)txtUI.Length;
			}
		}
		public ushort CategoryID
		{
			get
			{
				return 0;
			}
		}
		public ushort SubsetID
		{
			get
			{
				return nSubsetID;
			}
		}
		public string DefaultText(ushort index)
		{
			return txtUI[index];
		}
		#endregion
		#region IUIText Members
		public ushort TextID(ushort index)
		{
			// Category 0 plus the index plus 1180; index 5 gives 1185.
			return (ushort)(this.CategoryID + index + this.SubsetID);
		}
		#endregion
		#endregion
	}
}
