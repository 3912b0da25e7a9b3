// dlgScheduleUploadScreen: Runtime settings > Information upload schedule: whether the monitor
// (monitor.exe) uploads the screen and the health of the devices, how often, and whether it watches
// the application for crashes (WindowsUtility.clsScreenUpload).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	public class dlgScheduleUploadScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox chkStart;
		/// <summary>
		/// Stands for clsScreenUpload.CrashDetect, as chkStart stands for Start.
		/// </summary>
		private System.Windows.Forms.CheckBox chkCrash;
		private System.Windows.Forms.Label lblInterval;
		/// <summary>
		/// The range is 1 to 1440 minutes, so at most once a day.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numInterval;
		private System.Windows.Forms.Label lblMinutes;
		private System.Windows.Forms.Button btOK;
		/// <summary>
		/// Cancel closes the dialog through its DialogResult without writing any setting.
		/// </summary>
		private System.Windows.Forms.Button btCancel;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(5, 0, "System", 7380, "Information upload schedule");

		public dlgScheduleUploadScreen()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Information upload schedule");
			objMsg.SetDefault(1, "Upload the screen and device health");
			objMsg.SetDefault(2, "Detect crashes of the application");
			objMsg.SetDefault(3, "Report every");
			objMsg.SetDefault(4, "minutes");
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
			this.chkStart = new System.Windows.Forms.CheckBox();
			this.chkCrash = new System.Windows.Forms.CheckBox();
			this.lblInterval = new System.Windows.Forms.Label();
			this.numInterval = new System.Windows.Forms.NumericUpDown();
			this.lblMinutes = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// chkStart
			//
			this.chkStart.Location = new System.Drawing.Point(8, 8);
			this.chkStart.Name = "chkStart";
			this.chkStart.Size = new System.Drawing.Size(320, 24);
			this.chkStart.TabIndex = 0;
			this.chkStart.Text = "Upload the screen and device health";
			//
			// chkCrash
			//
			this.chkCrash.Location = new System.Drawing.Point(8, 36);
			this.chkCrash.Name = "chkCrash";
			this.chkCrash.Size = new System.Drawing.Size(320, 24);
			this.chkCrash.TabIndex = 1;
			this.chkCrash.Text = "Detect crashes of the application";
			//
			// lblInterval
			//
			this.lblInterval.Location = new System.Drawing.Point(8, 68);
			this.lblInterval.Name = "lblInterval";
			this.lblInterval.Size = new System.Drawing.Size(160, 20);
			this.lblInterval.TabIndex = 2;
			this.lblInterval.Text = "Report every";
			//
			// numInterval
			//
			this.numInterval.Location = new System.Drawing.Point(168, 66);
			this.numInterval.Name = "numInterval";
			this.numInterval.Size = new System.Drawing.Size(64, 20);
			this.numInterval.TabIndex = 3;
			this.numInterval.Minimum = 1;
			this.numInterval.Maximum = 1440;
			//
			// lblMinutes
			//
			this.lblMinutes.Location = new System.Drawing.Point(236, 68);
			this.lblMinutes.Name = "lblMinutes";
			this.lblMinutes.Size = new System.Drawing.Size(92, 20);
			this.lblMinutes.TabIndex = 4;
			this.lblMinutes.Text = "minutes";
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(172, 100);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 5;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// btCancel
			//
			this.btCancel.Location = new System.Drawing.Point(253, 100);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 6;
			this.btCancel.Text = "Cancel";
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			//
			// dlgScheduleUploadScreen
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(336, 132);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lblMinutes);
			this.Controls.Add(this.numInterval);
			this.Controls.Add(this.lblInterval);
			this.Controls.Add(this.chkCrash);
			this.Controls.Add(this.chkStart);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgScheduleUploadScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Information upload schedule";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Besides setting the captions, this loads the stored schedule into the controls, so the
		/// dialog opens with the current values.
		/// </summary>
		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.chkStart.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.chkCrash.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			this.lblInterval.Text = clsAppGlobals.objUIText.GetText(objMsg, 3);
			this.lblMinutes.Text = clsAppGlobals.objUIText.GetText(objMsg, 4);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
			this.btCancel.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 3);
			// the schedule as stored for the monitor
			WindowsUtility.clsScreenUpload su = new WindowsUtility.clsScreenUpload();
			chkStart.Checked = su.Start;
			chkCrash.Checked = su.CrashDetect;
			// NumericUpDown.Value throws outside Minimum..Maximum, so a stored interval is clamped
			// first: 0 becomes 1 and 5000 becomes 1440.
			numInterval.Value = Math.Max(numInterval.Minimum, Math.Min(numInterval.Maximum, su.Interval));
		}

		/// <summary>
		/// Stores the schedule where the monitor (monitor.exe) reads it and tells a running monitor
		/// that it changed; the caller then starts or stops the monitor (frmMain.StartScreenUpload).
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			// A new clsScreenUpload receives the values; the instance read in SetUIText is not
			// reused.
			WindowsUtility.clsScreenUpload su = new WindowsUtility.clsScreenUpload();
			su.Start = chkStart.Checked;
			su.CrashDetect = chkCrash.Checked;
			// The decimal Value is cast to int for the Interval property.
			su.Interval = (int)numInterval.Value;
			// Called only after all three values have been assigned.
			frmMain.onConfigChange();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
