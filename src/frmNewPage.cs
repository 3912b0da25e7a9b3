/*
 * A modal dialog that names a new page instance based on a page template. SetTemplate must be
 * called before OK is pressed, because it creates the page header that btOK_Click fills in. Start
 * shows the form and returns true only when a page was created. If no page was created and an
 * error was recorded, Start rethrows it. The page header, possibly replaced by CreatePageInstance,
 * stays readable in objPageHeader afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// Summary description for frmNewPage.
	/// </summary>
	public class frmNewPage : System.Windows.Forms.Form, EPControl.IUIText 
	{
		/// <summary>
		/// Base text ID for this form's UI strings; index 2 maps to 1212.
		/// </summary>
		private const ushort nSubsetID = 1210;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblParent;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Label lbName;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Null until SetTemplate runs; before that, btOK_Click fails on it and Start rethrows the
		/// error.
		/// </summary>
		public clsPageHeader objPageHeader = null;
		/// <summary>
		/// Becomes true only after CreatePageInstance succeeds; Start returns it.
		/// </summary>
		private bool bRet = false;
		private Exception excp = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private string [] txtUI = null;
		/// <summary>
		/// Holds three message slots, filled with defaults at indexes 0 to 2 in the constructor.
		/// </summary>
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages
			(3, 0, "System", 1220, "New page");

		public frmNewPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// UI Text
			objMsg.SetDefault(0, "New page");
			objMsg.SetDefault(1, "Page name cannot be empty");
			objMsg.SetDefault(2, "The page name is in use");
			frmMain.objUIText.SetupMultiUI(this, ref txtUI);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
   this.lbName = new System.Windows.Forms.Label();
   this.lblParent = new System.Windows.Forms.Label();
   this.txtName = new System.Windows.Forms.TextBox();
   this.btCancel = new System.Windows.Forms.Button();
   this.label1 = new System.Windows.Forms.Label();
   this.btOK = new System.Windows.Forms.Button();
   this.SuspendLayout();
   // 
   // lbName
   // 
   this.lbName.AutoSize = true;
   this.lbName.Location = new System.Drawing.Point(16, 48);
   this.lbName.Name = "lbName";
   this.lbName.Size = new System.Drawing.Size(110, 16);
   this.lbName.TabIndex = 2;
   this.lbName.Tag = "2";
   this.lbName.Text = "Page instance name:";
   // 
   // lblParent
   // 
   this.lblParent.AutoSize = true;
   this.lblParent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
   this.lblParent.Location = new System.Drawing.Point(104, 24);
   this.lblParent.Name = "lblParent";
   this.lblParent.Size = new System.Drawing.Size(0, 16);
   this.lblParent.TabIndex = 1;
   // 
   // txtName
   // 
   this.txtName.Location = new System.Drawing.Point(128, 48);
   this.txtName.Name = "txtName";
   this.txtName.Size = new System.Drawing.Size(144, 20);
   this.txtName.TabIndex = 3;
   this.txtName.Text = "";
   // 
   // btCancel
   // 
   this.btCancel.Location = new System.Drawing.Point(200, 80);
   this.btCancel.Name = "btCancel";
   this.btCancel.Size = new System.Drawing.Size(72, 24);
   this.btCancel.TabIndex = 4;
   this.btCancel.Text = "Cancel";
   this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
   // 
   // label1
   // 
   this.label1.AutoSize = true;
   this.label1.Location = new System.Drawing.Point(16, 24);
   this.label1.Name = "label1";
   this.label1.Size = new System.Drawing.Size(80, 16);
   this.label1.TabIndex = 0;
   this.label1.Tag = "1";
   this.label1.Text = "Page template:";
   // 
   // btOK
   // 
   this.btOK.Location = new System.Drawing.Point(120, 80);
   this.btOK.Name = "btOK";
   this.btOK.Size = new System.Drawing.Size(72, 24);
   this.btOK.TabIndex = 4;
   this.btOK.Text = "OK";
   this.btOK.Click += new System.EventHandler(this.btOK_Click);
   // 
   // frmNewPage
   // 
   this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
   this.ClientSize = new System.Drawing.Size(292, 126);
   this.Controls.Add(this.btCancel);
   this.Controls.Add(this.txtName);
   this.Controls.Add(this.lblParent);
   this.Controls.Add(this.btOK);
   this.Controls.Add(this.lbName);
   this.Controls.Add(this.label1);
   this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
   this.Name = "frmNewPage";
   this.ShowInTaskbar = false;
   this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
   this.Text = "New page instance";
   this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmNewPage_MouseDown);
   this.ResumeLayout(false);
}
		#endregion
		/// <summary>
		/// Show the page name to select as the parent of new page will be created
		/// </summary>
		public void SetTemplate(clsPageTemplateHeader objTemplate)
		{
			// Shows the template name and starts a fresh header tied to that template; calling it
			// again discards the earlier header.
			lblParent.Text = objTemplate.pageName;
			objPageHeader = new clsPageHeader();
			objPageHeader.objTemplate = objTemplate;
		}
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			bRet = false;
			Close();
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The trimmed name is stored before validation, so a name made only of spaces ends
				// up empty and is rejected.
				objPageHeader.pageName = txtName.Text.Trim();
				if(objPageHeader.pageName.Length == 0)
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 1), frmMain.objUIText.GetText(objMsg, 0));
				}
				else if (frmMain.objMainForm.objPrj.CheckNewPageName(objPageHeader.pageName))
				{
					// Passed by ref, so the method may replace the header object that callers read
					// afterwards.
					frmMain.objMainForm.objPrj.CreatePageInstance(ref objPageHeader);
					bRet = true;
					Close();
				}
				else
				{
					EPControl.clsAppGlobals.MsgBox(this, frmMain.objUIText.GetText(objMsg, 2), frmMain.objUIText.GetText(objMsg, 0));
				}
			}
			catch (Exception ex)
			{
				string strErr;
				// Keeps the original message and stack trace inside the new exception's text,
				// under a divider line.
				strErr = "\r\n"+"***********************************"+"\r\n";
				strErr = strErr + ex.Message+ "\r\n" + ex.StackTrace;
				excp = new Exception(strErr);
				bRet = false;
				Close();
			}
		}

		public bool Start(Form owner)
		{
			EPControl.clsAppGlobals.ShowModule(this, owner);
			// A recorded error is rethrown only when no page was created; on success it returns
			// true.
			if(!bRet && excp != null)
			{
				throw excp;
			}
			return bRet;
		}

		#region UI MANAGEMENT
		/// <summary>
		/// Event handler when mouse click on the form
		/// </summary>
		private void frmNewPage_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Opens the UI-text context menu on a right click, but only when RunMode is false and
			// the UI text store is writable.
			if ((EPControl.clsAppGlobals.RunMode == false) && (e.Button == MouseButtons.Right) &&
				!frmMain.objUIText.ReadOnly)
			{
				EPControl.IUIText[] objUIControls = new EPControl.IUIText[]{this, objMsg};
				ContextMenu objMenu = frmMain.objUIText.CreateUIMenu(objUIControls, this);
				objMenu.Show(this, new Point(e.X, e.Y));
			}
		}

		#region IUIText Members
		public EPControl.IUIText[] GetAllUI()
		{
			EPControl.IUIText[] uiControls = new EPControl.IUIText[]{this, objMsg};
			return uiControls;
		}

		public void SetUIText(object sender, System.EventArgs e)
		{
			if(!this.IsDisposed)
			{
				this.Text = frmMain.objUIText.GetText(this, 0);
				this.btOK.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 2);
				this.btCancel.Text = frmMain.objUIText.GetText(EPControl.ep.objUIForms, 3);
				frmMain.objUIText.SetUIText(this);
			}
		}

		public string SubsetName
		{
			get
			{
				return this.txtUI[0];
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
				return 0;
			}
		}
		public ushort SubsetID
		{
			get
			{
				return nSubsetID;
			}
		}
		public string DefaultText(ushort index)
		{
			return txtUI[index];
		}
		#endregion
		#region IUIText Members
		public ushort TextID(ushort index)
		{
			// Category 0 plus the index plus 1210, cast to ushort.
			return (ushort)(this.CategoryID + index + this.SubsetID);
		}
		#endregion
		#endregion
	}
}
