// dlgShutdown: shown when applying a received update failed so badly that the application could
// not be restored (frmMain.ScheduleFailureShutdown): it says so and the program ends.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// A notice with a single button. Its texts come from objMsg, whose defaults the constructor
	/// sets before SetUIText reads them.
	/// </summary>
	public class dlgShutdown : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btOK;
		private System.ComponentModel.Container components = null;
		private clsUIMessages objMsg = new clsUIMessages(3, 0, "System", 7460, "Shutdown");

		public dlgShutdown()
		{
			InitializeComponent();
			// The defaults must be registered before SetUIText, which looks each text up by the
			// same index (0 caption, 1 message, 2 button).
			objMsg.SetDefault(0, "Shutdown");
			objMsg.SetDefault(1, "Applying an update failed and the application could not be restored. It must be installed again. The application closes now.");
			objMsg.SetDefault(2, "OK");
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
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblInfo
			//
			this.lblInfo.Location = new System.Drawing.Point(12, 12);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(316, 64);
			this.lblInfo.TabIndex = 0;
			//
			// btOK
			//
			this.btOK.Location = new System.Drawing.Point(253, 84);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			//
			// dlgShutdown
			//
			this.AcceptButton = this.btOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(340, 116);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgShutdown";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Shutdown";
			this.ResumeLayout(false);
		}
		#endregion

		private void SetUIText()
		{
			this.Text = clsAppGlobals.objUIText.GetText(objMsg, 0);
			this.lblInfo.Text = clsAppGlobals.objUIText.GetText(objMsg, 1);
			this.btOK.Text = clsAppGlobals.objUIText.GetText(objMsg, 2);
			// The box is kept above other windows and has no control box, so it is dismissed
			// through OK, which is also the AcceptButton and can be reached with Enter.
			this.TopMost = true;
			this.ControlBox = false;
		}

		/// <summary>
		/// The application cannot go on: once the box is closed the program ends (without asking,
		/// as when it is closed from the system menu).
		/// </summary>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
			frmMain main = frmMain.objMainForm;
			// ExitApp is queued with BeginInvoke on the main form, so it runs after this handler
			// and the Close have returned. It is skipped when there is no main form or the main
			// form is already disposed.
			if (main != null && !main.IsDisposed)
				main.BeginInvoke(new EventHandler(main.ExitApp), new object[] { null, null });
		}
	}
}
