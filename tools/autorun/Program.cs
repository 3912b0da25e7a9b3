// Autorun.exe: the start program of a full release (Distribution > Full release), opened by the
// release's Autorun.inf. A release made to run from CD holds the application file itself: ep.exe
// (found through HKEY_CURRENT_USER\Software\EP "Path", as Install.exe finds it) is started on it.
// Otherwise the application is packed in Applications\<project>.cab, installed with File > Install
// applications; the user is told so.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EP.Autorun
{
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			string[] apps = Directory.GetFiles(dir, "*.ezp", SearchOption.AllDirectories);
			if(apps.Length == 0)
			{
				MessageBox.Show("The applications of this release are in " + Path.Combine(dir, "Applications")
					+ ". Install them with File > Install applications.", "Autorun");
				return 1;
			}
			string ep = null;
			RegistryKey key = Registry.CurrentUser.OpenSubKey(WindowsUtility.WinUtilEP.BaseKey, false);
			if(key != null)
			{
				object v = key.GetValue("Path");
				key.Close();
				if(v != null)
					ep = Path.Combine(v.ToString(), "ep.exe");
			}
			if(ep == null || !File.Exists(ep))
			{
				MessageBox.Show("The program that runs " + Path.GetFileName(apps[0]) + " (ep.exe) is not installed; install it from the Setup folder.", "Autorun");
				return 2;
			}
			ProcessStartInfo psi = Environment.OSVersion.Platform == PlatformID.Unix
				? new ProcessStartInfo("mono", "\"" + ep + "\" \"" + apps[0] + "\"")
				: new ProcessStartInfo(ep, "\"" + apps[0] + "\"");
			psi.UseShellExecute = false;
			Process.Start(psi);
			return 0;
		}
	}
}
