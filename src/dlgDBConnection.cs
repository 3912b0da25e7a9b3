// dlgDBConnection: edits one database connection of the application: its name, server type,
// connection string (or the database file it points at), user and database passwords, whether the
// database understands TOP and how names are quoted; Test opens the connection once. On OK objRet
// holds the edited connection (a copy: the one passed in is left as it was); the caller stores it.
using System;
using System.Collections;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Edits a single EPConnectionString. LoadData fills the controls and keeps the original in
	/// objConn. MakeConnection builds a new object from the controls plus objConn's other string
	/// ids. Test and the file button use that object, and OK stores it in objRet after validating
	/// it.
	/// </summary>
	public class dlgDBConnection : System.Windows.Forms.Form
	{
		/// <summary>
		/// Stays null unless OK passes validation; after Cancel it is still null.
		/// </summary>
		public EPConnectionString objRet = null;
		/// <summary>
		/// Only read, by LoadData and MakeConnection, so the caller's connection is never modified.
		/// </summary>
		private EPConnectionString objConn = null;
		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lbType;
		private System.Windows.Forms.ComboBox cbType;
		private System.Windows.Forms.Label lbString;
		private System.Windows.Forms.TextBox txtString;
		private System.Windows.Forms.Button btFile;
		private System.Windows.Forms.Label lbUserPass;
		private System.Windows.Forms.TextBox txtUserPass;
		private System.Windows.Forms.Label lbDBPass;
		private System.Windows.Forms.TextBox txtDBPass;
		private System.Windows.Forms.CheckBox chkTop;
		private System.Windows.Forms.Label lbDelimiter;
		private System.Windows.Forms.ComboBox cbDelimiter;
		private System.Windows.Forms.Button btTest;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Texts 0 to 18 get their defaults in the constructor below.
		/// </summary>
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(19, 0, "System", 7340, "Database connection");

		public dlgDBConnection()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Database connection");
			objMsg.SetDefault(1, "Name");
			objMsg.SetDefault(2, "Server type");
			objMsg.SetDefault(3, "Connection string");
			objMsg.SetDefault(4, "User password");
			objMsg.SetDefault(5, "Database password");
			objMsg.SetDefault(6, "The database understands SELECT TOP");
			objMsg.SetDefault(7, "Names quoted with");
			objMsg.SetDefault(8, "Test");
			objMsg.SetDefault(9, "Database file...");
			objMsg.SetDefault(10, "Please enter the name and the connection string");
			objMsg.SetDefault(11, "Another connection has this name");
			objMsg.SetDefault(12, "The connection works");
			objMsg.SetDefault(13, "The connection fails: ");
			objMsg.SetDefault(14, "Microsoft Access (Jet) file");
			objMsg.SetDefault(15, "SQL Server");
			objMsg.SetDefault(16, "Oracle");
			objMsg.SetDefault(17, "ODBC");
			objMsg.SetDefault(18, "Other");
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			lbName.Text = frmMain.objUIText.GetText(objMsg, 1);
			lbType.Text = frmMain.objUIText.GetText(objMsg, 2);
			lbString.Text = frmMain.objUIText.GetText(objMsg, 3);
			lbUserPass.Text = frmMain.objUIText.GetText(objMsg, 4);
			lbDBPass.Text = frmMain.objUIText.GetText(objMsg, 5);
			chkTop.Text = frmMain.objUIText.GetText(objMsg, 6);
			lbDelimiter.Text = frmMain.objUIText.GetText(objMsg, 7);
			btTest.Text = frmMain.objUIText.GetText(objMsg, 8);
			btFile.Text = frmMain.objUIText.GetText(objMsg, 9);
			// Texts 14 to 18 become combo entries 0 to 4, so a connection's ServerType is the
			// combo index and "Other" is index 4.
			for (int i = 14; i <= 18; i++)
				cbType.Items.Add(frmMain.objUIText.GetText(objMsg, i));
			// The enum values themselves are the items, so SelectedItem can be set from and cast
			// back to EnumQulifierDelimiter.
			foreach (EnumQulifierDelimiter d in Enum.GetValues(typeof(EnumQulifierDelimiter)))
				cbDelimiter.Items.Add(d);
			// The OK and Cancel captions come from the shared form texts, indexes 2 and 3.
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
			this.lbType = new System.Windows.Forms.Label();
			this.cbType = new System.Windows.Forms.ComboBox();
			this.lbString = new System.Windows.Forms.Label();
			this.txtString = new System.Windows.Forms.TextBox();
			this.btFile = new System.Windows.Forms.Button();
			this.lbUserPass = new System.Windows.Forms.Label();
			this.txtUserPass = new System.Windows.Forms.TextBox();
			this.lbDBPass = new System.Windows.Forms.Label();
			this.txtDBPass = new System.Windows.Forms.TextBox();
			this.chkTop = new System.Windows.Forms.CheckBox();
			this.lbDelimiter = new System.Windows.Forms.Label();
			this.cbDelimiter = new System.Windows.Forms.ComboBox();
			this.btTest = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lbName.Location = new System.Drawing.Point(12, 16);
			this.lbName.Size = new System.Drawing.Size(110, 18);
			this.txtName.Location = new System.Drawing.Point(126, 14);
			this.txtName.MaxLength = 50;
			this.txtName.Size = new System.Drawing.Size(300, 20);
			this.txtName.TabIndex = 0;
			this.lbType.Location = new System.Drawing.Point(12, 44);
			this.lbType.Size = new System.Drawing.Size(110, 18);
			this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbType.Location = new System.Drawing.Point(126, 42);
			this.cbType.Size = new System.Drawing.Size(200, 21);
			this.cbType.TabIndex = 1;
			this.lbString.Location = new System.Drawing.Point(12, 72);
			this.lbString.Size = new System.Drawing.Size(110, 18);
			this.txtString.Location = new System.Drawing.Point(126, 70);
			this.txtString.Multiline = true;
			this.txtString.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtString.Size = new System.Drawing.Size(300, 60);
			this.txtString.TabIndex = 2;
			this.btFile.Location = new System.Drawing.Point(126, 134);
			this.btFile.Size = new System.Drawing.Size(110, 24);
			this.btFile.TabIndex = 3;
			this.btFile.Click += new System.EventHandler(this.btFile_Click);
			this.lbUserPass.Location = new System.Drawing.Point(12, 168);
			this.lbUserPass.Size = new System.Drawing.Size(110, 18);
			this.txtUserPass.Location = new System.Drawing.Point(126, 166);
			this.txtUserPass.PasswordChar = '*';
			this.txtUserPass.Size = new System.Drawing.Size(160, 20);
			this.txtUserPass.TabIndex = 4;
			this.lbDBPass.Location = new System.Drawing.Point(12, 196);
			this.lbDBPass.Size = new System.Drawing.Size(110, 18);
			this.txtDBPass.Location = new System.Drawing.Point(126, 194);
			this.txtDBPass.PasswordChar = '*';
			this.txtDBPass.Size = new System.Drawing.Size(160, 20);
			this.txtDBPass.TabIndex = 5;
			this.chkTop.Location = new System.Drawing.Point(126, 222);
			this.chkTop.Size = new System.Drawing.Size(300, 20);
			this.chkTop.TabIndex = 6;
			this.lbDelimiter.Location = new System.Drawing.Point(12, 252);
			this.lbDelimiter.Size = new System.Drawing.Size(110, 18);
			this.cbDelimiter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDelimiter.Location = new System.Drawing.Point(126, 250);
			this.cbDelimiter.Size = new System.Drawing.Size(160, 21);
			this.cbDelimiter.TabIndex = 7;
			this.btTest.Location = new System.Drawing.Point(12, 290);
			this.btTest.Size = new System.Drawing.Size(72, 24);
			this.btTest.TabIndex = 8;
			this.btTest.Click += new System.EventHandler(this.btTest_Click);
			this.btOK.Location = new System.Drawing.Point(290, 290);
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.TabIndex = 9;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(362, 290);
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.TabIndex = 10;
			this.btCancel.Text = "Cancel";
			this.CancelButton = this.btCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(440, 326);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lbName, this.txtName, this.lbType, this.cbType, this.lbString, this.txtString,
				this.btFile, this.lbUserPass, this.txtUserPass, this.lbDBPass, this.txtDBPass,
				this.chkTop, this.lbDelimiter, this.cbDelimiter, this.btTest, this.btOK, this.btCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgDBConnection";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		public void LoadData(EPConnectionString conn)
		{
			objConn = conn;
			txtName.Text = conn.Name;
			// An out-of-range ServerType, for example -1 or 7 with five entries, selects the last
			// entry, index 4.
			cbType.SelectedIndex = (conn.ServerType >= 0 && conn.ServerType < cbType.Items.Count) ? conn.ServerType : cbType.Items.Count - 1;
			txtString.Text = conn.GetString();
			txtUserPass.Text = conn.GetUserPass();
			txtDBPass.Text = conn.GetDBPass();
			chkTop.Checked = conn.AllowTop;
			cbDelimiter.SelectedItem = conn.Delimeter;
		}

		/// <summary>
		/// The connection as the dialog shows it; the strings of the other languages are kept.
		/// </summary>
		private EPConnectionString MakeConnection()
		{
			// A new object each time, so cancelling leaves the caller's connection as it was.
			EPConnectionString c = new EPConnectionString();
			if (objConn != null)
			{
				c.ConnectionID = objConn.ConnectionID;
				// Copies every id's string along with that id's passwords. Keys must be int and
				// values string, or the casts throw.
				IEnumerator en = objConn.GetStrings();
				while (en.MoveNext())
				{
					DictionaryEntry de = (DictionaryEntry)en.Current;
					int id = (int)de.Key;
					c.SetString(id, (string)de.Value);
					c.SetUserPass(id, objConn.GetUserPass(id));
					c.SetDBPass(id, objConn.GetDBPass(id));
				}
			}
			// The dialog's fields are written after the loop so they override what was copied for
			// id 0; in the reverse order the old values would win.
			c.Name = txtName.Text.Trim();
			// With no selection (-1) the type becomes 0.
			c.ServerType = Math.Max(0, cbType.SelectedIndex);
			c.SetString(0, txtString.Text.Trim());
			// Passwords are stored as typed, spaces included; only the name and the string are
			// trimmed.
			c.SetUserPass(0, txtUserPass.Text);
			c.SetDBPass(0, txtDBPass.Text);
			c.AllowTop = chkTop.Checked;
			// With nothing selected, Delimeter keeps whatever the new object starts with.
			if (cbDelimiter.SelectedItem != null)
				c.Delimeter = (EnumQulifierDelimiter)cbDelimiter.SelectedItem;
			return c;
		}

		/// <summary>
		/// Points the connection at a database file of this computer.
		/// </summary>
		private void btFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "*.mdb;*.accdb;*.db;*.sqlite|*.mdb;*.accdb;*.db;*.sqlite|*.*|*.*";
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;
			// Starts from the current fields so the file is applied to what the user has typed. A
			// Jet provider is added only when the string is empty, and an existing provider is
			// kept.
			EPConnectionString c = MakeConnection();
			if (c.GetString().Length == 0)
				c.SetString(0, "Provider=Microsoft.Jet.OLEDB.4.0");
			c.SetDBFile(dlg.FileName);
			txtString.Text = c.GetString();
			if (txtName.Text.Trim().Length == 0)
				txtName.Text = System.IO.Path.GetFileNameWithoutExtension(dlg.FileName);
		}

		private void btTest_Click(object sender, EventArgs e)
		{
			OleDbConnection cn = null;
			try
			{
				// Opens through OleDb whatever the server type, using the fields as they are now,
				// so unsaved edits are what gets tested.
				cn = new OleDbConnection(MakeConnection().ConnectionString);
				cn.Open();
				clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 12), this.Text);
			}
			catch (Exception ex)
			{
				clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 13) + ex.Message, this.Text);
			}
			finally
			{
				// cn is still null when building the connection threw, so Close runs only on a
				// created connection.
				if (cn != null)
					cn.Close();
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			EPConnectionString c = MakeConnection();
			// Values are trimmed in MakeConnection, so whitespace-only fields fail here.
			if (c.Name.Length == 0 || c.GetString().Length == 0)
			{
				clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 10), this.Text);
				return;
			}
			// Names are checked for duplicates only while a project is loaded; otherwise any name
			// is accepted.
			if (frmMain.objMainForm.objPrj != null && frmMain.objMainForm.objPrj.ConnectionNameDuplicate(c))
			{
				clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 11), this.Text);
				return;
			}
			// objRet is set only here, so a non-null objRet means the user pressed OK and the
			// values passed both checks.
			objRet = c;
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
