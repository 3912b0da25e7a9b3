/*
 * Copies files referenced by an application's properties and actions into a distribution folder,
 * and is also the dialog that lists each copy failure. Callers set sFolder1 and call SetDeltaDB
 * first. They then use CopyApp, CopyFiles or CopyFile. The property walkers go from the app and
 * its children down to each property descriptor, and finally to CopyFile(string, ref string, out
 * bool). That method consults the distribution database through CheckFile, picks a destination
 * name, copies, and writes the record back. In delta mode CheckFile marks files whose source has
 * not changed since the recorded time, so they are skipped. Every failure goes through AddMessage
 * into the list box, and GetErrorCount reports how many were logged.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using System.Collections.Specialized;

using EPControl;
using WindowsUtility;

namespace EP
{
	public class dlgCopyDistFiles : System.Windows.Forms.Form, EPControl.IUIText
	{
		#region UI local varialbes
		/// <summary>
		/// Base of this dialog's UI text IDs; TextID adds the index to it, so index 2 maps to 1712.
		/// </summary>
		const ushort nSubsetID = 1710;
		/// <summary>
		/// Default UI strings, filled by SetupMultiUI in the constructor; entry 0 serves as
		/// SubsetName and Count is the array length.
		/// </summary>
		string[] txtUI = null;
		#endregion
		#region Windows Gen
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtMsg;
		private System.Windows.Forms.Button btOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		public dlgCopyDistFiles()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Runs after InitializeComponent so the controls exist when the form is passed in; it
			// fills txtUI, which the IUIText members read.
			clsAppGlobals.objUIText.SetupMultiUI(this,ref txtUI);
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
            this.label1 = new System.Windows.Forms.Label();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtMsg = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(299, 16);
            this.label1.TabIndex = 0;
            this.label1.Tag = "1";
            this.label1.Text = "The following files failed in copying to the distribution folder";
            // 
            // listBox1
            // 
            this.listBox1.Location = new System.Drawing.Point(32, 72);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(296, 95);
            this.listBox1.TabIndex = 1;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(32, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(304, 23);
            this.label2.TabIndex = 2;
            this.label2.Tag = "2";
            this.label2.Text = "Click each file to see the error message";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(32, 176);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(272, 16);
            this.label3.TabIndex = 3;
            this.label3.Tag = "3";
            this.label3.Text = "Error message:";
            // 
            // txtMsg
            // 
            this.txtMsg.Location = new System.Drawing.Point(32, 200);
            this.txtMsg.Multiline = true;
            this.txtMsg.Name = "txtMsg";
            this.txtMsg.ReadOnly = true;
            this.txtMsg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMsg.Size = new System.Drawing.Size(296, 56);
            this.txtMsg.TabIndex = 4;
            this.txtMsg.Text = "";
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(136, 264);
            this.btOK.Name = "btOK";
            this.btOK.TabIndex = 5;
            this.btOK.Text = "OK";
            // 
            // dlgCopyDistFiles
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(368, 296);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.txtMsg);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.listBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "dlgCopyDistFiles";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "File copy results";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dlgCopyDistFiles_MouseDown);
            this.ResumeLayout(false);

		}
		#endregion

		public string					sFolder0 = "";
		/// <summary>
		/// Root of the distribution output; CopyFile(string) appends the file name to it by plain
		/// concatenation, so it needs a trailing directory separator.
		/// </summary>
		public string					sFolder1 = "";
		/// <summary>
		/// CheckFile and CopyFile(string, ref string, out bool) use this without a null check, so
		/// SetDeltaDB must be called before them.
		/// </summary>
		clsDBDist						dbDist = null;
		/// <summary>
		/// When true, CheckFile marks unchanged sources with nFileID -1 so they are skipped, and
		/// updateFileRec writes records back.
		/// </summary>
		public bool						bDelta = false;

		public void SetDeltaDB(clsDBDist db, bool isDelta)
		{
			dbDist = db;
			bDelta = isDelta;
		}

		/// <summary>
		/// Every failure is logged here; the list box shows the file name and the message appears
		/// on selection. A null or blank name gets a placeholder so the entry is still readable.
		/// </summary>
		public void	AddMessage(string file, string msg)
		{
			if (file == null || file.Trim().Length == 0) file = "---no file name---";
			listBox1.Items.Add(new clsCopyError(file, msg));
		}

		public int GetErrorCount()
		{
			return listBox1.Items.Count;
		}
		
		#region Helpers
		public bool CopyFile(string sFile, string sDestDir)
		{
			bool bRet = false;
			// Only the name part of sFile is kept, so any source subfolder is not reproduced under
			// sDestDir.
			string sDestPath = WinUtil.MakePath(sDestDir) + Path.GetFileName(sFile);
			try 
			{
				// Overwrites an existing target; any exception is logged against the source and
				// reported as false.
				File.Copy(sFile, sDestPath, true);
				bRet = true;
			}
			catch (Exception re)
			{
				AddMessage(sFile, re.Message);			
			}
			return bRet;
		}

		/// <summary>
		/// Like the two-argument overload, but the source is rebuilt from sSrcDir and the name of
		/// sFile, so any directory in sFile is ignored.
		/// </summary>
		public bool CopyFile(string sFile, string sSrcDir, string sDestDir)
		{
			bool bRet = false;
			string sDestPath = WinUtil.MakePath(sDestDir) + Path.GetFileName(sFile);
			string sSrcPath = WinUtil.MakePath(sSrcDir) + Path.GetFileName(sFile);
			try 
			{
				File.Copy(sSrcPath, sDestPath, true);
				bRet = true;
			}
			catch (Exception re)
			{
				AddMessage(sFile, re.Message);			
			}
			return bRet;
		}

		public bool CopyFile(string sFile)
		{
			clsFileCopy objFile;
			// In delta mode an unchanged source comes back with nFileID -1 and is skipped here
			// before any copy.
			CheckFile(sFile, out objFile);
			if (bDelta)
			{
				if (objFile.nFileID == -1) return false;
			}
			string sDestPath = sFolder1 + Path.GetFileName(sFile);
			
			try 
			{
				File.Copy(sFile, sDestPath, true);
				objFile.sDistFile = sDestPath;
				// Takes the destination's time after the copy; updateFileRec only persists it in
				// delta mode.
				objFile.dt = File.GetLastWriteTimeUtc(sDestPath);
				updateFileRec(objFile);
				return true;
			}
			catch (Exception re)
			{
				AddMessage(sFile, re.Message);	
				return false;
			}
		}

		public bool CopyApp(clsApp objApp)
		{
			IPerformer	objComp;
			// The app's own properties go first, then each child's; bRet is true if any of them
			// copied something, and a child with nothing to copy does not reset it.
			bool bRet = CopyFiles((IProperties)objApp);

			int nCompCount = objApp.ControlCount;
			for (int i=0; i<nCompCount; i++)
			{
				objComp = objApp.GetChild(i);
				if (CopyFiles((IProperties)objComp)) bRet = true;
			}
			return bRet;
		}

		/// <summary>
		/// Returns true only when at least one descriptor succeeded and also actually copied a
		/// file; finding a file already in place does not count.
		/// </summary>
		public bool CopyFiles(IProperties p)
		{
			if (p == null) return false;
			bool bRet = false;
			bool bCopied;
			EPControl.clsPropertyDesc pProp;
			int count = p.Count;
			for (int i=0; i< count; i++)
			{
				pProp = p.GetDescObject(i);
				if (CopyFiles(pProp, out bCopied)) 
				{
					if (bCopied) bRet = true;
				}
			}
			return bRet;
		}

		public bool CopyFiles(EPControl.clsPropertyDesc p, out bool bCopied)
		{
			bCopied = false;
			if (p == null) return false;

			bool bRet = false;
			// Dispatches on descriptor type: single file, file list, or a descriptor that supplies
			// its own file set; any other descriptor returns false.
			if (p is EPControl.clsPropFileDesc)
			{
				bRet = CopyFiles(p.objProperty, true, out bCopied);
			}
			else if (p is EPControl.clsPropFileListDesc)
			{
				// Each list item is copied on its own; bRet becomes true only if at least one item
				// really needed a copy.
				EPControl.clsFileList	pList = EPControl.clsPropFileList.ToFileList(p.objProperty.getCoreValue());
				int count = pList.Count;
				if (count > 0)
				{
					bool bCopyOne;
					for (int i = 0; i < count; i++)
					{
						if (CopyFiles(pList[i], true, out bCopyOne))
						{
							if (bCopyOne) bCopied = true;
						}
					}
				}
				if (bCopied) bRet = true;
			}
			else if (p is EPControl.IFileDistribute)
			{
				if (CopyFiles((EPControl.IFileDistribute)p))
				{
					// After a successful copy, client-settings descriptors are preserved; this
					// branch reports bCopied true whenever CopyFiles returned true.
					PropClientSettingsDesc obj = p as PropClientSettingsDesc;
					if (obj != null) 
						obj.Preserve(p.objProperty.owner, p.Index);
					bCopied = true;
					return true;
				}
			}
			return bRet;
		}

		public bool CopyFiles(EPControl.IFileDistribute files)
		{
			bool		bRet = false, bCopied;
			System.Collections.Specialized.ListDictionary file_list;
			file_list = files.GetFiles();
			if (file_list!=null)
			{
				// The confirmation dialog is shown only if LoadData accepts the list; the copying
				// below goes ahead either way.
				EPControl.dlgAskDistFiles dlgCopy = new EPControl.dlgAskDistFiles();
				if (dlgCopy.LoadData(file_list, files.FileOwner())) clsAppGlobals.ShowModule(dlgCopy, this);

				string	file, newfile = "";
				foreach (DictionaryEntry obj in file_list)
				{
					// Empty values are skipped; other values are resolved to a full path before
					// copying.
					file = obj.Value.ToString();
					if (file.Length > 0)
					{
						file = clsPropFile.GetFilePath(file);
						if (CopyFile(file, ref newfile, out bCopied))
						{
							// DictionaryEntry is a struct, so this changes a copy; the new
							// relative path reaches the owner only through SetFile, together with
							// sFolder1.
							DictionaryEntry entry = obj;
							entry.Value = newfile;
							files.SetFile(entry, sFolder1);
							// bRet turns true only when a file was actually copied, not when it
							// was already in place.
							if (bCopied) bRet = bCopied;
						}
					}
				}
			}
			return bRet;
		}

		/// <summary>
		/// With bKnownAsFile false, only clsPropFile values are copied and other property types
		/// return false untouched. For clsPropFile, bNeedCopy reflects only the last non-empty
		/// entry processed.
		/// </summary>
		public bool CopyFiles(EPControl.clsProperty p, bool bKnownAsFile, out bool bNeedCopy)
		{
			bNeedCopy = false;
			if (p == null) return false;

			bool bRet = false;
			string sFile, newfile = "";
			if (p is EPControl.clsPropFile)
			{
				EPControl.clsPropFile pf = (EPControl.clsPropFile)p;
				EPControl.MultiLangString ml = pf.GetFiles();
				ListDictionary list = ml.Strings;
				// list2 rebuilds the language-to-file map: a copied entry gets its new relative
				// path, a failed one keeps its old value, and an empty one is left out.
				ListDictionary list2 = new ListDictionary();
				foreach (DictionaryEntry obj in list)
				{
					sFile = obj.Value.ToString();
					if (sFile.Length > 0)
					{
						sFile = clsPropFile.GetFilePath(sFile);
						if (CopyFile(sFile, ref newfile, out bNeedCopy))
						{
							list2.Add(obj.Key, newfile);
							bRet = true;
						}
						else
						{
							list2.Add(obj.Key, obj.Value);
						}
					}
				}
				// The property is replaced only if at least one entry copied, so a total failure
				// leaves it as it was.
				if (bRet)
				{
					EPControl.MultiLangString	ml2 = new EPControl.MultiLangString(list2);
					pf.SetFiles(ml2); 
				}
			}
			else if (bKnownAsFile)
			{
				try 
				{
					// A value that cannot be read is treated as empty and skipped.
					sFile = p.getCoreValue().ToString();
				}
				catch {sFile = "";}
				if (sFile.Length > 0)
				{
					sFile = clsPropFile.GetFilePath(sFile);
					bool bCopyDone = CopyFile(sFile, ref newfile, out bNeedCopy);
					// The property is rewritten to the relative distribution path only when the
					// copy succeeded and a non-empty path came back.
					if (bCopyDone && newfile.Length > 0)
					{
						p.setProperty(newfile);
						bRet = true;
					}
				}
			}
			return bRet;
		}

		/// <summary>
		/// Returns true when the source exists and ends up in the distribution folder, either
		/// already there or freshly copied. sRetFile gets relFolder plus the chosen name, even if
		/// the copy later fails. A missing source returns false without logging; directory and copy
		/// failures are logged.
		/// </summary>
		public bool CopyFile(string s, ref string sRetFile, out bool bNeedCopy)
		{
			bool	bRet = false;
			clsFileCopy objFile = null;
			bNeedCopy = false;

			if (s != null && s.Length > 0)
			{
				s = clsPropFile.GetFilePath(s);
				if (File.Exists(s))
				{
					string sDestDir, sMsg, sFileName, relFolder;

					sFileName = Path.GetFileName(s);
					relFolder = UtilFiles.GetFolderName(s);
					sDestDir = sFolder1 + relFolder;

					CheckFile(s, out objFile);
					// nFileID -1 (unchanged in delta) keeps the recorded distribution name and
					// leaves bNeedCopy false; 0 means no record, which always needs a copy.
					if (objFile.nFileID < 0) sFileName = Path.GetFileName(objFile.sDistFile);
					bNeedCopy = (objFile.nFileID == 0);
					// For an existing record the copy is redone when no target is recorded, when
					// the recorded target is gone, or when the record is not flagged Copied.
					if (objFile.nFileID > 0)
					{
						if (objFile.sDistFile.Length == 0) bNeedCopy = true; 
						else
						{
							if (!File.Exists(objFile.sDistFile)) bNeedCopy = true; 
							else bNeedCopy = !objFile.Copied;
							// file exists, file name could be modified, so, use existing name
							sFileName = Path.GetFileName(objFile.sDistFile);
						}
					}
					string newPath = Path.Combine(sDestDir, sFileName);
					sRetFile = Path.Combine(relFolder, sFileName);

					if (bNeedCopy)
					{
						if (clsDistribution.CheckMakeDir(sDestDir, out sMsg))
						{
							// A file at the target that this record did not place is not
							// overwritten; numbered names are tried instead, e.g. logo.png, then
							// logo2.png, then logo3.png, until one is free. If the record is
							// Copied, the existing file is taken as current and nothing is copied.
							if (File.Exists(newPath))
							{
								if (!objFile.Copied) // the file is not copied by this builder
								{
									// A different file is found that has the same path...
									sFileName = Path.GetFileNameWithoutExtension(s);
									string sExt = Path.GetExtension(s);
									int i = 2;
									while (true)
									{
										newPath = Path.Combine(sDestDir, sFileName + i + sExt);
										if (!File.Exists(newPath)) break;
										i++;
									}
									sRetFile = Path.Combine(relFolder, Path.GetFileName(newPath));
								}
								else bNeedCopy = false;
							}
							if (bNeedCopy)
							{
								try 
								{
									File.Copy(s, newPath, true);
									// Stores the source time CheckFile took, so a later delta
									// build sees the file as current.
									dbDist.UpdateFileRec(objFile.nFileID, s, newPath, objFile.dt);
									bRet = true;
								}
								catch (Exception e)
								{
									AddMessage(s, e.Message);
								}
							}
							else
							{
								// The target already came from this record, so it counts as
								// success without copying.
								bRet = true;
							}
						}
						else 
						{
							AddMessage(s, sMsg);
						}
					}
					else 
					{
						bRet = true;
					}
				}
			}
			return bRet;
		}

		/// <summary>
		/// Copies the files an action passes as parameters. It also returns through page the form
		/// holding the action's performer whenever that performer is found, whether or not anything
		/// was copied.
		/// </summary>
		public bool CopyFiles(clsAction objAct, out EPControl.EPForm page)
		{
			page = null;
			if (objAct == null) return false;
			bool bRet = false;
			if (objAct.methodParams != null && objAct.methodParams.Length > 0)
			{
				EPControl.IPerformer objComp = frmMain.objMainForm.findPerformer(objAct.nPageID, objAct.nPerformerID,true,false);
				EPControl.clsMethod objMeth;
				if (objComp != null)
				{
					objMeth = objComp.getMethod(objAct.nMethodID);
					if (objMeth!=null)
					{
						bool bCopy;
                        int count;
                        // Ordinary methods: each parameter typed as a file, or holding a file
                        // value, is copied; a failure on one parameter is logged under the action
                        // name and the loop continues.
                        if (objMeth.MethodName != "Set property")
                        {
                            count = objMeth.ParamCount;
                            for (int i = 0; i < count; i++)
                            {
                                try
                                {
                                    bool bParamExist = false;
                                    if (objMeth.getParameterType(i) is EPControl.clsPropFileDesc) bParamExist = true;
                                    else if (objAct.methodParams[i] is EPControl.clsPropFile) bParamExist = true;
                                    if (bParamExist)
                                    {
                                        // bKnownAsFile is false here, so only clsPropFile values
                                        // are copied even when the declared type is a file.
                                        if (CopyFiles(objAct.methodParams[i], false, out bCopy))
                                            bRet = true;
                                    }
                                }
                                catch (Exception e)
                                {
                                    AddMessage(objAct.sName + " error", e.Message);
                                }
                            }
                        }
                        else
                        {
                            // For Set property, parameter 0 names the target property and
                            // parameter 1 holds the value. The value is copied only if the target
                            // is a file property, judged by the declared type of parameter 0 or by
                            // the descriptor of the referenced property on the performer.
                            bool bPropertyExist = false;
                            if (objMeth.getParameterType(0) is EPControl.clsPropFileDesc) bPropertyExist = true;
                            else
                            {
                                EPControl.clsPropPerformerProp ref_pp
                                    = objAct.methodParams[0] as EPControl.clsPropPerformerProp;
                                if (ref_pp != null)
                                {
                                    EPControl.clsPerformerProp pp = ((EPControl.clsProperty)ref_pp).getValue()
                                        as EPControl.clsPerformerProp;
                                    if (pp != null)
                                        if (objComp.GetDescObject(pp.PropertyID)
                                             is EPControl.clsPropFileDesc) bPropertyExist = true;
                                } 
                            }
                            if (bPropertyExist)
                            {
                                try
                                {
                                    if (CopyFiles(objAct.methodParams[1], true, out bCopy))
                                        bRet = true;
                                }
                                catch (Exception e)
                                {
                                    AddMessage(objAct.sName + " error", e.Message);
                                }
                            }
                        }
                        
                    }
					// A performer that is a control yields the EPForm containing it; anything else
					// leaves page null.
					if (objComp is EPControl.EPForm) page = objComp as EPControl.EPForm;
					else if (objComp is Control)
					{
						Control ctl = objComp as Control;
						page = ctl.FindForm() as EPControl.EPForm;
					}
				}
			}
			return bRet;
		}
		#endregion

		#region DB file copy
		/// <summary>
		/// Fills a record for sFile from the database, then in delta mode decides whether the
		/// source changed since the recorded time.
		/// </summary>
		private void CheckFile(string sFile, out clsFileCopy objFile)
		{
			objFile = new clsFileCopy();
			objFile.sFile = sFile;
			dbDist.GetUpdateFile(objFile);
			if (bDelta)
			{
				System.DateTime dtNow = File.GetLastWriteTimeUtc(sFile);
				
				// Only a later time counts as a change, and not when it falls in the same second:
				// recorded 10:15:30.2 against source 10:15:30.7 gives -1, as does any equal or
				// older source time.
				if (dtNow > objFile.dt)
				{
					if (dtNow.Year == objFile.dt.Year &&
						dtNow.Month == objFile.dt.Month &&
						dtNow.Day == objFile.dt.Day &&
						dtNow.Hour == objFile.dt.Hour &&
						dtNow.Minute == objFile.dt.Minute &&
						dtNow.Second == objFile.dt.Second)
					{
						// a difference within the same second is ignored
						objFile.nFileID = -1;
					}
				}
				else
				{
					objFile.nFileID = -1;
				}
			}
			if (objFile.nFileID >= 0)
			{
				// A file that is copied, new (full release or delta) or changed, takes the current
				// source time, which is then written back on copy; a new record with no time would
				// be sent again by every later delta.
				objFile.dt = File.GetLastWriteTimeUtc(sFile);
			}
		}

		private void updateFileRec(clsFileCopy objFile)
		{
			if (dbDist != null && objFile != null)
			{
				// Only delta builds persist the record here.
				if (bDelta) dbDist.UpdateFileRec(objFile.nFileID, objFile.sFile, objFile.sDistFile, objFile.dt);
			}
		}
		#endregion

		#region UI
		private void dlgCopyDistFiles_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The text-editing menu appears only at design time, and not when UI text is
			// read-only.
			if (clsAppGlobals.RunMode) return;
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				if (clsAppGlobals.objUIText.ReadOnly) return;
				IUIText[] objUIArray = new IUIText[1];
				objUIArray[0] = (IUIText)this;
				ContextMenu pMenu = clsAppGlobals.objUIText.CreateUIMenu(objUIArray, this);

				pMenu.Show(this, new Point(e.X, e.Y));
			}
		}

		#endregion

		#region IUIText props
		public IUIText[] GetAllUI()
		{
			IUIText[] objArray = new IUIText[1];
			objArray[0] = this;
			return objArray;
		}
		public void SetUIText(object sender, System.EventArgs e)
		{
			if (this.IsDisposed) return;
			// The title uses this subset's text 0 and the OK button uses the shared forms text 2;
			// the final call sets the remaining controls.
			this.Text = clsAppGlobals.objUIText.GetText((IUIText)this, 0);
			btOK.Text = clsAppGlobals.objUIText.GetText(ep.objUIForms, 2);
			clsAppGlobals.objUIText.SetUIText(this);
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
			get{return (ushort)this.txtUI.Length;}
		}

		public ushort CategoryID
		{
			get{return 0;}
		}
		public ushort SubsetID
		{
			get{return nSubsetID;}
		}
		public string DefaultText(ushort index)
		{
			// No bounds check; index must be below Count.
			return txtUI[index];
		}
		public ushort TextID(ushort index)
		{
			// With CategoryID 0 and SubsetID 1710, index 3 gives 1713.
			return (ushort)(this.CategoryID + index + this.SubsetID);
		}

		#endregion

		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int i = listBox1.SelectedIndex;
			if (i<0) return;
			// Items are clsCopyError, since AddMessage is the only place in this class that adds
			// to the list box.
			clsCopyError obj =  listBox1.Items[i] as clsCopyError;
			this.txtMsg.Text = obj.sError;
		}
	}
/// <summary>
/// Pairs a failed file with its message; ToString supplies the list box text.
/// </summary>
class clsCopyError
{
	public string sFile;
	public string sError;

	public clsCopyError(string file, string msg)
	{
		sFile = file;
		sError = msg;
	}

	public override string ToString()
	{
		return sFile;
	}
}

/// <summary>
/// Per-file record. sFile is the source, sDistFile the distribution copy, and dt the time compared
/// and written back. nFileID is treated as 0 for no record, above 0 for an existing one, and -1 for
/// unchanged in a delta build.
/// </summary>
public class clsFileCopy
{
	public DateTime	dt;
	public int		nFileID = 0;
	public string	sFile = "";
	public string	sDistFile = "";

	/// <summary>
	/// When true, CopyFile treats a file already at the target path as its own output and neither
	/// copies nor renames.
	/// </summary>
	public bool Copied = false;
}
}
