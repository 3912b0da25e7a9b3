/*
 * Runs the program's real start in a child process. StartRunner is the entry point of
 * EP.Tests.exe, which StartTests launches under mono with a project file and an optional "save" or
 * "saveas" mode. The runner answers modal dialogs from a timer and prints lines such as "started
 * True" or "home page True", and the tests assert on that captured output. Running out of process
 * keeps the start-up's static state and its Environment.Exit out of the test host.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using EP;
using EPControl;
using Microsoft.CSharp;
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
            // args[0] is the project file; a second argument asks for a save after start, and a
            // third gives the Save-as name.
            frmMain.sPrjFile = args[0];
            // A WinForms Timer ticks on the UI thread inside the modal loops Start opens, so every
            // 300 ms it can close a dialog that would otherwise block Start.
            Timer answer = new Timer();
            answer.Interval = 300;
            answer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    // Only dlgAppType and the message-box form are answered, one dialog per tick;
                    // the return stops the loop right after a DialogResult is set.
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
            // The timer is stopped once Start returns, so no later dialog is answered by it.
            answer.Stop();
            frmMain main = frmMain.objMainForm;
            Console.WriteLine("started " + ok);
            if (ok)
            {
                Console.WriteLine("application performers " + string.Join(" ", Array.ConvertAll(frmMain.objApp.GetChildren(), c => c.InstanceName)));
                EPForm page = main.objPageRing.GetCurPage();
                Console.WriteLine("run mode " + clsAppGlobals.RunMode + ", run only " + clsAppGlobals.bRunOnly);
                // "home page True" needs a visible current page whose ID is the project's home
                // page ID and not 0.
                Console.WriteLine("home page " + (page != null && page.Visible && page.ID == main.objPrj.objPrj.nHomePageID && page.ID != 0));
                if (args.Length > 2)
                {
                    // Save as: the new name typed into the file dialog, then its Save button.
                    answer = new Timer();
                    answer.Interval = 300;
                    answer.Tick += delegate
                    {
                        foreach (Form f in Application.OpenForms)
                        {
                            // The save dialog is recognised by its content: an editable combo box
                            // for the name and a button whose text is Save, searched through
                            // nested controls.
                            ComboBox name = find(f, c => c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown) as ComboBox;
                            Button save = find(f, c => c is Button && c.Text == "Save") as Button;
                            if (f.Modal && name != null && save != null)
                            {
                                name.Text = args[2];
                                save.PerformClick();
                                return;
                            }
                            if (f.Modal && f.GetType().Name == "MessageBoxForm")
                            {
                                Console.WriteLine("message " + f.Text);
                                f.DialogResult = DialogResult.OK;
                                return;
                            }
                        }
                    };
                    answer.Start();
                    Console.WriteLine("saved as " + main.SaveAs() + " " + frmMain.sPrjFile);
                }
                else if (args.Length > 1)
                    main.Save();
            }
            Console.Out.Flush();
            // Output is flushed first so the parent process sees it; Environment.Exit then ends
            // the process even with forms or timers still alive.
            Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// Depth-first search that returns the first control matching p, checking each child before
        /// its own children, or null if none matches.
        /// </summary>
        private static Control find(Control parent, Predicate<Control> p)
        {
            foreach (Control c in parent.Controls)
            {
                Control r = p(c) ? c : find(c, p);
                if (r != null)
                    return r;
            }
            return null;
        }
    }

    public class StartTests
    {
        private static string start(params string[] args)
        {
            // Each argument is quoted, and the runner's executable is taken from the program
            // folder.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + TestFiles.ProgramFile("EP.Tests.exe") + "\" \"" + string.Join("\" \"", args) + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            StringBuilder sb = new StringBuilder();
            using (Process p = Process.Start(psi))
            {
                // Both streams go into one buffer under a lock, as the handlers are called on
                // other threads.
                p.OutputDataReceived += (o, e) => { lock (sb) sb.AppendLine(e.Data); };
                p.ErrorDataReceived += (o, e) => { lock (sb) sb.AppendLine(e.Data); };
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                // Waits up to two minutes and kills a hung run; the parameterless WaitForExit then
                // waits for the redirected output to finish arriving.
                if (!p.WaitForExit(120000))
                    p.Kill();
                p.WaitForExit();
            }
            lock (sb)
                return sb.ToString();
        }

        [Fact]
        public void NewFileOpensForDesignOnItsHomePageAndReadOnlyFileRunsRunOnly()
        {
            // An empty file given to the program is made from EP.PRJ0 and opened for design.
            string f = Path.Combine(TestFiles.NewFolder(), "shop.ezp");
            // An empty file, which the start makes into a new application.
            File.WriteAllBytes(f, new byte[0]);
            // The "save" argument makes args.Length 2, so the runner calls Save after start.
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

        [Fact]
        public void ApplicationPerformerOfADllOutsideTheProgramFolderIsThereWhenTheFileOpensAgain()
        {
            // A performer DLL in a folder of its own, which the program does not find by its name.
            CompilerParameters cp = new CompilerParameters(new string[] { "System.dll", "System.Windows.Forms.dll", TestFiles.ProgramFile("EPControl.dll"), TestFiles.ProgramFile("Performer.dll") },
                Path.Combine(TestFiles.NewFolder(), "OutsidePerformers.dll"));
            // The source declares a serializable Performer wrapping a WinForms Timer; it is
            // compiled into a new folder away from the program's files.
            CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp,
                "[System.Serializable] public class OutsideTimer : Performer.Performer { public OutsideTimer() : base(0, null, new System.Windows.Forms.Timer()) { } }");
            Assert.Empty(cr.Errors);
            frmMain main = ProjectTests.OpenApp();
            // The saved application holds one instance; the child process must list it by the name
            // Timer1 without asking for the application type.
            frmMain.objApp.AddNewChild((IPerformer)Activator.CreateInstance(cr.CompiledAssembly.GetType("OutsideTimer")));
            main.objPrj.SaveAppData(frmMain.objApp);
            string s = start(frmMain.sPrjFile);
            Assert.DoesNotContain("dialog dlgAppType", s);
            Assert.Contains("application performers Timer1", s);
        }

        [Fact]
        public void SaveAsCopiesUnderUpperCasedNameInTheChosenFolder()
        {
            string dir = TestFiles.NewFolder();
            string f = Path.Combine(dir, "shop.ezp");
            File.WriteAllBytes(f, new byte[0]);
            // The third argument selects Save as; the file is saved under its name in upper case,
            // SHOP2.EZP, and the original shop.ezp stays in place.
            string s = start(f, "saveas", Path.Combine(dir, "shop2.ezp"));
            Assert.Contains("saved as True " + Path.Combine(dir, "SHOP2.EZP"), s);
            Assert.True(File.Exists(Path.Combine(dir, "SHOP2.EZP")));
            Assert.True(File.Exists(f));
        }
    }
}
