using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>
    /// EP.Tests.exe run on its own: the program's start (EPApp.Start, as Main hands over to it) on the
    /// file given, in a process whose executable lies beside the program's files as ep.exe does. The
    /// dialogs it opens (application type, notices) are answered with OK; it prints what came up.
    /// </summary>
    public static class StartRunner
    {
        [STAThread]
        public static int Main(string[] args)
        {
            frmMain.sPrjFile = args[0];
            Timer answer = new Timer();
            answer.Interval = 300;
            answer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Modal && !f.IsDisposed && (f is dlgAppType || f.GetType().Name == "MessageBoxForm"))
                    {
                        Console.WriteLine("dialog " + f.GetType().Name);
                        f.DialogResult = DialogResult.OK;
                        return;
                    }
                }
            };
            answer.Start();
            bool ok = new EPApp("").Start();
            answer.Stop();
            frmMain main = frmMain.objMainForm;
            Console.WriteLine("started " + ok);
            if (ok)
            {
                EPForm page = main.objPageRing.GetCurPage();
                Console.WriteLine("run mode " + clsAppGlobals.RunMode + ", run only " + clsAppGlobals.bRunOnly);
                Console.WriteLine("home page " + (page != null && page.Visible && page.ID == main.objPrj.objPrj.nHomePageID && page.ID != 0));
                if (args.Length > 1)
                    main.Save();
            }
            Console.Out.Flush();
            Environment.Exit(0);
            return 0;
        }
    }

    public class StartTests
    {
        private static string start(params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + TestFiles.ProgramFile("EP.Tests.exe") + "\" \"" + string.Join("\" \"", args) + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                string err = "";
                p.ErrorDataReceived += (o, e) => err += e.Data + "\n";
                p.BeginErrorReadLine();
                string s = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return s + err;
            }
        }

        [Fact]
        public void NewFileOpensForDesignOnItsHomePageAndReadOnlyFileRunsRunOnly()
        {
            // An empty file given to the program is made from EP.PRJ0 and opened for design.
            string f = Path.Combine(TestFiles.NewFolder(), "shop.ezp");
            File.WriteAllBytes(f, new byte[0]);
            string s = start(f, "save");
            Assert.Contains("dialog dlgAppType", s);
            Assert.Contains("started True", s);
            Assert.Contains("run mode False, run only False", s);
            Assert.Contains("home page True", s);
            // The same application, read-only: it runs, and may only run.
            File.SetAttributes(f, FileAttributes.ReadOnly);
            s = start(f);
            Assert.DoesNotContain("dialog dlgAppType", s);
            Assert.Contains("run mode True, run only True", s);
            Assert.Contains("home page True", s);
            File.SetAttributes(f, FileAttributes.Normal);
        }
    }
}
