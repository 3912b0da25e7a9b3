/*
 * Provides a dialog for editing how and when delta releases are received: by LAN folder, by email
 * (POP) or by FTP, hourly or daily. The constructor fills the controls from a new
 * clsScheduleReceiveDelta through loadData. It then decides whether the Start box and the Receive
 * button are usable. The Finish and Receive now buttons both go through saveData, which validates
 * the controls and fills a fresh clsScheduleReceiveDelta; only a successful save makes the main
 * form's delta receiver reload. The IUIText members expose the form's text slots and its message
 * table, so the text can be replaced at runtime.
 */
using System;
using WindowsUtility;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace EP
{
	public class dlgScheduleReceiveDelta : System.Windows.Forms.Form, EPControl.IUIText
	{
		/// <summary>
		/// Added to CategoryID and the slot index in TextID to give each text slot its ID.
		/// </summary>
		private const ushort nSubsetID		= 3300;
		/// <summary>
		/// Filled by SetupMultiUI in the constructor and null before then, so SubsetName, Count and
		/// DefaultText work only after construction.
		/// </summary>
		private string[] txtUI				= null;
		/// <summary>
		/// Message table read through GetText(objMsg, n); the indexes 0 to 9 get their defaults in
		/// the constructor.
		/// </summary>
		private EPControl.clsUIMessages objMsg
							=new EPControl.clsUIMessages( 10, 0, "System", 3350,
								"Schedule update");
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton rdoLAN;
		private System.Windows.Forms.RadioButton rdoEmail;
		private System.Windows.Forms.RadioButton rdoFTP;
		private System.Windows.Forms.Button btReceive;
		private System.Windows.Forms.Button btClose;
		private System.Windows.Forms.RadioButton rdoByDay;
		private System.Windows.Forms.RadioButton rdoByHour;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtHour;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtMinute;
		private System.Windows.Forms.Button btLanFolder;
		private System.Windows.Forms.TextBox txtLanFolder;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox grpLAN;
		private System.Windows.Forms.GroupBox grpEmail;
		private System.Windows.Forms.TextBox txtPOPPass2;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox txtPOPPass;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtAccount;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtPOP;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.GroupBox grpFTP;
		private System.Windows.Forms.TextBox txtFTPPass2;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox txtFTPPass;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox txtFTPUser;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox txtFTPHost;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.CheckBox chkStart;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TextBox txtReleaseName;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.TextBox txtWKFolder;
		private System.Windows.Forms.Button btWKFolder;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.TextBox txtFTPTimeout;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.TextBox txtPOPTimeout;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public dlgScheduleReceiveDelta()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// These indexes must match the GetText calls in saveData, btReceive_Click and the
			// folder buttons; renumbering one means changing both places.
			objMsg.SetDefault( 0, "FTP password does not match");
			objMsg.SetDefault( 1, "POP password does not match");
			objMsg.SetDefault( 2, "Some parameters are not valid");
			objMsg.SetDefault( 3, "The folder on the LAN where the delta releases "
				+ "can be fetched");
			objMsg.SetDefault( 4, "The local folder on this computer where the "
				+ "delta releases will be saved and backed up.");
			objMsg.SetDefault( 5, "Cannot create save/backup folder");
			objMsg.SetDefault( 6, "The name for delta release has not been set "
				+ "to a valid string");
			objMsg.SetDefault( 7, "Total number of new delta release(s) processed:");
			objMsg.SetDefault( 8, "No new delta release available at this time");
			objMsg.SetDefault( 9, "Password may only contain a-z, A-Z, and 0-9");

			//
			// Set up dynamic UI text
			//
			EPControl.clsAppGlobals.objUIText.SetupMultiUI( this, ref txtUI);

			// Runs after InitializeComponent because it writes to the controls; checking a method
			// radio button also fires its CheckedChanged handler.
			loadData();
			// When IsOriginalHD is true, only the Debug registry value AllowDelta unlocks both
			// controls. Without it, the Start box stays enabled only if it is already checked, so
			// a started schedule can be switched off but not started, and Receive now is disabled.
			if( frmMain.objMainForm.objPrj.IsOriginalHD())
			{
				clsAppReg objReg = new clsAppReg("Debug");
				if( objReg.GetRegValueBool("AllowDelta"))
				{
					chkStart.Enabled = true;
					btReceive.Enabled = true;
				}
				else
				{
					chkStart.Enabled = chkStart.Checked;
					btReceive.Enabled = false;
				}
			}
			else
			{
				// Not in original HD, always allow delta set up
				chkStart.Enabled = true;
				btReceive.Enabled = true;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgScheduleReceiveDelta));
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.grpFTP = new System.Windows.Forms.GroupBox();
			this.txtFTPTimeout = new System.Windows.Forms.TextBox();
			this.label16 = new System.Windows.Forms.Label();
			this.txtFTPPass2 = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.txtFTPPass = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.txtFTPUser = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.txtFTPHost = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.grpLAN = new System.Windows.Forms.GroupBox();
			this.btLanFolder = new System.Windows.Forms.Button();
			this.txtLanFolder = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.rdoFTP = new System.Windows.Forms.RadioButton();
			this.rdoEmail = new System.Windows.Forms.RadioButton();
			this.rdoLAN = new System.Windows.Forms.RadioButton();
			this.grpEmail = new System.Windows.Forms.GroupBox();
			this.txtPOPTimeout = new System.Windows.Forms.TextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.txtPOPPass2 = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.txtPOPPass = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.txtAccount = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.txtPOP = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.chkStart = new System.Windows.Forms.CheckBox();
			this.txtMinute = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtHour = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.rdoByHour = new System.Windows.Forms.RadioButton();
			this.rdoByDay = new System.Windows.Forms.RadioButton();
			this.btReceive = new System.Windows.Forms.Button();
			this.btClose = new System.Windows.Forms.Button();
			this.label14 = new System.Windows.Forms.Label();
			this.txtReleaseName = new System.Windows.Forms.TextBox();
			this.label15 = new System.Windows.Forms.Label();
			this.txtWKFolder = new System.Windows.Forms.TextBox();
			this.btWKFolder = new System.Windows.Forms.Button();
			this.lblInfo = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.grpFTP.SuspendLayout();
			this.grpLAN.SuspendLayout();
			this.grpEmail.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(200, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(134, 22);
			this.label1.TabIndex = 3;
			this.label1.Tag = "1";
			this.label1.Text = "Update schedule";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(160, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.label2.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.label2.Location = new System.Drawing.Point(8, 432);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(472, 32);
			this.label2.TabIndex = 4;
			this.label2.Tag = "15";
			this.label2.Text = "On each computer running this application, press F2 to bring this window up to "
				+ "set the schedule.";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.grpEmail);
			this.groupBox1.Controls.Add(this.grpFTP);
			this.groupBox1.Controls.Add(this.grpLAN);
			this.groupBox1.Controls.Add(this.rdoFTP);
			this.groupBox1.Controls.Add(this.rdoEmail);
			this.groupBox1.Controls.Add(this.rdoLAN);
			this.groupBox1.Location = new System.Drawing.Point(16, 120);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(456, 176);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Tag = "2";
			this.groupBox1.Text = "Receiving method";
			// 
			// grpFTP
			// 
			this.grpFTP.Controls.Add(this.txtFTPTimeout);
			this.grpFTP.Controls.Add(this.label16);
			this.grpFTP.Controls.Add(this.txtFTPPass2);
			this.grpFTP.Controls.Add(this.label13);
			this.grpFTP.Controls.Add(this.txtFTPPass);
			this.grpFTP.Controls.Add(this.label12);
			this.grpFTP.Controls.Add(this.txtFTPUser);
			this.grpFTP.Controls.Add(this.label11);
			this.grpFTP.Controls.Add(this.txtFTPHost);
			this.grpFTP.Controls.Add(this.label10);
			this.grpFTP.Location = new System.Drawing.Point(0, 48);
			this.grpFTP.Name = "grpFTP";
			this.grpFTP.Size = new System.Drawing.Size(456, 128);
			this.grpFTP.TabIndex = 24;
			this.grpFTP.TabStop = false;
			this.grpFTP.Visible = false;
			// 
			// txtFTPTimeout
			// 
			this.txtFTPTimeout.Location = new System.Drawing.Point(88, 96);
			this.txtFTPTimeout.Name = "txtFTPTimeout";
			this.txtFTPTimeout.TabIndex = 33;
			this.txtFTPTimeout.Text = "";
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(24, 96);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(48, 16);
			this.label16.TabIndex = 32;
			this.label16.Text = "Timeout:";
			// 
			// txtFTPPass2
			// 
			this.txtFTPPass2.Location = new System.Drawing.Point(296, 64);
			this.txtFTPPass2.Name = "txtFTPPass2";
			this.txtFTPPass2.PasswordChar = '*';
			this.txtFTPPass2.TabIndex = 31;
			this.txtFTPPass2.Text = "";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(200, 64);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(92, 16);
			this.label13.TabIndex = 30;
			this.label13.Tag = "23";
			this.label13.Text = "Repeat password";
			// 
			// txtFTPPass
			// 
			this.txtFTPPass.Location = new System.Drawing.Point(296, 32);
			this.txtFTPPass.Name = "txtFTPPass";
			this.txtFTPPass.PasswordChar = '*';
			this.txtFTPPass.TabIndex = 29;
			this.txtFTPPass.Text = "";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(208, 32);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(54, 16);
			this.label12.TabIndex = 28;
			this.label12.Tag = "22";
			this.label12.Text = "Password";
			// 
			// txtFTPUser
			// 
			this.txtFTPUser.Location = new System.Drawing.Point(88, 64);
			this.txtFTPUser.Name = "txtFTPUser";
			this.txtFTPUser.TabIndex = 27;
			this.txtFTPUser.Text = "";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(24, 64);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(56, 16);
			this.label11.TabIndex = 26;
			this.label11.Tag = "21";
			this.label11.Text = "FTP User:";
			// 
			// txtFTPHost
			// 
			this.txtFTPHost.Location = new System.Drawing.Point(88, 32);
			this.txtFTPHost.Name = "txtFTPHost";
			this.txtFTPHost.TabIndex = 25;
			this.txtFTPHost.Text = "";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(24, 32);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(55, 16);
			this.label10.TabIndex = 24;
			this.label10.Tag = "20";
			this.label10.Text = "FTP Host:";
			// 
			// grpLAN
			// 
			this.grpLAN.Controls.Add(this.btLanFolder);
			this.grpLAN.Controls.Add(this.txtLanFolder);
			this.grpLAN.Controls.Add(this.label5);
			this.grpLAN.Location = new System.Drawing.Point(0, 48);
			this.grpLAN.Name = "grpLAN";
			this.grpLAN.Size = new System.Drawing.Size(456, 128);
			this.grpLAN.TabIndex = 6;
			this.grpLAN.TabStop = false;
			this.grpLAN.Visible = false;
			// 
			// btLanFolder
			// 
			this.btLanFolder.Location = new System.Drawing.Point(352, 48);
			this.btLanFolder.Name = "btLanFolder";
			this.btLanFolder.TabIndex = 8;
			this.btLanFolder.Tag = "7";
			this.btLanFolder.Text = "Select";
			this.btLanFolder.Click += new System.EventHandler(this.btLanFolder_Click);
			// 
			// txtLanFolder
			// 
			this.txtLanFolder.Location = new System.Drawing.Point(88, 24);
			this.txtLanFolder.Name = "txtLanFolder";
			this.txtLanFolder.Size = new System.Drawing.Size(336, 20);
			this.txtLanFolder.TabIndex = 7;
			this.txtLanFolder.Text = "";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(16, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(64, 16);
			this.label5.TabIndex = 6;
			this.label5.Tag = "6";
			this.label5.Text = "LAN folder: ";
			// 
			// rdoFTP
			// 
			this.rdoFTP.Location = new System.Drawing.Point(232, 24);
			this.rdoFTP.Name = "rdoFTP";
			this.rdoFTP.TabIndex = 2;
			this.rdoFTP.Tag = "5";
			this.rdoFTP.Text = "By FTP";
			this.rdoFTP.CheckedChanged += new System.EventHandler(this.rdoFTP_CheckedChanged);
			// 
			// rdoEmail
			// 
			this.rdoEmail.Location = new System.Drawing.Point(112, 24);
			this.rdoEmail.Name = "rdoEmail";
			this.rdoEmail.TabIndex = 1;
			this.rdoEmail.Tag = "4";
			this.rdoEmail.Text = "By Email";
			this.rdoEmail.CheckedChanged += new System.EventHandler(this.rdoEmail_CheckedChanged);
			// 
			// rdoLAN
			// 
			this.rdoLAN.Location = new System.Drawing.Point(16, 24);
			this.rdoLAN.Name = "rdoLAN";
			this.rdoLAN.Size = new System.Drawing.Size(88, 24);
			this.rdoLAN.TabIndex = 0;
			this.rdoLAN.Tag = "3";
			this.rdoLAN.Text = "By LAN";
			this.rdoLAN.CheckedChanged += new System.EventHandler(this.rdoLAN_CheckedChanged);
			// 
			// grpEmail
			// 
			this.grpEmail.Controls.Add(this.txtPOPTimeout);
			this.grpEmail.Controls.Add(this.label17);
			this.grpEmail.Controls.Add(this.txtPOPPass2);
			this.grpEmail.Controls.Add(this.label9);
			this.grpEmail.Controls.Add(this.txtPOPPass);
			this.grpEmail.Controls.Add(this.label8);
			this.grpEmail.Controls.Add(this.txtAccount);
			this.grpEmail.Controls.Add(this.label7);
			this.grpEmail.Controls.Add(this.txtPOP);
			this.grpEmail.Controls.Add(this.label6);
			this.grpEmail.Location = new System.Drawing.Point(0, 48);
			this.grpEmail.Name = "grpEmail";
			this.grpEmail.Size = new System.Drawing.Size(456, 128);
			this.grpEmail.TabIndex = 15;
			this.grpEmail.TabStop = false;
			this.grpEmail.Visible = false;
			// 
			// txtPOPTimeout
			// 
			this.txtPOPTimeout.Location = new System.Drawing.Point(88, 88);
			this.txtPOPTimeout.Name = "txtPOPTimeout";
			this.txtPOPTimeout.TabIndex = 24;
			this.txtPOPTimeout.Text = "";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(24, 88);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(48, 16);
			this.label17.TabIndex = 23;
			this.label17.Text = "Timeout:";
			// 
			// txtPOPPass2
			// 
			this.txtPOPPass2.Location = new System.Drawing.Point(304, 56);
			this.txtPOPPass2.Name = "txtPOPPass2";
			this.txtPOPPass2.PasswordChar = '*';
			this.txtPOPPass2.TabIndex = 22;
			this.txtPOPPass2.Text = "";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(208, 56);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(95, 16);
			this.label9.TabIndex = 21;
			this.label9.Tag = "19";
			this.label9.Text = "Repeat password:";
			// 
			// txtPOPPass
			// 
			this.txtPOPPass.Location = new System.Drawing.Point(304, 24);
			this.txtPOPPass.Name = "txtPOPPass";
			this.txtPOPPass.PasswordChar = '*';
			this.txtPOPPass.TabIndex = 20;
			this.txtPOPPass.Text = "";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(224, 24);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(57, 16);
			this.label8.TabIndex = 19;
			this.label8.Tag = "18";
			this.label8.Text = "Password:";
			// 
			// txtAccount
			// 
			this.txtAccount.Location = new System.Drawing.Point(88, 56);
			this.txtAccount.Name = "txtAccount";
			this.txtAccount.TabIndex = 18;
			this.txtAccount.Text = "";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(24, 56);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(48, 16);
			this.label7.TabIndex = 17;
			this.label7.Tag = "17";
			this.label7.Text = "Account:";
			// 
			// txtPOP
			// 
			this.txtPOP.Location = new System.Drawing.Point(88, 24);
			this.txtPOP.Name = "txtPOP";
			this.txtPOP.TabIndex = 16;
			this.txtPOP.Text = "";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(8, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(68, 16);
			this.label6.TabIndex = 15;
			this.label6.Tag = "16";
			this.label6.Text = "POP Server:";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.chkStart);
			this.groupBox2.Controls.Add(this.txtMinute);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.txtHour);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.rdoByHour);
			this.groupBox2.Controls.Add(this.rdoByDay);
			this.groupBox2.Location = new System.Drawing.Point(16, 304);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(456, 88);
			this.groupBox2.TabIndex = 6;
			this.groupBox2.TabStop = false;
			this.groupBox2.Tag = "8";
			this.groupBox2.Text = "Receiving schedule";
			// 
			// chkStart
			// 
			this.chkStart.Location = new System.Drawing.Point(16, 56);
			this.chkStart.Name = "chkStart";
			this.chkStart.Size = new System.Drawing.Size(184, 24);
			this.chkStart.TabIndex = 6;
			this.chkStart.Tag = "24";
			this.chkStart.Text = "Start";
			// 
			// txtMinute
			// 
			this.txtMinute.Location = new System.Drawing.Point(368, 24);
			this.txtMinute.Name = "txtMinute";
			this.txtMinute.Size = new System.Drawing.Size(24, 20);
			this.txtMinute.TabIndex = 5;
			this.txtMinute.Text = "0";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(312, 24);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 23);
			this.label4.TabIndex = 4;
			this.label4.Tag = "12";
			this.label4.Text = "Minute:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtHour
			// 
			this.txtHour.Location = new System.Drawing.Point(272, 24);
			this.txtHour.Name = "txtHour";
			this.txtHour.Size = new System.Drawing.Size(32, 20);
			this.txtHour.TabIndex = 3;
			this.txtHour.Text = "23";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(216, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 24);
			this.label3.TabIndex = 2;
			this.label3.Tag = "11";
			this.label3.Text = "Hour:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// rdoByHour
			// 
			this.rdoByHour.Location = new System.Drawing.Point(16, 24);
			this.rdoByHour.Name = "rdoByHour";
			this.rdoByHour.TabIndex = 1;
			this.rdoByHour.Tag = "9";
			this.rdoByHour.Text = "Hourly";
			// 
			// rdoByDay
			// 
			this.rdoByDay.Location = new System.Drawing.Point(128, 24);
			this.rdoByDay.Name = "rdoByDay";
			this.rdoByDay.Size = new System.Drawing.Size(80, 24);
			this.rdoByDay.TabIndex = 0;
			this.rdoByDay.Tag = "10";
			this.rdoByDay.Text = "Daily";
			// 
			// btReceive
			// 
			this.btReceive.Location = new System.Drawing.Point(192, 368);
			this.btReceive.Name = "btReceive";
			this.btReceive.Size = new System.Drawing.Size(96, 23);
			this.btReceive.TabIndex = 7;
			this.btReceive.Tag = "13";
			this.btReceive.Text = "Receive now";
			this.btReceive.Click += new System.EventHandler(this.btReceive_Click);
			// 
			// btClose
			// 
			this.btClose.Location = new System.Drawing.Point(376, 368);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(96, 23);
			this.btClose.TabIndex = 8;
			this.btClose.Tag = "14";
			this.btClose.Text = "Finish";
			this.btClose.Click += new System.EventHandler(this.btClose_Click);
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(16, 48);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(189, 16);
			this.label14.TabIndex = 9;
			this.label14.Tag = "25";
			this.label14.Text = "Name of the delta release to receive:";
			// 
			// txtReleaseName
			// 
			this.txtReleaseName.Location = new System.Drawing.Point(216, 48);
			this.txtReleaseName.Name = "txtReleaseName";
			this.txtReleaseName.Size = new System.Drawing.Size(112, 20);
			this.txtReleaseName.TabIndex = 10;
			this.txtReleaseName.Text = "Default";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(16, 72);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(211, 16);
			this.label15.TabIndex = 11;
			this.label15.Tag = "26";
			this.label15.Text = "Folder to save and backup delta releases";
			// 
			// txtWKFolder
			// 
			this.txtWKFolder.Location = new System.Drawing.Point(16, 88);
			this.txtWKFolder.Name = "txtWKFolder";
			this.txtWKFolder.Size = new System.Drawing.Size(456, 20);
			this.txtWKFolder.TabIndex = 12;
			this.txtWKFolder.Text = "";
			// 
			// btWKFolder
			// 
			this.btWKFolder.Location = new System.Drawing.Point(440, 64);
			this.btWKFolder.Name = "btWKFolder";
			this.btWKFolder.Size = new System.Drawing.Size(32, 23);
			this.btWKFolder.TabIndex = 13;
			this.btWKFolder.Text = "...";
			this.btWKFolder.Click += new System.EventHandler(this.btWKFolder_Click);
			// 
			// lblInfo
			// 
			this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.lblInfo.ForeColor = System.Drawing.Color.Red;
			this.lblInfo.Location = new System.Drawing.Point(24, 400);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(448, 23);
			this.lblInfo.TabIndex = 14;
			this.lblInfo.Tag = "27";
			this.lblInfo.Text = "Receiving delta releases, please wait...";
			this.lblInfo.Visible = false;
			// 
			// dlgScheduleReceiveDelta
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(488, 472);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.btWKFolder);
			this.Controls.Add(this.txtWKFolder);
			this.Controls.Add(this.label15);
			this.Controls.Add(this.txtReleaseName);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btClose);
			this.Controls.Add(this.btReceive);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgScheduleReceiveDelta";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Update schedule";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dlgScheduleReceiveDelta_MouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.dlgScheduleReceiveDelta_Closing);
			this.Activated += new System.EventHandler(this.dlgScheduleReceiveDelta_Activated);
			this.groupBox1.ResumeLayout(false);
			this.grpFTP.ResumeLayout(false);
			this.grpLAN.ResumeLayout(false);
			this.grpEmail.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The three method panels share one position and size, so all are hidden first and only
		/// the checked method's panel is shown; with no method checked, all stay hidden.
		/// </summary>
		private void showGrp()
		{
			grpEmail.Visible	= false;
			grpFTP.Visible		= false;
			grpLAN.Visible		= false;

			if( rdoEmail.Checked)
			{
				grpEmail.Visible	= true;
			}
			else if( rdoFTP.Checked)
			{
				grpFTP.Visible		= true;
			}
			else if( rdoLAN.Checked)
			{
				grpLAN.Visible		= true;
			}
		}

		/// <summary>
		/// Copies the stored settings into the controls. A DistMethod or schedule value outside the
		/// cases leaves those radio buttons unchecked.
		/// </summary>
		private void loadData()
		{
			clsScheduleReceiveDelta objData = new clsScheduleReceiveDelta();

			switch( objData.DistMethod)
			{
			case enmDistMethod.EMAIL:
				rdoEmail.Checked	= true;
				break;

			case enmDistMethod.FTP:
				rdoFTP.Checked		= true;
				break;

			case enmDistMethod.LAN:
				rdoLAN.Checked		= true;
				break;
			}
			txtFTPHost.Text			= objData.FTP.Host;
			txtFTPUser.Text			= objData.FTP.User;
			txtFTPPass.Text			= objData.FTP.Pass;
			// The confirm box is pre-filled with the same password, so saving without edits passes
			// the match check in saveData.
			txtFTPPass2.Text		= txtFTPPass.Text;
			txtFTPTimeout.Text		= objData.FTP.Timeout.ToString();

			txtLanFolder.Text		= objData.LANFolder;

			txtPOP.Text				= objData.POP.POP;
			txtAccount.Text			= objData.POP.Account;
			txtPOPPass.Text			= objData.POP.Pass;
			// Same pre-fill as for FTP, so the POP match check passes when nothing is edited.
			txtPOPPass2.Text		= txtPOPPass.Text;
			txtPOPTimeout.Text		= objData.POP.Timeout.ToString();

			switch( objData.Schedule.nSchedule)
			{
			case EPControl.enumSchedule.BYHOUR:
				rdoByHour.Checked		= true;
				break;

			case EPControl.enumSchedule.BYDAY:
				rdoByDay.Checked		= true;
				break;
			}
			txtHour.Text			= objData.Schedule.byHour.ToString();
			txtMinute.Text			= objData.Schedule.byMinute.ToString();
			chkStart.Checked		= objData.Schedule.bStart;

			txtWKFolder.Text		= objData.WorkFolder;

			// An empty stored name is shown as "Default".
			if( objData.ReleaseName.Length == 0)
				objData.ReleaseName = "Default";
			txtReleaseName.Text		= objData.ReleaseName;

			// Called directly so the panel visibility is also correct when no radio button changed
			// state.
			showGrp();
		}

		// Return true to continue
		// Return false to abort
		private bool saveData()
		{
			// Each failed check clears this flag but processing continues, so one pass can show
			// several error boxes; the caller only sees the final result.
			bool bSave					= true;
			try
			{
				clsScheduleReceiveDelta objData
										= new clsScheduleReceiveDelta();
				if( rdoEmail.Checked)
				{
					objData.DistMethod	= enmDistMethod.EMAIL;
				}
				else if( rdoFTP.Checked)
				{
					objData.DistMethod	= enmDistMethod.FTP;
				}
				else if( rdoLAN.Checked)
				{
					objData.DistMethod 	= enmDistMethod.LAN;
				}

				EPControl.clsFTPParams objFTP
										= new EPControl.clsFTPParams();
				objFTP.Host				= txtFTPHost.Text.Trim();
				objFTP.User				= txtFTPUser.Text.Trim();
				objFTP.Pass				= txtFTPPass.Text;
				// The character check runs only when both entries match, so a mismatch shows one
				// message, not two.
				if( txtFTPPass2.Text != txtFTPPass.Text)
				{
					EPControl.clsAppGlobals.MsgBox( this,
						EPControl.clsAppGlobals.objUIText.GetText( objMsg, 0),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					bSave				= false;
				}
				else
				{
					// Removes every character outside a-zA-Z0-9, so any removal shortens the
					// string. For example, "ab#1" becomes "ab1", 3 differs from 4, and message 9
					// is shown. An empty password passes.
					string strTemp		 = Regex.Replace( txtFTPPass.Text, 
											"[^a-zA-Z0-9]", "");
					if( strTemp.Length != txtFTPPass.Text.Length)
					{
						EPControl.clsAppGlobals.MsgBox( this,
							EPControl.clsAppGlobals.objUIText.GetText( objMsg, 9),
							Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						bSave			= false;
					}
				}

				// Timeout
				int nDummy;
				// Empty or non-numeric text makes Convert throw. The catch leaves Timeout as the
				// new clsFTPParams set it, and the save still succeeds.
				try
				{
					nDummy				= Convert.ToInt32( txtFTPTimeout.Text);
					objFTP.Timeout		= nDummy;
				}
				catch
				{
					// Ignore
				}

				objData.FTP				= objFTP;

				objData.LANFolder		= txtLanFolder.Text.Trim();

				EPControl.clsPOPParams objPOP
										= new EPControl.clsPOPParams();
				objPOP.POP				= txtPOP.Text.Trim();
				objPOP.Account			= txtAccount.Text.Trim();
				objPOP.Pass				= txtPOPPass.Text;
				if( txtPOPPass2.Text != txtPOPPass.Text)
				{
					EPControl.clsAppGlobals.MsgBox( this,
						EPControl.clsAppGlobals.objUIText.GetText( objMsg, 1),
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					bSave				= false;
				}
				else
				{
					string strTemp		 = Regex.Replace( txtPOPPass.Text, 
											"[^a-zA-Z0-9]", "");
					if( strTemp.Length != txtPOPPass.Text.Length)
					{
						EPControl.clsAppGlobals.MsgBox( this,
							EPControl.clsAppGlobals.objUIText.GetText( objMsg, 9),
							Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						bSave			= false;
					}
				}

				// Timeout
				try
				{
					// Same rule as the FTP timeout: bad text keeps the value of the new
					// clsPOPParams.
					nDummy				= Convert.ToInt32( txtPOPTimeout.Text);
					objPOP.Timeout		= nDummy;
				}
				catch
				{
					// Ignore
				}

				objData.POP				= objPOP;

				EPControl.clsScheduleParams objSchedule
										= new EPControl.clsScheduleParams();
				if( rdoByHour.Checked)
				{
					objSchedule.nSchedule
										= EPControl.enumSchedule.BYHOUR;
				}
				else if( rdoByDay.Checked)
				{
					objSchedule.nSchedule
										= EPControl.enumSchedule.BYDAY;
				}

				// Convert.ToByte throws on non-numeric text, a negative number or anything above
				// 255. Those cases keep the value of the new clsScheduleParams and do not fail the
				// save.
				try
				{
					objSchedule.byHour		= Convert.ToByte( txtHour.Text);
				}
				catch
				{
					// Ignore
				}
				if( objSchedule.byHour < 0)
					objSchedule.byHour		= 0;
				// Numbers from 24 to 255 are clamped. For example, "30" is saved as hour 23.
				if( objSchedule.byHour > 23)
					objSchedule.byHour		= 23;

				try
				{
					objSchedule.byMinute	= Convert.ToByte( txtMinute.Text);
				}
				catch
				{
					// Ignore
				}
				if( objSchedule.byMinute < 0)
					objSchedule.byMinute	= 0;
				// Minutes are clamped in the same way. For example, "75" is saved as minute 59.
				if( objSchedule.byMinute > 59)
					objSchedule.byMinute	= 59;

				objSchedule.bStart			= chkStart.Checked;
				objData.Schedule			= objSchedule;

				string strError				= "";
				// One trailing backslash is removed. For example, "C:\Delta\" becomes "C:\Delta"
				// before the folder is checked or created.
				string strWK				= txtWKFolder.Text.Trim();
				if( strWK.Length > 0)
				{
					if( strWK[strWK.Length - 1] == '\\')
					{
						strWK				= strWK.Substring( 0, strWK.Length - 1);
					}
				}
				// An empty folder skips CheckMakeDir, so WorkFolder is left unset and no error is
				// raised.
				if( strWK.Length > 0)
				{
					if( clsDistribution.CheckMakeDir( strWK, out strError))
					{
						objData.WorkFolder	= strWK;
					}
				}
				// strError is set only by CheckMakeDir. WorkFolder is assigned only when that call
				// succeeds; otherwise its error text is appended to message 5.
				if( strError.Length > 0)
				{
					strWK				= EPControl.clsAppGlobals.objUIText.GetText( 
											objMsg, 5);
					strWK				+= "\r\n";
					strWK				+= strError;

					EPControl.clsAppGlobals.MsgBox( this,
						strWK,
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					bSave					= false;
				}

				// Apostrophes, spaces and underscores are removed. For example, "My_Rel 1" becomes
				// "MyRel1". If nothing is left, message 6 is shown with the name as typed.
				strWK					= txtReleaseName.Text.Trim();
				strWK					= strWK.Replace( "'", string.Empty);
				strWK					= strWK.Replace( " ", string.Empty);
				strWK					= strWK.Replace( "_", string.Empty);
				if( strWK.Length == 0)
				{
					strWK				= EPControl.clsAppGlobals.objUIText.GetText( 
											objMsg, 6);
					strWK				+= "\r\n";
					strWK				+= txtReleaseName.Text;

					EPControl.clsAppGlobals.MsgBox( this,
						strWK,
						Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					bSave				= false;
				}
				else
					objData.ReleaseName	= strWK;
			}
			catch( Exception e)
			{
				// Any exception from the steps above is reported with message 2 and the exception
				// text, and the save fails.
				string strMsg		= EPControl.clsAppGlobals.objUIText.GetText( objMsg, 2);
				strMsg				+= "\r\n";
				strMsg				+= e.Message;

				EPControl.clsAppGlobals.MsgBox( this, strMsg,
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				bSave				= false;
			}

			// The receiver reloads its settings only after a fully valid save; on failure it keeps
			// what it had before.
			if( bSave)
				frmMain.objMainForm.objDeltaReceiver.LoadData();
			return bSave;
		}

		#region Event handlers
		private void btClose_Click(object sender, System.EventArgs e)
		{
			// Invalid input keeps the dialog open, so the user can correct it.
			if( saveData())
				Close();
		}

		private void dlgScheduleReceiveDelta_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Opens the text-editing menu on a right click, but only outside run mode and when UI
			// text is not read-only.
			if( !EPControl.clsAppGlobals.RunMode && !EPControl.clsAppGlobals.objUIText.ReadOnly
				&& e.Button == MouseButtons.Right)
			{
				EPControl.IUIText[] objList	= new EPControl.IUIText[1];
				objList[0]					= this;
				ContextMenu cmnu	=EPControl.clsAppGlobals.objUIText.CreateUIMenu( objList, this);
				cmnu.Show( this, new Point( e.X, e.Y));
			}		
		}

		#endregion // Event handlers

		#region EPControl.IUIText

		public EPControl.IUIText[] GetAllUI()
		{
			// Returns the form and its message table, so the menu can edit both.
			EPControl.IUIText[] objList	= new EPControl.IUIText[2];
			objList[0]					= this;
			objList[1]					= objMsg;
			return objList;
		}
		
		public void SetUIText( object sender, System.EventArgs e)
		{
			// Skips disposed forms. The title comes from this form's slot 0, and the other
			// controls are updated by objUIText.
			if( !IsDisposed)
			{
				Text	= EPControl.clsAppGlobals.objUIText.GetText(this, 0);
				EPControl.clsAppGlobals.objUIText.SetUIText( this);
			}
		}
		public string SubsetName
		{
			get
			{
				return txtUI[0];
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
				return (ushort)0;
			}
		}

		public ushort SubsetID
		{
			get
			{
				return nSubsetID;
			}
		}

		public string DefaultText( ushort index)
		{
			return txtUI[index];
		}

		public ushort TextID( ushort index)
		{
			// For example, index 5 gives 0 + 5 + 3300 = 3305.
			ushort nBase	= ((EPControl.IUIText)this).CategoryID;
			nBase			+= index;
			nBase			+= ((EPControl.IUIText)this).SubsetID;
			return nBase;
		}
		#endregion // IUIText

		#region Event handlers

		private void rdoLAN_CheckedChanged(object sender, System.EventArgs e)
		{
			showGrp();
		}

		private void rdoEmail_CheckedChanged(object sender, System.EventArgs e)
		{
			showGrp();
		}

		private void rdoFTP_CheckedChanged(object sender, System.EventArgs e)
		{
			showGrp();
		}

		private void btReceive_Click(object sender, System.EventArgs e)
		{
			// Hides and disables both buttons while receiving, so neither can be pressed again
			// during the call.
			btClose.Enabled				= false;
			btReceive.Enabled			= false;

			lblInfo.Visible				= true;
			btClose.Visible				= false;
			btReceive.Visible			= false;
			// Lets the info label paint before the Receive call, which runs on the UI thread.
			Application.DoEvents();

			// Receiving starts only after the current settings are saved and the receiver has
			// reloaded them.
			if( saveData())
			{
				string strMsg			="";
				int nNumP;

				if( frmMain.objMainForm.objDeltaReceiver.Receive(
					out nNumP,
					out strMsg))
				{
					// Release(s) received
					if( nNumP > 0)
					{
						string strTxt	= EPControl.clsAppGlobals.objUIText.GetText( 
											objMsg, 7);
						strTxt			+= "\r\n";
						strTxt			+= nNumP.ToString();
						EPControl.clsAppGlobals.MsgBox( this,
							strTxt,
							Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

						frmMain.objMainForm.ScheduleApplyDelta();
					}
					else
					{
						// No release at this time
						EPControl.clsAppGlobals.MsgBox( this,
							EPControl.clsAppGlobals.objUIText.GetText( objMsg, 8),
							Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				else
				{
					frmMain.logError(strMsg, this);
					// A count of -1 closes the dialog and starts the main form's failure shutdown;
					// the early return skips restoring the buttons. Other failures are logged and
					// the dialog stays usable.
					if( nNumP == -1)
					{
						Close();
						frmMain.objMainForm.ScheduleFailureShutdown();
						return;
					}
				}
			}
			// Restores the buttons and hides the info label after success, after a failed save and
			// after non-fatal errors.
			btClose.Enabled				= true;
			btReceive.Enabled			= true;

			lblInfo.Visible				= false;
			btClose.Visible				= true;
			btReceive.Visible			= true;
		}

		private void btLanFolder_Click(object sender, System.EventArgs e)
		{
			// The browser opens at the current text, and the text box changes only when the user
			// presses OK.
			FolderBrowserDialog dlg	= new FolderBrowserDialog();
			dlg.SelectedPath		= txtLanFolder.Text;
			dlg.Description			= EPControl.clsAppGlobals.objUIText.GetText( objMsg, 3);
			if(EPControl.clsAppGlobals.ShowModule( dlg, this) 
				== DialogResult.OK)
			{
				txtLanFolder.Text	= dlg.SelectedPath;
			}
		}

		private void btWKFolder_Click(object sender, System.EventArgs e)
		{
			// Same pattern for the local save and backup folder, with message 4 as the prompt.
			FolderBrowserDialog dlg	= new FolderBrowserDialog();
			dlg.SelectedPath		= txtWKFolder.Text;
			dlg.Description			= EPControl.clsAppGlobals.objUIText.GetText( objMsg, 4);
			if(EPControl.clsAppGlobals.ShowModule( dlg, this) 
				== DialogResult.OK)
			{
				txtWKFolder.Text	= dlg.SelectedPath;
			}
		}

		private void dlgScheduleReceiveDelta_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void dlgScheduleReceiveDelta_Activated(object sender, System.EventArgs e)
		{
			// Sets the main form's bCannotApplyDelta flag each time this dialog is activated.
			frmMain.objMainForm.bCannotApplyDelta	= true;
		}
		#endregion

	}
}
