/*
 * Checks and deletes one page template in a modal dialog. Start stores the header, enables the
 * timer and shows the form; the first tick runs DELcheckTemplatePage once and enables OK only if
 * it returns true, with Cancel enabled either way. OK deletes the template, and the outcome
 * reaches Start through bRet and excp, which the handlers set before they close the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EPControl;

namespace EP
{
	/// <summary>
	/// Summary description for frmDelPageTemplate.
	/// </summary>
	public class frmDelPageTemplate : Form
	{
		#region Members
		private Button btCancel;
		private Label label3;
		private Label lblStep;
		private Label lblInfo;
		private Button btOK;
		private Label lblName;
		private Timer timer1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// bRet is what Start returns; excp holds a wrapped error that Start rethrows.
		/// </summary>
		private bool bRet = false;
		/// <summary>
		/// Set by a handler just before Close; while false the Closing handler refuses to close.
		/// </summary>
		private bool bCanClose = false;
		private clsPageTemplateHeader objHeader = null;
		private Exception excp = null;
		#endregion

		#region Initialization
		public frmDelPageTemplate()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Text = frmMain.objUIText.GetText(ep.objUIForms,(UInt16)IUIForms.Msg.t_DeletePageTplHd);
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
			this.label3 = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.btOK = new System.Windows.Forms.Button();
			this.lblStep = new System.Windows.Forms.Label();
			this.lblInfo = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(32, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(112, 16);
			this.label3.TabIndex = 3;
			this.label3.Text = "Page template name:";
			// 
			// btCancel
			// 
			this.btCancel.Enabled = false;
			this.btCancel.Location = new System.Drawing.Point(256, 136);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(80, 32);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// btOK
			// 
			this.btOK.Enabled = false;
			this.btOK.Location = new System.Drawing.Point(160, 136);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(80, 32);
			this.btOK.TabIndex = 2;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// lblStep
			// 
			this.lblStep.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.lblStep.Location = new System.Drawing.Point(24, 48);
			this.lblStep.Name = "lblStep";
			this.lblStep.Size = new System.Drawing.Size(368, 24);
			this.lblStep.TabIndex = 0;
			this.lblStep.Text = "Checking page status, please wait...";
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(40, 88);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(328, 40);
			this.lblInfo.TabIndex = 1;
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblName.Location = new System.Drawing.Point(144, 16);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(38, 16);
			this.lblName.TabIndex = 4;
			this.lblName.Text = "Page1";
			// 
			// frmDelPageTemplate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(434, 184);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblStep);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmDelPageTemplate";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Delete page template";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmDelPageTemplate_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		#region Process
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Disabled first so the check runs only once; running it from a tick lets the dialog
			// appear before the check starts.
			timer1.Enabled = false;
			try
			{
				if(frmMain.objMainForm.objPrj.DELcheckTemplatePage(objHeader.pageTemplateID, true, lblInfo, lblStep))
				{
					lblStep.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_TemplateDelete);
					lblInfo.Text = frmMain.objUIText.GetText(ep.objMsg,(UInt16)IUIMsg.Msg.l_TemplatDelete2);
					btOK.Enabled = true;
				}
				btCancel.Enabled = true;
			}
			catch(Exception ex)
			{
				// The wrapped exception keeps only the message and stack trace as text; Start
				// rethrows it after the dialog closes because bRet is false here.
				string msg = "\r\n***********************************\r\n";
				msg = msg + ex.Message + "\r\n" + ex.StackTrace;
				excp = new Exception(msg);
				bCanClose = true;
				bRet = false;
				this.Close();
			}
		}
		private void frmDelPageTemplate_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The close box and Alt+F4 are refused; only the buttons and the error paths set
			// bCanClose and close the form.
			if(bCanClose == false)
				e.Cancel = true;
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			bCanClose = true;
			bRet = false;
			this.Close();
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// delete tempalate
				frmMain.objMainForm.objPrj.DeleteTemplatePage(objHeader.pageTemplateID);

				bCanClose = true;
				bRet = true;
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
		public bool Start(clsPageTemplateHeader p, Form owner)
		{
			objHeader = p;
			lblName.Text = p.pageName;
			// start check page status
			timer1.Enabled = true;
			// bRet and excp are read only after ShowModule returns.
			clsAppGlobals.ShowModule(this, owner);
			if(!bRet && excp != null)
				throw excp;
			return bRet;
		}
		#endregion
	}
}
