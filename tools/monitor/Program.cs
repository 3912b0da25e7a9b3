// monitor.exe: watches a running application for ep.exe: "monitor.exe "<application file>"",
// started by frmMain.StartScreenUpload when the information upload schedule (Runtime settings) asks
// for screen upload or crash detection. Its settings and its window handle are shared with the
// program through WindowsUtility.clsScreenUpload. Every Interval minutes it puts a picture of the
// screen and the device health report (DevicesInfo) into the "ScreenUpload" folder beside the
// application; with crash detection on, when the program ends without closing the monitor first it
// writes the crash to the log there and starts the application again. It ends when the program
// closes it (WM_CLOSE, or its handle cleared in the shared settings).
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using WindowsUtility;

namespace EP.Monitor
{
	public class frmMonitor : Form
	{
		private const int WM_USER = 0x0400;
		/// <summary>The program is alive (posted every minute while crash detection is on).</summary>
		private const int WM_ALIVE = WM_USER + 3;
		/// <summary>The settings changed.</summary>
		private const int WM_CONFIG = WM_USER + 101;
		/// <summary>The program counts as hung when it has not said it is alive for this long.</summary>
		private const int HUNG_MINUTES = 3;

		private string sPrjFile = "";
		private string sFolder = "";
		private int nMyHandle = 0;
		private int nParent = 0;
		private DateTime dtLastUpload = DateTime.MinValue;
		private DateTime dtLastAlive = DateTime.Now;
		private bool bAliveMessages = false;
		private string sLastInfo = "";
		private Timer timer1;
		private clsScreenUpload objSettings = new clsScreenUpload();

		public frmMonitor(string prjFile)
		{
			sPrjFile = prjFile;
			string sDir = Path.GetDirectoryName(Path.GetFullPath(prjFile));
			sFolder = Path.Combine(sDir, "ScreenUpload");
			nParent = parentProcessID();
			this.Text = "Monitor";
			this.ShowInTaskbar = false;
			this.WindowState = FormWindowState.Minimized;
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Size = new Size(1, 1);
			this.Opacity = 0;
			timer1 = new Timer();
			timer1.Interval = 5000;
			timer1.Tick += new EventHandler(timer1_Tick);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.Hide();
			// the program finds a running monitor by this handle
			nMyHandle = this.Handle.ToInt32();
			objSettings.hWnd = nMyHandle;
			timer1.Enabled = true;
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_ALIVE)
			{
				bAliveMessages = true;
				dtLastAlive = DateTime.Now;
			}
			else if (m.Msg == WM_CONFIG)
			{
				// settings are read from the shared store on every tick
				dtLastUpload = DateTime.MinValue;
			}
			base.WndProc(ref m);
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// the program closes the monitor by clearing (or replacing) its handle
			if (objSettings.hWnd != nMyHandle)
			{
				Close();
				return;
			}
			if (!objSettings.Start && !objSettings.CrashDetect)
			{
				objSettings.hWnd = 0;
				Close();
				return;
			}
			if (objSettings.CrashDetect && programGone())
			{
				onCrash();
				return;
			}
			if (objSettings.Start && DateTime.Now >= dtLastUpload.AddMinutes(objSettings.Interval))
			{
				dtLastUpload = DateTime.Now;
				upload();
			}
		}

		/// <summary>
		/// The program has ended (its process is gone) or, when it reports that it is alive, has
		/// not done so for a while.
		/// </summary>
		private bool programGone()
		{
			if (bAliveMessages && DateTime.Now > dtLastAlive.AddMinutes(HUNG_MINUTES))
				return true;
			if (nParent <= 0)
				return false;
			try
			{
				Process p = Process.GetProcessById(nParent);
				return p.HasExited;
			}
			catch (ArgumentException)
			{
				return true;
			}
			catch (InvalidOperationException)
			{
				return true;
			}
		}

		private void log(string sFile, string s)
		{
			try
			{
				Directory.CreateDirectory(sFolder);
				File.AppendAllText(Path.Combine(sFolder, sFile), DateTime.Now.ToString("u") + " " + s + Environment.NewLine);
			}
			catch
			{
			}
		}

		private string appName
		{
			get { return Path.GetFileNameWithoutExtension(sPrjFile); }
		}

		/// <summary>The screen as a picture, and the device health report when it changed.</summary>
		private void upload()
		{
			try
			{
				Directory.CreateDirectory(sFolder);
				Rectangle r = Screen.PrimaryScreen.Bounds;
				using (Bitmap bmp = new Bitmap(r.Width, r.Height))
				{
					using (Graphics g = Graphics.FromImage(bmp))
					{
						g.CopyFromScreen(r.Location, Point.Empty, r.Size);
					}
					bmp.Save(Path.Combine(sFolder, appName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png"), ImageFormat.Png);
				}
			}
			catch (Exception e)
			{
				log(appName + "_monitor.log", "screen: " + e.Message);
			}
			string sInfo = objSettings.DevicesInfo;
			if (sInfo.Length > 0 && sInfo != sLastInfo)
			{
				sLastInfo = sInfo;
				log(appName + "_health.log", Environment.NewLine + sInfo);
			}
		}

		/// <summary>
		/// The program ended without closing the monitor: the crash is logged and the application
		/// started again (its new run starts a new monitor).
		/// </summary>
		private void onCrash()
		{
			timer1.Enabled = false;
			log(appName + "_monitor.log", "the application ended unexpectedly; starting it again");
			objSettings.hWnd = 0;
			try
			{
				string sEP = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ep.exe");
				ProcessStartInfo psi;
				if (Type.GetType("Mono.Runtime") != null)
					psi = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + sEP + "\" \"" + sPrjFile + "\"");
				else
					psi = new ProcessStartInfo(sEP, "\"" + sPrjFile + "\"");
				psi.UseShellExecute = false;
				psi.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(sPrjFile));
				Process.Start(psi);
			}
			catch (Exception e)
			{
				log(appName + "_monitor.log", "restart: " + e.Message);
			}
			Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			timer1.Enabled = false;
			if (objSettings.hWnd == nMyHandle)
				objSettings.hWnd = 0;
			base.OnClosed(e);
		}

		private static int parentProcessID()
		{
			try
			{
				string sStat = "/proc/" + Process.GetCurrentProcess().Id.ToString() + "/stat";
				if (!File.Exists(sStat))
					return 0;
				string s = File.ReadAllText(sStat);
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

	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			string sPrj = string.Join(" ", args).Trim().Trim('"');
			if (sPrj.Length == 0)
			{
				Console.Error.WriteLine("usage: monitor \"<application file>\"");
				return 1;
			}
			Application.Run(new frmMonitor(sPrj));
			return 0;
		}
	}
}
