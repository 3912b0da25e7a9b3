/*
 * A dialog that edits the form-grid settings held in the shared frmMain.objConfig: grid size, show
 * grid and snap to grid. Start fills the controls from the config, creating a default clsConfig if
 * there is none, and shows the form. btOK_Click checks the size, writes the values back, marks the
 * config dirty and saves it through the project. Start then reports the outcome through bRet, or
 * rethrows the exception captured in excp. Through IUIText, the form and its message set supply
 * their texts for localization and for the right-click text editing menu.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EP
{
    /// <summary>
    /// Module UIs
    /// </summary>
	public class frmGridConfig : System.Windows.Forms.Form,EPControl.IUIText
	{

		private System.Windows.Forms.CheckBox chkShowGrid;
		private System.Windows.Forms.CheckBox chkSnapToGrid;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtGridSize;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Base of this form's text IDs; TextID adds it to CategoryID and the index, e.g. 0 + 2 +
		/// 1120 = 1122.
		/// </summary>
		const ushort nSubsetID=1120;
		/// <summary>
		/// Set to true only after a successful save; Start returns it once the dialog closes.
		/// </summary>
		private bool bRet=false;
		/// <summary>
		/// Holds an exception caught in the OK handler so that Start can rethrow it to the caller.
		/// </summary>
		private Exception excp=null;
		/// <summary>
		/// Filled by SetupMultiUI in the constructor; SubsetName, Count and DefaultText all index
		/// into it.
		/// </summary>
		private string[] txtUI=null;
		private EPControl.clsUIMessages objMsg=new EPControl.clsUIMessages(1,0,"System",1130,"Edit user");
		public frmGridConfig()
		{
			InitializeComponent();
			// Default text 0 is the error shown when the size fails the range check in btOK_Click.
			this.objMsg.SetDefault(0,"Grid size should be between 3 and 50");
			frmMain.objUIText.SetupMultiUI(this,ref txtUI);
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
			this.chkShowGrid = new System.Windows.Forms.CheckBox();
			this.btCancel = new System.Windows.Forms.Button();
			this.chkSnapToGrid = new System.Windows.Forms.CheckBox();
			this.txtGridSize = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// chkShowGrid
			// 
			this.chkShowGrid.Location = new System.Drawing.Point(24, 24);
			this.chkShowGrid.Name = "chkShowGrid";
			this.chkShowGrid.Size = new System.Drawing.Size(96, 24);
			this.chkShowGrid.TabIndex = 0;
			this.chkShowGrid.Tag = "1";
			this.chkShowGrid.Text = "Show grid";
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(184, 104);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(72, 24);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// chkSnapToGrid
			// 
			this.chkSnapToGrid.Location = new System.Drawing.Point(152, 24);
			this.chkSnapToGrid.Name = "chkSnapToGrid";
			this.chkSnapToGrid.Size = new System.Drawing.Size(96, 24);
			this.chkSnapToGrid.TabIndex = 0;
			this.chkSnapToGrid.Tag = "2";
			this.chkSnapToGrid.Text = "Snap to grid";
			// 
			// txtGridSize
			// 
			this.txtGridSize.Location = new System.Drawing.Point(96, 64);
			this.txtGridSize.Name = "txtGridSize";
			this.txtGridSize.Size = new System.Drawing.Size(64, 20);
			this.txtGridSize.TabIndex = 2;
			this.txtGridSize.Text = "5";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(24, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(52, 16);
			this.label1.TabIndex = 1;
			this.label1.Tag = "3";
			this.label1.Text = "Grid size:";
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(96, 104);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(72, 24);
			this.btOK.TabIndex = 3;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// frmGridConfig
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(294, 152);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.txtGridSize);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkSnapToGrid);
			this.Controls.Add(this.chkShowGrid);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmGridConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Grid settings";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.frmGridConfig_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			bRet=false;
			this.Close();
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				byte nsize=0;
				try
				{
					// byte.Parse throws on empty, non-numeric or over-255 input, and the empty
					// catch leaves nsize at 0; "300" therefore gives 0, which fails the 3–50 check
					// below, while "50" passes.
					nsize=byte.Parse(txtGridSize.Text);
				}
				catch
				{
				}
				if (nsize<3||nsize>50)
				{
					EPControl.clsAppGlobals.MsgBox(this,frmMain.objUIText.GetText(objMsg,0),frmMain.objUIText.GetText(this,0));
					// Returning here leaves the dialog open so the user can correct the size.
					return;
				}
				if (frmMain.objConfig==null)
					frmMain.objConfig=new clsConfig();
				frmMain.objConfig.objFormGrid.btGridSize=nsize;
				frmMain.objConfig.objFormGrid.bShowGrid=chkShowGrid.Checked;
				frmMain.objConfig.objFormGrid.bSnapToGrid=chkSnapToGrid.Checked;
				// Marks the config dirty before SaveConfig is called with it.
				frmMain.objConfig.bDirty=true;
				frmMain.objMainForm.objPrj.SaveConfig(frmMain.objConfig);
				bRet=true;
				this.Close();
			}
			catch(Exception ex)
			{
				// The message and stack trace are wrapped in a new exception after a separator
				// line; the form then closes and Start throws it.
				string str="\r\n***********************************\r\n";
				str=str+ex.Message+"\r\n"+ex.StackTrace;
				excp=new Exception(str);
				bRet=false;
				this.Close();
			}
		}
		/// <summary>
		/// Display the UI
		/// </summary>
		/// <param name="owner"></param>
		/// <returns>If ok</returns>
		public bool Start(Form owner)
		{
			// Same null guard as the OK handler, so Start works before any config exists.
			if (frmMain.objConfig==null)
				frmMain.objConfig=new clsConfig();
			txtGridSize.Text=frmMain.objConfig.objFormGrid.btGridSize.ToString();
			chkShowGrid.Checked=frmMain.objConfig.objFormGrid.bShowGrid;
			chkSnapToGrid.Checked=frmMain.objConfig.objFormGrid.bSnapToGrid;
			EPControl.clsAppGlobals.ShowModule(this,owner);
			// An exception is thrown only when the save path failed; a plain cancel returns false.
			if (!bRet && excp!=null)
				throw excp;
			return bRet;
		}


		private void frmGridConfig_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The text editing menu appears only for a right click outside run mode, and only when
			// UI text is not read-only; it lists this form and its message set.
			if (!(EPControl.clsAppGlobals.RunMode)&&e.Button==MouseButtons.Right &&!frmMain.objUIText.ReadOnly)
			{
				EPControl.IUIText[] arUI=new EPControl.IUIText[2];
				arUI[0]=this;
				arUI[1]=objMsg;
				System.Windows.Forms.ContextMenu thisMenu=frmMain.objUIText.CreateUIMenu(arUI,this);
				thisMenu.Show(this,new Point(e.X,e.Y));
			}
		}

		#region IUIText Members

		/// <summary>
		/// This interface method is used to construct UI menu
		/// </summary>
		/// <returns>The list of UIs in this module</returns>
		public EPControl.IUIText[] GetAllUI()
		{
			EPControl.IUIText[] arUI=new EPControl.IUIText[2];
			arUI[0]=this;
			arUI[1]=this.objMsg;

			return arUI;
		}

		/// <summary>
		/// Set UI into current language and set the right to left property
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event</param>
		public void SetUIText(object sender,EventArgs e)
		{
			if (!this.IsDisposed)
			{
				this.Text=frmMain.objUIText.GetText(this,0);
				// The OK and Cancel captions come from the shared form texts 2 and 3, not from
				// this form's own subset.
				btOK.Text=frmMain.objUIText.GetText(EPControl.ep.objUIForms,2);
				btCancel.Text=frmMain.objUIText.GetText(EPControl.ep.objUIForms,3);
				frmMain.objUIText.SetUIText(this);
			}
		}

		/// <summary>
		/// Name of this UI subset
		/// </summary>
		public string SubsetName{get{return txtUI[0];}}
		/// <summary>
		/// CategoryName, not used. For IUIText interface
		/// </summary>
		public string CategoryName{get{return "System";}}
		/// <summary>
		/// Text count
		/// </summary>
		public ushort Count{get{return (ushort)txtUI.Length;}}
		/// <summary>
		/// Category ID,used for creating menu
		/// </summary>
		public ushort CategoryID
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Subset ID, used for creating menu
		/// </summary>
		public ushort SubsetID{get{return nSubsetID;}}
		public string DefaultText(ushort index)
		{
			// index must be below Count, since it indexes txtUI directly.
			return txtUI[index];
		}
		public ushort TextID(ushort index)
		{
			return (ushort)(((EPControl.IUIText)this).CategoryID+index+((EPControl.IUIText)this).SubsetID);
		}
		#endregion
	}
}
