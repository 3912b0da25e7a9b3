using System;
using System.IO;

// The program keeps its state in statics (frmMain, clsAppGlobals): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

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
