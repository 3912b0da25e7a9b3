/*
 * Checks whether one page can be deleted and deletes it in a modal dialog. Start stores the page
 * header and enables the timer; the first tick runs four checks in order: home page, template,
 * actions, action parameters. It stops at the first that returns false, showing the reason and the
 * name returned in strPage with only Cancel enabled. OK is enabled only when all four pass, and it
 * deletes the page instance. Results reach Start through bRet and excp, set by the handlers before
 * they close the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EPControl;

namespace EP
{
	/// <summary>
	/// Summary description for frmDeletePage.
	/// </summary>
	public class frmDeletePage : Form
	{
		#region Members
		private Button btOK;
		private Button btCancel;
		private Timer timer1;
		private System.ComponentModel.IContainer components;
		private Label lblInfo;
		private Label label3;
		private Label lblName;
		private Label lblStep;
		/// <summary>
		/// True only after DeletePageInstance returned without throwing.
		/// </summary>
		private bool bRet = false;
		private bool bCanClose = false;
		private clsPageHeader objPageHeader = null;
		private Exception excp = null;
		#endregion

		#region Initialization
		public frmDeletePage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Text = frmMain.objUIText.GetText(ep.objUIForms,(UInt16)IUIForms.Msg.t_DeletePageHd);
			label3.Text = frmMain.objUIText.GetText(ep.objUIForms,(UInt16)IUIForms.Msg.l_PageName);
			lblStep.Text = frmMain.objUIText.GetText(ep.objUIForms,(UInt16)IUIForms.Msg.l_CheckPageStatus);
			btOK.Text = frmMain.objUIText.GetText(ep.objUIForms,(UInt16)IUIForms.Msg.b_OK);
			btCancel.Text = frmMain.objUIText.GetText(ep.objUIForms,(UInt16)IUIForms.Msg.b_Cancel);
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
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btOK = new System.Windows.Forms.Button();
			this.lblName = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.lblStep = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.lblInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btOK
			// 
			this.btOK.Enabled = false;
			this.btOK.Location = new System.Drawing.Point(136, 128);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(80, 32);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblName.Location = new System.Drawing.Point(88, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(38, 16);
			this.lblName.TabIndex = 4;
			this.lblName.Text = "Page1";
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// lblStep
			// 
			this.lblStep.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblStep.Location = new System.Drawing.Point(0, 40);
			this.lblStep.Name = "lblStep";
			this.lblStep.Size = new System.Drawing.Size(368, 24);
			this.lblStep.TabIndex = 0;
			this.lblStep.Text = "Checking page status, please wait...";
			// 
			// btCancel
			// 
			this.btCancel.Enabled = false;
			this.btCancel.Location = new System.Drawing.Point(232, 128);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(80, 32);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(8, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(65, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "Page name:";
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(16, 80);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(328, 40);
			this.lblInfo.TabIndex = 1;
			// 
			// frmDeletePage
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(368, 178);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.lblStep);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDeletePage";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Delete Page";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmDeletePage_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		#region Process
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			bCanClose = true;
			bRet = false;
			this.Close();
		}
		// call this function to show the dialog
		public bool Start(clsPageHeader p, Form owner)
		{
			objPageHeader = p;
			lblName.Text = p.pageName;
			// start check page status
			timer1.Enabled = true;
			clsAppGlobals.ShowModule(this, owner);
			// An error caught in the tick or OK handler leaves bRet false and excp set, so the
			// caller gets the exception here instead of a false result.
			if(!bRet && excp != null)
				throw excp;
			return bRet;
		}
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Stopped first so the checks run once per Start; running them from a tick lets the
			// dialog show before they begin.
			timer1.Enabled = false;
			try
			{
				lblStep.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_CheckHomepage);
				string strPage;
				if(frmMain.objMainForm.objPrj.DELcheckHomePage(objPageHeader.pageID, out strPage) == false)
				{
					lblInfo.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_PageIsHomepage) + strPage;
					lblInfo.Text += ". <";
					lblInfo.Text += strPage;
					lblInfo.Text += ">";
					btCancel.Enabled = true;
					return;
				}
				// A failing check writes its reason to lblInfo, enables only Cancel and returns,
				// so OK stays disabled.
				lblStep.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_CheckTemplate);
				if(frmMain.objMainForm.objPrj.DELcheckTemplatePageID(objPageHeader.objTemplate.pageTemplateID) == true)
					lblStep.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_CheckAction);
				else
				{
					lblInfo.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_PageIsTemplate);
					lblInfo.Text += "\r\n";
					lblInfo.Text += frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_DontDelete);
					btCancel.Enabled = true;
					return;
				}
				if(frmMain.objMainForm.objPrj.DELcheckActionForPageID(objPageHeader.pageID, out strPage) == true)
					lblStep.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_CheckActParam);
				else
				{
					lblInfo.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_PageIsUsed);
					lblInfo.Text += ". <";
					lblInfo.Text += strPage;
					lblInfo.Text += ">";
					btCancel.Enabled = true;
					return;
				}
				if(frmMain.objMainForm.objPrj.DELcheckActParamForPageID(objPageHeader.pageID, out strPage) == true)
				{
					lblStep.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_CheckDataSource);
					lblInfo.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_PageDelete);
					// Reached only when all four checks returned true; this is the one path that
					// enables OK.
					btOK.Enabled = true;
					btCancel.Enabled = true;
				}
				else
				{
					lblInfo.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_PageIsUsed2);
					lblInfo.Text += ". <";
					lblInfo.Text += strPage;
					lblInfo.Text += ">";
					btCancel.Enabled = true;
					return;
				}
			}
			catch(Exception ex)
			{
				// The text keeps the original message and stack trace behind a line of asterisks;
				// the original exception type is not kept.
				string msg = "\r\n***********************************\r\n";
				msg = msg + ex.Message + "\r\n" + ex.StackTrace;
				excp = new Exception(msg);
				bCanClose = true;
				bRet = false;
				this.Close();
			}
		}
		private void btOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// delete page
				frmMain.objMainForm.objPrj.DeletePageInstance(objPageHeader.pageID);

				// Set only after DeletePageInstance returns, so a throw from it reaches the catch
				// and leaves bRet false.
				bRet = true;
				bCanClose = true;
				this.Close();
			}
			catch(Exception ex)
			{
				string msg = "\r\n***********************************\r\n";
				msg = msg + ex.Message + "\r\n" + ex.StackTrace;
				excp = new Exception(msg);
				bCanClose = true;
				bRet = false;
				this.Close();
			}
		}
		private void frmDeletePage_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing is refused until a handler sets bCanClose, so the close box does nothing
			// while the checks run or after they show a result.
			if(bCanClose == false)
				e.Cancel = true;
		}
		#endregion
	}
}
