// clsDistribution: builds a distribution of the open application. It runs the full release
// (Distribution > Full release: file groups, folder, then the copy in dlgDistFull), the copy step
// of the setup wizard (Start), and the copy of the application's files that full, package and
// delta releases share (CopyAppFiles). It also holds the CAB helpers: CAB files are made and
// opened with gcab (Debian package "gcab") where the program used to run cabarc.exe.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EPControl;
using WindowsUtility;

namespace EP
{
	public class clsDistribution
	{
		private const string REG_KEY = "Distribution";
		private const string ITEM_Folder = "Folder";
		private const string ITEM_Extra = "ExtraFiles";
		private const string ITEM_Setup = "SetupFiles";
		private const string ITEM_SetupSource = "SetupSource";
		private const string ITEM_CD = "RunFromCD";
		/// <summary>The program that makes and opens CAB files.</summary>
		private const string CAB_TOOL = "gcab";

		private string sDistributeFolder = "";
		private bool bNeedAppFiles = true;
		private bool bNeedExtraFiles = false;
		private bool bNeedSetupFiles = false;
		private string sSetupSource = "";
		private bool bRunFromCD = false;
		/// <summary>The copy is a step of the setup wizard (no file-group or folder dialogs).</summary>
		public bool bForPackage = false;
		/// <summary>The kind of package the setup wizard makes.</summary>
		public enumSetupType PackageType = enumSetupType.Package;
		/// <summary>The distributed files as a tree, filled by Start after the copy.</summary>
		public DistFolder Root = null;
		/// <summary>Time of the previous release; files older than it are left out of a delta.</summary>
		public DateTime lastRelease = DateTime.MinValue;

		public clsDistribution()
		{
			// The choices of the last full release are offered again.
			try
			{
				clsAppReg reg = new clsAppReg(REG_KEY);
				if (reg.HasValue(ITEM_Folder))
					sDistributeFolder = reg.GetRegValueString(ITEM_Folder);
				if (reg.HasValue(ITEM_Extra))
					bNeedExtraFiles = reg.GetRegValueBool(ITEM_Extra);
				if (reg.HasValue(ITEM_Setup))
					bNeedSetupFiles = reg.GetRegValueBool(ITEM_Setup);
				if (reg.HasValue(ITEM_SetupSource))
					sSetupSource = reg.GetRegValueString(ITEM_SetupSource);
				if (reg.HasValue(ITEM_CD))
					bRunFromCD = reg.GetRegValueBool(ITEM_CD);
			}
			catch
			{
			}
			if (sDistributeFolder == null)
				sDistributeFolder = "";
			if (sSetupSource == null)
				sSetupSource = "";
		}

		#region choices
		public string DistributeFolder
		{
			get { return sDistributeFolder; }
			set { sDistributeFolder = (value == null) ? "" : value; }
		}
		public bool NeedAppFiles
		{
			get { return bNeedAppFiles; }
			set { bNeedAppFiles = value; }
		}
		/// <summary>Performer files beside the program that are not part of the program itself.</summary>
		public bool NeedExtraFiles
		{
			get { return bNeedExtraFiles; }
			set { bNeedExtraFiles = value; }
		}
		/// <summary>The program's own setup files (copied from SetupSource into "Setup").</summary>
		public bool NeedLorvazaFiles
		{
			get { return bNeedSetupFiles; }
			set { bNeedSetupFiles = value; }
		}
		/// <summary>Same as NeedLorvazaFiles (dlgDistFull names it so).</summary>
		public bool NeedLimnorFiles
		{
			get { return bNeedSetupFiles; }
			set { bNeedSetupFiles = value; }
		}
		/// <summary>The folder holding the program's setup files.</summary>
		public string LorvazaSource
		{
			get { return sSetupSource; }
			set { sSetupSource = (value == null) ? "" : value; }
		}
		/// <summary>Same as LorvazaSource (dlgDistFull names it so).</summary>
		public string LimnorSource
		{
			get { return sSetupSource; }
			set { sSetupSource = (value == null) ? "" : value; }
		}
		public bool RunFromCD
		{
			get { return bRunFromCD; }
			set { bRunFromCD = value; }
		}
		#endregion

		#region dialogs
		/// <summary>
		/// Distribution > Full release: file groups (dlgDistType), folder (dlgDistFolder), then
		/// the copy (dlgDistFull). Back in a later step returns to the step before; Cancel ends.
		/// The choices are kept for the next release once the copy is done.
		/// </summary>
		public void MakeFullDistribution(Form caller)
		{
			DialogResult ret;
			bForPackage = false;
		again:
			dlgDistType dlg1 = new dlgDistType();
			dlg1.LoadData(this);
			ret = clsAppGlobals.ShowModule(dlg1, caller);
			dlg1.Dispose();
			if (ret != DialogResult.OK)
				return;
		again2:
			dlgDistFolder dlg2 = new dlgDistFolder();
			dlg2.LoadData(this);
			ret = clsAppGlobals.ShowModule(dlg2, caller);
			dlg2.Dispose();
			if (ret == DialogResult.Retry)
				goto again;
			if (ret != DialogResult.OK)
				return;
			dlgDistFull dlg3 = new dlgDistFull();
			dlg3.LoadData(this);
			ret = clsAppGlobals.ShowModule(dlg3, caller);
			dlg3.Dispose();
			if (ret == DialogResult.Retry)
				goto again2;
			if (ret == DialogResult.OK)
				saveChoices();
		}

		/// <summary>
		/// The copy step of the setup wizard: dlgDistFull copies the application into
		/// DistributeFolder; on OK Root holds the tree of the copied files. Retry means Back.
		/// </summary>
		public DialogResult Start(Form caller)
		{
			bForPackage = true;
			dlgDistFull dlg = new dlgDistFull();
			dlg.LoadData(this);
			DialogResult ret = clsAppGlobals.ShowModule(dlg, caller);
			dlg.Dispose();
			if (ret == DialogResult.OK)
			{
				// the copied application files always go into the package
				Root = new DistFolder(null, enumFolderCategory.Mandatory);
				Root.Folder = DistributeFolder;
				Root.FillApplicationFiles();
			}
			return ret;
		}

		private void saveChoices()
		{
			try
			{
				clsAppReg reg = new clsAppReg(REG_KEY);
				reg.SetRegValue(ITEM_Folder, sDistributeFolder);
				reg.SetRegValue(ITEM_Extra, bNeedExtraFiles);
				reg.SetRegValue(ITEM_Setup, bNeedSetupFiles);
				reg.SetRegValue(ITEM_SetupSource, sSetupSource);
				reg.SetRegValue(ITEM_CD, bRunFromCD);
			}
			catch
			{
			}
		}
		#endregion

		#region folder checks
		/// <summary>
		/// The distribution folder is given, exists (it is made when missing), and is neither the
		/// application's folder nor the program's folder.
		/// </summary>
		public bool CheckDistributionFolder()
		{
			string s = sDistributeFolder.Trim();
			if (s.Length == 0)
				return false;
			string sErr;
			if (!CheckMakeDir(s, out sErr))
				return false;
			string full = normalize(s);
			if (frmMain.sPrjFile != null && frmMain.sPrjFile.Length > 0)
			{
				if (full == normalize(Path.GetDirectoryName(Path.GetFullPath(frmMain.sPrjFile))))
					return false;
			}
			if (full == normalize(Path.GetDirectoryName(Application.ExecutablePath)))
				return false;
			return true;
		}

		private static string normalize(string s)
		{
			return Path.GetFullPath(s).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToLower();
		}

		/// <summary>The distribution folder already holds files or folders.</summary>
		public bool FolderNotEmpty()
		{
			if (!Directory.Exists(sDistributeFolder))
				return false;
			return Directory.GetFileSystemEntries(sDistributeFolder).Length > 0;
		}

		/// <summary>
		/// Makes folderOld (with its parents) when it does not exist. True with folderNew empty
		/// (callers read it as an error text); false with folderNew holding the error text.
		/// </summary>
		public static bool CheckMakeDir(string folderOld, out string folderNew)
		{
			if (folderOld == null || folderOld.Trim().Length == 0)
			{
				folderNew = "No folder given";
				return false;
			}
			try
			{
				if (!Directory.Exists(folderOld))
					Directory.CreateDirectory(folderOld);
				folderNew = "";
				return true;
			}
			catch (Exception e)
			{
				folderNew = "Could not create folder " + folderOld + ". " + e.Message;
				return false;
			}
		}

		/// <summary>
		/// An empty temporary folder to collect the files of a CAB in; "" with error set when it
		/// cannot be made.
		/// </summary>
		public static string getTmpCabFolder(out string error)
		{
			error = "";
			string s = Path.Combine(Path.GetTempPath(), "EPCab" + Process.GetCurrentProcess().Id.ToString());
			try
			{
				if (Directory.Exists(s))
					Directory.Delete(s, true);
				Directory.CreateDirectory(s);
				return s;
			}
			catch (Exception e)
			{
				error = e.Message;
				return "";
			}
		}

		/// <summary>
		/// The names (lower case) of the program's own files in its folder: the program, the
		/// libraries it is built from, its databases and tools. The other files there are extra
		/// performer files.
		/// </summary>
		public string[] SysFiles()
		{
			ArrayList list = new ArrayList();
			Assembly asm = typeof(clsDistribution).Assembly;
			list.Add(Path.GetFileName(asm.Location).ToLower());
			string sDir = Path.GetDirectoryName(asm.Location);
			foreach (AssemblyName an in asm.GetReferencedAssemblies())
			{
				string f = an.Name + ".dll";
				if (File.Exists(Path.Combine(sDir, f)))
					list.Add(f.ToLower());
			}
			string[] own = new string[] { "ep.exe", "update.exe", "monitor.exe", "install.exe", "cabarc.exe",
				"autorun.exe", "autorun.inf", "ep.prj0", "eplib.mdb", "dist.mdb", "epui.mdb", "ep.exe.config",
				"setupfiles.jpg", "ep.jpg", "installlib.dll", "installlib_98.dll", "update.exe.config", "monitor.exe.config",
				"install.exe.config", "cabarc.exe.config", "autorun.exe.config" };
			for (int i = 0; i < own.Length; i++)
			{
				if (!list.Contains(own[i]))
					list.Add(own[i]);
			}
			// the stand-ins of the Windows libraries and the help pages belong to the program too
			foreach (string f in Directory.GetFiles(sDir))
			{
				string n = Path.GetFileName(f).ToLower();
				if ((n.StartsWith("lib") && n.EndsWith(".so")) || (n.StartsWith("menu") && n.EndsWith(".htm")))
				{
					if (!list.Contains(n))
						list.Add(n);
				}
			}
			string[] ret = new string[list.Count];
			list.CopyTo(ret);
			return ret;
		}
		#endregion

		#region CAB files
		/// <summary>
		/// The file name pattern of the delta releases of release ReleaseName of the open
		/// application: &lt;application&gt;_&lt;release&gt;_&lt;time&gt;.cab (clsDeltaRelease.MakeDistribution).
		/// </summary>
		public static string GetDeltaFilePattern(string ReleaseName)
		{
			return Path.GetFileNameWithoutExtension(frmMain.sPrjFile) + "_" + ReleaseName + "_*.cab";
		}

		/// <summary>
		/// Packs every file under sFolder, with its path relative to sFolder, into CAB file
		/// sCabFile. 0 on success; otherwise msg tells why.
		/// </summary>
		public static int MakeCabFile(string sFolder, string sCabFile, out string msg)
		{
			msg = "";
			if (!Directory.Exists(sFolder))
			{
				msg = "Folder not found: " + sFolder;
				return 2;
			}
			string[] files = Directory.GetFiles(sFolder, "*", SearchOption.AllDirectories);
			if (files.Length == 0)
			{
				msg = "There are no files to put into " + sCabFile;
				return 3;
			}
			string sCab = Path.GetFullPath(sCabFile);
			string sDir = Path.GetDirectoryName(sCab);
			if (!CheckMakeDir(sDir, out msg))
				return 4;
			msg = "";
			if (File.Exists(sCab))
				File.Delete(sCab);
			string root = WinUtil.MakePath(Path.GetFullPath(sFolder));
			System.Text.StringBuilder args = new System.Text.StringBuilder();
			args.Append("-c ");
			args.Append(quote(sCab));
			for (int i = 0; i < files.Length; i++)
			{
				string rel = Path.GetFullPath(files[i]).Substring(root.Length);
				args.Append(' ');
				args.Append(quote(rel));
			}
			int r = runCabTool(args.ToString(), root, out msg);
			if (r == 0 && !File.Exists(sCab))
			{
				msg = "Cab file not found: " + sCab;
				r = 1;
			}
			return r;
		}

		/// <summary>
		/// Unpacks CAB file sFile into sFolder, keeping the paths it holds. 0 on success.
		/// </summary>
		public static ushort ExtractCabFile(string sFolder, string sFile, out string sErr)
		{
			sErr = "";
			if (!File.Exists(sFile))
			{
				sErr = "File not found: " + sFile;
				return 2;
			}
			if (!CheckMakeDir(sFolder, out sErr))
				return 4;
			sErr = "";
			int r = runCabTool("-x " + quote(Path.GetFullPath(sFile)) + " -C " + quote(Path.GetFullPath(sFolder)), sFolder, out sErr);
			if (r < 0 || r > ushort.MaxValue)
				r = 1;
			return (ushort)r;
		}

		/// <summary>
		/// One argument in quotes, as the command line is split: backslashes are doubled only
		/// before a quote.
		/// </summary>
		private static string quote(string s)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder("\"");
			int nBack = 0;
			foreach (char c in s)
			{
				if (c == '\\')
				{
					nBack++;
					continue;
				}
				if (c == '"')
				{
					sb.Append('\\', nBack * 2 + 1);
					sb.Append('"');
				}
				else
				{
					sb.Append('\\', nBack);
					sb.Append(c);
				}
				nBack = 0;
			}
			sb.Append('\\', nBack * 2);
			sb.Append('"');
			return sb.ToString();
		}

		private static int runCabTool(string args, string workDir, out string msg)
		{
			msg = "";
			ProcessStartInfo psi = new ProcessStartInfo(CAB_TOOL, args);
			psi.UseShellExecute = false;
			psi.CreateNoWindow = true;
			psi.RedirectStandardError = true;
			psi.RedirectStandardOutput = true;
			psi.WorkingDirectory = workDir;
			try
			{
				using (Process p = Process.Start(psi))
				{
					string sOut = p.StandardOutput.ReadToEnd();
					string sErr = p.StandardError.ReadToEnd();
					p.WaitForExit();
					if (p.ExitCode != 0)
					{
						msg = CAB_TOOL + " " + args + "\r\n" + sErr + sOut;
					}
					return p.ExitCode;
				}
			}
			catch (Exception e)
			{
				msg = "Could not run " + CAB_TOOL + ": " + e.Message;
				return -1;
			}
		}
		#endregion

		#region copying the application
		/// <summary>
		/// Copies the application into dlgCopy.sFolder0: the application file, with every file
		/// its pages, performers, actions and databases use copied beside it (dlgCopy) and the
		/// paths in the copy changed to point there. In a delta (dlgCopy.bDelta) only what changed
		/// since the last release is kept. With bMakeCab the folder is packed into sCabFile.
		/// errTag: 1 the CAB could not be made, 2 sErr tells the error, 3 cancelled.
		/// </summary>
		internal bool CopyAppFiles(dlgCopyDistFiles dlgCopy, Form caller, clsPrjDB dbPrj, ref string sCabFile, bool bMakeCab,
			out string sErr, out int errTag, fnOnProgress onProgress)
		{
			sErr = "";
			errTag = 0;
			bool bCancel = false;
			string sPrj = frmMain.sPrjFile;
			if (sPrj == null || !File.Exists(sPrj))
			{
				sErr = "Application file not found: " + sPrj;
				errTag = 2;
				return false;
			}
			if (!CheckMakeDir(dlgCopy.sFolder0, out sErr))
			{
				errTag = 2;
				return false;
			}
			sErr = "";
			string sTarget = Path.Combine(dlgCopy.sFolder0, Path.GetFileName(sPrj));
			// in a delta the application file goes only when it changed after the last release
			bool bPrjChanged = !dlgCopy.bDelta || File.GetLastWriteTime(sPrj) > lastRelease;
			try
			{
				report(onProgress, sPrj, ref bCancel);
				File.Copy(sPrj, sTarget, true);
				File.SetAttributes(sTarget, FileAttributes.Normal);
				dbPrj.Open(sTarget);
				// the application object and its performers
				report(onProgress, "Application", ref bCancel);
				clsApp app = dbPrj.LoadAppObject();
				if (app != null && dlgCopy.CopyApp(app))
				{
					app.Changed = true;
					dbPrj.SaveAppData(app);
				}
				// the pages with their performers
				ArrayList pageIDs = new ArrayList();
				clsADODB db = new clsADODB(sTarget, "Admin", "<db-password>");
				clsRec rec = db.GetRecords("SELECT PageID FROM [Page]");
				while (rec.dr.Read())
				{
					pageIDs.Add(clsADODB.safeRecInt32(rec.dr, 0));
				}
				rec.Close();
				for (int i = 0; i < pageIDs.Count && !bCancel; i++)
				{
					EPForm page = dbPrj.readPageObj((int)pageIDs[i]);
					if (page == null)
						continue;
					report(onProgress, page.InstanceName, ref bCancel);
					bool bChanged = dlgCopy.CopyFiles((IProperties)page);
					if (copyChildren(dlgCopy, page))
						bChanged = true;
					if (bChanged)
					{
						page.Changed = true;
						dbPrj.SavePage(page);
					}
				}
				// the actions' file parameters
				ArrayList acts = new ArrayList();
				rec = dbPrj.GetAllActions();
				while (rec.dr.Read())
				{
					acts.Add(dbPrj.ReadAction(null, rec));
				}
				rec.Close();
				for (int i = 0; i < acts.Count && !bCancel; i++)
				{
					clsAction act = acts[i] as clsAction;
					if (act == null)
						continue;
					EPForm pg;
					if (dlgCopy.CopyFiles(act, out pg))
					{
						dbPrj.SaveActParams(act);
					}
				}
				// the databases the application connects to
				if (!bCancel && frmMain.objMainForm != null)
				{
					EPConnectionString[] conns = frmMain.objMainForm.GetDBConnections();
					if (conns != null && conns.Length > 0)
					{
						Databaseistributors dists = new Databaseistributors();
						for (int i = 0; i < conns.Length; i++)
						{
							dists.addConnect(conns[i]);
						}
						if (dists.Count > 0)
						{
							report(onProgress, "Databases", ref bCancel);
							dlgDistDB dlgDB = new dlgDistDB();
							dlgDB.LoadData(dists, dlgCopy, dbPrj);
							clsAppGlobals.ShowModule(dlgDB, caller);
							dlgDB.Dispose();
						}
					}
				}
			}
			catch (Exception e)
			{
				sErr = e.Message;
				errTag = 2;
				return false;
			}
			if (bCancel)
			{
				errTag = 3;
				return false;
			}
			if (!bPrjChanged)
			{
				// unchanged: the receivers keep their copy; only the changed files go
				try
				{
					File.Delete(sTarget);
				}
				catch
				{
				}
			}
			if (bMakeCab)
			{
				report(onProgress, sCabFile, ref bCancel);
				string msg;
				int r = MakeCabFile(dlgCopy.sFolder0, sCabFile, out msg);
				// a delta with nothing changed makes no cab: "" tells the caller there were no changes
				if (r == 3 && dlgCopy.bDelta)
					sCabFile = "";
				else if (r != 0)
				{
					sErr = msg;
					errTag = (r == 3) ? 2 : 1;
					return false;
				}
			}
			return true;
		}

		private static bool copyChildren(dlgCopyDistFiles dlgCopy, Control parent)
		{
			bool bRet = false;
			for (int i = 0; i < parent.Controls.Count; i++)
			{
				IProperties p = parent.Controls[i] as IProperties;
				if (p != null && dlgCopy.CopyFiles(p))
					bRet = true;
				if (copyChildren(dlgCopy, parent.Controls[i]))
					bRet = true;
			}
			return bRet;
		}

		private static void report(fnOnProgress onProgress, string sInfo, ref bool bCancel)
		{
			if (onProgress != null)
			{
				bool b;
				onProgress(sInfo, out b);
				if (b)
					bCancel = true;
			}
			Application.DoEvents();
		}
		#endregion
	}
}
