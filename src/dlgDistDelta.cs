// dlgDistDelta: first step of Distribution > Delta release: the release target (a group of
// receivers, kept in <application>dist.mdb) and how its releases are sent: copied to a LAN folder,
// put on an FTP server, or e-mailed. Next goes on to the list of releases (dlgDistDeltas).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Shown modally; after DialogResult.OK the caller reads objRet, sMethod and the still-open
	/// objDB. Cancel, or a failed database open in OnLoad, leaves DialogResult.Cancel.
	/// </summary>
	public class dlgDistDelta : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTargets;
		private System.Windows.Forms.ListBox lstTargets;
		private System.Windows.Forms.Button btNew;
		private System.Windows.Forms.Button btRename;
		private System.Windows.Forms.Button btDelete;
		private System.Windows.Forms.GroupBox grpMethod;
		private System.Windows.Forms.RadioButton rdoNone;
		private System.Windows.Forms.RadioButton rdoLAN;
		private System.Windows.Forms.RadioButton rdoFTP;
		private System.Windows.Forms.RadioButton rdoEmail;
		private System.Windows.Forms.Label lblLAN;
		private System.Windows.Forms.TextBox txtLAN;
		private System.Windows.Forms.Button btLAN;
		private System.Windows.Forms.Label lblHost;
		private System.Windows.Forms.TextBox txtHost;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.Label lblPass;
		private System.Windows.Forms.TextBox txtPass;
		private System.Windows.Forms.Label lblTimeout;
		private System.Windows.Forms.NumericUpDown numTimeout;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.TextBox txtEmail;
		private System.Windows.Forms.Label lblSMTP;
		private System.Windows.Forms.TextBox txtSMTP;
		private System.Windows.Forms.Label lblFrom;
		private System.Windows.Forms.TextBox txtFrom;
		private System.Windows.Forms.Button btNext;
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The constructor sets defaults for indexes 0 to 17, matching the first argument here;
		/// every GetText index used below refers to one of them.
		/// </summary>
		private clsUIMessages objMsg = new clsUIMessages(18, 0, "System", 7300, "Delta release");

		public dlgDistDelta()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Delta release");
			objMsg.SetDefault(1, "Release targets:");
			objMsg.SetDefault(2, "New");
			objMsg.SetDefault(3, "Rename");
			objMsg.SetDefault(4, "Delete");
			objMsg.SetDefault(5, "Method");
			objMsg.SetDefault(6, "None");
			objMsg.SetDefault(7, "LAN");
			objMsg.SetDefault(8, "FTP");
			objMsg.SetDefault(9, "E-mail");
			objMsg.SetDefault(10, "&Next");
			objMsg.SetDefault(11, "Release target name");
			objMsg.SetDefault(12, "The name is already used by another release target.");
			objMsg.SetDefault(13, "Delete the selected release target and its file records?");
			objMsg.SetDefault(14, "Choose a release target.");
			objMsg.SetDefault(15, "The method needs more settings: a LAN folder; an FTP server, user and password; or an address to send to, an SMTP server and a sender.");
			objMsg.SetDefault(16, "Error opening the distribution database: ");
			objMsg.SetDefault(17, "Choose the LAN folder the releases are copied to.");
			// Runs after the defaults are set, because SetUIText reads texts 0 to 10 from objMsg.
			SetUIText();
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
			this.lblTargets = new System.Windows.Forms.Label();
			this.lstTargets = new System.Windows.Forms.ListBox();
			this.btNew = new System.Windows.Forms.Button();
			this.btRename = new System.Windows.Forms.Button();
			this.btDelete = new System.Windows.Forms.Button();
			this.grpMethod = new System.Windows.Forms.GroupBox();
			this.rdoNone = new System.Windows.Forms.RadioButton();
			this.rdoLAN = new System.Windows.Forms.RadioButton();
			this.rdoFTP = new System.Windows.Forms.RadioButton();
			this.rdoEmail = new System.Windows.Forms.RadioButton();
			this.lblLAN = new System.Windows.Forms.Label();
			this.txtLAN = new System.Windows.Forms.TextBox();
			this.btLAN = new System.Windows.Forms.Button();
			this.lblHost = new System.Windows.Forms.Label();
			this.txtHost = new System.Windows.Forms.TextBox();
			this.lblUser = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.lblPass = new System.Windows.Forms.Label();
			this.txtPass = new System.Windows.Forms.TextBox();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.numTimeout = new System.Windows.Forms.NumericUpDown();
			this.lblEmail = new System.Windows.Forms.Label();
			this.txtEmail = new System.Windows.Forms.TextBox();
			this.lblSMTP = new System.Windows.Forms.Label();
			this.txtSMTP = new System.Windows.Forms.TextBox();
			this.lblFrom = new System.Windows.Forms.Label();
			this.txtFrom = new System.Windows.Forms.TextBox();
			this.btNext = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblTargets
			//
			this.lblTargets.Location = new System.Drawing.Point(8, 8);
			this.lblTargets.Name = "lblTargets";
			this.lblTargets.Size = new System.Drawing.Size(160, 16);
			this.lblTargets.TabIndex = 0;
			this.lblTargets.Text = "Release targets:";
			//
			// lstTargets
			//
			this.lstTargets.Location = new System.Drawing.Point(8, 26);
			this.lstTargets.Name = "lstTargets";
			this.lstTargets.Size = new System.Drawing.Size(160, 186);
			this.lstTargets.TabIndex = 1;
			this.lstTargets.SelectedIndexChanged += new System.EventHandler(this.lstTargets_SelectedIndexChanged);
			//
			// btNew
			//
			this.btNew.Location = new System.Drawing.Point(8, 218);
			this.btNew.Name = "btNew";
			this.btNew.Size = new System.Drawing.Size(50, 23);
			this.btNew.TabIndex = 2;
			this.btNew.Text = "New";
			this.btNew.Click += new System.EventHandler(this.btNew_Click);
			//
			// btRename
			//
			this.btRename.Location = new System.Drawing.Point(63, 218);
			this.btRename.Name = "btRename";
			this.btRename.Size = new System.Drawing.Size(50, 23);
			this.btRename.TabIndex = 3;
			this.btRename.Text = "Rename";
			this.btRename.Click += new System.EventHandler(this.btRename_Click);
			//
			// btDelete
			//
			this.btDelete.Location = new System.Drawing.Point(118, 218);
			this.btDelete.Name = "btDelete";
			this.btDelete.Size = new System.Drawing.Size(50, 23);
			this.btDelete.TabIndex = 4;
			this.btDelete.Text = "Delete";
			this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
			//
			// grpMethod
			//
			this.grpMethod.Location = new System.Drawing.Point(176, 8);
			this.grpMethod.Name = "grpMethod";
			this.grpMethod.Size = new System.Drawing.Size(280, 40);
			this.grpMethod.TabIndex = 5;
			this.grpMethod.Text = "Method";
			//
			// rdoNone
			//
			this.rdoNone.Location = new System.Drawing.Point(184, 24);
			this.rdoNone.Name = "rdoNone";
			this.rdoNone.Size = new System.Drawing.Size(60, 20);
			this.rdoNone.TabIndex = 6;
			this.rdoNone.Text = "None";
			this.rdoNone.CheckedChanged += new System.EventHandler(this.method_CheckedChanged);
			//
			// rdoLAN
			//
			this.rdoLAN.Location = new System.Drawing.Point(248, 24);
			this.rdoLAN.Name = "rdoLAN";
			this.rdoLAN.Size = new System.Drawing.Size(60, 20);
			this.rdoLAN.TabIndex = 7;
			this.rdoLAN.Text = "LAN";
			this.rdoLAN.CheckedChanged += new System.EventHandler(this.method_CheckedChanged);
			//
			// rdoFTP
			//
			this.rdoFTP.Location = new System.Drawing.Point(312, 24);
			this.rdoFTP.Name = "rdoFTP";
			this.rdoFTP.Size = new System.Drawing.Size(60, 20);
			this.rdoFTP.TabIndex = 8;
			this.rdoFTP.Text = "FTP";
			this.rdoFTP.CheckedChanged += new System.EventHandler(this.method_CheckedChanged);
			//
			// rdoEmail
			//
			this.rdoEmail.Location = new System.Drawing.Point(376, 24);
			this.rdoEmail.Name = "rdoEmail";
			this.rdoEmail.Size = new System.Drawing.Size(72, 20);
			this.rdoEmail.TabIndex = 9;
			this.rdoEmail.Text = "E-mail";
			this.rdoEmail.CheckedChanged += new System.EventHandler(this.method_CheckedChanged);
			//
			// lblLAN
			//
			this.lblLAN.Location = new System.Drawing.Point(176, 56);
			this.lblLAN.Name = "lblLAN";
			this.lblLAN.Size = new System.Drawing.Size(96, 20);
			this.lblLAN.TabIndex = 10;
			this.lblLAN.Text = "LAN folder:";
			//
			// txtLAN
			//
			this.txtLAN.Location = new System.Drawing.Point(272, 56);
			this.txtLAN.Name = "txtLAN";
			this.txtLAN.Size = new System.Drawing.Size(160, 20);
			this.txtLAN.TabIndex = 11;
			//
			// btLAN
			//
			this.btLAN.Location = new System.Drawing.Point(432, 56);
			this.btLAN.Name = "btLAN";
			this.btLAN.Size = new System.Drawing.Size(24, 20);
			this.btLAN.TabIndex = 12;
			this.btLAN.Text = "...";
			this.btLAN.Click += new System.EventHandler(this.btLAN_Click);
			//
			// lblHost
			//
			this.lblHost.Location = new System.Drawing.Point(176, 84);
			this.lblHost.Name = "lblHost";
			this.lblHost.Size = new System.Drawing.Size(96, 20);
			this.lblHost.TabIndex = 13;
			this.lblHost.Text = "FTP server:";
			//
			// txtHost
			//
			this.txtHost.Location = new System.Drawing.Point(272, 84);
			this.txtHost.Name = "txtHost";
			this.txtHost.Size = new System.Drawing.Size(184, 20);
			this.txtHost.TabIndex = 14;
			//
			// lblUser
			//
			this.lblUser.Location = new System.Drawing.Point(176, 108);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(96, 20);
			this.lblUser.TabIndex = 15;
			this.lblUser.Text = "FTP user:";
			//
			// txtUser
			//
			this.txtUser.Location = new System.Drawing.Point(272, 108);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(184, 20);
			this.txtUser.TabIndex = 16;
			//
			// lblPass
			//
			this.lblPass.Location = new System.Drawing.Point(176, 132);
			this.lblPass.Name = "lblPass";
			this.lblPass.Size = new System.Drawing.Size(96, 20);
			this.lblPass.TabIndex = 17;
			this.lblPass.Text = "FTP password:";
			//
			// txtPass
			//
			this.txtPass.Location = new System.Drawing.Point(272, 132);
			this.txtPass.Name = "txtPass";
			this.txtPass.Size = new System.Drawing.Size(184, 20);
			this.txtPass.TabIndex = 18;
			this.txtPass.PasswordChar = '*';
			//
			// lblTimeout
			//
			this.lblTimeout.Location = new System.Drawing.Point(176, 156);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(96, 20);
			this.lblTimeout.TabIndex = 19;
			this.lblTimeout.Text = "Timeout (s):";
			//
			// numTimeout
			//
			this.numTimeout.Location = new System.Drawing.Point(272, 156);
			this.numTimeout.Name = "numTimeout";
			this.numTimeout.Size = new System.Drawing.Size(64, 20);
			this.numTimeout.TabIndex = 20;
			this.numTimeout.Minimum = 1;
			this.numTimeout.Maximum = 3600;
			//
			// lblEmail
			//
			this.lblEmail.Location = new System.Drawing.Point(176, 184);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(96, 20);
			this.lblEmail.TabIndex = 21;
			this.lblEmail.Text = "Send to:";
			//
			// txtEmail
			//
			this.txtEmail.Location = new System.Drawing.Point(272, 184);
			this.txtEmail.Name = "txtEmail";
			this.txtEmail.Size = new System.Drawing.Size(184, 20);
			this.txtEmail.TabIndex = 22;
			//
			// lblSMTP
			//
			this.lblSMTP.Location = new System.Drawing.Point(176, 208);
			this.lblSMTP.Name = "lblSMTP";
			this.lblSMTP.Size = new System.Drawing.Size(96, 20);
			this.lblSMTP.TabIndex = 23;
			this.lblSMTP.Text = "SMTP server:";
			//
			// txtSMTP
			//
			this.txtSMTP.Location = new System.Drawing.Point(272, 208);
			this.txtSMTP.Name = "txtSMTP";
			this.txtSMTP.Size = new System.Drawing.Size(184, 20);
			this.txtSMTP.TabIndex = 24;
			//
			// lblFrom
			//
			this.lblFrom.Location = new System.Drawing.Point(176, 232);
			this.lblFrom.Name = "lblFrom";
			this.lblFrom.Size = new System.Drawing.Size(96, 20);
			this.lblFrom.TabIndex = 25;
			this.lblFrom.Text = "From:";
			//
			// txtFrom
			//
			this.txtFrom.Location = new System.Drawing.Point(272, 232);
			this.txtFrom.Name = "txtFrom";
			this.txtFrom.Size = new System.Drawing.Size(184, 20);
			this.txtFrom.TabIndex = 26;
			//
			// btNext
			//
			this.btNext.Location = new System.Drawing.Point(300, 264);
			this.btNext.Name = "btNext";
			this.btNext.Size = new System.Drawing.Size(75, 23);
			this.btNext.TabIndex = 27;
			this.btNext.Text = "&Next";
			this.btNext.Click += new System.EventHandler(this.btNext_Click);
			//
			// btCancel
			//
			this.btCancel.Location = new System.Drawing.Point(381, 264);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 28;
			this.btCancel.Text = "Cancel";
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgDistDelta
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(464, 296);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btNext);
			this.Controls.Add(this.txtFrom);
			this.Controls.Add(this.lblFrom);
			this.Controls.Add(this.txtSMTP);
			this.Controls.Add(this.lblSMTP);
			this.Controls.Add(this.txtEmail);
			this.Controls.Add(this.lblEmail);
			this.Controls.Add(this.numTimeout);
			this.Controls.Add(this.lblTimeout);
			this.Controls.Add(this.txtPass);
			this.Controls.Add(this.lblPass);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.txtHost);
			this.Controls.Add(this.lblHost);
			this.Controls.Add(this.btLAN);
			this.Controls.Add(this.txtLAN);
			this.Controls.Add(this.lblLAN);
			this.Controls.Add(this.rdoEmail);
			this.Controls.Add(this.rdoFTP);
			this.Controls.Add(this.rdoLAN);
			this.Controls.Add(this.rdoNone);
			this.Controls.Add(this.grpMethod);
			this.Controls.Add(this.btDelete);
			this.Controls.Add(this.btRename);
			this.Controls.Add(this.btNew);
			this.Controls.Add(this.lstTargets);
			this.Controls.Add(this.lblTargets);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgDistDelta";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Delta release";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>The chosen release target with its sending settings, after OK.</summary>
		public clsDeltaRelease objRet = null;
		/// <summary>The distribution database of the application (&lt;application&gt;dist.mdb); the caller closes it.</summary>
		public clsDBDist objDB = new clsDBDist();
		/// <summary>The name of the chosen sending method.</summary>
		public string sMethod = "";
		/// <summary>
		/// Becomes true once objDB.Open succeeds, so a later OnLoad reuses the open database
		/// instead of opening it again.
		/// </summary>
		private bool bOpen = false;
		/// <summary>
		/// True while lstTargets_SelectedIndexChanged copies a target into the controls. Setting
		/// the four radio buttons raises CheckedChanged on each of them, and this flag keeps those
		/// events from calling enableFields repeatedly.
		/// </summary>
		private bool bLoading = false;

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblTargets.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btNew.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.btRename.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.btDelete.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
			this.grpMethod.Text = clsAppGlobals.objUIText.GetText(objMsg, 5);
			this.rdoNone.Text = clsAppGlobals.objUIText.GetText(objMsg, 6);
			this.rdoLAN.Text = clsAppGlobals.objUIText.GetText(objMsg, 7);
			this.rdoFTP.Text = clsAppGlobals.objUIText.GetText(objMsg, 8);
			this.rdoEmail.Text = clsAppGlobals.objUIText.GetText(objMsg, 9);
			this.btNext.Text = clsAppGlobals.objUIText.GetText(objMsg, 10);
			// The Cancel caption comes from the shared ep.objUIForms table, not from objMsg.
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
		}

		/// <summary>
		/// Opens the distribution database (once) and lists its release targets.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!bOpen)
			{
				string sErr;
				// A nonzero result means failure, and sErr holds the reason that is shown to the
				// user.
				int n = objDB.Open(out sErr);
				if (n != 0)
				{
					clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 16) + sErr, this.Text);
					// DialogResult is set before Close so the caller sees a cancel, and the return
					// keeps loadTargets from running against a database that was never opened.
					this.DialogResult = DialogResult.Cancel;
					this.Close();
					return;
				}
				bOpen = true;
			}
			// Runs on every load, including when the database was already open.
			loadTargets();
		}

		private void loadTargets()
		{
			// Keeps the current choice across a reload. After New or Rename, objRet is that
			// target, so its ID is selected again. After Delete, objRet is null and nSel is 0, so
			// unless a target has ID 0 the fallback below picks the first item.
			int nSel = (objRet == null) ? 0 : objRet.nID;
			lstTargets.Items.Clear();
			System.Data.OleDb.OleDbDataReader dr = objDB.GetAllDeltaReleases();
			while (dr.Read())
			{
				clsDeltaRelease r = objDB.readDeltaRelease(dr);
				int i = lstTargets.Items.Add(r);
				// Setting SelectedIndex raises SelectedIndexChanged, which fills the method fields
				// from this target.
				if (r.nID == nSel)
					lstTargets.SelectedIndex = i;
			}
			dr.Close();
			// With no ID match, the first target is selected. An empty list leaves nothing
			// selected, and the method fields keep their previous values because the selection
			// handler returns on null.
			if (lstTargets.SelectedIndex < 0 && lstTargets.Items.Count > 0)
				lstTargets.SelectedIndex = 0;
			// SMTP and From are static on clsDeltaRelease, so all targets share and show the same
			// pair. The other method fields are per target and are filled on selection.
			txtSMTP.Text = clsDeltaRelease.SMTP;
			txtFrom.Text = clsDeltaRelease.From;
		}

		/// <summary>
		/// Gives null when nothing is selected; the as-cast also gives null for an item that is not
		/// a clsDeltaRelease.
		/// </summary>
		private clsDeltaRelease selected
		{
			get { return lstTargets.SelectedItem as clsDeltaRelease; }
		}

		private void lstTargets_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			clsDeltaRelease r = selected;
			if (r == null)
				return;
			bLoading = true;
			rdoNone.Checked = r.distMethod == enmDistMethod.NONE;
			rdoLAN.Checked = r.distMethod == enmDistMethod.LAN;
			rdoFTP.Checked = r.distMethod == enmDistMethod.FTP;
			rdoEmail.Checked = r.distMethod == enmDistMethod.EMAIL;
			txtLAN.Text = r.sLanFolder;
			txtHost.Text = r.sFTPHost;
			txtUser.Text = r.sFTPUser;
			// The stored password is kept encrypted. It is decrypted for the text box here, and
			// btNext_Click encrypts it again on save.
			txtPass.Text = decrypt(r.sFTPPass);
			// NumericUpDown.Value throws outside Minimum..Maximum, so the stored timeout is
			// clamped to 1..3600 first: a stored 0 shows as 1, and 5000 shows as 3600.
			numTimeout.Value = Math.Max(numTimeout.Minimum, Math.Min(numTimeout.Maximum, r.Timeout));
			txtEmail.Text = r.sEmail;
			bLoading = false;
			// Called once here, after the flag is cleared, because the CheckedChanged events
			// raised during the copy were ignored.
			enableFields();
		}

		/// <summary>
		/// A null or empty input returns "" without calling DecryptString. Otherwise the result is
		/// written into a StringBuilder with initial capacity 60, using the same key string as
		/// encrypt, so saved passwords round-trip.
		/// </summary>
		private static string decrypt(string s)
		{
			if (s == null || s.Length == 0)
				return "";
			System.Text.StringBuilder sb = new System.Text.StringBuilder(60);
			WindowsUtility.WinUtil.DecryptString("<ftp-password-key>", s, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Mirrors decrypt: an empty password is stored as "", and anything else goes through
		/// EncryptString with the same key string.
		/// </summary>
		private static string encrypt(string s)
		{
			if (s == null || s.Length == 0)
				return "";
			System.Text.StringBuilder sb = new System.Text.StringBuilder(60);
			WindowsUtility.WinUtil.EncryptString("<ftp-password-key>", s, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Shared handler for all four method radio buttons; it does nothing while a target is
		/// being loaded.
		/// </summary>
		private void method_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!bLoading)
				enableFields();
		}

		/// <summary>
		/// Each group of inputs is enabled only while its method is checked, so with None every
		/// input is disabled. The shared SMTP and From boxes belong to the e-mail group.
		/// </summary>
		private void enableFields()
		{
			txtLAN.Enabled = btLAN.Enabled = rdoLAN.Checked;
			txtHost.Enabled = txtUser.Enabled = txtPass.Enabled = numTimeout.Enabled = rdoFTP.Checked;
			txtEmail.Enabled = txtSMTP.Enabled = txtFrom.Enabled = rdoEmail.Checked;
		}

		/// <summary>
		/// An existing folder is preselected in the browser. Cancelling leaves txtLAN unchanged.
		/// </summary>
		private void btLAN_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = clsAppGlobals.objUIText.GetText(objMsg, 17);
			if (Directory.Exists(txtLAN.Text))
				dlg.SelectedPath = txtLAN.Text;
			if (clsAppGlobals.ShowModule(dlg, this) == DialogResult.OK)
				txtLAN.Text = dlg.SelectedPath;
		}

		/// <summary>
		/// Cancel, or a blank or whitespace-only name, does nothing. A name reported by NameExists
		/// gets message 12. The created release becomes objRet, so loadTargets selects it.
		/// </summary>
		private void btNew_Click(object sender, System.EventArgs e)
		{
			string sName = "";
			if (!dlgInputBox.GetUserInput(this, clsAppGlobals.objUIText.GetText(objMsg, 11), null, true, false, ref sName, false))
				return;
			sName = sName.Trim();
			if (sName.Length == 0)
				return;
			if (objDB.NameExists(sName))
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 12), this.Text);
				return;
			}
			objRet = objDB.CreateNewRelease(sName);
			loadTargets();
		}

		/// <summary>
		/// A blank or unchanged name is a no-op. A false result from Rename is reported as the name
		/// already being in use (message 12). objRet is set so the renamed target stays selected
		/// after the reload.
		/// </summary>
		private void btRename_Click(object sender, System.EventArgs e)
		{
			clsDeltaRelease r = selected;
			if (r == null)
				return;
			string sName = r.sName;
			if (!dlgInputBox.GetUserInput(this, clsAppGlobals.objUIText.GetText(objMsg, 11), null, true, false, ref sName, false))
				return;
			sName = sName.Trim();
			if (sName.Length == 0 || sName == r.sName)
				return;
			if (!objDB.Rename(r, sName))
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 12), this.Text);
				return;
			}
			objRet = r;
			loadTargets();
		}

		/// <summary>
		/// Deletes by ID only after a Yes answer; objRet is cleared so the reload selects the first
		/// remaining target.
		/// </summary>
		private void btDelete_Click(object sender, System.EventArgs e)
		{
			clsDeltaRelease r = selected;
			if (r == null)
				return;
			if (clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 13), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			objDB.DeleteTarget(r.nID);
			objRet = null;
			loadTargets();
		}

		/// <summary>
		/// Keeps the settings of the chosen target in the distribution database (and the sender
		/// settings of e-mail in the application's settings) and goes on.
		/// </summary>
		private void btNext_Click(object sender, System.EventArgs e)
		{
			// The radio choice sets distMethod, and sMethod gets that radio's displayed, possibly
			// translated, text. All fields are copied whatever the method, so a target keeps the
			// settings of its other methods. r is changed in memory before CheckSendParameters
			// runs, but it is only saved once the check passes.
			clsDeltaRelease r = selected;
			if (r == null)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 14), this.Text);
				return;
			}
			if (rdoLAN.Checked)
			{
				r.distMethod = enmDistMethod.LAN;
				sMethod = rdoLAN.Text;
			}
			else if (rdoFTP.Checked)
			{
				r.distMethod = enmDistMethod.FTP;
				sMethod = rdoFTP.Text;
			}
			else if (rdoEmail.Checked)
			{
				r.distMethod = enmDistMethod.EMAIL;
				sMethod = rdoEmail.Text;
			}
			else
			{
				r.distMethod = enmDistMethod.NONE;
				sMethod = rdoNone.Text;
			}
			r.sLanFolder = txtLAN.Text.Trim();
			r.sFTPHost = txtHost.Text.Trim();
			r.sFTPUser = txtUser.Text.Trim();
			r.sFTPPass = encrypt(txtPass.Text);
			r.Timeout = (int)numTimeout.Value;
			r.sEmail = txtEmail.Text.Trim();
			// The shared sender settings are overwritten only when e-mail is chosen, so saving a
			// LAN or FTP target leaves them as they were.
			if (rdoEmail.Checked)
			{
				clsDeltaRelease.SMTP = txtSMTP.Text.Trim();
				clsDeltaRelease.From = txtFrom.Text.Trim();
			}
			if (!r.CheckSendParameters())
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 15), this.Text);
				return;
			}
			try
			{
				objDB.SaveDeltaRelease(r);
			}
			catch (Exception err)
			{
				// A failed save is reported and the dialog stays open; objRet is left as it was.
				clsAppGlobals.NotifyException(this, err);
				return;
			}
			objRet = r;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
