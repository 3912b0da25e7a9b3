using System;
using System.IO;

// The program keeps its state in statics (frmMain, clsAppGlobals): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: EP.Tests.CleanSlate]

namespace EP.Tests
{
    /// <summary>A fresh folder under the temp folder, and the program files beside the test assembly.</summary>
    internal static class TestFiles
    {
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "eptest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string ProgramFile(string name)
        {
            // CodeBase: the test assembly runs from a shadow copy that holds nothing else.
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(TestFiles).Assembly.CodeBase).LocalPath), name);
        }

        /// <summary>A copy of a template database (EP.PRJ0, epLib.mdb ...) in a new folder.</summary>
        public static string CopyOf(string template, string name)
        {
            string f = Path.Combine(NewFolder(), name);
            File.Copy(ProgramFile(template), f);
            return f;
        }
    }
}

namespace EP.Tests
{
    /// <summary>
    /// After each test its windows go: a main window left behind keeps its timers (the unlicensed notice,
    /// delta receiving), which would tick inside a later test's dialogs.
    /// </summary>
    public sealed class CleanSlateAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void After(System.Reflection.MethodInfo methodUnderTest)
        {
            System.Collections.Generic.List<System.Windows.Forms.Form> open = new System.Collections.Generic.List<System.Windows.Forms.Form>();
            foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
                open.Add(f);
            if (EP.frmMain.objMainForm != null)
                open.Add(EP.frmMain.objMainForm);
            EP.frmMain.objMainForm = null;
            foreach (System.Windows.Forms.Form f in open)
            {
                try { f.Dispose(); } catch { }
            }
        }
    }
}
