/*
 * A modal dialog that creates a desktop shortcut, a program-group item, or both, each starting the
 * running executable with the current project file as its argument. The constructor fills both
 * caption boxes from app property 0 and loads the icon from the path in property 20. Clicking the
 * picture or the icon button picks a new .ico file, whose path is kept in sFile. On OK, that path
 * is written back to property 20, then each checked target is validated and created, and the
 * dialog closes with OK only if no check failed and nothing threw. The IUIText members expose this
 * dialog's editable text table for multilingual UI.
 */
namespace EP
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using EPControl;
	public class dlgCreateAppShortcut : System.Windows.Forms.Form,IUIText
	{
		/// <summary>
		/// Returned by SubsetID and added into every TextID result.
		/// </summary>
		private const ushort nSubsetID=5190;
		
		private System.Windows.Forms.TextBox txtIcon;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtItem;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtGrp;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox chkGrp;
		private System.Windows.Forms.CheckBox chkDesktop;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox picIcon;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btIcon;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Icon file path shared by the constructor, the picker and btOK_Click; it stays empty if
		/// property 20 cannot be read.
		/// </summary>
		private string sFile="";
		/// <summary>
		/// Passed by ref to SetupMultiUI in the constructor; SubsetName, Count and DefaultText
		/// index it directly.
		/// </summary>
		private string[] txtUI=null;
		/// <summary>
		/// Holds the validation and result messages; btOK_Click uses indexes 0 to 4, whose defaults
		/// are set in the constructor.
		/// </summary>
		private clsUIMessages objMsg=new clsUIMessages((ushort)5,(ushort)0,"System",(ushort)5200,"Create application shortcut");

		public dlgCreateAppShortcut()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			objMsg.SetDefault((ushort)0,"Shortcut caption not set");
			objMsg.SetDefault((ushort)1,"Shortcut created on the desktop");
			objMsg.SetDefault((ushort)2,"Program group name not set");
			objMsg.SetDefault((ushort)3,"Program item name not set");
			objMsg.SetDefault((ushort)4,"Program item created");
			clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);
			txtIcon.Text=clsProperty.ToString(frmMain.objApp[0].objProperty.getCoreValue());
			txtItem.Text=txtIcon.Text;
			// A missing property or an unloadable image is swallowed so the dialog still opens
			// with a blank picture; sFile keeps the path even when only the image load failed.
			try
			{
				sFile=frmMain.objApp[20].objProperty.getCoreValue().ToString();
				picIcon.Image=Image.FromFile(sFile);
			}
			catch
			{
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgCreateAppShortcut));
			this.txtIcon = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtItem = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtGrp = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.chkGrp = new System.Windows.Forms.CheckBox();
			this.chkDesktop = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.btIcon = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtIcon
			// 
			this.txtIcon.Location = new System.Drawing.Point(263, 132);
			this.txtIcon.Name = "txtIcon";
			this.txtIcon.Size = new System.Drawing.Size(130, 20);
			this.txtIcon.TabIndex = 18;
			this.txtIcon.Text = "";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(156, 132);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(95, 16);
			this.label5.TabIndex = 17;
			this.label5.Tag = "4";
			this.label5.Text = "Shortcut caption:  ";
			// 
			// txtItem
			// 
			this.txtItem.Location = new System.Drawing.Point(208, 218);
			this.txtItem.Name = "txtItem";
			this.txtItem.Size = new System.Drawing.Size(183, 20);
			this.txtItem.TabIndex = 16;
			this.txtItem.Text = "";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(83, 218);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(107, 16);
			this.label4.TabIndex = 15;
			this.label4.Tag = "7";
			this.label4.Text = "Program item name:";
			// 
			// txtGrp
			// 
			this.txtGrp.Location = new System.Drawing.Point(208, 194);
			this.txtGrp.Name = "txtGrp";
			this.txtGrp.Size = new System.Drawing.Size(183, 20);
			this.txtGrp.TabIndex = 14;
			this.txtGrp.Text = "My Limnor Applications";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(83, 195);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(114, 16);
			this.label3.TabIndex = 13;
			this.label3.Tag = "6";
			this.label3.Text = "Program group name:";
			// 
			// chkGrp
			// 
			this.chkGrp.Checked = true;
			this.chkGrp.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkGrp.Location = new System.Drawing.Point(48, 167);
			this.chkGrp.Name = "chkGrp";
			this.chkGrp.TabIndex = 12;
			this.chkGrp.Tag = "5";
			this.chkGrp.Text = "Program group ";
			this.chkGrp.CheckedChanged += new System.EventHandler(this.chkGrp_CheckedChanged);
			// 
			// chkDesktop
			// 
			this.chkDesktop.Checked = true;
			this.chkDesktop.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkDesktop.Location = new System.Drawing.Point(48, 114);
			this.chkDesktop.Name = "chkDesktop";
			this.chkDesktop.TabIndex = 11;
			this.chkDesktop.Tag = "2";
			this.chkDesktop.Text = "Desktop icon";
			this.chkDesktop.CheckedChanged += new System.EventHandler(this.chkDesktop_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.label1.Location = new System.Drawing.Point(59, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(316, 23);
			this.label1.TabIndex = 19;
			this.label1.Tag = "1";
			this.label1.Text = "Create shortcuts for this application";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// picIcon
			// 
			this.picIcon.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picIcon.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picIcon.Location = new System.Drawing.Point(166, 50);
			this.picIcon.Name = "picIcon";
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picIcon.TabIndex = 21;
			this.picIcon.TabStop = false;
			this.picIcon.Click += new System.EventHandler(this.picIcon_Click);
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(169, 264);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 22;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(262, 264);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 23;
			this.btCancel.Text = "Cancel";
			// 
			// btIcon
			// 
			this.btIcon.Location = new System.Drawing.Point(55, 62);
			this.btIcon.Name = "btIcon";
			this.btIcon.Size = new System.Drawing.Size(76, 26);
			this.btIcon.TabIndex = 24;
			this.btIcon.Tag = "3";
			this.btIcon.Text = "Icon file...";
			this.btIcon.Click += new System.EventHandler(this.btIcon_Click);
			// 
			// dlgCreateAppShortcut
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(434, 303);
			this.Controls.Add(this.btIcon);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.picIcon);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtIcon);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.txtItem);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txtGrp);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.chkGrp);
			this.Controls.Add(this.chkDesktop);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgCreateAppShortcut";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Create Application Shortcut";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dlgCreateAppShortcut_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		private void picIcon_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg=new OpenFileDialog();
			try
			{
				dlg.FileName=sFile;
			}
			catch
			{
			}
			dlg.Filter="Icon files|*.ico";
			dlg.Title="Select application icon";
			if(clsAppGlobals.ShowModule(dlg,this)==DialogResult.OK)
			{
				try
				{
					// The image is loaded before sFile is updated, so a file that fails to load
					// leaves the previous path in place.
					picIcon.Image=Image.FromFile(dlg.FileName);
					sFile=dlg.FileName;
				}
				catch(Exception er)
				{
					clsAppGlobals.MsgBox(this,er.Message);
				}
			}
		}

		private void btOK_Click(object sender, System.EventArgs e)
		{
			bool fOk=true;
			try
			{
				int r;
				string sCaption="";
				string sPrjFile="";
				string sPrjPath="";
				string sPrjName="";
				// The icon path is saved before validation, so it persists even when the dialog
				// stays open.
				frmMain.objApp.setProperty(20,null,sFile);
				if(chkDesktop.Checked)
				{
					sCaption=txtIcon.Text.Trim();
					if(sCaption.Length==0)
					{
						clsAppGlobals.MsgBox(this,clsAppGlobals.objUIText.GetText(objMsg,0),this.Text,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
						fOk=false;
					}
					else
					{
						sPrjFile=frmMain.sPrjFile;
						sPrjPath=System.IO.Path.GetDirectoryName(sPrjFile);
						sPrjName=System.IO.Path.GetFileNameWithoutExtension(sPrjFile);
						// A path with spaces is quoted, e.g. C:\My Prj\a.lim becomes "C:\My
						// Prj\a.lim"; the quoted form also goes into the "location:" argument.
						if(sPrjFile.IndexOf(' ')>=0)
						{
							sPrjFile="\""+sPrjFile+"\"";
						}
						r=WindowsUtility.WinUtil.CreateDesktopShortcut(Application.ExecutablePath,sCaption,sPrjFile,
							"location:"+sPrjFile,sPrjPath,sFile);
						// Only 0 is reported as success; other values show nothing and do not stop
						// the dialog from closing.
						if(r==0)
						{
							clsAppGlobals.MsgBox(this,clsAppGlobals.objUIText.GetText(objMsg,1),
								this.Text,MessageBoxButtons.OK,MessageBoxIcon.Information);
						}
					}
				}
				if(chkGrp.Checked)
				{
					string sGrp=txtGrp.Text.Trim();
					string sItemName=txtItem.Text.Trim();
					if(sGrp.Length==0)
					{
						clsAppGlobals.MsgBox(this,clsAppGlobals.objUIText.GetText(objMsg,2),this.Text,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
						fOk=false;
					}
					else if(sItemName.Length==0)
					{
						clsAppGlobals.MsgBox(this,clsAppGlobals.objUIText.GetText(objMsg,3),this.Text,MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
						fOk=false;
					}
					else
					{
						// Empty when the desktop branch did not run or failed validation;
						// otherwise the already quoted path and name are reused, so quoting
						// happens once.
						if(sPrjFile.Length==0)
						{
							sPrjFile=frmMain.sPrjFile;
							sPrjPath=System.IO.Path.GetDirectoryName(sPrjFile);
							sPrjName=System.IO.Path.GetFileNameWithoutExtension(sPrjFile);
							if(sPrjFile.IndexOf(' ')>=0)
							{
								sPrjFile="\""+sPrjFile+"\"";
							}
						}
						r=WindowsUtility.WinUtil.CreateProgramItemShortcut(Application.ExecutablePath,
							sPrjFile,sPrjName,sPrjPath,sGrp,sItemName,sFile);
						if(r==0)
						{
							clsAppGlobals.MsgBox(this,clsAppGlobals.objUIText.GetText(objMsg,4),
								this.Text,MessageBoxButtons.OK,MessageBoxIcon.Information);
						}
					}
				}
			}
			catch(Exception ex)
			{
				clsAppGlobals.NotifyException(this,ex);
				fOk=false;
			}
			// Any validation failure or exception keeps the dialog open so the user can correct
			// the input.
			if(fOk)
			{
				this.DialogResult=DialogResult.OK;
				this.Close();
			}
		}

		private void chkDesktop_CheckedChanged(object sender, System.EventArgs e)
		{
			// OK is disabled whenever neither target is checked.
			btOK.Enabled=chkDesktop.Checked || chkGrp.Checked;
		}

		private void chkGrp_CheckedChanged(object sender, System.EventArgs e)
		{
			btOK.Enabled=chkDesktop.Checked || chkGrp.Checked;
		}

		private void dlgCreateAppShortcut_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The text-editing menu opens on a right-click only when RunMode is false and the UI
			// text is not read-only.
			if(!EPControl.clsAppGlobals.RunMode)
			{
				if(e.Button==MouseButtons.Right)
				{
					if(!clsAppGlobals.objUIText.ReadOnly)
					{
						ContextMenu menu=clsAppGlobals.objUIText.CreateUIMenu(new IUIText[]{this},this);
						menu.Show(this,new Point(e.X,e.Y));
					}
				}
			}
		}
		#region IUIText Members

		public IUIText[] GetAllUI()
		{
			// Includes objMsg so the message texts are edited along with the form's own texts.
			return new IUIText[]{this,objMsg};
		}

		public void SetUIText(object sender,System.EventArgs e)
		{
			if(!this.IsDisposed)
			{
				this.Text=clsAppGlobals.objUIText.GetText(this,0);
				// The button captions come from ep.objUIForms entries 2 and 3, not from this
				// dialog's table.
				btOK.Text=clsAppGlobals.objUIText.GetText(ep.objUIForms,2);
				btCancel.Text=clsAppGlobals.objUIText.GetText(ep.objUIForms,3);
				clsAppGlobals.objUIText.SetUIText(this);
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
				return 0;
			}
		}

		public ushort SubsetID
		{
			get
			{
				return dlgCreateAppShortcut.nSubsetID;
			}
		}

		public string DefaultText(ushort index)
		{
			return txtUI[(int)index];
		}

		public ushort TextID(ushort index)
		{
			// Example: CategoryID 0 plus index 3 plus SubsetID 5190 gives 5193.
			return (ushort)(((IUIText)this).CategoryID+index+((IUIText)this).SubsetID);
		}

		#endregion

		private void btIcon_Click(object sender, System.EventArgs e)
		{
			// Reuses the picture-click handler, so both controls open the same picker.
			picIcon_Click(sender,e);
		}
	}
}
