// dlgCreateLic: File > Register on an unregistered copy: makes the licence request (who the licence
// is for and which computer) and saves it to a file to send where licences are issued.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// Licence request dialog, used once through Start. The name, company and e-mail boxes rebuild
	/// the read-only request text on every change. Save requires a name and an e-mail, then writes
	/// that text to the file the user picks.
	/// </summary>
	public class dlgCreateLic : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblCompany;
		private System.Windows.Forms.TextBox txtCompany;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.TextBox txtEmail;
		private System.Windows.Forms.Label lblRequest;
		private System.Windows.Forms.TextBox txtRequest;
		private System.Windows.Forms.Button btSave;
		private System.Windows.Forms.Button btClose;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Texts 0 to 11 get their defaults in the constructor below.
		/// </summary>
		private clsUIMessages objMsg = new clsUIMessages(12, 0, "System", 7540, "Register");

		public dlgCreateLic()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Register");
			objMsg.SetDefault(1, "Fill in who the licence is for, then save the licence request and send it to where licences are issued (see below).");
			objMsg.SetDefault(2, "Name:");
			objMsg.SetDefault(3, "Company:");
			objMsg.SetDefault(4, "E-mail:");
			objMsg.SetDefault(5, "Licence request:");
			objMsg.SetDefault(6, "Save...");
			objMsg.SetDefault(7, "Close");
			objMsg.SetDefault(8, "Fill in the name and the e-mail address.");
			objMsg.SetDefault(9, "Licence request files|*.txt|All files|*.*");
			objMsg.SetDefault(10, "The licence request is saved in ");
			objMsg.SetDefault(11, "Where: ");
			// This must follow the SetDefault calls; it also fills in the user name and builds the
			// first request.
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
			this.lblInfo = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblCompany = new System.Windows.Forms.Label();
			this.txtCompany = new System.Windows.Forms.TextBox();
			this.lblEmail = new System.Windows.Forms.Label();
			this.txtEmail = new System.Windows.Forms.TextBox();
			this.lblRequest = new System.Windows.Forms.Label();
			this.txtRequest = new System.Windows.Forms.TextBox();
			this.btSave = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblInfo
			//
			this.lblInfo.Location = new System.Drawing.Point(8, 8);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(400, 32);
			this.lblInfo.TabIndex = 0;
			//
			// lblName
			//
			this.lblName.Location = new System.Drawing.Point(8, 48);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(96, 20);
			this.lblName.TabIndex = 1;
			this.lblName.Text = "Name:";
			//
			// txtName
			//
			this.txtName.Location = new System.Drawing.Point(104, 48);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(304, 20);
			this.txtName.TabIndex = 2;
			this.txtName.TextChanged += new System.EventHandler(this.fields_TextChanged);
			//
			// lblCompany
			//
			this.lblCompany.Location = new System.Drawing.Point(8, 74);
			this.lblCompany.Name = "lblCompany";
			this.lblCompany.Size = new System.Drawing.Size(96, 20);
			this.lblCompany.TabIndex = 3;
			this.lblCompany.Text = "Company:";
			//
			// txtCompany
			//
			this.txtCompany.Location = new System.Drawing.Point(104, 74);
			this.txtCompany.Name = "txtCompany";
			this.txtCompany.Size = new System.Drawing.Size(304, 20);
			this.txtCompany.TabIndex = 4;
			this.txtCompany.TextChanged += new System.EventHandler(this.fields_TextChanged);
			//
			// lblEmail
			//
			this.lblEmail.Location = new System.Drawing.Point(8, 100);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(96, 20);
			this.lblEmail.TabIndex = 5;
			this.lblEmail.Text = "E-mail:";
			//
			// txtEmail
			//
			this.txtEmail.Location = new System.Drawing.Point(104, 100);
			this.txtEmail.Name = "txtEmail";
			this.txtEmail.Size = new System.Drawing.Size(304, 20);
			this.txtEmail.TabIndex = 6;
			this.txtEmail.TextChanged += new System.EventHandler(this.fields_TextChanged);
			//
			// lblRequest
			//
			this.lblRequest.Location = new System.Drawing.Point(8, 128);
			this.lblRequest.Name = "lblRequest";
			this.lblRequest.Size = new System.Drawing.Size(400, 16);
			this.lblRequest.TabIndex = 7;
			this.lblRequest.Text = "Licence request:";
			//
			// txtRequest
			//
			this.txtRequest.Location = new System.Drawing.Point(8, 146);
			this.txtRequest.Name = "txtRequest";
			this.txtRequest.Size = new System.Drawing.Size(400, 100);
			this.txtRequest.TabIndex = 8;
			this.txtRequest.Multiline = true;
			this.txtRequest.ReadOnly = true;
			this.txtRequest.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			//
			// btSave
			//
			this.btSave.Location = new System.Drawing.Point(252, 256);
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(75, 23);
			this.btSave.TabIndex = 9;
			this.btSave.Text = "Save...";
			this.btSave.Click += new System.EventHandler(this.btSave_Click);
			//
			// btClose
			//
			this.btClose.Location = new System.Drawing.Point(333, 256);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(75, 23);
			this.btClose.TabIndex = 10;
			this.btClose.Text = "Close";
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgCreateLic
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(416, 288);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.btSave);
			this.Controls.Add(this.txtRequest);
			this.Controls.Add(this.lblRequest);
			this.Controls.Add(this.txtEmail);
			this.Controls.Add(this.lblEmail);
			this.Controls.Add(this.txtCompany);
			this.Controls.Add(this.lblCompany);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgCreateLic";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Register";
			this.ResumeLayout(false);
		}
		#endregion

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			string sWeb = dlgRegDesc.WebSite();
			// The "Where: " part (text 11 followed by the site) is appended only when
			// dlgRegDesc.WebSite returns non-empty text.
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1) + (sWeb.Length > 0 ? " " + clsAppGlobals.objUIText.GetText(objMsg, 11) + sWeb : "");
			this.lblName.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.lblCompany.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.lblEmail.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
			this.lblRequest.Text = clsAppGlobals.objUIText.GetText(objMsg, 5);
			this.btSave.Text = clsAppGlobals.objUIText.GetText(objMsg, 6);
			this.btClose.Text = clsAppGlobals.objUIText.GetText(objMsg, 7);
			// Assigning Text raises fields_TextChanged when the text actually changes, which
			// rebuilds the request. The explicit makeRequest call after it covers the case where
			// no event fires.
			txtName.Text = Environment.UserName;
			makeRequest();
		}

		/// <summary>Shows the licence request dialog (File > Register) over owner.</summary>
		public void Start(Form owner)
		{
			clsAppGlobals.ShowModule(this, owner);
			// The form is disposed once ShowModule returns, so each instance serves a single
			// showing.
			this.Dispose();
		}

		/// <summary>
		/// Wired to the TextChanged event of the name, company and e-mail boxes, so the request
		/// always mirrors them.
		/// </summary>
		private void fields_TextChanged(object sender, System.EventArgs e)
		{
			makeRequest();
		}

		/// <summary>
		/// The request names the person and this computer (its name and the serial number of the
		/// program's volume), so that a licence can be issued for it.
		/// </summary>
		private void makeRequest()
		{
			// The serial belongs to the root of the program's base directory, for example "C:\"
			// for a program under C:\Program Files.
			uint serial = WindowsUtility.WinUtil.GetVolumeSerial(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Each line is "Key: value" ending in CRLF, and the typed fields are trimmed.
			sb.Append("Name: ").Append(txtName.Text.Trim()).Append("\r\n");
			sb.Append("Company: ").Append(txtCompany.Text.Trim()).Append("\r\n");
			sb.Append("E-mail: ").Append(txtEmail.Text.Trim()).Append("\r\n");
			sb.Append("Computer: ").Append(Environment.MachineName).Append("\r\n");
			// X8 gives eight uppercase hex digits with leading zeros, for example 0x1A2B becomes
			// "00001A2B".
			sb.Append("Volume: ").Append(serial.ToString("X8")).Append("\r\n");
			sb.Append("Version: ").Append(typeof(dlgCreateLic).Assembly.GetName().Version.ToString()).Append("\r\n");
			txtRequest.Text = sb.ToString();
		}

		private void btSave_Click(object sender, System.EventArgs e)
		{
			// Company is optional; whitespace-only name or e-mail counts as empty.
			if (txtName.Text.Trim().Length == 0 || txtEmail.Text.Trim().Length == 0)
			{
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 8), this.Text);
				return;
			}
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = clsAppGlobals.objUIText.GetText(objMsg, 9);
			dlg.FileName = "LicenceRequest.txt";
			if (clsAppGlobals.ShowModule(dlg, this) != DialogResult.OK)
				return;
			try
			{
				// An existing file of that name is overwritten.
				File.WriteAllText(dlg.FileName, txtRequest.Text);
				clsAppGlobals.MsgBox(this, clsAppGlobals.objUIText.GetText(objMsg, 10) + dlg.FileName, this.Text);
			}
			catch (Exception err)
			{
				// On failure the dialog stays open so the user can pick another file.
				clsAppGlobals.NotifyException(this, err);
			}
		}
	}
}
