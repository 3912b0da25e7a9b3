/*
 * Runtime settings dialog that opens sub-dialogs for schedules, database connections, client
 * settings, tracing, passwords and licenses. Each button builds its sub-dialog and shows it
 * through clsAppGlobals.ShowModule with this form as owner. While this form is active, the main
 * form's bCannotApplyDelta flag is set. On closing, the flag is cleared and a config change is
 * signalled. Shutdown closes with DialogResult.Abort, and Finish closes with OK after logging off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using EPControl;
using System.Diagnostics;

namespace EP
{
	internal class dlgRunMonitor : System.Windows.Forms.Form, IUIText
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btUpdate;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button btFinish;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btOthers;
		private System.Windows.Forms.Button btDB;
		private System.Windows.Forms.Button btLogOff;
		private System.Windows.Forms.Button btShutDown;
		private System.Windows.Forms.Button btRemoveLic;
		private System.Windows.Forms.Button btDebug;
		private System.Windows.Forms.Button btChangePassword;
		private string[] txtUI = null;

		/// <summary>
		/// Base of this form's text ids; TextID adds the index to it.
		/// </summary>
		private const ushort nSubsetID = 3360;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region IUIText Interface
		public IUIText[] GetAllUI()
		{
			IUIText[] result = new IUIText[1];
			result[0] = this;
			return result;
		}
		public void SetUIText(Object sender,System.EventArgs e) 
		{
			// Guarded because this handler may be invoked after the form has been disposed, when
			// setting control text would fail.
			if(!this.IsDisposed)
			{
				this.Text = clsAppGlobals.objUIText.GetText(this,0);

				btFinish.Text = clsAppGlobals.objUIText.GetText(ep.objButtons,3);
		
				clsAppGlobals.objUIText.SetUIText(this); 
			}
		}
		public string SubsetName
		{
			get {return txtUI[0];}
		}
		public string CategoryName
		{
			get {return "System";}
		}
		public ushort Count
		{
			get {return (ushort)txtUI.Length;}
		}
		public ushort CategoryID
		{
			get {return 0;}
		}
		public ushort SubsetID
		{
			get {return nSubsetID;}
		}
		public string DefaultText(ushort index)
		{
			return txtUI[index];
		}
		public ushort TextID(ushort index)
		{
			// CategoryID is 0, so index 2 gives 0 + 2 + 3360 = 3362.
			return (ushort) (((IUIText)this).CategoryID + index + ((IUIText)this).SubsetID);
		}
		#endregion



		public dlgRunMonitor()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			clsAppGlobals.objUIText.SetupMultiUI(this,ref txtUI);
			// Log off is only possible with an active login; shutdown is only offered in run mode.
			this.btLogOff.Enabled = frmMain.objMainForm.Loggedin();
			this.btShutDown.Enabled = clsAppGlobals.RunMode;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgRunMonitor));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btUpdate = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.btFinish = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.btOthers = new System.Windows.Forms.Button();
			this.btDB = new System.Windows.Forms.Button();
			this.btLogOff = new System.Windows.Forms.Button();
			this.btShutDown = new System.Windows.Forms.Button();
			this.btRemoveLic = new System.Windows.Forms.Button();
			this.btDebug = new System.Windows.Forms.Button();
			this.btChangePassword = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(48, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(96, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 23);
			this.label1.TabIndex = 1;
			this.label1.Tag = "1";
			this.label1.Text = "Runtime configuration";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btUpdate
			// 
			this.btUpdate.Location = new System.Drawing.Point(80, 80);
			this.btUpdate.Name = "btUpdate";
			this.btUpdate.Size = new System.Drawing.Size(232, 32);
			this.btUpdate.TabIndex = 0;
			this.btUpdate.Tag = "2";
			this.btUpdate.Text = "Update schedule";
			this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(80, 112);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(232, 32);
			this.button1.TabIndex = 1;
			this.button1.Tag = "3";
			this.button1.Text = "Information upload schedule";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// btFinish
			// 
			this.btFinish.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btFinish.Location = new System.Drawing.Point(240, 336);
			this.btFinish.Name = "btFinish";
			this.btFinish.Size = new System.Drawing.Size(75, 24);
			this.btFinish.TabIndex = 5;
			this.btFinish.Text = "Finish";
			this.btFinish.Click += new System.EventHandler(this.btFinish_Click);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.label2.Location = new System.Drawing.Point(8, 368);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(360, 56);
			this.label2.TabIndex = 5;
			this.label2.Tag = "4";
			this.label2.Text = "On each computer running this application, press F2 to bring this window up to se" +
				"t the runtime settings.";
			// 
			// btOthers
			// 
			this.btOthers.Location = new System.Drawing.Point(80, 176);
			this.btOthers.Name = "btOthers";
			this.btOthers.Size = new System.Drawing.Size(232, 32);
			this.btOthers.TabIndex = 4;
			this.btOthers.Tag = "5";
			this.btOthers.Text = "Other configurations";
			this.btOthers.Click += new System.EventHandler(this.btOthers_Click);
			// 
			// btDB
			// 
			this.btDB.Location = new System.Drawing.Point(80, 144);
			this.btDB.Name = "btDB";
			this.btDB.Size = new System.Drawing.Size(232, 32);
			this.btDB.TabIndex = 2;
			this.btDB.Tag = "6";
			this.btDB.Text = "Database connections";
			this.btDB.Click += new System.EventHandler(this.btDB_Click);
			// 
			// btLogOff
			// 
			this.btLogOff.Location = new System.Drawing.Point(160, 336);
			this.btLogOff.Name = "btLogOff";
			this.btLogOff.TabIndex = 6;
			this.btLogOff.Tag = "7";
			this.btLogOff.Text = "Log off";
			this.btLogOff.Click += new System.EventHandler(this.btLogOff_Click);
			// 
			// btShutDown
			// 
			this.btShutDown.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.btShutDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btShutDown.Location = new System.Drawing.Point(80, 336);
			this.btShutDown.Name = "btShutDown";
			this.btShutDown.TabIndex = 7;
			this.btShutDown.Tag = "8";
			this.btShutDown.Text = "Shutdown";
			// 
			// btRemoveLic
			// 
			this.btRemoveLic.Location = new System.Drawing.Point(80, 288);
			this.btRemoveLic.Name = "btRemoveLic";
			this.btRemoveLic.Size = new System.Drawing.Size(232, 32);
			this.btRemoveLic.TabIndex = 8;
			this.btRemoveLic.Tag = "9";
			this.btRemoveLic.Text = "Remove licenses";
			this.btRemoveLic.Click += new System.EventHandler(this.btRemoveLic_Click);
			// 
			// btDebug
			// 
			this.btDebug.Location = new System.Drawing.Point(80, 216);
			this.btDebug.Name = "btDebug";
			this.btDebug.Size = new System.Drawing.Size(112, 32);
			this.btDebug.TabIndex = 9;
			this.btDebug.Tag = "10";
			this.btDebug.Text = "Debug trace";
			this.btDebug.Click += new System.EventHandler(this.btDebug_Click);
			// 
			// btChangePassword
			// 
			this.btChangePassword.Location = new System.Drawing.Point(200, 216);
			this.btChangePassword.Name = "btChangePassword";
			this.btChangePassword.Size = new System.Drawing.Size(112, 32);
			this.btChangePassword.TabIndex = 10;
			this.btChangePassword.Tag = "11";
			this.btChangePassword.Text = "Change password";
			this.btChangePassword.Click += new System.EventHandler(this.btChangePassword_Click);
			// 
			// dlgRunMonitor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(386, 432);
			this.Controls.Add(this.btChangePassword);
			this.Controls.Add(this.btDebug);
			this.Controls.Add(this.btRemoveLic);
			this.Controls.Add(this.btShutDown);
			this.Controls.Add(this.btLogOff);
			this.Controls.Add(this.btDB);
			this.Controls.Add(this.btOthers);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btFinish);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.btUpdate);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgRunMonitor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Runtime settings";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.dlgRunMonitor_Closing);
			this.Activated += new System.EventHandler(this.dlgRunMonitor_Activated);
			this.ResumeLayout(false);

		}

		private void dlgRunMonitor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Clears the flag set on activation and notifies the main form, so settings changed in
			// sub-dialogs take effect after the dialog closes.
			frmMain.objMainForm.bCannotApplyDelta = false;
			frmMain.onConfigChange();
		}

		private void dlgRunMonitor_Activated(object sender, System.EventArgs e)
		{
			// Activated fires again each time focus returns, such as after a sub-dialog closes, so
			// the flag stays set while this dialog is in use.
			frmMain.objMainForm.bCannotApplyDelta = true;
		}

		private void btUpdate_Click(object sender, System.EventArgs e)
		{
			dlgScheduleReceiveDelta dlg = new dlgScheduleReceiveDelta();
			clsAppGlobals.ShowModule(dlg,this);
		}
		
		private void button1_Click(object sender, System.EventArgs e)
		{
			dlgScheduleUploadScreen dlg = new dlgScheduleUploadScreen();
			// Screen upload starts only when the schedule dialog is confirmed with OK.
			if(clsAppGlobals.ShowModule(dlg,this) == DialogResult.OK)
				frmMain.objMainForm.StartScreenUpload();
		}

		private void btOthers_Click(object sender, System.EventArgs e)
		{
			dlgClientSettings dlg = new dlgClientSettings();
			clsAppGlobals.ShowModule(dlg,this);
		}

		private void btDB_Click(object sender, System.EventArgs e)
		{
			dlgConnect dlg = new dlgConnect();
			// Sets edit mode and loads the connection list before the dialog is shown.
			dlg.EditOnly();
			dlg.LoadConnections();
			clsAppGlobals.ShowModule(dlg,this);
		}

		private void btLogOff_Click(object sender, System.EventArgs e)
		{
			if(frmMain.objMainForm.Loggedin())
				frmMain.objMainForm.LogOnOff(this,e);
			this.Close();
		}

		private void btRemoveLic_Click(object sender, System.EventArgs e)
		{
			int result = frmMain.objMainForm.ShowUnreg();
			// A zero result from ShowUnreg disables the button so it cannot be pressed again.
			if(result == 0)
				this.btRemoveLic.Enabled = false;
		}

		private void btDebug_Click(object sender, System.EventArgs e)
		{
			dlgTraceConfig dlg = new dlgTraceConfig();
			dlg.LoadData();
			clsAppGlobals.ShowModule(dlg,this);
		}

		private void btChangePassword_Click(object sender, System.EventArgs e)
		{
			frmMain.objMainForm.ChangePassword(sender,e);
		}

		private void btFinish_Click(object sender, System.EventArgs e)
		{
			// Logs off only if logged in, then ends the dialog with OK so the caller can tell
			// Finish from Shutdown's Abort.
			if(frmMain.objMainForm.Loggedin())
				frmMain.objMainForm.LogOnOff(this,e);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
