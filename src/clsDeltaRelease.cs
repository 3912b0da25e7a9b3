/*
 * Builds a delta release package and sends it to its target. MakeDistribution collects the changed
 * files through clsDistribution and dlgCopyDistFiles into a cab named
 * <project>_<release>_<timestamp>.cab in sWorkFolder and records the release date.
 * SendDistribution then delivers the cab by email, FTP or LAN copy and reports progress through a
 * callback. The name and the email body format are what clsDeltaReceiver parses, and the SMTP and
 * From settings are shared registry values.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using EPControl;
using WindowsUtility;
using static EP.clsDistribution;

namespace EP
{
	public class clsDeltaRelease
	{
		public System.DateTime lastRelease;

		public enmDistMethod distMethod = enmDistMethod.NONE;
		/// <summary>
		/// Target ID passed to the distribution database before building, so the delta is computed
		/// for this target.
		/// </summary>
		public int nID = 0;
		public string sName = "";
		public string sLanFolder = "";
		public string sFTPHost = "";
		public string sFTPUser = "";
		/// <summary>
		/// Stored in encrypted form; SendByFTP decrypts it before connecting.
		/// </summary>
		public string sFTPPass = "";
		public string sEmail = "";
		public string sWorkFolder = "";
		public int Timeout = 60;

		private clsDBDist dbDist = null;
		private dlgCopyDistFiles dlgCopy = null;
		private fnSingString fnMsg = null;
		public clsDeltaRelease()
		{
		}

		public override string ToString()
		{
			return sName;
		}

		/// <summary>
		/// Only checks that the needed values are non-empty; the LAN folder is not tested for
		/// existence. A method of NONE always passes.
		/// </summary>
		public bool CheckSendParameters()
		{
			bool bRet = false;

			string sVal;

			switch (distMethod)
			{
				case enmDistMethod.EMAIL:
					//Check From email address();
					sVal = From;
					if (sVal.Length > 0)
					{
						sVal = SMTP;
						if (sVal.Length > 0)
						{
							if (sEmail.Length > 0)
							{
								bRet = true;
							}
						}
					}
					break;
				case enmDistMethod.FTP:
					if (sFTPHost.Length > 0)
					{
						if (sFTPPass.Length > 0)
						{
							if (sFTPUser.Length > 0)
							{
								bRet = true;
							}
						}
					}
					break;
				case enmDistMethod.LAN:
					//Lan folder and directory.
					if (sLanFolder.Length > 0)
					{
						bRet = true;
					}
					break;
				default:
					bRet = true;
					break;
			}

			return bRet;
		}

		/// <summary>
		/// Any exception from the chosen sender is caught and returned as sErr. The callback is
		/// kept in fnMsg for the progress messages.
		/// </summary>
		public void SendDistribution(dlgDistSend caller, string sFile, out string sErr, fnSingString fn)
		{
			sErr = "";
			fnMsg = fn;

			try
			{
				switch (distMethod)
				{
					case enmDistMethod.EMAIL:
						SendByEmail(caller, sFile);
						break;
					case enmDistMethod.FTP:
						SendByFTP(caller, sFile);
						break;
					case enmDistMethod.LAN:
						SendByLAN(caller, sFile);
						break;
				}
			}
			catch (System.Exception ex)
			{
				sErr = ex.Message;
			}
		}

		private void addMsg(string sMsg)
		{
			if (fnMsg != null)
			{
				fnMsg(sMsg);
			}
		}

		/// <summary>
		/// Sends the cab as an attachment, with the file name as subject. The body is the CRC
		/// wrapped as "A&lt;crc&gt;A", encrypted with the shared key and followed by "END", the
		/// marker receiveByEmail cuts at before checking the attachment. A CRC error throws before
		/// anything is sent.
		/// </summary>
		public void SendByEmail(Form caller, string sFile)
		{
			System.Web.Mail.SmtpMail.SmtpServer =  SMTP;
			System.Web.Mail.MailMessage mail = new System.Web.Mail.MailMessage();
			mail.From = From;
			mail.To = sEmail;

			addMsg("Preparing mail...");

			string sErr;
			uint uChk = WinUtil.GetFileCRC(sFile, out sErr);
			if(sErr.Length > 0)
			{
				throw new System.Exception(sErr);
			}

			string s = "A";
			s += System.Convert.ToString(uChk);
			s += "A";


			sErr = "<checksum-key>";
			// Output buffer capacity: twice the input length plus 8 characters.
			int nSize = s.Length * 2 + 8;

			System.Text.StringBuilder sbOut = new System.Text.StringBuilder(nSize);
			WinUtil.EncryptString(sErr, s, sbOut);
			mail.Subject = System.IO.Path.GetFileName(sFile);
			mail.Body = sbOut.ToString() + "END";
			mail.Attachments.Add(new System.Web.Mail.MailAttachment(sFile));

			addMsg("Sending mail...");

			System.Web.Mail.SmtpMail.Send(mail);

			addMsg("Mail sent");
		}

		/// <summary>
		/// Decrypts the stored password, connects with the configured timeout and uploads the file.
		/// Any failure at init, connect or upload is thrown as an exception carrying LastErrorMsg,
		/// which SendDistribution turns into sErr.
		/// </summary>
		public void SendByFTP(Form caller, string sFile)
		{
			string sErr = "";
			EPControl.clsCSFTP ftp = new EPControl.clsCSFTP();

			addMsg("Preparing FTP...");

			if (ftp.InitOK)
			{
				string sPW = sFTPPass;
				System.Text.StringBuilder sbOut = new System.Text.StringBuilder(60);

				WindowsUtility.WinUtil.DecryptString("<ftp-password-key>", sFTPPass, sbOut);
				sPW = sbOut.ToString();

				ftp.Timeout = Timeout;

				addMsg("Connectting FTP...");

				if (ftp.Connect(sFTPHost, sFTPUser, sPW, ""))
				{
					addMsg("Sending file...");

					if (ftp.putFile(sFile))
					{
						addMsg("File sent");
					}
					else
					{
						sErr = ftp.LastErrorMsg;
					}
					ftp.Disconnect();
				}
				else
				{
					sErr = ftp.LastErrorMsg;
				}
			}
			else
			{
				sErr = ftp.LastErrorMsg;
			}

			if (sErr.Length > 0)
			{
				throw new System.Exception(sErr);
			}
		}

		/// <summary>
		/// Copies the cab into the LAN folder under the same name and overwrites an existing file.
		/// </summary>
		public void SendByLAN(Form caller, string sFile)
		{
			addMsg("Copying file...");

			string dfile = WinUtil.MakePath(sLanFolder) + System.IO.Path.GetFileName(sFile);
			System.IO.File.Copy(sFile, dfile, true);

			addMsg("File copied");
		}

		/// <summary>
		/// Read and written on every access through the "Email" registry section, so all instances
		/// share the value.
		/// </summary>
		public static string SMTP
		{
			set
			{
				clsAppReg reg = new clsAppReg("Email");
				reg.SetRegValue("SMTP", value);
			}
			get
			{
				clsAppReg reg = new clsAppReg("Email");
				return reg.GetRegValueString("SMTP");
			}
		}

		public static string From
		{
			set
			{
				clsAppReg reg = new clsAppReg("Email");
				reg.SetRegValue("From", value);
			}
			get
			{
				clsAppReg reg = new clsAppReg("Email");
				return reg.GetRegValueString("From");
			}
		}

		/// <summary>
		/// Prepares the distribution database for this target, then lets CopyAppFiles write the
		/// changed files into a cab whose name ends with the current time as
		/// year_month_day_hour_minute_second. Only a successful build records dtNow as the release
		/// date and updates the file dates. Copy errors in the dialog force failure and show the
		/// dialog. An errTag of 1 replaces the message with "Cab file not found.".
		/// </summary>
		public bool MakeDistribution(Form caller, clsDBDist db, out string sCabFile, out string sErr, fnOnProgress onProgress)
		{
			bool bRet = false;
			sCabFile = "";
			string tmpFolder = getTmpCabFolder(out sErr);
			if (tmpFolder.Length > 0)
			{
				clsDistribution dist = new clsDistribution();
				db.SetTartgetID(nID);
				db.ResetDelta();
				dist.lastRelease = lastRelease;
				dbDist = db;

				clsPrjDB dbPrj = new clsPrjDB();

				dlgCopy = new dlgCopyDistFiles();

				dlgCopy.sFolder0 = tmpFolder;
				dlgCopy.sFolder1 = tmpFolder + System.IO.Path.DirectorySeparatorChar;

				dlgCopy.SetDeltaDB(db, true);

				string sTarget = WinUtil.MakePath(sWorkFolder) + System.IO.Path.GetFileNameWithoutExtension(frmMain.sPrjFile);
				sTarget += "_";
				sTarget += sName;
				sTarget += "_";
				System.DateTime dtNow = System.DateTime.Now;
				string sNow = dtNow.ToString("u");
				sNow = sNow.Replace("-", "_");
				sNow = sNow.Replace(" ", "_");
				sNow = sNow.Replace(":", "_");
				// Removes the trailing letter of the "u" format so the timestamp has only digits
				// and underscores, as GetReleaseDateTime expects.
				sNow = System.Text.RegularExpressions.Regex.Replace(sNow, "[a-z,A-Z]", "");
				sTarget += sNow;
				sTarget += ".cab";
				int errTag;
				bRet = dist.CopyAppFiles(dlgCopy, caller, dbPrj, ref sTarget, true, out sErr, out errTag, onProgress);
				if (bRet == true)
				{
					sCabFile = sTarget;
					if (sCabFile.Length > 0)
					{
						try
						{
							dbDist.UpdateReleaseDate(dtNow);
							dbDist.UpdateFileDates();
						}
						catch (System.Exception ex)
						{
							sErr = ex.Message;
							bRet = false;
						}
					}
				}

				if (dlgCopy.GetErrorCount() > 0)
				{
					bRet = false;
				}

				if (bRet == false)
				{
					if (errTag == 1)
					{
						sErr = "Cab file not found.";
					}

					if (dlgCopy.GetErrorCount() > 0)
					{
						EPControl.clsAppGlobals.ShowModule(dlgCopy, caller);
					}
				}
			}
			return bRet;
		}
	}
}
