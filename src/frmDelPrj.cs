// frmDelPrj: deletes a sub-project from the project explorer. On opening it checks whether the
// project may go (not the root project, no sub-projects, page templates deletable; clsPrjDB.DELcheckPrj
// writes the step and the reason into the two labels); OK then deletes its page templates (closing
// their open pages) and the project. Start returns true when the project was deleted.
using System;
using System.Drawing;
using System.Windows.Forms;
using EPControl;

namespace EP
{
	/// <summary>
	/// The buttons start disabled and the Closing handler refuses to close until bCanClose is set.
	/// The dialog therefore stays up until the check has finished and a button or an error ends it.
	/// </summary>
	public class frmDelPrj : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblStep;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components = null;
		private int nPrjID = 0;
		private bool bRet = false;
		/// <summary>
		/// Set before every Close call in this class; frmDelPrj_Closing cancels any close while it
		/// is false.
		/// </summary>
		private bool bCanClose = false;
		private Exception excp = null;
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(4, 0, "System", 7270, "Delete project");

		public frmDelPrj()
		{
			InitializeComponent();
			objMsg.SetDefault(0, "Delete project");
			objMsg.SetDefault(1, "Checking the project...");
			objMsg.SetDefault(2, "The project can be deleted.");
			objMsg.SetDefault(3, "Its page templates and their pages are deleted with it.");
			this.Text = frmMain.objUIText.GetText(objMsg, 0);
			lblStep.Text = frmMain.objUIText.GetText(objMsg, 1);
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
			this.components = new System.ComponentModel.Container();
			this.lblName = new System.Windows.Forms.Label();
			this.lblStep = new System.Windows.Forms.Label();
			this.lblInfo = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblName.Location = new System.Drawing.Point(16, 16);
			this.lblName.Size = new System.Drawing.Size(300, 18);
			this.lblStep.Location = new System.Drawing.Point(16, 44);
			this.lblStep.Size = new System.Drawing.Size(300, 18);
			this.lblInfo.Location = new System.Drawing.Point(16, 68);
			this.lblInfo.Size = new System.Drawing.Size(300, 48);
			this.btOK.Enabled = false;
			this.btOK.Location = new System.Drawing.Point(180, 124);
			this.btOK.Size = new System.Drawing.Size(64, 24);
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			this.btCancel.Enabled = false;
			this.btCancel.Location = new System.Drawing.Point(252, 124);
			this.btCancel.Size = new System.Drawing.Size(64, 24);
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			this.timer1.Interval = 100;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(332, 160);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblStep);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDelPrj";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmDelPrj_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		public bool Start(int prjID, string prjName, Form owner)
		{
			nPrjID = prjID;
			lblName.Text = prjName;
			// The timer is started before the dialog is shown, so the project check runs on the
			// first tick, 100 ms later.
			timer1.Enabled = true;
			clsAppGlobals.ShowModule(this, owner);
			// Once ShowModule returns, an error captured during the check or the deletion is
			// rethrown to the caller instead of being shown here.
			if (!bRet && excp != null)
				throw excp;
			return bRet;
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// The timer is disabled first, so the check runs only once.
			timer1.Enabled = false;
			try
			{
				// When DELcheckPrj returns false, the texts it wrote stay in the labels and only
				// Cancel becomes available.
				if (frmMain.objMainForm.objPrj.DELcheckPrj(nPrjID, lblInfo, lblStep))
				{
					lblStep.Text = frmMain.objUIText.GetText(objMsg, 2);
					lblInfo.Text = frmMain.objUIText.GetText(objMsg, 3);
					btOK.Enabled = true;
				}
				btCancel.Enabled = true;
			}
			catch (Exception ex)
			{
				// The original message and stack trace are kept only as text, after a line of
				// asterisks.
				excp = new Exception("\r\n***********************************\r\n" + ex.Message + "\r\n" + ex.StackTrace);
				bCanClose = true;
				bRet = false;
				Close();
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			try
			{
				System.Collections.ArrayList ids = new System.Collections.ArrayList();
				// All template IDs are read and the reader is closed before any deletion starts,
				// so no deletion runs while this reader is open.
				clsRec rc = frmMain.objMainForm.objPrj.readPageTemplatesForPrj(nPrjID);
				while (rc.dr.Read())
					ids.Add(clsADODB.safeRecInt32(rc.dr, 0));
				rc.Close();
				foreach (int id in ids)
					frmMain.objMainForm.objPrj.DeleteTemplatePage(id);
				// The project itself is deleted last, after all its page templates.
				frmMain.objMainForm.objPrj.DeletePrj(nPrjID);
				bCanClose = true;
				bRet = true;
				Close();
			}
			catch (Exception ex)
			{
				excp = new Exception("\r\n***********************************\r\n" + ex.Message + "\r\n" + ex.StackTrace);
				bCanClose = true;
				bRet = false;
				Close();
			}
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			bCanClose = true;
			bRet = false;
			Close();
		}

		private void frmDelPrj_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!bCanClose)
				e.Cancel = true;
		}
	}
}
