/*
 * Runs a dialog that collects a project's distribution files into a chosen folder. LoadData binds
 * a clsDistribution whose flags fill the check boxes and, for packages, swap in a simpler layout.
 * btOK_Click then checks the folder, opens a distribution database in it, optionally prepares a
 * temporary cab folder plus an Applications subfolder, and copies autorun, application, setup and
 * extra files through a dlgCopyDistFiles that records per-file errors. The shared bCancel and
 * bWorking flags let Cancel stop a running copy, which onProgress and the XCopy loops poll,
 * instead of closing the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using WindowsUtility;
using EPControl;
namespace EP
{
	internal class dlgDistFull : System.Windows.Forms.Form , IUIText
	{
		/// <summary>
		/// Base added to each index in TextID, so this form's texts get IDs starting at 3060.
		/// </summary>
		private const ushort nSubsetID = 3060;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btBack;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblFolder;
		private System.Windows.Forms.CheckBox chkExtra;
		private System.Windows.Forms.CheckBox chkLimnor;
		private System.Windows.Forms.CheckBox chkApp;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.CheckBox chkCD;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label lblPackage;
		/// <summary>
		/// Filled by SetupMultiUI in the constructor; SubsetName, Count and DefaultText index into
		/// it, so they rely on the constructor having run.
		/// </summary>
		private string[] txtUI = null;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Message set whose indices 0 to 10 are given defaults in the constructor and chosen by
		/// number in btOK_Click.
		/// </summary>
		clsUIMessages objMsg = new clsUIMessages((ushort)11, (ushort)0, "System", (ushort)3075, "Create distribution");
		clsDistribution objDist = null;
		string[] sysFiles = null;
		public bool bPageSaved = false;
		string sPrjFile = "";
		/// <summary>
		/// Set only by Cancel while bWorking is true; onProgress hands it to the copy routine and
		/// the XCopy loops check it between files and folders.
		/// </summary>
		bool bCancel = false;
		/// <summary>
		/// True while btOK_Click is copying; decides whether Cancel requests a stop or closes the
		/// dialog.
		/// </summary>
		bool bWorking = false;
		public dlgDistFull()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Indices 2 to 4 are reached from btOK_Click as n + 1 for database open results 1 to
			// 3, so their order must match those codes.
			objMsg.SetDefault((ushort)0, "A full distribution has been generated.");
			objMsg.SetDefault((ushort)1, "Failed making a full distribution.");
			objMsg.SetDefault((ushort)2, "Distribution database not found.");
			objMsg.SetDefault((ushort)3, "Error copying distribution database.");
			objMsg.SetDefault((ushort)4, "Error openning distribution database.");
			objMsg.SetDefault((ushort)5, "A valid distribution folder has not been selected.");
			objMsg.SetDefault((ushort)6, "Files in the distribution folder will be overwritten, do you want to continue?");
			objMsg.SetDefault((ushort)7, "The operation was canceled.");
            objMsg.SetDefault((ushort)8, "Error creating folder.");
            objMsg.SetDefault((ushort)9, "Making cab file...");
            objMsg.SetDefault((ushort)10, "Could not create cab file");
            clsAppGlobals.objUIText.SetupMultiUI(this, ref txtUI);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(dlgDistFull));
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btBack = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.lblFolder = new System.Windows.Forms.Label();
			this.chkExtra = new System.Windows.Forms.CheckBox();
			this.chkLimnor = new System.Windows.Forms.CheckBox();
			this.chkApp = new System.Windows.Forms.CheckBox();
			this.lblInfo = new System.Windows.Forms.Label();
			this.chkCD = new System.Windows.Forms.CheckBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.lblPackage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(144, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(145, 22);
			this.label1.TabIndex = 5;
			this.label1.Tag = "1";
			this.label1.Text = "Make distribution  ";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(48, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(33, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// btBack
			// 
			this.btBack.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.btBack.Location = new System.Drawing.Point(112, 280);
			this.btBack.Name = "btBack";
			this.btBack.TabIndex = 15;
			this.btBack.Text = "Back";
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(288, 280);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 14;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btOK
			// 
			this.btOK.Location = new System.Drawing.Point(200, 280);
			this.btOK.Name = "btOK";
			this.btOK.TabIndex = 13;
			this.btOK.Tag = "6";
			this.btOK.Text = "Start";
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(24, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(158, 16);
			this.label2.TabIndex = 16;
			this.label2.Tag = "2";
			this.label2.Text = "Folder to hold distribution files:";
			// 
			// lblFolder
			// 
			this.lblFolder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblFolder.Location = new System.Drawing.Point(40, 96);
			this.lblFolder.Name = "lblFolder";
			this.lblFolder.Size = new System.Drawing.Size(328, 23);
			this.lblFolder.TabIndex = 17;
			// 
			// chkExtra
			// 
			this.chkExtra.Enabled = false;
			this.chkExtra.Location = new System.Drawing.Point(48, 152);
			this.chkExtra.Name = "chkExtra";
			this.chkExtra.Size = new System.Drawing.Size(296, 24);
			this.chkExtra.TabIndex = 20;
			this.chkExtra.Tag = "4";
			this.chkExtra.Text = "Additional performers";
			// 
			// chkLimnor
			// 
			this.chkLimnor.Enabled = false;
			this.chkLimnor.Location = new System.Drawing.Point(49, 176);
			this.chkLimnor.Name = "chkLimnor";
			this.chkLimnor.Size = new System.Drawing.Size(192, 24);
			this.chkLimnor.TabIndex = 19;
			this.chkLimnor.Tag = "5";
			this.chkLimnor.Text = "Limnor setup files";
			// 
			// chkApp
			// 
			this.chkApp.Checked = true;
			this.chkApp.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkApp.Enabled = false;
			this.chkApp.Location = new System.Drawing.Point(48, 128);
			this.chkApp.Name = "chkApp";
			this.chkApp.Size = new System.Drawing.Size(208, 24);
			this.chkApp.TabIndex = 18;
			this.chkApp.Tag = "3";
			this.chkApp.Text = "Application files";
			// 
			// lblInfo
			// 
			this.lblInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblInfo.Location = new System.Drawing.Point(40, 208);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(328, 64);
			this.lblInfo.TabIndex = 21;
			// 
			// chkCD
			// 
			this.chkCD.Enabled = false;
			this.chkCD.Location = new System.Drawing.Point(216, 64);
			this.chkCD.Name = "chkCD";
			this.chkCD.Size = new System.Drawing.Size(152, 24);
			this.chkCD.TabIndex = 22;
			this.chkCD.Tag = "7";
			this.chkCD.Text = "Run from CD";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(40, 16);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(56, 48);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox2.TabIndex = 23;
			this.pictureBox2.TabStop = false;
			this.pictureBox2.Visible = false;
			// 
			// lblPackage
			// 
			this.lblPackage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblPackage.Location = new System.Drawing.Point(40, 128);
			this.lblPackage.Name = "lblPackage";
			this.lblPackage.Size = new System.Drawing.Size(328, 72);
			this.lblPackage.TabIndex = 24;
			this.lblPackage.Tag = "8";
			this.lblPackage.Text = "Click Start button to collect all files for distributing this application.";
			this.lblPackage.Visible = false;
			// 
			// dlgDistFull
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(394, 312);
			this.ControlBox = false;
			this.Controls.Add(this.lblPackage);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.chkCD);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.chkExtra);
			this.Controls.Add(this.chkLimnor);
			this.Controls.Add(this.chkApp);
			this.Controls.Add(this.lblFolder);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btBack);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgDistFull";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Create full distribution";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dlgDistFull_MouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.dlgDistFull_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Must be called before Start is clicked, because btOK_Click reads objDist without a null
		/// check.
		/// </summary>
		public void LoadData(clsDistribution v)
		{
			objDist = v;
			lblFolder.Text = objDist.DistributeFolder;
			chkApp.Checked = objDist.NeedAppFiles;
			chkExtra.Checked = objDist.NeedExtraFiles;
			chkLimnor.Checked = objDist.NeedLimnorFiles;
			chkCD.Checked = objDist.RunFromCD;
			// Package mode hides the option boxes and picture, shows the alternate picture and
			// instruction label, and later skips autorun files and the summary dialogs.
			if (objDist.bForPackage)
			{
				this.chkCD.Visible = false;
				this.chkApp.Visible = false;
				this.chkExtra.Visible = false;
				this.chkLimnor.Visible = false;
				this.pictureBox2.Visible = true;
				this.pictureBox1.Visible = false;
				this.lblPackage.Visible = true;
			}
		}
		#region IUI Members

		/// <summary>
		/// The text-editing menu appears only on right-click, outside run mode, and when the UI
		/// text store is not read-only.
		/// </summary>
		private void dlgDistFull_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!clsAppGlobals.RunMode)
			{
				if (e.Button == MouseButtons.Right)
				{
					if (!clsAppGlobals.objUIText.ReadOnly)
					{
						IUIText[] subset = new IUIText[1];
						subset[0] = this;
						ContextMenu menu = EPControl.clsAppGlobals.objUIText.CreateUIMenu(subset, this);
						menu.Show(this, new Point(e.X, e.Y));
					}
				}
			}
		}

		/// <summary>
		/// Returns the form and its message set together so both can be edited as one group.
		/// </summary>
		public IUIText[] GetAllUI()
		{
			IUIText[] subset = new IUIText[2];
			subset[0] = this;
			subset[1] = objMsg;
			return subset;
		}

		public void SetUIText(object sender, EventArgs e)
		{
			if (!base.IsDisposed)
			{
				// The title comes from this subset's index 0, while the Cancel and Back captions
				// come from shared form and button subsets.
				this.Text = EPControl.clsAppGlobals.objUIText.GetText(this, 0);
				this.btCancel.Text = EPControl.clsAppGlobals.objUIText.GetText(EPControl.ep.objUIForms, 3);
				this.btBack.Text = EPControl.clsAppGlobals.objUIText.GetText(EPControl.ep.objButtons, 4);
				EPControl.clsAppGlobals.objUIText.SetUIText(this);
			}
		}
		#endregion
		#region IUIText Members
		public string SubsetName
		{
			get
			{
				return txtUI[0];
			}
		}

		public string CategoryName
		{
			get { return "System"; }
		}

		public ushort Count
		{
			get { return (ushort)(txtUI.Length); }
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
			return txtUI[index];
		}

		public ushort TextID(ushort index)
		{
			// CategoryID is 0, so index 2 gives 0 + 2 + 3060 = 3062.
			return (ushort)(((IUIText)this).CategoryID + index + ((IUIText)this).SubsetID);
		}

		#endregion
		/// <summary>
		/// Callback passed to CopyAppFiles. It reports the current cancel request back and repaints
		/// the label at once, since the copy blocks normal painting.
		/// </summary>
		void onProgress(string sInfo, out bool Cancel)
		{
			Cancel = bCancel;
			lblInfo.Text = sInfo;
			lblInfo.Refresh();
		}
		private void btOK_Click(object sender, System.EventArgs e)
		{
			// Both checks run before any control is disabled, so returning here leaves the dialog
			// ready for another try.
			if (!objDist.CheckDistributionFolder())
			{
				clsAppGlobals.MsgBox(clsAppGlobals.objUIText.GetText(objMsg, 5), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (objDist.FolderNotEmpty())
			{
				if (DialogResult.No == clsAppGlobals.MsgBox(clsAppGlobals.objUIText.GetText(objMsg, 6), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
				{
					return;
				}
			}
			try
			{
				bool bRet = false;
				btBack.Enabled = false;
				btOK.Enabled = false;
				bCancel = false;
				bWorking = true;
				lblInfo.Text = "Making distribution, please wait...";
				lblInfo.Refresh();
				string sFolder = objDist.DistributeFolder;
				// Removes one trailing backslash so sFolder1 ends in exactly one separator; for
				// example, "D:\Dist\" becomes "D:\Dist" and sFolder1 becomes "D:\Dist\".
				if (sFolder[sFolder.Length - 1] == '\\')
				{
					sFolder = sFolder.Substring(0, sFolder.Length - 1);
				}
				string sFolder1 = sFolder + Path.DirectorySeparatorChar;
				string sFolder2 = sFolder;
				clsDBDist db = new clsDBDist();
				string error;
				string serr = "";
				string sTmpCabFolder = "";
				bool bMakeCab = false;
				// A result of 0 means success. Results 1 to 3 pick messages 2 to 4; any other
				// value uses the returned error text. In both failure cases the error text is
				// appended.
				int n = db.Open("FullDistribution", sFolder, out error);
				if (n != 0)
				{
					if (n <= 3)
					{
						serr = EPControl.clsAppGlobals.objUIText.GetText(objMsg, (ushort)(n + 1));
					}
					else
					{
						serr = error;
					}
					serr += "\r\n";
					serr += error;
				}
				else
				{
					// A cab is built only when the application files are wanted and not run from
					// CD. In that case the files are staged in a temporary folder and the cab goes
					// into an Applications subfolder.
					bMakeCab = !objDist.RunFromCD && objDist.NeedAppFiles;
					if (bMakeCab)
					{
						sTmpCabFolder = clsDistribution.getTmpCabFolder(out error);
						if (sTmpCabFolder.Length == 0)
						{
							serr = EPControl.clsAppGlobals.objUIText.GetText(objMsg, 8);
							serr += "\r\n";
							serr += error;
							// 103 and 100 only mark failure, so the shared n != 0 check below
							// shows serr.
							n = 103;
						}
						else
						{
							sFolder2 = Path.Combine(sFolder2, "Applications");
							if (!clsDistribution.CheckMakeDir(sFolder2, out error))
							{
								n = 100;
							}
							if (n != 0)
							{
								serr = EPControl.clsAppGlobals.objUIText.GetText(objMsg, 8);
								serr += "\r\n";
								serr += error;
							}
						}
					}
				}
				if (n != 0)
				{
					clsAppGlobals.MsgBox(this, serr, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					string sRoot;
					// Removes any file records left in the database from an earlier run before new
					// copies are recorded.
					db.ClearFiles();
					clsPrjDB prjdb = new clsPrjDB();
					dlgCopyDistFiles dlgCopy = new dlgCopyDistFiles();
					// The copy dialog's base folders are the temporary cab folder when building a
					// cab, otherwise the distribution folder.
					if (bMakeCab)
					{
						dlgCopy.sFolder0 = sTmpCabFolder;
						dlgCopy.sFolder1 = sTmpCabFolder + Path.DirectorySeparatorChar;
					}
					else
					{
						dlgCopy.sFolder0 = sFolder2;
						dlgCopy.sFolder1 = sFolder2 + Path.DirectorySeparatorChar;
					}
					dlgCopy.SetDeltaDB(db, false);
					try
					{
						// Starts true so the setup and extra steps still run when application
						// files are not requested.
						bRet = true;
						if (!objDist.bForPackage)
						{
							//copy autorun files
							dlgCopy.CopyFile("Autorun.exe", AppDomain.CurrentDomain.BaseDirectory, sFolder1);
							dlgCopy.CopyFile("Autorun.inf", AppDomain.CurrentDomain.BaseDirectory, sFolder1);
						}
						if (objDist.NeedAppFiles)
						{
							string sCabFile = "";
							if (bMakeCab)
							{
								// Named after the project file; for example, a project "Demo.lpr"
								// gives "Demo.cab" inside the Applications folder.
								sCabFile = Path.Combine(sFolder2, Path.GetFileNameWithoutExtension(frmMain.sPrjFile) + ".cab");
							}
							bRet = objDist.CopyAppFiles(dlgCopy, this, prjdb, ref sCabFile, bMakeCab, out error, out n, new fnOnProgress(onProgress));
							if (!bRet)
							{
								// Code 1 selects the cab-failure message and code 2 the returned
								// error text; other codes leave serr unchanged.
								if ((n == 1) || (n == 2))
								{
									if (n == 1)
									{
										serr = clsAppGlobals.objUIText.GetText(objMsg, 10);
									}
									else if (n == 2)
									{
										serr = error;
									}
								}
							}
						}
						if (bRet)
						{
							if (objDist.NeedLimnorFiles || objDist.NeedExtraFiles)
							{
								if (objDist.NeedLimnorFiles)
								{
									// Setup files go to a "Setup" folder; an "OS" folder found
									// beside the Limnor source folder is then copied to "OS" in
									// the distribution.
									sRoot = sFolder1 + "Setup";
									XCopy(objDist.LimnorSource, sRoot, dlgCopy, serr, error);
									string osFolder = objDist.LimnorSource;
									// Without removing the trailing separator, GetDirectoryName
									// would return the source folder itself rather than its
									// parent.
									if (osFolder[osFolder.Length - 1] == '\\')
									{
										osFolder = osFolder.Substring(0, osFolder.Length - 1);
									}
									osFolder = Path.GetDirectoryName(osFolder);
									osFolder = WinUtil.MakePath(osFolder) + "OS";
									if (Directory.Exists(osFolder))
									{
										sRoot = sFolder1 + "OS";
										XCopy(osFolder, sRoot, dlgCopy, serr, error);
									}
								}
								// Extra files are every file in the executable's folder except
								// .pdb files and the names returned by SysFiles, copied into "OS".
								if (objDist.NeedExtraFiles && !bCancel)
								{
									string sOS = sFolder1 + "OS";
									if (WinUtil.CheckMakeFolder(sOS, "", "", false, out error))
									{
										// Must be set before isExtraFile runs, because that method
										// reads sysFiles.
										this.sysFiles = objDist.SysFiles();
										string[] files = Directory.GetFiles(Path.GetDirectoryName(Application.ExecutablePath));
										for (int nIdx = 0; nIdx < files.Length; nIdx++)
										{
											if (isExtraFile(files[nIdx]))
											{
												dlgCopy.CopyFile(files[nIdx], sOS);
											}
										}
									}
									else
									{
										serr = EPControl.clsAppGlobals.objUIText.GetText(objMsg, 8);
										serr += "\r\n";
										serr += error;
										clsAppGlobals.MsgBox(this, serr, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						clsAppGlobals.NotifyException(this, ex);
						bRet = false;
					}
					// The database is closed on every path after the copy steps, including after
					// an exception.
					db.Close();
					// Any error recorded by the copy dialog, or a cancel request, fails the run
					// even when every step returned true.
					if (dlgCopy.GetErrorCount() > 0 || bCancel)
					{
						bRet = false;
					}
					if (bRet)
					{
						this.DialogResult = DialogResult.OK;
						if (!objDist.bForPackage)
						{
							dlgDistDone dlg = new dlgDistDone();
							dlg.LoadData(clsAppGlobals.objUIText.GetText(objMsg, 0));
							clsAppGlobals.ShowModule(dlg, this);
							dlgFolderSize dlgSize = new dlgFolderSize();
							dlgSize.LoadData(sFolder);
							clsAppGlobals.ShowModule(dlgSize, this);
						}
						this.Close();
					}
					else
					{
						if (this.bCancel)
						{
							clsAppGlobals.MsgBox(clsAppGlobals.objUIText.GetText(objMsg, 7), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						else
						{
							clsAppGlobals.MsgBox(clsAppGlobals.objUIText.GetText(objMsg, 1), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						// Shows the list of files that failed to copy so the user can see which
						// ones.
						if (dlgCopy.GetErrorCount() > 0)
						{
							clsAppGlobals.ShowModule(dlgCopy, this);
						}
					}
				}
				// Controls are re-enabled only on failure; on success the form has already been
				// closed.
				if (!bRet)
				{
					btBack.Enabled = true;
					btOK.Enabled = true;
					btCancel.Enabled = true;
					bWorking = false;
				}
			}
			catch (Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);
			}
		}
		/// <summary>
		/// The name is lowercased before it is compared, so sysFiles entries only match if they are
		/// lowercase. The extension test is case-sensitive, so ".PDB" is not excluded.
		/// </summary>
		bool isExtraFile(string sFile)
		{
			if (Path.GetExtension(sFile) == ".pdb")
			{
				return false;
			}
			string sF = Path.GetFileName(sFile);
			sF = sF.ToLower();
			for (int n = 0; n < sysFiles.Length; n++)
			{
				if (sF == sysFiles[n])
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Creates the destination folder, then copies into it. Any failure is shown to the user
		/// here rather than returned to the caller.
		/// </summary>
		void XCopy(string sSrcFolder, string sDestFolder, dlgCopyDistFiles dlgCopy, string sMsg, string sErr)
		{
			if (WinUtil.CheckMakeFolder(sDestFolder, "", "", false, out sErr))
			{
				if (!XCopy(sSrcFolder, sDestFolder, dlgCopy, out sErr))
				{
					clsAppGlobals.MsgBox(this, sErr, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			else
			{
				sMsg = EPControl.clsAppGlobals.objUIText.GetText(objMsg, 8);
				sMsg += "\r\n";
				sMsg += sErr;
				clsAppGlobals.MsgBox(this, sMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Copies files first, overwriting existing ones, and records per-file failures in dlgCopy
		/// without stopping. It then recurses into each subfolder and stops at the first one that
		/// fails. DoEvents lets a Cancel click be handled during the copy.
		/// </summary>
		bool XCopy(string sSrcFolder, string sDestFolder, dlgCopyDistFiles dlgCopy, out string sErr)
		{
			bool bRet = true;
			string sDest = WinUtil.MakePath(sDestFolder);
			sErr = "";
			try
			{
				// Paths of three characters or fewer, such as "D:\", are drive roots, so no folder
				// is created for them.
				if (sDestFolder.Length > 3)
				{
					bRet = WinUtil.CheckMakeFolder(sDestFolder, "", "", false, out sErr);
				}
				if (bRet)
				{
					string[] files = Directory.GetFiles(sSrcFolder);
					if (files != null)
					{
						if (files.Length > 0)
						{
							string sDestFile;
							for (int nidx = 0; nidx < files.Length; nidx++)
							{
								lblInfo.Text = files[nidx];
								lblInfo.Refresh();
								System.Windows.Forms.Application.DoEvents();
								if (bCancel)
								{
									break;
								}
								sDestFile = sDest + Path.GetFileName(files[nidx]);
								try
								{
									File.Copy(files[nidx], sDestFile, true);
								}
								catch (Exception err)
								{
									dlgCopy.AddMessage(files[nidx], err.Message);
								}
							}
						}
					}
					// Resets the result so that file-level errors, which are only recorded, do not
					// fail the folder.
					bRet = true;
					files = Directory.GetDirectories(sSrcFolder);
					if (files != null)
					{
						if (files.Length > 0)
						{
							string sFolder;
							for (int nidx = 0; nidx < files.Length; nidx++)
							{
								System.Windows.Forms.Application.DoEvents();
								if (bCancel)
								{
									break;
								}
								sFolder = files[nidx];
								if (sFolder[0] == '.')
								{
									continue;
								}
								bRet = XCopy(files[nidx], sDest + Path.GetFileName(files[nidx]), dlgCopy, out sErr);
								if (!bRet)
								{
									break;
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions, such as a missing source folder, end the copy and report their
				// message to the caller.
				sErr = e.Message;
				bRet = false;
			}
			return bRet;
		}

		/// <summary>
		/// On close, restarts the main form if it exists without a project, or creates and restarts
		/// a new one. If that fails, the main form is closed, disposed and cleared.
		/// </summary>
		private void dlgDistFull_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				if (frmMain.objMainForm != null)
				{
					if (frmMain.objMainForm.objPrj == null)
					{
						frmMain.objMainForm.ReStart();
					}
				}
				else
				{
					frmMain.sPrjFile = this.sPrjFile;
					frmMain.objMainForm = new frmMain();
					frmMain.objMainForm.ReStart();
				}
			}
			catch (Exception err)
			{
				clsAppGlobals.NotifyException(this, err);
				if (frmMain.objMainForm != null)
				{
					if (!frmMain.objMainForm.IsDisposed)
					{
						frmMain.objMainForm.Close();
						if (!frmMain.objMainForm.IsDisposed)
						{
							frmMain.objMainForm.Dispose();
						}
						frmMain.objMainForm = null;
					}
				}
			}
		}

		/// <summary>
		/// While copying, Cancel only raises the stop flag and disables itself until the work ends;
		/// otherwise it closes the dialog with a Cancel result.
		/// </summary>
		private void btCancel_Click(object sender, System.EventArgs e)
		{
			if (bWorking)
			{
				bCancel = true;
				btCancel.Enabled = false;
			}
			else
			{
				DialogResult = DialogResult.Cancel;
				this.Close();
			}
		}
	}
}
