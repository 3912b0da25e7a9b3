/*
 * Fetches delta release and command packages for the project file named by frmMain.sPrjFile, by
 * email, FTP or a LAN folder, into WorkFolder, then applies them. Receive, or CheckReceive when
 * the schedule window opens, downloads only files whose names mark them as newer than dtLastCab or
 * nLastCmdVer. It then extracts and runs the newest command package. ProcessReleases later sorts
 * the downloaded delta cabs by the timestamp in their names. It backs up the project file,
 * extracts each cab next to it, verifies the result and restores the backup if verification fails.
 */
using System;
using EPControl;

namespace EP
{
	public class clsDeltaReceiver
	{
		/// <summary>
		/// Settings copied from clsScheduleReceiveDelta by LoadData; IsParameterOK checks them
		/// before any transfer.
		/// </summary>
		public enmDistMethod DistMethod = enmDistMethod.NONE;
		public string ReleaseName = "";
		public string WorkFolder = "";
		public string BackupFolder = "";
		public string LanFolder = "";
		public EPControl.clsFTPParams FTP = null;
		public EPControl.clsPOPParams POP = null;
		public EPControl.clsScheduleParams Schedule = null;
		/// <summary>
		/// Timestamp, parsed from a cab name, of the last release applied; only cabs with a later
		/// timestamp count as new.
		/// </summary>
		protected System.DateTime dtLastCab;
		/// <summary>
		/// Latch for isTimeUp so that one schedule window triggers a single receive even though the
		/// check is polled repeatedly inside it.
		/// </summary>
		protected bool bHappened = false;

		public static bool Debug = false;
		/// <summary>
		/// Pending release cabs, kept in ascending release-time order by addCabFile; null means
		/// none.
		/// </summary>
		protected string[] saCabFiles = null;
		/// <summary>
		/// nLastCmdVer is the last command version run; nNewCmdVer is set as a side effect of
		/// IsNewCommand and read by Receive afterwards.
		/// </summary>
		protected int nLastCmdVer = 0;
		protected int nNewCmdVer = 0;

		public clsDeltaReceiver()
		{
			LoadData();
		}

		/// <summary>
		/// Inserts a new release into saCabFiles, keeping it sorted by the timestamp parsed from
		/// the name. Files that are not newer than dtLastCab are ignored.
		/// </summary>
		protected void addCabFile(string sFile)
		{
			bool bNew = IsNewRelease(sFile);
			if (bNew)
			{
				if (saCabFiles == null)
				{
					saCabFiles = new string[1];
					saCabFiles[0] = sFile;
					return;
				}

				System.DateTime dtTmp;
				System.DateTime dtFile = GetReleaseDateTime(sFile);
				int nLen = saCabFiles.Length;
				string[] saos = new string[nLen + 1];
				int i = 0;
				// The new file goes last unless the scan below finds an older-positioned entry
				// with a later time. For example, with existing times 3 and 7 and a new time 5,
				// the scan stops at i=1, giving 3, 5, 7.
				saos[nLen] = sFile;

				for (i = 0; i < nLen; i++)
				{
					dtTmp = GetReleaseDateTime(saCabFiles[i]);
					if (dtFile < dtTmp)
					{
						saos[i] = sFile;
						break;
					}
				}

				// Entries before the insertion point keep their index and the rest shift up by
				// one. When no later entry was found, i equals nLen and everything is copied
				// unchanged.
				for(int j=0; j<nLen; j++)
				{
					if(j < i)
					{
						saos[j] = saCabFiles[j];
					}
					else if(j >= i)
					{
						saos[j + 1] = saCabFiles[j];
					}
				}

				saCabFiles = saos;
			}
		}

		public void LoadData()
		{
			clsScheduleReceiveDelta sch = new clsScheduleReceiveDelta();
			ReleaseName = sch.ReleaseName;
			WorkFolder = sch.WorkFolder;
			DistMethod = sch.DistMethod;
			LanFolder = sch.LANFolder;
			FTP = sch.FTP;
			POP = sch.POP;
			Schedule = sch.Schedule;
			dtLastCab = sch.LastRelease;
			nLastCmdVer = sch.LastCommandVer;
		}

		/// <summary>
		/// Returns true once per schedule window. Only the five-minute and daily schedules are
		/// handled; any other value returns false.
		/// </summary>
		protected bool isTimeUp()
		{
			bool bRet = false;

			if (Schedule.nSchedule == enumSchedule.every5Minites)
			{
				// Debug bypasses the clock and the latch, so every poll fires.
				if (Debug == true)
				{
					bRet = true;
				}
				else
				{
					// Fires on the first poll in a minute divisible by 5. The latch clears in any
					// other minute, re-arming the next window.
					if (System.DateTime.Now.Minute % 5 == 0)
					{
						if (bHappened == false)
						{
							bHappened = true;
							bRet = true;
						}
					}
					else
					{
						bHappened = false;
					}
				}
			}
			else if (Schedule.nSchedule == enumSchedule.everyDay)
			{
				System.DateTime now = System.DateTime.Now;
				// The daily window spans byMinute to byMinute+4. With byHour=10 and byMinute=58,
				// the first branch matches 10:58–10:59 and the next branch matches 11:00–11:04.
				if (now.Hour == Schedule.byHour)
				{
					if (now.Minute >= Schedule.byMinute && now.Minute < (Schedule.byMinute + 5))
					{
						bRet = true;
					}
				}
				else if (now.Hour == (Schedule.byHour + 1))
				{
					if (Schedule.byMinute > 55 && now.Minute < 5)
					{
						bRet = true;
					}
				}

				// The latch is set for the whole window and cleared outside it, so only the first
				// true poll is reported.
				if (bRet == true)
				{
					if (bHappened == true)
					{
						bRet = false;
					}
					bHappened = true;
				}
				else
				{
					bHappened = false;
				}
			}
			return bRet;
		}

		/// <summary>
		/// Checks that the selected transport has usable settings, and that ReleaseName and an
		/// existing WorkFolder are set. NONE or an unlisted method yields false.
		/// </summary>
		public bool IsParameterOK()
		{
			bool bRet = false;
			switch (DistMethod)
			{
				case enmDistMethod.EMAIL:
					bRet = POP.DataOK;
					break;
				case enmDistMethod.FTP:
					bRet = FTP.DataOK;
					break;
				case enmDistMethod.LAN:
					if (LanFolder.Length > 0)
					{
						bRet = System.IO.Directory.Exists(LanFolder);
					}
					break;
			}

			if (bRet == true)
			{
				bRet = ReleaseName.Length > 0;
			}

			if (bRet == true)
			{
				bRet = WorkFolder.Length > 0;
			}

			if (bRet == true)
			{
				bRet = System.IO.Directory.Exists(WorkFolder);
			}

			return bRet;
		}

		/// <summary>
		/// Reads mail headers and downloads only mails whose subject IsNewCommand or IsNewRelease
		/// accepts; attachments land in WorkFolder. Release mails are also checksum-checked.
		/// </summary>
		protected bool receiveByEmail(out string sErr)
		{
			bool bRet = false;
			sErr = "";

			clsCSPOP pop = new EPControl.clsCSPOP();
			pop.m_sAttachPath = WindowsUtility.WinUtil.MakePath(WorkFolder);
			pop.m_nTimeout = POP.Timeout;

			if (pop.ReceiveMailHeader(POP.POP, POP.Account, POP.Pass))
			{
				bRet = true;
				if(pop.rcvMails != null)
				{
					for (int i = 0; i < pop.rcvMails.Length; i++)
					{
						if (IsNewCommand(pop.rcvMails[i].Subject))
						{
							if (!pop.POP_downloadMail(i))
							{
								sErr = pop.POP_getLastErr();
								bRet = false;
								// Clearing nNewCmdVer stops Receive from extracting a command
								// package after a failed download.
								nNewCmdVer = 0;
								break;
							}
						}
						else if (IsNewRelease(pop.rcvMails[i].Subject))
						{
							if (pop.POP_downloadMail(i))
							{
								if (pop.rcvMails[i].attaches != null && pop.rcvMails[i].attaches.Length > 0)
								{
									System.Text.StringBuilder sbOut = new System.Text.StringBuilder(60);
									sErr = "<checksum-key>";
									// The body text up to "END" is decrypted, 'A' characters are
									// removed, and the rest is parsed as the expected CRC of the
									// first attachment. A mismatch or parse error sets failure but
									// does not stop the loop over later mails.
									string sEnc = pop.rcvMails[i].mailBody;

									int nPos = sEnc.IndexOf("END");
									if (nPos > 0)
									{
										sEnc = sEnc.Substring(0, nPos);
									}
									WindowsUtility.WinUtil.DecryptString(sErr, sEnc, sbOut);
									string sOut = sbOut.ToString();
									sOut = sOut.Replace("A", "");

									try
									{
										uint uChk = Convert.ToUInt32(sOut);
										uint now = WindowsUtility.WinUtil.GetFileCRC(pop.rcvMails[i].attaches[0], out sErr);
										if (sErr.Length > 0)
										{
											bRet = false;
										}
										else if (uChk != now)
										{
											sErr = "File corrupted";
											bRet = false;
										}
									}
									catch (System.Exception ex)
									{
										sErr = ex.Message;
										bRet = false;
									}
								}
							}
							else
							{
								sErr = pop.POP_getLastErr();
								bRet = false;
								break;
							}
						}
					}
				}
				pop.POP_disconnect();
			}
			else
			{
				sErr = pop.POP_getLastErr();
			}

			return bRet;
		}

		/// <summary>
		/// Lists the FTP root and downloads each file accepted as a new command or new release into
		/// WorkFolder under its bare file name. The first download failure stops the loop.
		/// Disconnect runs whenever the connection succeeded.
		/// </summary>
		protected bool receiveByFTP(out string sErr)
		{
			bool bRet = false;
			sErr = "";
			EPControl.clsCSFTP ftp = new EPControl.clsCSFTP();
			if (ftp.InitOK)
			{
				ftp.Timeout = FTP.Timeout;
				if (ftp.Connect(FTP.Host, FTP.User, FTP.Pass, ""))
				{
					if (ftp.GetFileList())
					{
						string[] files = ftp.RemoteFiles;
						if (files != null)
						{
							saCabFiles = null;
							bRet = true;
							string sFile;
							for (int i = 0; i < files.Length; i++)
							{
								if (IsNewCommand(files[i]))
								{
									sFile = WindowsUtility.WinUtil.MakePath(WorkFolder);
									sFile += System.IO.Path.GetFileName(files[i]);
									if (!ftp.getFile(sFile, files[i]))
									{
										sErr = "Cannot download file from the FTP server. ";
										sErr += ftp.LastErrorMsg;
										bRet = false;
										break;
									}
								}
                                else if (IsNewRelease(files[i]))
								{
									sFile = WindowsUtility.WinUtil.MakePath(WorkFolder);
									sFile += System.IO.Path.GetFileName(files[i]);
									if (!ftp.getFile(sFile, files[i]))
									{
										sErr = "Cannot download file from the FTP server. ";
										sErr += ftp.LastErrorMsg;
										bRet = false;
										break;
									}
								}
							}
						}
					}
					else
					{
						sErr = "Cannot get file list from the FTP server. ";
						sErr += ftp.LastErrorMsg;
					}
					ftp.Disconnect();
				}
				else
				{
					sErr = "Cannot connect to FTP server. ";
					sErr += ftp.LastErrorMsg;
				}
			}
			else
			{
				sErr = "Cannot initialize FTP object. ";
				sErr += ftp.LastErrorMsg;
			}
			return bRet;
		}

		/// <summary>
		/// Copies new command and release files from LanFolder into WorkFolder. Any exception makes
		/// the whole call fail with its message.
		/// </summary>
		protected bool receiveByLAN(out string sErr)
		{
			bool bRet = true;
			sErr = "";
			try
			{
				string[] files = System.IO.Directory.GetFiles(LanFolder);
				if (files != null)
				{
					saCabFiles = null;
					for (int i = 0; i < files.Length; i++)
					{
						string sFile;
						if (IsNewCommand(files[i]))
						{
							sFile = WindowsUtility.WinUtil.MakePath(WorkFolder);
							sFile += System.IO.Path.GetFileName(files[i]);

							// The case-insensitive path comparison skips the copy when LanFolder
							// is WorkFolder itself, since the file would be copied onto itself.
							string slower = files[i].ToLower();
							string dlower = sFile.ToLower();

							if (slower != dlower)
							{
								System.IO.File.Copy(files[i], sFile, true);
							}
						}
                        else if (IsNewRelease(files[i]))
						{
							sFile = WindowsUtility.WinUtil.MakePath(WorkFolder);
							sFile += System.IO.Path.GetFileName(files[i]);

							string slower = files[i].ToLower();
							string dlower = sFile.ToLower();

							if (slower != dlower)
							{
								System.IO.File.Copy(files[i], sFile, true);
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				sErr = ex.Message;
				bRet = false;
			}

			return bRet;
		}

		/// <summary>
		/// Validates settings, runs the chosen transport, then reports in nCount how many matching
		/// delta files now sit in WorkFolder, including ones from earlier runs. A command package
		/// seen during transport is handled afterwards.
		/// </summary>
		public bool Receive(out int nCount, out string sErr)
		{
			bool bRet = IsParameterOK();

			sErr = "";
			nCount = 0;
			nNewCmdVer = 0;

			if (bRet == true)
			{
				switch (DistMethod)
				{
					case enmDistMethod.EMAIL:
						bRet = receiveByEmail(out sErr);
						break;
					case enmDistMethod.FTP:
						bRet = receiveByFTP(out sErr);
						break;
					case enmDistMethod.LAN:
						bRet = receiveByLAN(out sErr);
						break;
				}

				string[] files = System.IO.Directory.GetFiles(WorkFolder, clsDistribution.GetDeltaFilePattern(ReleaseName));
				if (files != null)
				{
					nCount = files.Length;
				}

				// The command cab is named "<project>_<version>.cab". After successful extraction
				// the version is recorded and "<project>.cmd" is launched in WorkFolder. Command
				// errors are appended to sErr without changing the return value.
				if (nNewCmdVer > 0)
				{
					clsScheduleReceiveDelta sch = new clsScheduleReceiveDelta();
					string tmp = System.IO.Path.Combine(WorkFolder, System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile));
					tmp += "_";
					tmp += System.Convert.ToString(nNewCmdVer);
					tmp += ".cab";
					string empty = "";
					ushort ret = UtilFiles.ExtractCabFile(WorkFolder, tmp, ref empty);
					if (ret != 0)
					{
						sErr += "." + empty + ".";
					}
					else
					{
						nLastCmdVer = nNewCmdVer;
						sch.LastCommandVer = nNewCmdVer;
						tmp = System.IO.Path.Combine(WorkFolder, System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile));
						tmp += ".cmd";
						if (System.IO.File.Exists(tmp))
						{
							try
							{
								int ret2 = WindowsUtility.WinUtil.spawn(frmMain.objMainForm.Handle, tmp, "", WorkFolder);
								// spawn results below 32 are treated as failure.
								if (ret2 < 32)
								{
									sErr += "." + "Command execution failed with code " + Convert.ToString(ret2);
								}
							}
							catch (System.Exception ex)
							{
								sErr += "." + ex.Message + ".";
							}
						}
						else
						{
							sErr += "Command file not found:";
							sErr += tmp;
							sErr += ".";
						}
					}
					nNewCmdVer = 0;
				}
			}
			else
			{
				sErr = EPControl.clsAppGlobals.objUIText.GetText(clsUIep.objMainMsg, 27);
			}

			return bRet;
		}

		/// <summary>
		/// Polling entry point. It returns true without receiving when the schedule window is not
		/// open, so nCount stays 0.
		/// </summary>
		public bool CheckReceive(out int nCount, out string sErr)
		{
			sErr = "";
			nCount = 0;
			if (isTimeUp())
			{
				WindowsUtility.WinUtil.WriteLog("Delta:" + System.DateTime.Now.ToString("u"));
				return Receive(out nCount, out sErr);
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// "AppBackup" folder beside the project file; backupApp writes there and restoreBackupApp
		/// reads from it.
		/// </summary>
		public static string AppBackupFolder
		{
			get
			{
				string sFolder = System.IO.Path.GetDirectoryName(frmMain.sPrjFile);
				sFolder = WindowsUtility.WinUtil.MakePath(sFolder);
				sFolder += "AppBackup";
				return sFolder;
			}
		}

		/// <summary>
		/// Parses the time from a backup name built by backupApp. After the project name, the first
		/// pop drops the leading underscore, then year to second follow. There is no catch here, so
		/// a bad part propagates the DateTime exception to the caller.
		/// </summary>
		static public System.DateTime getBackupAppTime(string sBackup)
		{
			System.DateTime dtRet;
			string sPrjName = System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile);
			sBackup = System.IO.Path.GetFileNameWithoutExtension(sBackup);
			sBackup = sBackup.Substring(sPrjName.Length);
			PopUnderscore(ref sBackup);
			int y = EPControl.clsProperty.ToInt(PopUnderscore(ref sBackup));
			int m = EPControl.clsProperty.ToInt(PopUnderscore(ref sBackup));
			int d = EPControl.clsProperty.ToInt(PopUnderscore(ref sBackup));
			int h = EPControl.clsProperty.ToInt(PopUnderscore(ref sBackup));
			int mi = EPControl.clsProperty.ToInt(PopUnderscore(ref sBackup));
			int s = EPControl.clsProperty.ToInt(PopUnderscore(ref sBackup));
			dtRet = new System.DateTime(y, m, d, h, mi, s, 0);
			return dtRet;
		}

		/// <summary>
		/// Finds the backup with the latest parsed time and copies it over the project file.
		/// </summary>
		static public bool restoreBackupApp(out string sErr)
		{
			bool bRet = false;
			string sFolder = AppBackupFolder;

			if (System.IO.Directory.Exists(sFolder))
			{
				string pat = System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile);
				pat += "_";
				pat += "????_??_??_??_??_*.ezp";

				string[] bfiles = System.IO.Directory.GetFiles(sFolder, pat);
				if (bfiles == null)
				{
					sErr = "No backup file found";
				}
				else if (bfiles.Length == 0)
				{
					sErr = "No backup found";
				}
				else
				{
					System.DateTime dtTemp;
					string sLatest = bfiles[0];
					System.DateTime dtLatest = getBackupAppTime(sLatest);
					for (int i = 1; i < bfiles.Length; i++)
					{
						dtTemp = getBackupAppTime(bfiles[i]);
						if (dtTemp > dtLatest)
						{
							sLatest = bfiles[i];
							dtLatest = dtTemp;
						}
					}

					try
					{
						System.IO.File.Copy(sLatest, frmMain.sPrjFile, true);
						bRet = true;
						sErr = "";
					}
					catch (System.Exception ex)
					{
						sErr = ex.Message;
					}
				}
			}
			else
			{
				sErr = "Application backup folder not found";
			}

			return bRet;
		}

		/// <summary>
		/// Copies the project file to AppBackup as "&lt;project&gt;_yyyy_MM_dd_HH_mm_ss.ezp". This
		/// name matches the search pattern in restoreBackupApp.
		/// </summary>
		protected bool backupApp(out string sErr)
		{
			bool bRet = false;
			string sFolder = AppBackupFolder;

			if (clsDistribution.CheckMakeDir(sFolder, out sErr))
			{
				string sFile = System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile);
				// The "u" format gives "yyyy-MM-dd HH:mm:ssZ"; separators become underscores and
				// the trailing letter is removed.
				string sNow = System.DateTime.Now.ToString("u");
				sNow = sNow.Replace("-", "_");
				sNow = sNow.Replace(":", "_");
				sNow = sNow.Replace(" ", "_");
				sNow = System.Text.RegularExpressions.Regex.Replace(sNow, "[a-zA-Z]", "");
				sFolder += System.IO.Path.DirectorySeparatorChar;
				sFolder += sFile;
				sFolder += "_";
				sFolder += sNow;
				sFolder += ".ezp";
				try
				{
					System.IO.File.Copy(frmMain.sPrjFile, sFolder, true);
					if (System.IO.File.Exists(sFolder))
					{
						bRet = true;
					}
					else
					{
						sErr = "Backup file not found.";
					}
				}
				catch (System.Exception ex)
				{
					sErr = ex.Message;
				}
			}

			return bRet;
		}

		/// <summary>
		/// Applies all pending releases from WorkFolder in time order. The app is backed up before
		/// the first one, and the first failure stops the run. LastRelease is set only after the
		/// patched project file verifies; otherwise the backup is restored, and nCount becomes -1
		/// if that also fails.
		/// </summary>
		public bool ProcessReleases(out int nCount, out string sErr)
		{
			bool bRet = true;
			sErr = "";
			nCount = 0;
			// Rebuilt from disk on each call, so releases downloaded in several sessions are all
			// picked up.
			saCabFiles = null;
			string[] files = System.IO.Directory.GetFiles(WorkFolder, clsDistribution.GetDeltaFilePattern(ReleaseName));
			if (files != null)
			{
				for (int i = 0; i < files.Length; i++)
				{
					addCabFile(files[i]);
				}
			}

			if (saCabFiles != null)
			{
				clsScheduleReceiveDelta sch = new clsScheduleReceiveDelta();
				// ApplyRelease moves applied cabs into this folder, so it must be set before the
				// loop.
				BackupFolder = WindowsUtility.WinUtil.MakePath(WorkFolder);
				BackupFolder += "Backup";
				bRet = clsDistribution.CheckMakeDir(BackupFolder, out sErr);
				if (bRet == true)
				{
					bool bChk = true;
					bool bChg = false;
					bool bBack = false;
					for (int i = 0; i < saCabFiles.Length; i++)
					{
						if (IsNewRelease(saCabFiles[i]))
						{
							if (bBack == false)
							{
								bBack = backupApp(out sErr);
							}

							if (bBack == false)
							{
								bRet = false;
								break;
							}

							// The read-only flag is checked and cleared only once, before the
							// first extraction. bChg remembers whether to restore it afterwards.
							if (bChk == true)
							{
								System.IO.FileInfo di = new System.IO.FileInfo(frmMain.sPrjFile);
								bChg = ((di.Attributes & System.IO.FileAttributes.ReadOnly) != 0);
								if (bChg == true)
								{
									di.Attributes &= ~System.IO.FileAttributes.ReadOnly;
								}
								di = null;
								bChk = false;
							}

							if (ApplyRelease(saCabFiles[i], out sErr) == true)
							{
								// Advances dtLastCab per applied cab, so a failure partway leaves
								// it at the last success. IsNewRelease then still accepts the
								// remaining cabs next time.
								dtLastCab = GetReleaseDateTime(saCabFiles[i]);
								nCount++;
							}
							else
							{
								bRet = false;
								break;
							}
						}
					}

					if (bChg == true)
					{
						System.IO.FileInfo di = new System.IO.FileInfo(frmMain.sPrjFile);
						di.Attributes |= System.IO.FileAttributes.ReadOnly;
					}

					if (bRet == true)
					{
						//Verify DB file
						bRet = clsPrjDB.IsFileOK(frmMain.sPrjFile);
						if (bRet == true)
						{
							// Handed to clsScheduleReceiveDelta, which LoadData reads LastRelease
							// from.
							sch.LastRelease = dtLastCab;
						}
						else
						{
							sErr = "new updates corrupted the application. Attempting to restore from backup.";
							string err;
							if (restoreBackupApp(out err))
							{
								sErr += "Application restored";
							}
							else
							{
								sErr += "Error restoring the application. You need to manually re-install this application.\r\n";
								sErr += err;
								nCount = -1;
							}
						}
					}
				}
			}

			return bRet;
		}

		/// <summary>
		/// Extracts the cab into the project folder, then moves the cab into BackupFolder so it is
		/// not found again. Success means sErr stayed empty.
		/// </summary>
		protected bool ApplyRelease(string sFile, out string sErr)
		{
			sErr = "";
			string sFolder = System.IO.Path.GetDirectoryName(frmMain.sPrjFile);

			try
			{
				ushort ret = clsDistribution.ExtractCabFile(sFolder, sFile, out sErr);
				if (ret != 0)
				{
					if (sErr.Length == 0)
					{
						sErr = "Error extracting cab file. Error code=" + ret.ToString();
					}
				}
				else
				{
					string file1 = System.IO.Path.Combine(BackupFolder, System.IO.Path.GetFileName(sFile));
					try
					{
						// When a copy already exists, it is overwritten by copy plus delete,
						// because File.Move throws if the destination exists.
						if (System.IO.File.Exists(file1))
						{
							System.IO.File.Copy(sFile, file1, true);
							System.IO.File.Delete(sFile);
						}
						else
						{
							System.IO.File.Move(sFile, file1);
						}
					}
					catch(System.Exception ex)
					{
						sErr = ex.Message + "\r\n" + ex.StackTrace;
					}
				}
			}
			catch (System.Exception ex)
			{
				sErr = ex.Message + "\r\n" + ex.StackTrace;
			}

			if(sErr.Length > 0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Accepts names of the form "&lt;project&gt;_&lt;integer&gt;", compared
		/// case-insensitively, whose integer exceeds nLastCmdVer. For example, "shop_12.cab" with
		/// nLastCmdVer 9 returns true and sets nNewCmdVer to 12. A non-numeric suffix parses as 0
		/// and is rejected.
		/// </summary>
		public bool IsNewCommand(string sFile)
		{
			bool bRet = false;
			string prefix = System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile);
			prefix = prefix.ToLower();
			prefix += "_";
			if (sFile.Length > prefix.Length)
			{
				string file1 = System.IO.Path.GetFileNameWithoutExtension(sFile);
				if (file1.Length > prefix.Length)
				{
					string tmp = file1.Substring(0, prefix.Length);
					tmp = tmp.ToLower();
					if (tmp == prefix)
					{
						tmp = file1.Substring(prefix.Length);
						int v = 0;
						try
						{
							v = System.Convert.ToInt32(tmp);
						}
						catch
						{
							v = 0;
						}

						if (v > nLastCmdVer)
						{
							bRet = true;
							nNewCmdVer = v;
						}
					}
				}
			}
			return bRet;
		}

		/// <summary>
		/// A target release whose name timestamp is later than dtLastCab; names that parse to
		/// MinValue never qualify.
		/// </summary>
		public bool IsNewRelease(string sFile)
		{
			bool bNew = IsTargetRelease(sFile);
			if (bNew == true)
			{
				bNew = ((System.IComparable)dtLastCab).CompareTo(GetReleaseDateTime(sFile)) < 0;
			}
			return bNew;
		}

		/// <summary>
		/// Case-insensitive check for the "&lt;project&gt;_&lt;ReleaseName&gt;_" prefix. The full
		/// path must also be more than 16 characters longer than that prefix.
		/// </summary>
		public bool IsTargetRelease(string sFile)
		{
			bool bRet = false;
			string pre = System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile);
			pre += "_";
			pre += ReleaseName;
			pre += "_";
			if (sFile.Length > (pre.Length + 16))
			{
				pre = pre.ToLower();
				string tmp = System.IO.Path.GetFileNameWithoutExtension(sFile);
				if (tmp.Length > pre.Length)
				{
					tmp = tmp.Substring(0, pre.Length);
					tmp = tmp.ToLower();
					bRet = tmp == pre;
				}
			}
			return bRet;
		}

		/// <summary>
		/// Removes and returns the text before the first underscore. "a_b" returns "a" and leaves
		/// "b"; "_x" returns "" and leaves "x"; "abc" returns "abc" and leaves "". Null or empty
		/// input returns "" and is left as is.
		/// </summary>
		public static string PopUnderscore(ref string s)
		{
			string sRet;
			if (s == null)
			{
				return "";
			}
			else if (s.Length == 0)
			{
				return "";
			}

			int n = s.IndexOf('_');
			if (n < 0)
			{
				sRet = s;
				s = "";
				return sRet;
			}
			else if (n == 0)
			{
				s = s.Substring(1);
				return "";
			}
			else
			{
				sRet = s.Substring(0, n);
				s = s.Substring(n + 1);
			}
			return sRet;
		}

		/// <summary>
		/// Parses "&lt;project&gt;_&lt;release&gt;_Y_M_D_h_m_s_ms" from a file name. Removing the
		/// project name leaves a leading underscore: the first pop yields "" and the second skips
		/// the release name. Too-short names or invalid date parts give DateTime.MinValue.
		/// </summary>
		public static System.DateTime GetReleaseDateTime(string sFile)
		{
			System.DateTime dtRet;
			sFile = System.IO.Path.GetFileNameWithoutExtension(sFile);
			string sPrjName = System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile);

			if (sFile.Length > sPrjName.Length)
			{
				sFile = sFile.Substring(sPrjName.Length);
				PopUnderscore(ref sFile);
				PopUnderscore(ref sFile);
				int y = EPControl.clsProperty.ToInt(PopUnderscore(ref sFile));
				int m = EPControl.clsProperty.ToInt(PopUnderscore(ref sFile));
				int d = EPControl.clsProperty.ToInt(PopUnderscore(ref sFile));
				int h = EPControl.clsProperty.ToInt(PopUnderscore(ref sFile));
				int mi = EPControl.clsProperty.ToInt(PopUnderscore(ref sFile));
				int s = EPControl.clsProperty.ToInt(PopUnderscore(ref sFile));
				int ms = EPControl.clsProperty.ToInt(PopUnderscore(ref sFile));
				try
				{
					dtRet = new System.DateTime(y, m, d, h, mi, s, ms);
				}
				catch
				{
					dtRet = System.DateTime.MinValue;
				}
			}
			else
			{
				dtRet = System.DateTime.MinValue;
			}

			return dtRet;
		}
	}
}
