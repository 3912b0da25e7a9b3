/*
 * Sums the byte sizes of every file under a chosen folder, recursing into subfolders, and shows
 * the total in MB, KB or bytes. btSize_Click disables the other buttons, sets bWorking and calls
 * GetFolderSize. That walk pumps messages with Application.DoEvents, so a Cancel click can set
 * bCancel partway through. The total lands in nSize, and bSizeCalculated decides whether showSize
 * and btCopy may use it. The class also implements IUIText so its texts can be edited and
 * translated.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace EP
{
	/// <summary>
	/// Summary description for dlgFolderSize.
	/// </summary>
	public class dlgFolderSize : System.Windows.Forms.Form, EPControl.IUIText
	{
        /// <summary>
        /// Base number for this dialog's text IDs in TextID.
        /// </summary>
        private const ushort nSubsetID = 3100;

		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Button btFolder;
		private System.Windows.Forms.Button btSize;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblSize;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.RadioButton rdoMB;
		private System.Windows.Forms.RadioButton rdoKB;
		private System.Windows.Forms.RadioButton rdoByte;
		private System.Windows.Forms.Button btFinish;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btCopy;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Filled by SetupMultiUI in the constructor; SubsetName, Count and DefaultText index it,
        /// so they rely on that call having run.
        /// </summary>
        private string[] txtUI = null;
        /// <summary>
        /// Message table for this dialog; entries 0 and 1 get default texts in the constructor and
        /// are read through GetText in btSize_Click and btCopy_Click.
        /// </summary>
        private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages(2, 0, "System", 3120, "Folder size");

        #region Constructor

		public dlgFolderSize()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            objMsg.SetDefault(0, "Folder does not exist.");
            objMsg.SetDefault(1, "Please check the folder size first.");

			// Initialize UI Messages
            EPControl.clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);

            // Enables btCopy only on the NT platform with version 5.1 or later: 5.0 stays
            // disabled, while 5.1 and 6.x enable it.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT &&
                Environment.OSVersion.Version.Major >= 5)
            {
                if (Environment.OSVersion.Version.Major == 5)
                {
                    if (Environment.OSVersion.Version.Minor > 0)
                        btCopy.Enabled = true;
                }
                else
                {
                    btCopy.Enabled = true;
                }
            }

		}//new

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

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgFolderSize));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.btFolder = new System.Windows.Forms.Button();
			this.btSize = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.lblSize = new System.Windows.Forms.Label();
			this.btCancel = new System.Windows.Forms.Button();
			this.rdoMB = new System.Windows.Forms.RadioButton();
			this.rdoKB = new System.Windows.Forms.RadioButton();
			this.rdoByte = new System.Windows.Forms.RadioButton();
			this.btFinish = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.lblInfo = new System.Windows.Forms.Label();
			this.btCopy = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(56, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 23);
			this.label1.TabIndex = 1;
			this.label1.Tag = "1";
			this.label1.Text = "Select the folder to calculate its size";
			// 
			// txtFolder
			// 
			this.txtFolder.Location = new System.Drawing.Point(16, 56);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(328, 20);
			this.txtFolder.TabIndex = 2;
			this.txtFolder.Text = "";
			this.txtFolder.TextChanged += new System.EventHandler(this.txtFolder_TextChanged);
			// 
			// btFolder
			// 
			this.btFolder.Location = new System.Drawing.Point(232, 80);
			this.btFolder.Name = "btFolder";
			this.btFolder.Size = new System.Drawing.Size(112, 23);
			this.btFolder.TabIndex = 3;
			this.btFolder.Tag = "2";
			this.btFolder.Text = "Select folder";
			this.btFolder.Click += new System.EventHandler(this.btFolder_Click);
			// 
			// btSize
			// 
			this.btSize.Location = new System.Drawing.Point(16, 152);
			this.btSize.Name = "btSize";
			this.btSize.Size = new System.Drawing.Size(152, 23);
			this.btSize.TabIndex = 4;
			this.btSize.Tag = "4";
			this.btSize.Text = "Calculate folder size";
			this.btSize.Click += new System.EventHandler(this.btSize_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 112);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 5;
			this.label2.Tag = "3";
			this.label2.Text = "Folder size:";
			// 
			// lblSize
			// 
			this.lblSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblSize.Location = new System.Drawing.Point(96, 112);
			this.lblSize.Name = "lblSize";
			this.lblSize.Size = new System.Drawing.Size(152, 23);
			this.lblSize.TabIndex = 6;
			this.lblSize.Text = "***";
			this.lblSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btCancel
			// 
			this.btCancel.Enabled = false;
			this.btCancel.Location = new System.Drawing.Point(176, 152);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// rdoMB
			// 
			this.rdoMB.Checked = true;
			this.rdoMB.Location = new System.Drawing.Point(264, 112);
			this.rdoMB.Name = "rdoMB";
			this.rdoMB.Size = new System.Drawing.Size(80, 24);
			this.rdoMB.TabIndex = 8;
			this.rdoMB.TabStop = true;
			this.rdoMB.Text = "in MB";
			this.rdoMB.CheckedChanged += new System.EventHandler(this.rdoMB_CheckedChanged);
			// 
			// rdoKB
			// 
			this.rdoKB.Location = new System.Drawing.Point(264, 136);
			this.rdoKB.Name = "rdoKB";
			this.rdoKB.Size = new System.Drawing.Size(80, 24);
			this.rdoKB.TabIndex = 9;
			this.rdoKB.Text = "in KB";
			this.rdoKB.CheckedChanged += new System.EventHandler(this.rdoKB_CheckedChanged);
			// 
			// rdoByte
			// 
			this.rdoByte.Location = new System.Drawing.Point(264, 160);
			this.rdoByte.Name = "rdoByte";
			this.rdoByte.Size = new System.Drawing.Size(80, 24);
			this.rdoByte.TabIndex = 10;
			this.rdoByte.Text = "in Byte";
			this.rdoByte.CheckedChanged += new System.EventHandler(this.rdoByte_CheckedChanged);
			// 
			// btFinish
			// 
			this.btFinish.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btFinish.Location = new System.Drawing.Point(264, 248);
			this.btFinish.Name = "btFinish";
			this.btFinish.TabIndex = 11;
			this.btFinish.Tag = "5";
			this.btFinish.Text = "Finish";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 184);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(240, 48);
			this.label3.TabIndex = 12;
			this.label3.Tag = "6";
			this.label3.Text = "Before you cut a CD, you need to make sure the folder size is not over the size limit of the CD-ROM";
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(16, 80);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(208, 16);
			this.lblInfo.TabIndex = 13;
			// 
			// btCopy
			// 
			this.btCopy.Enabled = false;
			this.btCopy.Location = new System.Drawing.Point(16, 248);
			this.btCopy.Name = "btCopy";
			this.btCopy.Size = new System.Drawing.Size(184, 23);
			this.btCopy.TabIndex = 14;
			this.btCopy.Tag = "7";
			this.btCopy.Text = "Copy all files to CD-Writer";
			this.btCopy.Visible = false;
			this.btCopy.Click += new System.EventHandler(this.btCopy_Click);
			// 
			// dlgFolderSize
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(370, 280);
			this.Controls.Add(this.btCopy);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btFinish);
			this.Controls.Add(this.rdoByte);
			this.Controls.Add(this.rdoKB);
			this.Controls.Add(this.rdoMB);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.lblSize);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btSize);
			this.Controls.Add(this.btFolder);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgFolderSize";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Folder size";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dlgFolderSize_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		#region Data Members

		/// <summary>
		/// True only after a finished, uncancelled calculation; cleared when a new calculation
		/// starts or the folder text changes.
		/// </summary>
		private bool bSizeCalculated = false;
		/// <summary>
		/// Total bytes from the last walk; after a cancel it may hold a partial sum, but showSize
		/// only displays it while bSizeCalculated is true.
		/// </summary>
		private long nSize = 0;
		/// <summary>
		/// Lets btCancel_Click tell stopping a running calculation apart from closing the dialog.
		/// </summary>
		private bool bWorking = false;
		/// <summary>
		/// Set by btCancel_Click during a walk and polled by GetFolderSize after each DoEvents.
		/// </summary>
		private bool bCancel = false;

		#endregion

		#region  Methods

		public void LoadData(string sFolder)
		{
			txtFolder.Text = sFolder;
		}//LoadData

		private void btFolder_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = frmMain.objUIText.GetText(EPControl.ep.objMsg, 96);
			dlg.ShowNewFolderButton = false;
			dlg.SelectedPath = txtFolder.Text;
			if (EPControl.clsAppGlobals.ShowModule(dlg, this)==DialogResult.OK)
			{
				txtFolder.Text = dlg.SelectedPath;
			}
		}//btFolder_Click

		/// <summary>
		/// Adds the length of each file directly in sFolder, then recurses into each subfolder and
		/// shows its path in lblInfo. Every recursion level checks the same bCancel flag, so once
		/// it is set the whole walk unwinds and returns a partial sum. Exceptions from the
		/// Directory and FileInfo calls propagate to the caller.
		/// </summary>
		public long GetFolderSize(string sFolder)
		{
			long sizes = 0;
            //Files
			string[] files = Directory.GetFiles(sFolder);
			if (files!=null)
			{
				for (int i=0; i<files.Length; i++)
				{	
					FileInfo fi = new FileInfo(files[i]);
					sizes += fi.Length;
                    Application.DoEvents();
                    if (bCancel) break;
				}
			}
            //Directory
			files = Directory.GetDirectories(sFolder);
			if (files!=null)
			{
				for (int i=0; i<files.Length; i++)
				{
					lblInfo.Text = files[i];
                    lblInfo.Refresh();
                    Application.DoEvents();
                    if (bCancel) break;
					sizes += GetFolderSize(files[i]);
				}
			}
			return sizes;
		}//GetFolderSize

		/// <summary>
		/// Does nothing until a size exists. For MB it divides nSize by 1048576 and for KB by 1024;
		/// otherwise it shows bytes. "N2" gives two decimals, so 3670016 bytes shown in MB reads
		/// 3.50.
		/// </summary>
		private void showSize()
		{
			if (bSizeCalculated)
			{
				double msize = nSize;
				if (rdoMB.Checked)
					msize /= (1024*1024);
				else if (rdoKB.Checked)
					msize /= 1024;

				lblSize.Text = msize.ToString("N2");
			}
		}//showSize

		private void btSize_Click(object sender, System.EventArgs e)
		{
			// Buttons stay disabled during the walk so that clicks handled inside DoEvents cannot
			// start a second walk or change the folder.
			btSize.Enabled = false;
			btFolder.Enabled = false;
            btFinish.Enabled = false;
			bWorking = true;
			bCancel = false;

			// Cleared first so that a failed or cancelled run leaves no result for showSize or
			// btCopy.
			bSizeCalculated = false;
			btCancel.Enabled = true;
			// An empty folder text is skipped without a message; a path that does not exist shows
			// message 0.
			if (txtFolder.Text.Length>0)
			{
				if (Directory.Exists(txtFolder.Text))
				{
					try
					{
                        lblInfo.Text = txtFolder.Text;
						nSize = GetFolderSize(txtFolder.Text);
						// After a cancel, lblSize keeps whatever text it showed before.
						if (!bCancel)
						{
							bSizeCalculated = true;
							showSize();
						}
					    bWorking = false;
					}
					catch(Exception ex)
					{
						// An exception leaves bSizeCalculated false.
						EPControl.clsAppGlobals.MsgBox(this, ex.Message, this.Text);
					}
				}
				else
				{
					EPControl.clsAppGlobals.MsgBox(this, EPControl.clsAppGlobals.objUIText.GetText(objMsg, 0), this.Text);
				}
			}

            // Runs on every path, including errors, so the dialog always returns to its idle
            // state.
            btCancel.Enabled = false;
			btSize.Enabled = true;
            btFolder.Enabled = true;
            btFinish.Enabled = true;
            bWorking = false;
            lblInfo.Text = "";
		}//btSize_Click

		private void rdoMB_CheckedChanged(object sender, System.EventArgs e)
		{
			showSize();	
		}

		private void rdoKB_CheckedChanged(object sender, System.EventArgs e)
		{
			showSize();
		}

		private void rdoByte_CheckedChanged(object sender, System.EventArgs e)
		{
			showSize();
		}

		/// <summary>
		/// While a walk runs, this only raises the flag; otherwise it closes the dialog with a
		/// Cancel result.
		/// </summary>
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			if (bWorking)
				bCancel = true;
			else
			{
				this.DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		private void dlgFolderSize_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The text-editing menu appears only when RunMode is false, the texts are not
			// read-only and the right button was pressed.
			if (!EPControl.clsAppGlobals.RunMode && e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				if (!EPControl.clsAppGlobals.objUIText.ReadOnly)
				{
					EPControl.IUIText[] objUIs = new EPControl.IUIText[1];
					objUIs[0] = this;
					ContextMenu cmenu = EPControl.clsAppGlobals.objUIText.CreateUIMenu(objUIs, this);
					cmenu.Show(this, new Point(e.X, e.Y));
				}//Not Read Only
			}//Design mode and RightClicked
		}//dlgFolderSize_MouseDown

		#endregion Methods

		#region Interface Members

        /// <summary>
        /// Returns both the form and its message table so both sets of texts can be edited.
        /// </summary>
        public EPControl.IUIText[] GetAllUI()
        {
            EPControl.IUIText[] objUIs = new EPControl.IUIText[2];
            objUIs[0] = this;
            objUIs[1] = objMsg;
            return objUIs;
        }

        public void SetUIText(object sender, System.EventArgs e)
        {
            // Change the UI Language if the form is not disposed
            if (!this.IsDisposed)
            {
                this.Text = EPControl.clsAppGlobals.objUIText.GetText(this, 0);
                btCancel.Text = EPControl.clsAppGlobals.objUIText.GetText(EPControl.ep.objUIForms, 3);
                // Default UTexts
                EPControl.clsAppGlobals.objUIText.SetUIText(this);
            }//IsDispose
        }

        public string SubsetName
        {
            get { return txtUI[0]; }
        }

        public string CategoryName
        {
            get { return "System"; }
        }

        public ushort Count
        {
            get { return (ushort)txtUI.Length; }
        }

        public ushort CategoryID
        {
            get { return 0; }
        }

        public ushort SubsetID
        {
            get { return nSubsetID; }
        }

        public string DefaultText(ushort index)
        {
            return txtUI[(int)index];
        }

        public ushort TextID(ushort index)
        {
            // Sums CategoryID, index and SubsetID; for example, index 2 gives 0 + 2 + 3100 = 3102.
            return (ushort)(((EPControl.IUIText)this).CategoryID + index + ((EPControl.IUIText)this).SubsetID);
        }


		#endregion Interface Members

        private void txtFolder_TextChanged(object sender, System.EventArgs e)
        {
            // Any edit, including one made by LoadData, invalidates the size, so a total from
            // another folder is never shown or used for copying.
            bSizeCalculated = false;
        }

        private void btCopy_Click(object sender, System.EventArgs e)
        {
            // Copying needs a completed size for the current folder, and this dialog closes once
            // the copy dialog returns; without a size, message 1 is shown instead.
            if (bSizeCalculated)
            {
                dlgCopyToCDWriter dlg = new dlgCopyToCDWriter();
                dlg.LoadData(txtFolder.Text);
                EPControl.clsAppGlobals.ShowModule(dlg, this);
                this.Close();
                return;
            }
            EPControl.clsAppGlobals.MsgBox(this, 
                EPControl.clsAppGlobals.objUIText.GetText(objMsg, 1),
                this.Text);
        }
	}//dlgFolderSize
}//namespace EP
