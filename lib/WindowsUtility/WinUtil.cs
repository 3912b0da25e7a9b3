// WinUtil: the program's helpers for paths, files, processes, windows, logging, encryption and the
// machine identity, done with what Mono and Linux offer.
// Stand-ins for what only the Windows shell does (said here and in the README):
//  - FileAssociate writes the association as registry values (HKCU\Software\Classes) and nothing else;
//  - CreateDesktopShortcut / CreateProgramItemShortcut write a .desktop launcher file (desktop folder,
//    ~/.local/share/applications/<group>) instead of a shell link;
//  - Enterkiosk / Exitkiosk only record and log the kiosk state: the operating system's task switching
//    is not locked;
//  - IsWindow / GetWindowText / PostMessage reach only the windows of this process.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WindowsUtility
{
	public class WinUtil
	{
		public const int WM_CLOSE = 0x0010;
		public const int WM_USER = 0x0400;

		/// <summary>
		/// Text buffer filled by GetWindowText.
		/// </summary>
		public struct STRINGBUFFER
		{
			public string szText;
		}

		#region registration buffer
		/// <summary>
		/// Offsets in RetBytes: 26/27 the user's language ID (little endian), 40-63 the location of this
		/// machine, 44 the registration level.
		/// </summary>
		public const int RETBYTES_LENGTH = 64;
		public const int RETBYTES_LANG = 26;
		public const int RETBYTES_LOCATION = 40;
		public const int RETBYTES_LEVEL = 44;

		private sbyte[] bs;

		/// <summary>
		/// Builds the registration buffer of this machine. No registration can be had here, so the
		/// registration level (byte 44) is 0: not registered and not ready for registration.
		/// </summary>
		public WinUtil()
		{
			bs = new sbyte[RETBYTES_LENGTH];
			int lang = System.Globalization.CultureInfo.CurrentUICulture.LCID & 0xFFFF;
			if (lang == 0x007F)	// the invariant culture: no language chosen, take US English
				lang = 0x0409;
			bs[RETBYTES_LANG] = unchecked((sbyte)(lang & 0xFF));
			bs[RETBYTES_LANG + 1] = unchecked((sbyte)((lang >> 8) & 0xFF));
			// location: the serial of the program's volume, then a digest of the machine identity
			uint serial = GetVolumeSerial(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
			bs[RETBYTES_LOCATION] = unchecked((sbyte)(serial & 0xFF));
			bs[RETBYTES_LOCATION + 1] = unchecked((sbyte)((serial >> 8) & 0xFF));
			bs[RETBYTES_LOCATION + 2] = unchecked((sbyte)((serial >> 16) & 0xFF));
			bs[RETBYTES_LOCATION + 3] = unchecked((sbyte)((serial >> 24) & 0xFF));
			bs[RETBYTES_LEVEL] = 0;
			byte[] id = machineDigest();
			int k = 0;
			for (int i = RETBYTES_LEVEL + 1; i < RETBYTES_LENGTH; i++)
			{
				bs[i] = unchecked((sbyte)id[k % id.Length]);
				k++;
			}
		}

		/// <summary>
		/// The registration buffer (a copy): language, location and registration level.
		/// </summary>
		public sbyte[] RetBytes
		{
			get
			{
				return (sbyte[])bs.Clone();
			}
		}

		private static byte[] machineDigest()
		{
			string s = Environment.MachineName;
			try
			{
				if (File.Exists("/etc/machine-id"))
					s += File.ReadAllText("/etc/machine-id").Trim();
			}
			catch
			{
			}
			using (SHA256 sha = SHA256.Create())
			{
				return sha.ComputeHash(Encoding.UTF8.GetBytes(s));
			}
		}
		#endregion

		#region paths and files
		/// <summary>
		/// The folder with a directory separator at the end, ready for a file name to be appended.
		/// An empty folder stays empty (the name is then relative to the current folder).
		/// </summary>
		public static string MakePath(string folder)
		{
			if (string.IsNullOrEmpty(folder))
				return "";
			char c = folder[folder.Length - 1];
			if (c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar)
				return folder;
			return folder + Path.DirectorySeparatorChar;
		}

		public static bool FileExists(string path)
		{
			return !string.IsNullOrEmpty(path) && File.Exists(path);
		}

		/// <summary>
		/// The system folder of the machine, the one the operating system reports. Linux reports
		/// none; there it is the user's application data folder (~/.config), the persistent folder the
		/// program can always write to, as it could write to the system folder. Returns the length of
		/// the text.
		/// </summary>
		public static int GetSystemDirectory(StringBuilder sb, int size)
		{
			string s = Environment.GetFolderPath(Environment.SpecialFolder.System);
			if (string.IsNullOrEmpty(s))
			{
				s = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				try
				{
					if (!Directory.Exists(s))
						Directory.CreateDirectory(s);
				}
				catch
				{
				}
			}
			if (size > 0 && s.Length > size - 1)
				s = s.Substring(0, size - 1);
			sb.Length = 0;
			sb.Append(s);
			return s.Length;
		}

		/// <summary>
		/// Makes sure a folder exists, creating it (and its parents) when missing. The other
		/// arguments are not used by the callers (always "", "", false).
		/// </summary>
		public static bool CheckMakeFolder(string folder, string sUser, string sPass, bool bSilent, out string sErr)
		{
			sErr = "";
			if (string.IsNullOrEmpty(folder))
			{
				sErr = "Folder not specified";
				return false;
			}
			try
			{
				if (!Directory.Exists(folder))
					Directory.CreateDirectory(folder);
				return true;
			}
			catch (Exception e)
			{
				sErr = e.Message;
				return false;
			}
		}

		/// <summary>
		/// CRC-32 (the zip polynomial) of the file's contents. 0 with sErr set when it cannot be read.
		/// </summary>
		public static uint GetFileCRC(string file, out string sErr)
		{
			sErr = "";
			try
			{
				uint crc = 0xFFFFFFFF;
				byte[] buf = new byte[65536];
				using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					int n;
					while ((n = fs.Read(buf, 0, buf.Length)) > 0)
					{
						for (int i = 0; i < n; i++)
							crc = crcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
					}
				}
				return crc ^ 0xFFFFFFFF;
			}
			catch (Exception e)
			{
				sErr = e.Message;
				return 0;
			}
		}

		private static readonly uint[] crcTable = makeCrcTable();
		private static uint[] makeCrcTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}
		#endregion

		#region volume serial
		[StructLayout(LayoutKind.Sequential)]
		private struct statvfs64
		{
			public ulong f_bsize;
			public ulong f_frsize;
			public ulong f_blocks;
			public ulong f_bfree;
			public ulong f_bavail;
			public ulong f_files;
			public ulong f_ffree;
			public ulong f_favail;
			public ulong f_fsid;
			public ulong f_flag;
			public ulong f_namemax;
			public int s0, s1, s2, s3, s4, s5;
		}

		[DllImport("libc", EntryPoint = "statvfs", SetLastError = true)]
		private static extern int statvfs(string path, out statvfs64 buf);

		/// <summary>
		/// The serial number of a volume: the file system's ID (statvfs f_fsid, made from the volume's
		/// UUID on disk file systems), else the device number of its mount. The volume is named by
		/// its root: a drive letter ("C", "C:"), "/" or a path on it. A root that starts the
		/// program's own path names the program's volume. 0 when no volume can be found.
		/// </summary>
		public static uint GetVolumeSerial(string drive)
		{
			string path = drive == null ? "" : drive.Trim();
			string appDir = AppDomain.CurrentDomain.BaseDirectory;
			if (path.Length == 0 || (appDir != null && appDir.StartsWith(path, StringComparison.Ordinal)))
				path = appDir;
			else if (path.Length <= 2 && char.IsLetter(path[0]))
				path = path.Substring(0, 1) + ":" + Path.DirectorySeparatorChar;	// a drive letter
			if (string.IsNullOrEmpty(path) || !(Directory.Exists(path) || File.Exists(path)))
				return 0;
			if (Environment.OSVersion.Platform == PlatformID.Unix && IntPtr.Size == 8)
			{
				try
				{
					statvfs64 st;
					if (statvfs(path, out st) == 0 && st.f_fsid != 0)
						return (uint)(st.f_fsid ^ (st.f_fsid >> 32));
				}
				catch
				{
				}
			}
			return mountDeviceNumber(path);
		}

		/// <summary>
		/// major:minor of the mount holding the path, from /proc/self/mountinfo, as (major &lt;&lt; 20) | minor.
		/// </summary>
		private static uint mountDeviceNumber(string path)
		{
			try
			{
				if (!File.Exists("/proc/self/mountinfo"))
					return 0;
				string full = Path.GetFullPath(path);
				string best = null;
				string dev = null;
				foreach (string line in File.ReadAllLines("/proc/self/mountinfo"))
				{
					string[] f = line.Split(' ');
					if (f.Length < 5)
						continue;
					string mp = f[4].Replace("\\040", " ");
					bool under = full == mp || mp == "/" ||
						full.StartsWith(mp.EndsWith("/") ? mp : mp + "/", StringComparison.Ordinal);
					if (under && (best == null || mp.Length >= best.Length))
					{
						best = mp;
						dev = f[2];
					}
				}
				if (dev == null)
					return 0;
				string[] mm = dev.Split(':');
				uint major = uint.Parse(mm[0]);
				uint minor = uint.Parse(mm[1]);
				return (major << 20) | (minor & 0xFFFFF);
			}
			catch
			{
				return 0;
			}
		}
		#endregion

		#region log
		/// <summary>
		/// The program's log file: EP/ep.log in the user's application data folder.
		/// </summary>
		public static string GetLogFilename()
		{
			string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EP");
			return Path.Combine(dir, "ep.log");
		}

		/// <summary>
		/// Appends a time-stamped line to the log file. Throws when the file cannot be written, so
		/// the caller can tell the user.
		/// </summary>
		public static void WriteLog(string szMsg)
		{
			string file = GetLogFilename();
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			lock (crcTable)
			{
				File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + szMsg + Environment.NewLine);
			}
		}
		#endregion

		#region processes
		/// <summary>
		/// Opens a file, program or web address (ShellExecute "open"). Above 32 means started.
		/// </summary>
		public static int spawn(IntPtr hWnd, string sFile, string sParam, string workFolder)
		{
			return ShellExecute(hWnd, "open", sFile, sParam, workFolder, 1);
		}

		// ShellExecute error codes
		const int SE_ERR_FNF = 2;
		const int SE_ERR_PNF = 3;
		const int SE_ERR_ACCESSDENIED = 5;
		const int SE_ERR_NOASSOC = 31;
		const int SE_STARTED = 42;

		/// <summary>
		/// Starts what a file name stands for, the way the shell does: a web or mail address or a
		/// document goes to the desktop's opener (xdg-open), a .NET program runs under Mono, a
		/// shell script under sh, any other program directly. Returns a value above 32 when it was
		/// started, else an error code (2 file not found, 3 folder not found, 5 access denied,
		/// 31 nothing to open it with). The verb and the show flag make no difference here.
		/// </summary>
		public static int ShellExecute(IntPtr hWnd, string sVerb, string sFile, string sParam, string sDir, int nShow)
		{
			string file = unquote(sFile);
			string args = sParam == null ? "" : sParam;
			if (file.Length == 0)
				return SE_ERR_FNF;
			ProcessStartInfo psi;
			if (isAddress(file))
			{
				psi = new ProcessStartInfo("xdg-open", quote(file));
			}
			else
			{
				string path = file;
				if (!Path.IsPathRooted(path) && !string.IsNullOrEmpty(sDir))
					path = Path.Combine(sDir, path);
				if (!File.Exists(path))
				{
					if (Directory.Exists(path))
						psi = new ProcessStartInfo("xdg-open", quote(path));
					else
					{
						string d = Path.GetDirectoryName(Path.GetFullPath(path));
						return Directory.Exists(d) ? SE_ERR_FNF : SE_ERR_PNF;
					}
				}
				else
				{
					string ext = Path.GetExtension(path).ToLowerInvariant();
					if (ext == ".exe")
					{
						if (!isManagedAssembly(path))
							return SE_ERR_NOASSOC;
						psi = new ProcessStartInfo(monoPath(), quote(path) + (args.Length > 0 ? " " + args : ""));
					}
					else if (ext == ".sh")
					{
						psi = new ProcessStartInfo("sh", quote(path) + (args.Length > 0 ? " " + args : ""));
					}
					else if (ext == ".cmd" || ext == ".bat" || ext == ".com" || ext == ".lnk" || ext == ".pif")
					{
						return SE_ERR_NOASSOC;
					}
					else if (ext.Length == 0)
					{
						psi = new ProcessStartInfo(path, args);
					}
					else
					{
						psi = new ProcessStartInfo("xdg-open", quote(path));
					}
				}
			}
			psi.UseShellExecute = false;
			if (!string.IsNullOrEmpty(sDir) && Directory.Exists(sDir))
				psi.WorkingDirectory = sDir;
			try
			{
				Process p = Process.Start(psi);
				if (p == null)
					return SE_ERR_NOASSOC;
				return SE_STARTED;
			}
			catch (System.ComponentModel.Win32Exception e)
			{
				if (e.NativeErrorCode == 2)
					return psi.FileName == "xdg-open" ? SE_ERR_NOASSOC : SE_ERR_FNF;
				return SE_ERR_ACCESSDENIED;
			}
			catch (Exception)
			{
				return SE_ERR_ACCESSDENIED;
			}
		}

		private static string unquote(string s)
		{
			if (s == null)
				return "";
			s = s.Trim();
			if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
				s = s.Substring(1, s.Length - 2);
			return s;
		}

		private static string quote(string s)
		{
			return "\"" + s.Replace("\"", "\\\"") + "\"";
		}

		private static bool isAddress(string s)
		{
			string l = s.ToLowerInvariant();
			return l.StartsWith("http://") || l.StartsWith("https://") || l.StartsWith("ftp://") ||
				l.StartsWith("mailto:") || l.StartsWith("file://") || l.StartsWith("www.");
		}

		private static bool isManagedAssembly(string path)
		{
			try
			{
				AssemblyName.GetAssemblyName(path);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The Mono runtime running this program, else "mono" from the PATH.
		/// </summary>
		private static string monoPath()
		{
			try
			{
				string s = Process.GetCurrentProcess().MainModule.FileName;
				if (!string.IsNullOrEmpty(s) && Path.GetFileName(s).StartsWith("mono", StringComparison.Ordinal))
					return s;
			}
			catch
			{
			}
			return "mono";
		}

		public static uint GetTickCount()
		{
			return unchecked((uint)Environment.TickCount);
		}
		#endregion

		#region windows
		private static Control windowOf(IntPtr h)
		{
			if (h == IntPtr.Zero)
				return null;
			try
			{
				return Control.FromHandle(h);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Non-zero when the handle is an open window of this process.
		/// </summary>
		public static int IsWindow(int hWnd)
		{
			Control c = windowOf(new IntPtr(hWnd));
			return (c != null && !c.IsDisposed) ? 1 : 0;
		}

		/// <summary>
		/// The caption of a window of this process, at most nMax-1 characters; empty otherwise.
		/// Returns the length of the text.
		/// </summary>
		public static int GetWindowText(IntPtr hWnd, out STRINGBUFFER buf, int nMax)
		{
			buf.szText = "";
			Control c = windowOf(hWnd);
			if (c == null || c.IsDisposed)
				return 0;
			string s = c.Text == null ? "" : c.Text;
			if (nMax > 0 && s.Length > nMax - 1)
				s = s.Substring(0, nMax - 1);
			buf.szText = s;
			return s.Length;
		}

		/// <summary>
		/// Queues a message to a window of this process; its window procedure gets it later on the
		/// window's thread (WM_CLOSE closes a form). false for a handle that is not one of this
		/// process's windows.
		/// </summary>
		public static bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam)
		{
			Control c = windowOf(hWnd);
			if (c == null || c.IsDisposed)
				return false;
			try
			{
				Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
				Type msgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
				if (xplat != null && msgType != null)
				{
					MethodInfo mi = xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
						null, new Type[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
					if (mi != null)
					{
						object r = mi.Invoke(null, new object[] { hWnd, Enum.ToObject(msgType, msg), new IntPtr(wParam), new IntPtr(lParam) });
						return r is bool ? (bool)r : true;
					}
				}
			}
			catch
			{
			}
			// no message queue to post to: deliver a close request through the control's thread
			if (msg == WM_CLOSE)
			{
				Form f = c as Form;
				if (f != null)
				{
					f.BeginInvoke(new MethodInvoker(f.Close));
					return true;
				}
			}
			return false;
		}

		private static int nCursorCount = 0;
		/// <summary>
		/// Shows or hides the mouse cursor; returns the display count (shown when 0 or more).
		/// </summary>
		public static int ShowCursor(bool bShow)
		{
			if (bShow)
			{
				nCursorCount++;
				Cursor.Show();
			}
			else
			{
				nCursorCount--;
				Cursor.Hide();
			}
			return nCursorCount;
		}
		#endregion

		#region kiosk
		private static bool bKiosk = false;
		/// <summary>
		/// Kiosk mode on. Stand-in: the operating system's task switching is not locked here; the
		/// state is recorded and logged, and the program's own full-screen handling does the rest.
		/// </summary>
		public static void Enterkiosk()
		{
			if (!bKiosk)
			{
				bKiosk = true;
				logQuiet("Kiosk mode on");
			}
		}

		/// <summary>
		/// Kiosk mode off (see Enterkiosk).
		/// </summary>
		public static void Exitkiosk()
		{
			if (bKiosk)
			{
				bKiosk = false;
				logQuiet("Kiosk mode off");
			}
		}

		private static void logQuiet(string s)
		{
			try
			{
				WriteLog(s);
			}
			catch
			{
			}
		}
		#endregion

		#region shell stand-ins
		/// <summary>
		/// Registers a file type for the program. Stand-in: writes the association the way the shell
		/// keeps it, as registry values under HKEY_CURRENT_USER\Software\Classes
		/// (ext = progId, progId = description, progId\shell\open\command = program "%1").
		/// </summary>
		public static void FileAssociate(string ext, string description, string exePath, string progId)
		{
			if (string.IsNullOrEmpty(ext) || string.IsNullOrEmpty(progId))
				return;
			RegistryKey classes = Registry.CurrentUser.CreateSubKey("Software\\Classes");
			try
			{
				RegistryKey k = classes.CreateSubKey(ext);
				k.SetValue("", progId);
				k.Close();
				k = classes.CreateSubKey(progId);
				k.SetValue("", description == null ? "" : description);
				k.Close();
				k = classes.CreateSubKey(progId + "\\shell\\open\\command");
				k.SetValue("", "\"" + exePath + "\" \"%1\"");
				k.Close();
			}
			finally
			{
				classes.Close();
			}
		}

		/// <summary>
		/// Puts a launcher for the program on the desktop. Stand-in for a shell link: a .desktop
		/// file named after the caption in the desktop folder. 0 on success.
		/// </summary>
		public static int CreateDesktopShortcut(string exePath, string sCaption, string sArgs, string sDescription, string sWorkDir, string sIconFile)
		{
			string dir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
			if (string.IsNullOrEmpty(dir))
				dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Desktop");
			return writeLauncher(dir, sCaption, exePath, sArgs, sDescription, sWorkDir, sIconFile, null);
		}

		/// <summary>
		/// Puts a launcher for the program in the programs menu under a group. Stand-in for a shell
		/// link: a .desktop file in ~/.local/share/applications/<group>. 0 on success.
		/// </summary>
		public static int CreateProgramItemShortcut(string exePath, string sArgs, string sName, string sWorkDir, string sGroup, string sItemName, string sIconFile)
		{
			string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".local");
			dir = Path.Combine(Path.Combine(dir, "share"), "applications");
			if (!string.IsNullOrEmpty(sGroup))
				dir = Path.Combine(dir, fileName(sGroup));
			string item = string.IsNullOrEmpty(sItemName) ? sName : sItemName;
			return writeLauncher(dir, item, exePath, sArgs, sName, sWorkDir, sIconFile, sGroup);
		}

		private static string fileName(string s)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				s = s.Replace(c, '_');
			return s.Trim();
		}

		private static int writeLauncher(string dir, string name, string exePath, string sArgs, string comment, string workDir, string icon, string category)
		{
			try
			{
				if (string.IsNullOrEmpty(name))
					return 2;
				if (!Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				string exec = isManagedAssembly(exePath) ? "mono \"" + exePath + "\"" : "\"" + exePath + "\"";
				if (!string.IsNullOrEmpty(sArgs))
					exec += " " + sArgs;
				StringBuilder sb = new StringBuilder();
				sb.Append("[Desktop Entry]\n");
				sb.Append("Type=Application\n");
				sb.Append("Name=").Append(name).Append('\n');
				if (!string.IsNullOrEmpty(comment))
					sb.Append("Comment=").Append(comment).Append('\n');
				sb.Append("Exec=").Append(exec).Append('\n');
				if (!string.IsNullOrEmpty(workDir))
					sb.Append("Path=").Append(workDir).Append('\n');
				if (!string.IsNullOrEmpty(icon))
					sb.Append("Icon=").Append(string.IsNullOrEmpty(workDir) ? icon : Path.Combine(workDir, icon)).Append('\n'); // a relative icon is in the working folder
				if (!string.IsNullOrEmpty(category))
					sb.Append("X-Group=").Append(category).Append('\n');
				sb.Append("Terminal=false\n");
				File.WriteAllText(Path.Combine(dir, fileName(name) + ".desktop"), sb.ToString());
				return 0;
			}
			catch (UnauthorizedAccessException)
			{
				return 5;
			}
			catch (Exception)
			{
				return 1;
			}
		}
		#endregion

		#region encryption
		private static readonly byte[] encryptSalt = new byte[] { 0x45, 0x50, 0x2D, 0x57, 0x69, 0x6E, 0x55, 0x74, 0x69, 0x6C, 0x2D, 0x73, 0x61, 0x6C, 0x74, 0x31 };

		private static Rijndael makeCipher(string key)
		{
			Rijndael r = new RijndaelManaged();
			r.BlockSize = 128;
			r.KeySize = 256;
			r.Mode = CipherMode.CBC;
			r.Padding = PaddingMode.PKCS7;
			Rfc2898DeriveBytes kd = new Rfc2898DeriveBytes(key == null ? "" : key, encryptSalt, 1000);
			r.Key = kd.GetBytes(32);
			return r;
		}

		/// <summary>
		/// Encrypts a text with a key (AES-256, key derived from the key text; a random IV in front of
		/// the cipher text) and puts the result, as Base64 text, in output. An empty text gives an
		/// empty result. DecryptString with the same key gives the text back.
		/// </summary>
		public static void EncryptString(string key, string plain, StringBuilder output)
		{
			output.Length = 0;
			if (string.IsNullOrEmpty(plain))
				return;
			using (Rijndael r = makeCipher(key))
			{
				r.GenerateIV();
				byte[] data = Encoding.UTF8.GetBytes(plain);
				byte[] enc;
				using (ICryptoTransform t = r.CreateEncryptor())
				{
					enc = t.TransformFinalBlock(data, 0, data.Length);
				}
				byte[] all = new byte[r.IV.Length + enc.Length];
				Buffer.BlockCopy(r.IV, 0, all, 0, r.IV.Length);
				Buffer.BlockCopy(enc, 0, all, r.IV.Length, enc.Length);
				output.Append(Convert.ToBase64String(all));
			}
		}

		/// <summary>
		/// Reverses EncryptString with the same key. An empty text, or one that was not made by
		/// EncryptString with this key, leaves output empty and returns false.
		/// </summary>
		public static bool DecryptString(string key, string cipher, StringBuilder output)
		{
			output.Length = 0;
			if (string.IsNullOrEmpty(cipher))
				return false;
			try
			{
				byte[] all = Convert.FromBase64String(cipher.Trim());
				if (all.Length < 32 || (all.Length % 16) != 0)
					return false;
				using (Rijndael r = makeCipher(key))
				{
					byte[] iv = new byte[16];
					Buffer.BlockCopy(all, 0, iv, 0, 16);
					r.IV = iv;
					byte[] plain;
					using (ICryptoTransform t = r.CreateDecryptor())
					{
						plain = t.TransformFinalBlock(all, 16, all.Length - 16);
					}
					output.Append(Encoding.UTF8.GetString(plain));
					return true;
				}
			}
			catch (FormatException)
			{
				return false;
			}
			catch (CryptographicException)
			{
				return false;
			}
		}
		#endregion
	}
}
