// update.exe: the updater that ep.exe starts when received delta releases are to be applied
// (frmMain.tmApplyDelta_Tick): "update.exe /U<window>_<exit code>_<Y|N>_"<application file>"".
// It waits until the instance that started it has ended (so that none of the application's files
// is still in use), then starts ep.exe from its own folder with the same /U command; that run
// (EPStartup.PreProcess) unpacks the releases into the application's folder and opens the
// application again.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace EP.Update
{
	public static class Program
	{
		/// <summary>Longest wait for the instance that started the update to end.</summary>
		private const int WAIT_SECONDS = 60;

		public static int Main(string[] args)
		{
			string sCommand = string.Join(" ", args).Trim();
			if (!sCommand.StartsWith("/U"))
			{
				Console.Error.WriteLine("usage: update /U<window>_<exit code>_<Y|N>_\"<application file>\"");
				return 1;
			}
			waitForCaller();
			string sDir = AppDomain.CurrentDomain.BaseDirectory;
			string sEP = Path.Combine(sDir, "ep.exe");
			if (!File.Exists(sEP))
			{
				Console.Error.WriteLine("not found: " + sEP);
				return 2;
			}
			// the application file is handed on quoted, as ep.exe expects it
			string sArgs = requote(args);
			ProcessStartInfo psi;
			if (Type.GetType("Mono.Runtime") != null)
			{
				// under Mono a .NET program is started through the runtime that runs this one
				string sMono = Process.GetCurrentProcess().MainModule.FileName;
				psi = new ProcessStartInfo(sMono, "\"" + sEP + "\" " + sArgs);
			}
			else
			{
				psi = new ProcessStartInfo(sEP, sArgs);
			}
			psi.UseShellExecute = false;
			psi.WorkingDirectory = Directory.GetCurrentDirectory();
			try
			{
				Process.Start(psi);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("could not start " + sEP + ": " + e.Message);
				return 3;
			}
			return 0;
		}

		/// <summary>
		/// The command as received, with the application file in quotes again (the shell took
		/// them off when it split the arguments).
		/// </summary>
		private static string requote(string[] args)
		{
			string s = string.Join(" ", args).Trim();
			int n = 0;
			int i = 0;
			// the file follows the third '_' of /U<window>_<exit code>_<Y|N>_
			for (; i < s.Length && n < 3; i++)
			{
				if (s[i] == '_')
					n++;
			}
			if (n < 3)
				return s;
			string sFile = s.Substring(i).Trim().Trim('"');
			return s.Substring(0, i) + "\"" + sFile + "\"";
		}

		/// <summary>
		/// Waits until the process that started the updater (the exiting instance) has ended. Its
		/// process is found from this one's parent where the system tells it (/proc); otherwise a
		/// short fixed wait lets it close.
		/// </summary>
		private static void waitForCaller()
		{
			int nParent = parentProcessID();
			if (nParent <= 0)
			{
				Thread.Sleep(3000);
				return;
			}
			try
			{
				Process p = Process.GetProcessById(nParent);
				p.WaitForExit(WAIT_SECONDS * 1000);
			}
			catch (ArgumentException)
			{
				// already ended
			}
			catch (InvalidOperationException)
			{
			}
		}

		private static int parentProcessID()
		{
			try
			{
				string sStat = "/proc/" + Process.GetCurrentProcess().Id.ToString() + "/stat";
				if (!File.Exists(sStat))
					return 0;
				string s = File.ReadAllText(sStat);
				// pid (name) state ppid ...; the name may hold spaces, so read after the last ')'
				int k = s.LastIndexOf(')');
				string[] parts = s.Substring(k + 2).Split(' ');
				return int.Parse(parts[1]);
			}
			catch
			{
				return 0;
			}
		}
	}
}
