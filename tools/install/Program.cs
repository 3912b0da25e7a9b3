// Install.exe: the installer of a package made by the setup wizard (Distribution > Application
// Distribute, installer package). It reads the package's autorun.inf ([autorun]: App, Title,
// Message, Picture, DefaultDir, Desktop, ProgramGroup, ProgramItem, Cabarc), shows the title,
// picture and message, unpacks <App>.cab into the chosen folder (gcab, Debian package "gcab"), and
// makes the desktop and program-menu launchers that start ep.exe on the application (ep.exe is
// found through the program's base path, HKEY_CURRENT_USER\Software\EP "Path").
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EP.Install
{
	public class frmInstall : Form
	{
		private PictureBox pictureBox1;
		private Label lblMessage;
		private Label lblFolder;
		private TextBox txtFolder;
		private Button btBrowse;
		private Button btInstall;
		private Button btCancel;
		private Label lblInfo;

		private string sPackage = "";
		private Hashtable autorun = new Hashtable();

		public frmInstall()
		{
			// The package folder is the installer's own folder, so autorun.inf, the picture and
			// the CAB are looked up next to it.
			sPackage = AppDomain.CurrentDomain.BaseDirectory;
			readAutorun(Path.Combine(sPackage, "autorun.inf"));
			InitializeComponent();
			this.Text = value("Title", "Application Setup");
			lblMessage.Text = value("Message", "");
			string sPic = value("Picture", "");
			if (sPic.Length > 0 && File.Exists(Path.Combine(sPackage, sPic)))
			{
				try
				{
					pictureBox1.Image = Image.FromFile(Path.Combine(sPackage, sPic));
				}
				catch
				{
				}
			}
			// The suggested folder comes from DefaultDir, else from App, else is "App", and is
			// then mapped to a local path.
			txtFolder.Text = localFolder(value("DefaultDir", value("App", "App")));
		}

		private void InitializeComponent()
		{
			this.pictureBox1 = new PictureBox();
			this.lblMessage = new Label();
			this.lblFolder = new Label();
			this.txtFolder = new TextBox();
			this.btBrowse = new Button();
			this.btInstall = new Button();
			this.btCancel = new Button();
			this.lblInfo = new Label();
			this.SuspendLayout();
			this.pictureBox1.Location = new Point(8, 8);
			this.pictureBox1.Size = new Size(120, 160);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
			this.lblMessage.Location = new Point(136, 8);
			this.lblMessage.Size = new Size(272, 112);
			this.lblFolder.Location = new Point(136, 128);
			this.lblFolder.Size = new Size(272, 16);
			this.lblFolder.Text = "Install into this folder:";
			this.txtFolder.Location = new Point(136, 146);
			this.txtFolder.Size = new Size(248, 20);
			this.btBrowse.Location = new Point(384, 146);
			this.btBrowse.Size = new Size(24, 20);
			this.btBrowse.Text = "...";
			this.btBrowse.Click += new EventHandler(this.btBrowse_Click);
			this.lblInfo.Location = new Point(8, 176);
			this.lblInfo.Size = new Size(400, 32);
			this.btInstall.Location = new Point(252, 212);
			this.btInstall.Size = new Size(75, 23);
			this.btInstall.Text = "Install";
			this.btInstall.Click += new EventHandler(this.btInstall_Click);
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(333, 212);
			this.btCancel.Size = new Size(75, 23);
			this.btCancel.Text = "Close";
			this.AcceptButton = this.btInstall;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(416, 244);
			this.Controls.AddRange(new Control[] { btCancel, btInstall, lblInfo, btBrowse, txtFolder, lblFolder, lblMessage, pictureBox1 });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}

		/// <summary>The [autorun] keys of the package's autorun.inf.</summary>
		private void readAutorun(string sFile)
		{
			if (!File.Exists(sFile))
				return;
			bool bSection = false;
			foreach (string line in File.ReadAllLines(sFile))
			{
				string s = line.Trim();
				if (s.StartsWith("["))
				{
					// Any section header switches reading on or off, so only keys under [autorun]
					// are kept. Keys are stored lowercased, and value lowercases its key too, so
					// lookups ignore case.
					bSection = s.ToLower() == "[autorun]";
					continue;
				}
				int k = s.IndexOf('=');
				// Lines with no '=' or with '=' first, such as blank lines, are skipped. A later
				// duplicate key replaces the earlier one.
				if (bSection && k > 0)
					autorun[s.Substring(0, k).Trim().ToLower()] = s.Substring(k + 1).Trim();
			}
		}

		private string value(string sKey, string sDefault)
		{
			object v = autorun[sKey.ToLower()];
			return v == null ? sDefault : v.ToString();
		}

		/// <summary>A Windows folder such as "c:\App" becomes a folder of that name in the home folder.</summary>
		private static string localFolder(string s)
		{
			// On Windows the folder is used as given.
			if (Path.DirectorySeparatorChar == '\\')
				return s;
			// For example, c:\Programs\App becomes c:/Programs/App, whose last part is App, so the
			// result is App in the personal folder. A bare "c:" leaves an empty name and falls
			// back to App.
			if (s.IndexOf(':') >= 0 || s.IndexOf('\\') >= 0)
			{
				string name = s.Replace('\\', '/').TrimEnd('/');
				name = name.Substring(name.LastIndexOf('/') + 1);
				if (name.IndexOf(':') >= 0)
					name = name.Substring(name.IndexOf(':') + 1);
				if (name.Length == 0)
					name = "App";
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name);
			}
			return s;
		}

		private void btBrowse_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.ShowNewFolderButton = true;
			if (Directory.Exists(txtFolder.Text))
				dlg.SelectedPath = txtFolder.Text;
			if (dlg.ShowDialog(this) == DialogResult.OK)
				txtFolder.Text = dlg.SelectedPath;
		}

		private void btInstall_Click(object sender, EventArgs e)
		{
			string sApp = value("App", "");
			string sCab = Path.Combine(sPackage, sApp + ".cab");
			string sFolder = txtFolder.Text.Trim();
			// A package without an App key or without its CAB stops here with a message.
			if (sApp.Length == 0 || !File.Exists(sCab))
			{
				MessageBox.Show(this, "File not found: " + sCab, this.Text);
				return;
			}
			// An empty folder box does nothing and shows no message.
			if (sFolder.Length == 0)
				return;
			try
			{
				Directory.CreateDirectory(sFolder);
				ProcessStartInfo psi = new ProcessStartInfo("gcab", "-x \"" + sCab + "\" -C \"" + sFolder + "\"");
				psi.UseShellExecute = false;
				psi.RedirectStandardError = true;
				using (Process p = Process.Start(psi))
				{
					// Standard error is read to the end before WaitForExit, since a full
					// redirected pipe could otherwise block gcab.
					string sErr = p.StandardError.ReadToEnd();
					p.WaitForExit();
					if (p.ExitCode != 0)
					{
						MessageBox.Show(this, sErr, this.Text);
						return;
					}
				}
				// the CAB tool goes along when the application receives updates (Cabarc=1)
				if (value("Cabarc", "0") == "1" && File.Exists(Path.Combine(sPackage, "cabarc.exe")))
					File.Copy(Path.Combine(sPackage, "cabarc.exe"), Path.Combine(sFolder, "cabarc.exe"), true);
				// the application file keeps its own extension (".ezp" as a rule)
				string sPrj = Path.Combine(sFolder, sApp + ".ezp");
				// If no .ezp file was unpacked, the first file named after the application with
				// any extension is used. When none is found, the .ezp path is kept.
				if (!File.Exists(sPrj))
				{
					string[] fs = Directory.GetFiles(sFolder, sApp + ".*");
					if (fs.Length > 0)
						sPrj = fs[0];
				}
				lblInfo.Text = "Installed in " + sFolder + ". " + makeLaunchers(sPrj, sFolder);
				// After success, Install is disabled and Close reads Finish, so the dialog is left
				// through the cancel button.
				btInstall.Enabled = false;
				btCancel.Text = "Finish";
			}
			catch (Exception err)
			{
				MessageBox.Show(this, err.Message, this.Text);
			}
		}

		/// <summary>The launchers that start ep.exe on the installed application.</summary>
		private string makeLaunchers(string sPrj, string sFolder)
		{
			string sEP = "";
			RegistryKey key = Registry.CurrentUser.OpenSubKey(WindowsUtility.WinUtilEP.BaseKey, false);
			if (key != null)
			{
				object v = key.GetValue("Path");
				key.Close();
				if (v != null)
					sEP = Path.Combine(v.ToString(), "ep.exe");
			}
			// Without a registered base path or an ep.exe in it, no launcher is made, and the
			// returned sentence reports this in the info label.
			if (sEP.Length == 0 || !File.Exists(sEP))
				return "The program that runs it (ep.exe) was not found, so no launcher was made.";
			string sArgs = "\"" + sPrj + "\"";
			string sDesktop = value("Desktop", "");
			// Each launcher is made only when its key is set, and its arguments carry the
			// application path in quotes.
			if (sDesktop.Length > 0)
				WindowsUtility.WinUtil.CreateDesktopShortcut(sEP, sDesktop, sArgs, sDesktop, sFolder, "");
			string sItem = value("ProgramItem", "");
			if (sItem.Length > 0)
				WindowsUtility.WinUtil.CreateProgramItemShortcut(sEP, sArgs, value("App", sItem), sFolder, value("ProgramGroup", ""), sItem, "");
			return "Launchers made.";
		}
	}

	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			// Main always returns 0, whatever happened in the dialog.
			new frmInstall().ShowDialog();
			return 0;
		}
	}
}
