/*
 * Runs the dialog for building and sending delta distributions for one release. LoadData must be
 * called before any button is used, because every handler reads the release object and database it
 * stores; LoadData then fills the list through loadFiles with one clsDistFile per matching file in
 * the working folder. Make runs the build synchronously, takes progress text back through
 * onProgress, and selects the new file. Send closes the dialog with OK and leaves the chosen path
 * in sFile. clsDistFile splits a file name for display, and dlgDistDone shows a single message
 * with an OK button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EP
{
	/// <summary>
	/// dlgDistDeltas is used to make and view delta release distributions.
	/// </summary>
	public class dlgDistDeltas : System.Windows.Forms.Form, EPControl.IUIText
	{
	// Data
		private const ushort nSubsetID = 3200;		// base subset for this form
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btFolder;
		private System.Windows.Forms.Button btMake;
		private System.Windows.Forms.Button btDist;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btBack;
		private System.Windows.Forms.Label lblInfo;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Filled by SetupMultiUI in the constructor, and read by SubsetName, Count and
		/// DefaultText. TextID adds the index to the subset base, so index 2 gives 0+2+3200 = 3202.
		/// </summary>
		private string[] txtUI=null;
		/// <summary>
		/// Holds the six message texts that the GetText(objMsg,n) calls below pick by index.
		/// </summary>
		private EPControl.clsUIMessages objMsg = new EPControl.clsUIMessages(6,0,"System",3215,"Create delta distribution");
		private clsDeltaRelease objDist=null;
		private clsDBDist objDB=null;
		/// <summary>
		/// Path of the selected distribution, or empty when nothing is selected; the caller reads
		/// it after the dialog closes with OK.
		/// </summary>
		public string sFile="";
		/// <summary>
		/// Set by Finish while a build is flagged as running, and handed to the build through
		/// onProgress.
		/// </summary>
		private bool bCancel=false;
		/// <summary>
		/// True only inside btMake_Click; it decides whether Finish cancels or closes.
		/// </summary>
		private bool bWorking=false;

		/// <summary>
		/// Constructor.
		/// </summary>
		public dlgDistDeltas()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Indexes: 0 is the folder dialog title, 1 empty list, 2 no selection, 3 no folder, 4
			// no changes, 5 success.
			objMsg.SetDefault(0,"Select working folder");
			objMsg.SetDefault(1,"No distribution generated");
			objMsg.SetDefault(2,"Please select a distribution first.");
			objMsg.SetDefault(3,"Please select a working folder first.");
			objMsg.SetDefault(4,"No changes detected");
			objMsg.SetDefault(5,"A new delta release has been created. You may send it out.");
			// Fills txtUI by reference; the IUIText members below index into it.
			EPControl.clsAppGlobals.objUIText.SetupMultiUI(this,ref txtUI);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgDistDeltas));
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblName = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btFolder = new System.Windows.Forms.Button();
			this.btMake = new System.Windows.Forms.Button();
			this.btDist = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.btBack = new System.Windows.Forms.Button();
			this.lblInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(104, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 22);
			this.label1.TabIndex = 3;
			this.label1.Tag = "1";
			this.label1.Text = "Delta release ";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(64, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// lblName
			// 
			this.lblName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblName.Location = new System.Drawing.Point(56, 56);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(184, 23);
			this.lblName.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(32, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(136, 23);
			this.label2.TabIndex = 5;
			this.label2.Tag = "2";
			this.label2.Text = "Working folder:";
			// 
			// txtFolder
			// 
			this.txtFolder.Location = new System.Drawing.Point(56, 120);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.ReadOnly = true;
			this.txtFolder.Size = new System.Drawing.Size(184, 20);
			this.txtFolder.TabIndex = 6;
			this.txtFolder.Text = "";
			// 
			// listBox1
			// 
			this.listBox1.Location = new System.Drawing.Point(56, 208);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(184, 82);
			this.listBox1.Sorted = true;
			this.listBox1.TabIndex = 7;
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(32, 184);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(200, 23);
			this.label3.TabIndex = 8;
			this.label3.Tag = "4";
			this.label3.Text = "Existing distributions";
			// 
			// btFolder
			// 
			this.btFolder.Location = new System.Drawing.Point(248, 120);
			this.btFolder.Name = "btFolder";
			this.btFolder.Size = new System.Drawing.Size(32, 23);
			this.btFolder.TabIndex = 9;
			this.btFolder.Text = "...";
			this.btFolder.Click += new System.EventHandler(this.btFolder_Click);
			// 
			// btMake
			// 
			this.btMake.Location = new System.Drawing.Point(56, 144);
			this.btMake.Name = "btMake";
			this.btMake.Size = new System.Drawing.Size(184, 23);
			this.btMake.TabIndex = 10;
			this.btMake.Tag = "3";
			this.btMake.Text = "Make a new distribution";
			this.btMake.Click += new System.EventHandler(this.btMake_Click);
			// 
			// btDist
			// 
			this.btDist.Enabled = false;
			this.btDist.Location = new System.Drawing.Point(56, 296);
			this.btDist.Name = "btDist";
			this.btDist.Size = new System.Drawing.Size(184, 23);
			this.btDist.TabIndex = 11;
			this.btDist.Tag = "5";
			this.btDist.Text = "Send out selected distribution";
			this.btDist.Click += new System.EventHandler(this.btDist_Click);
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(160, 328);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 12;
			this.btCancel.Text = "Finish";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btBack
			// 
			this.btBack.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.btBack.Location = new System.Drawing.Point(80, 328);
			this.btBack.Name = "btBack";
			this.btBack.TabIndex = 13;
			this.btBack.Text = "Back";
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(32, 184);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(232, 112);
			this.lblInfo.TabIndex = 14;
			this.lblInfo.Visible = false;
			// 
			// dlgDistDeltas
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 358);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.btBack);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btDist);
			this.Controls.Add(this.btMake);
			this.Controls.Add(this.btFolder);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgDistDeltas";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Delta releases";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dlgDistDeltas_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Load data into the dialog.
		/// </summary>
		/// <param name="obj">Delta release object</param>
		/// <param name="db">Database</param>
		public void LoadData(clsDeltaRelease obj,clsDBDist db)
		{
			objDist = obj;
			objDB = db;
			txtFolder.Text = objDist.sWorkFolder;
			lblName.Text = objDist.sName;
			// Must follow the assignments above, since loadFiles reads objDist.sWorkFolder.
			loadFiles();
			// Send needs both a distribution method and a selected row; the code selects nothing
			// while reloading the list.
			btDist.Enabled = (objDist.distMethod != enmDistMethod.NONE)&&(listBox1.SelectedIndex >= 0);
		}

		/// <summary>
		/// Load file names from the working folder.
		/// </summary>
		private void loadFiles()
		{
			// Cleared first, so an empty or missing folder leaves an empty list rather than stale
			// entries.
			listBox1.Items.Clear();
			// The length test runs before Directory.Exists, so an empty folder string never
			// reaches the file system.
			if ((objDist.sWorkFolder.Length > 0) && (Directory.Exists(objDist.sWorkFolder)))
			{
				// The pattern comes from the release name, so only this release's delta files are
				// listed.
				string sPattern = clsDistribution.GetDeltaFilePattern(objDist.sName);
				string[] sFiles = Directory.GetFiles(objDist.sWorkFolder,sPattern);
				if (sFiles != null)
				{
					for (int i=0;(i < sFiles.Length);i++)
					{
						// Each item is a clsDistFile, so the sorted list shows the items, and
						// orders them, by their ToString text.
						listBox1.Items.Add(new clsDistFile(sFiles[i]));
					}
				}
			}
		}

		/// <summary>
		/// Set the working folder.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void btFolder_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = EPControl.clsAppGlobals.objUIText.GetText(objMsg,0);
			dlg.SelectedPath = txtFolder.Text;
			// On OK the new folder is stored in the object, saved under the release's nID, shown,
			// and the list reloaded; on cancel nothing changes.
			if (EPControl.clsAppGlobals.ShowModule(dlg,this) == DialogResult.OK)
			{
				objDist.sWorkFolder = dlg.SelectedPath;
				objDB.SetWorkFolder(objDist.nID,objDist.sWorkFolder);
				txtFolder.Text = dlg.SelectedPath;
				loadFiles();
			}
		}

		/// <summary>
		/// Right mouse menu.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void dlgDistDeltas_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The text-editing menu appears only outside RunMode, on a right click, and when the
			// UI text store is not read-only.
			if ((!EPControl.clsAppGlobals.RunMode)&&(e.Button == System.Windows.Forms.MouseButtons.Right)&&(!EPControl.clsAppGlobals.objUIText.ReadOnly))
			{
				EPControl.IUIText[] ctxt = new EPControl.IUIText[1];
				ctxt[0] = this;
				ContextMenu mnu = EPControl.clsAppGlobals.objUIText.CreateUIMenu(ctxt,this);
				mnu.Show(this,new Point(e.X,e.Y));
			}
		}

		/// <summary>
		/// Enumerate all controls using IUIText.
		/// </summary>
		/// <returns></returns>
		public EPControl.IUIText[] GetAllUI()
		{
			// Exposes both the form's own strings and the message strings to the text system.
			EPControl.IUIText[] ctxt = new EPControl.IUIText[2];
			ctxt[0] = this;
			ctxt[1] = objMsg;
			return ctxt;
		}

		/// <summary>
		/// Update the interface text for all controls.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		public void SetUIText(object sender, System.EventArgs e)
		{
			// Skips the update once the form has been disposed, since this handler can be invoked
			// from outside the form.
			if (!this.IsDisposed)
			{
				this.Text = EPControl.clsAppGlobals.objUIText.GetText(this,0);
				// Button captions come from the shared button text set, at indexes 3 and 4.
				btCancel.Text = EPControl.clsAppGlobals.objUIText.GetText(EPControl.ep.objButtons,3);
				btBack.Text = EPControl.clsAppGlobals.objUIText.GetText(EPControl.ep.objButtons,4);
				EPControl.clsAppGlobals.objUIText.SetUIText(this);
			}
		}

		/// <summary>
		/// Name of this object's Subset
		/// </summary>
		public string SubsetName { get { return txtUI[0]; } }

		/// <summary>
		/// Name of this object's Category
		/// </summary>
		public string CategoryName { get { return "System"; } }
		
		/// <summary>
		/// Number of UI strings defined for this object
		/// </summary>
		public ushort Count { get { return (ushort)txtUI.Length; } }
		
		/// <summary>
		/// CategoryID
		/// </summary>
		public ushort CategoryID { get { return 0; } }
		
		/// <summary>
		/// SubsetID
		/// </summary>
		public ushort SubsetID { get { return nSubsetID; } }
		
		/// <summary>
		/// Default text for a given index
		/// </summary>
		public string DefaultText(ushort index) { return txtUI[index]; }
		
		/// <summary>
		/// Get the TextID for a given index
		/// </summary>
		public ushort TextID(ushort index) { return (ushort)(CategoryID+index+SubsetID); }

		/// <summary>
		/// Change to a new selection.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int nSel = listBox1.SelectedIndex;
			if (nSel >= 0)
			{
				clsDistFile dist = listBox1.Items[nSel] as clsDistFile;
				sFile = dist.Filename;
				// Same rule as LoadData: a selection alone does not enable Send without a
				// distribution method.
				btDist.Enabled = (objDist.distMethod != enmDistMethod.NONE);
			}
			else
			{
				// Clearing sFile keeps "empty means nothing selected" true.
				sFile = "";
				btDist.Enabled = false;
			}
		}

		/// <summary>
		/// Send out a delta release.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void btDist_Click(object sender, System.EventArgs e)
		{
			// The two checks give different warnings: message 1 for an empty list and message 2
			// for no selection.
			if (listBox1.Items.Count > 0)
			{
				int nSel = listBox1.SelectedIndex;
				if (nSel >= 0)
				{
					clsDistFile dist = listBox1.Items[nSel] as clsDistFile;
					sFile = dist.Filename;
					// ShowDialog returns OK to the caller, with sFile holding the chosen path.
					DialogResult = DialogResult.OK;
					Close();
				}
				else EPControl.clsAppGlobals.MsgBox(this,EPControl.clsAppGlobals.objUIText.GetText(objMsg,2),this.Text,MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			else EPControl.clsAppGlobals.MsgBox(this,EPControl.clsAppGlobals.objUIText.GetText(objMsg,1),this.Text,MessageBoxButtons.OK,MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Progress callback function.
		/// </summary>
		/// <param name="sInfo">Current information.</param>
		/// <param name="Cancel">True if operation should be stopped</param>
		private void onProgress(string sInfo,out bool Cancel)
		{
			// The build calls this with its current step and reads Cancel back; Refresh repaints
			// the label because the build holds the UI thread.
			Cancel = bCancel;
			lblInfo.Text = sInfo;
			lblInfo.Refresh();
		}

		/// <summary>
		/// Make a delta distribution.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void btMake_Click(object sender, System.EventArgs e)
		{
			// All buttons are disabled so no second build, folder change or close can start while
			// the build runs.
			btMake.Enabled = false;
			btFolder.Enabled = false;
			btDist.Enabled = false;
			btBack.Enabled = false;
			btCancel.Enabled = false;
			bWorking = true;
			// Same folder check as loadFiles; otherwise message 3 is shown and only Make is
			// re-enabled.
			if ((objDist.sWorkFolder.Length > 0) && (Directory.Exists(objDist.sWorkFolder)))
			{
				// The info label sits at the same position as the list caption, so the list is
				// hidden while progress shows.
				label3.Visible = false;
				listBox1.Visible = false;
				lblInfo.Visible = true;
				lblInfo.Text = "Working...";
				lblInfo.Refresh();
				// Lets pending paint messages through before the long synchronous build starts.
				Application.DoEvents();
				frmMain.objMainForm.Save();

				// This local sFile hides the field; the field is updated only by the handler call
				// below.
				string sFile,sError;
				if (objDist.MakeDistribution(this,objDB,out sFile,out sError,new fnOnProgress(onProgress)))
				{
					// A successful build with an empty file name means there were no changes,
					// which shows message 4.
					if (sFile.Length > 0)
					{
						clsDistFile dist = new clsDistFile(sFile);
						// Add returns the row in the sorted list, which is then selected; the
						// handler is called directly so the sFile field and the Send button follow
						// the new row.
						int nRow = listBox1.Items.Add(dist);
						listBox1.SelectedIndex = nRow;
						listBox1_SelectedIndexChanged(this,null);
						string sMsg = EPControl.clsAppGlobals.objUIText.GetText(objMsg,5);
						sMsg += "\r\n";
						// The message ends with the new file's ToString text.
						sMsg += dist.ToString();
						EPControl.clsAppGlobals.MsgBox(this,sMsg,this.Text,MessageBoxButtons.OK,MessageBoxIcon.Information);
					}
					else EPControl.clsAppGlobals.MsgBox(this,EPControl.clsAppGlobals.objUIText.GetText(objMsg,4),this.Text,MessageBoxButtons.OK,MessageBoxIcon.Information);
				}
				else if (sError.Length > 0)
				{
					lblInfo.Text = sError;
					EPControl.clsAppGlobals.MsgBox(this,sError,this.Text,MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
				// The list view is restored after both success and failure.
				label3.Visible = true;
				listBox1.Visible = true;
				lblInfo.Visible = false;
			}
			else 
			{
				EPControl.clsAppGlobals.MsgBox(this,EPControl.clsAppGlobals.objUIText.GetText(objMsg,3),this.Text,MessageBoxButtons.OK,MessageBoxIcon.Warning);
				btMake.Enabled = true;
			}
			// Make itself stays disabled after any build attempt; only the no-folder path
			// re-enables it.
			btFolder.Enabled = true;
			btDist.Enabled = (objDist.distMethod != enmDistMethod.NONE)&&(listBox1.SelectedIndex >= 0);
			btBack.Enabled = true;
			btCancel.Enabled = true;
			bWorking = false;
		}

		/// <summary>
		/// Close the window.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			if (bWorking)
			{
				// While a build is flagged as running, Finish requests a stop instead of closing,
				// and disables itself.
				bCancel = true;
				btCancel.Enabled = false;
			}
			else
			{
				// ShowDialog returns Cancel, so the caller ignores sFile.
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}	// end of private void btCancel_Click(object sender, System.EventArgs e)
	}

	/// <summary>
	/// Distribution file
	/// </summary>
	public class clsDistFile
	{
		protected string sFile;
		protected string sDate="";
		protected string sApp="";
		protected string sDelta="";

		public clsDistFile(string f)
		{
			// The full path is kept for sending, and only the name without its extension is split.
			sFile = f;
			string name = Path.GetFileNameWithoutExtension(f);
			sApp = clsDeltaReceiver.PopUnderscore(ref name);
			sDelta = clsDeltaReceiver.PopUnderscore(ref name);
			// Whatever is left in name after the two PopUnderscore calls becomes the text that is
			// shown.
			sDate = name;
		}

		public string Filename { get { return sFile; } }
		public string App { get { return sApp; } }
		public string Delta { get { return sDelta; } }

		/// <summary>
		/// The list shows and sorts entries by this text.
		/// </summary>
		public override string ToString() { return sDate; }
	}

	/// <summary>
	/// Done making a distributuion.
	/// </summary>
	public class dlgDistDone : System.Windows.Forms.Form
	{
	// Data
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btOK;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public dlgDistDone()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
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
			this.lblInfo = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblInfo.Location = new System.Drawing.Point(24, 24);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(240, 128);
			this.lblInfo.TabIndex = 0;
			this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(96, 168);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// dlgDistDone
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 207);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.lblInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgDistDone";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Distribution Done";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Load data into the dialog.
		/// </summary>
		/// <param name="s">Text to display.</param>
		public void LoadData(string s)
		{
			// Shown centered in the bordered label.
			lblInfo.Text = s;
		}	// end of public void LoadData(string s)

		/// <summary>
		/// Close the window.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event arguments</param>
		private void btOK_Click(object sender, System.EventArgs e)
		{
			// DialogResult is not set first, so ShowDialog returns Cancel.
			Close();
		}	// end of private void btOK_Click(object sender, System.EventArgs e)
	}
}
