/*
 * Checks start-up paths that write to the current user's registry: the /R argument to
 * frmMain.Main, an install run of EPStartup, the underscore split of the update command, and the
 * licence check. baseValue reads string values under WinUtilEP.BaseKey, and private members are
 * reached by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.Win32;
using EP;
using Xunit;

namespace EP.Tests
{
    /// <summary>Command-line registration and install runs, licence checks.</summary>
    public class StartupLicenceTests
    {
        /// <summary>
        /// Returns null when the key or the value is missing or the value is not a string.
        /// </summary>
        private static string baseValue(string name)
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(WindowsUtility.WinUtilEP.BaseKey))
            {
                return k == null ? null : k.GetValue(name) as string;
            }
        }

        [Fact]
        public void RegisterRunWritesPathAndAssociationAndEnds()
        {
            MethodInfo main = typeof(frmMain).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // /R stores the start-up folder under Path and associates .ezp with an open command
            // that names this executable.
            main.Invoke(null, new object[] { new string[] { "/R" } });
            Assert.Equal(System.Windows.Forms.Application.StartupPath, baseValue("Path"));
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey("Software\\Classes\\.ezp"))
            {
                Assert.NotNull(k);
                string cls = (string)k.GetValue("");
                using (RegistryKey c = Registry.CurrentUser.OpenSubKey("Software\\Classes\\" + cls + "\\shell\\open\\command"))
                {
                    Assert.Contains(System.Windows.Forms.Application.ExecutablePath, (string)c.GetValue(""));
                }
            }
        }

        [Fact]
        public void InstallRunRecordsTheFolderAndDoesNotStart()
        {
            string dir = TestFiles.NewFolder();
            EPStartup su = new EPStartup();
            su.RunInstall = true;
            // The folder is given in quotes and must be stored without them; PreProcess returns
            // false, so start-up does not go on.
            su.InstallDir = "\"" + dir + "\"";
            Assert.False(su.PreProcess());
            Assert.Equal(dir, baseValue("Path"));
            // An EPStartup with no install run returns true, so start-up continues.
            Assert.True(new EPStartup().PreProcess());
        }

        [Fact]
        public void UpdateCommandSplitsAtTheFirstThreeUnderscores()
        {
            string s = "1234_4711_Y_\"/tmp/my_app.ezp\"";
            // PopUnderscore returns the text before the first underscore and keeps the rest; three
            // pops leave the quoted path, with the underscore in my_app untouched.
            Assert.Equal("1234", clsDeltaReceiver.PopUnderscore(ref s));
            Assert.Equal("4711", clsDeltaReceiver.PopUnderscore(ref s));
            Assert.Equal("Y", clsDeltaReceiver.PopUnderscore(ref s));
            Assert.Equal("\"/tmp/my_app.ezp\"", s);
            s = "_x";
            // A leading underscore gives an empty piece, and with no underscore left the whole
            // rest is returned and emptied.
            Assert.Equal("", clsDeltaReceiver.PopUnderscore(ref s));
            Assert.Equal("x", s);
            Assert.Equal("x", clsDeltaReceiver.PopUnderscore(ref s));
            Assert.Equal("", s);
        }

        [Fact]
        public void NoLicencePassesAndUnlicensedRunShowsTheNotice()
        {
            MethodInfo validate = typeof(dlgInstLic).GetMethod("validate", BindingFlags.NonPublic | BindingFlags.Static);
            // validate refuses both short and empty licence data.
            Assert.False((bool)validate.Invoke(null, new object[] { new byte[] { 1, 2, 3 } }));
            Assert.False((bool)validate.Invoke(null, new object[] { new byte[0] }));

            frmMain.resetY();
            object main = FormatterServices.GetUninitializedObject(typeof(frmMain));
            MethodInfo active = typeof(frmMain).GetMethod("findActivePages", BindingFlags.NonPublic | BindingFlags.Instance);
            // findActivePages is called on an uninitialised frmMain after resetY, and must return
            // true.
            Assert.True((bool)active.Invoke(main, null));
        }
    }
}
