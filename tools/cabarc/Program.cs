// cabarc.exe: makes, lists and unpacks CAB files with the command line the setup wizard's packages
// expect (cabarc [-r] [-p] N <cab> <files...> | L <cab> | X <cab> [<folder>]); the work is done by
// gcab (Debian package "gcab").
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace EP.Cabarc
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool bRecurse = false;
			bool bPaths = false;
			int i = 0;
			// Leading options are read until the first argument without a dash. Unknown options
			// are skipped, and i ends at the command letter.
			for (; i < args.Length && args[i].StartsWith("-"); i++)
			{
				string o = args[i].ToLower();
				if (o == "-r")
					bRecurse = true;
				else if (o == "-p")
					bPaths = true;
			}
			// At least a command and a CAB name must follow the options.
			if (i + 1 >= args.Length)
			{
				Console.Error.WriteLine("usage: cabarc [-r] [-p] N <cab> <files...> | L <cab> | X <cab> [<folder>]");
				return 1;
			}
			string cmd = args[i].ToUpper();
			string cab = args[i + 1];
			ArrayList gcab = new ArrayList();
			if (cmd == "N")
			{
				gcab.Add("-c");
				// Without -p, -n is passed to gcab so stored names lose their folder part.
				if (!bPaths)
					gcab.Add("-n");
				gcab.Add(cab);
				for (int k = i + 2; k < args.Length; k++)
				{
					// Backslashes in Windows-style arguments become the local separator before
					// files are expanded.
					addFiles(gcab, args[k].Replace('\\', Path.DirectorySeparatorChar), bRecurse);
				}
			}
			else if (cmd == "L")
			{
				gcab.Add("-t");
				gcab.Add(cab);
			}
			else if (cmd == "X")
			{
				gcab.Add("-x");
				gcab.Add(cab);
				gcab.Add("-C");
				// Without a folder argument, files are unpacked into the current directory.
				gcab.Add(i + 2 < args.Length ? args[i + 2].Replace('\\', Path.DirectorySeparatorChar) : ".");
			}
			else
			{
				Console.Error.WriteLine("unknown command: " + args[i]);
				return 1;
			}
			return run(gcab);
		}

		/// <summary>A file, or the files a wildcard or (with -r) a folder stands for.</summary>
		private static void addFiles(ArrayList list, string spec, bool bRecurse)
		{
			if (Directory.Exists(spec))
			{
				if (bRecurse)
				{
					foreach (string f in Directory.GetFiles(spec, "*", SearchOption.AllDirectories))
						list.Add(f);
				}
				// A folder without -r adds nothing.
				return;
			}
			string dir = Path.GetDirectoryName(spec);
			string pattern = Path.GetFileName(spec);
			// A wildcard is matched in its own folder, or in the current one if none is given. The
			// leading ./ that such results carry is removed.
			if (pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0)
			{
				if (dir.Length == 0)
					dir = ".";
				foreach (string f in Directory.GetFiles(dir, pattern, bRecurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
					list.Add(f.StartsWith("./") ? f.Substring(2) : f);
				return;
			}
			// A plain name is passed on even if the file does not exist, leaving gcab to report
			// it.
			list.Add(spec);
		}

		private static int run(ArrayList args)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (string a in args)
			{
				if (sb.Length > 0)
					sb.Append(' ');
				// Each argument is quoted and its inner quotes are escaped, so names with spaces
				// reach gcab whole.
				sb.Append('"').Append(a.Replace("\"", "\\\"")).Append('"');
			}
			ProcessStartInfo psi = new ProcessStartInfo("gcab", sb.ToString());
			psi.UseShellExecute = false;
			try
			{
				using (Process p = Process.Start(psi))
				{
					p.WaitForExit();
					return p.ExitCode;
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("could not run gcab: " + e.Message);
				// Exit code 2 separates a failed start from usage errors, which return 1;
				// otherwise gcab's own exit code is returned.
				return 2;
			}
		}
	}
}
