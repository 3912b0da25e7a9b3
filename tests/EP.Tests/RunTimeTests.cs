/*
 * Tests of the run-time side that point the program at a fresh folder, write receive-delta
 * settings through one clsScheduleReceiveDelta instance and read them back through new instances,
 * so the values outlive the object that set them. The receiver tests place cab files whose names
 * carry a release name and a time, then check which of them clsDeltaReceiver fetches or applies.
 * The kiosk test sets the application's exit code and presses the dialog's OK by reflection,
 * without showing the dialog.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EP;
using Xunit;

namespace EP.Tests
{
    /// <summary>Run time: the update schedule, receiving delta releases, kiosk exit.</summary>
    public class RunTimeTests
    {
        /// <summary>
        /// Gives each test its own folder and sets both the main form's and the registry helper's
        /// project path to app.ezp inside it; the file itself is not created here.
        /// </summary>
        private static string newApp(out string dir)
        {
            dir = TestFiles.NewFolder();
            string f = Path.Combine(dir, "app.ezp");
            frmMain.sPrjFile = f;
            WindowsUtility.clsAppReg.sPrjFile = f;
            return f;
        }

        /// <summary>
        /// Writes the settings through a throwaway instance and returns nothing, so callers read
        /// them back with new instances; the work folder is created first, under the test folder.
        /// </summary>
        private static void schedule(string dir, string lan, string release)
        {
            clsScheduleReceiveDelta s = new clsScheduleReceiveDelta();
            Directory.CreateDirectory(Path.Combine(dir, "work"));
            s.WorkFolder = Path.Combine(dir, "work");
            s.LANFolder = lan;
            s.DistMethod = enmDistMethod.LAN;
            s.ReleaseName = release;
        }

        [Fact]
        public void UpdateScheduleIsSavedAndReadBack()
        {
            string dir;
            newApp(out dir);
            schedule(dir, "/tmp/lan", "R1");
            clsScheduleReceiveDelta s = new clsScheduleReceiveDelta();
            EPControl.clsScheduleParams p = new EPControl.clsScheduleParams();
            p.nSchedule = EPControl.enumSchedule.everyDay;
            p.byHour = 7;
            p.byMinute = 30;
            p.bStart = true;
            s.Schedule = p;
            // A third instance, so these asserts pass only if what s and schedule wrote was stored
            // and read back.
            clsScheduleReceiveDelta r = new clsScheduleReceiveDelta();
            Assert.Equal(Path.Combine(dir, "work"), r.WorkFolder);
            Assert.Equal("/tmp/lan", r.LANFolder);
            Assert.Equal(enmDistMethod.LAN, r.DistMethod);
            Assert.Equal("R1", r.ReleaseName);
            Assert.Equal(EPControl.enumSchedule.everyDay, r.Schedule.nSchedule);
            Assert.Equal(7, r.Schedule.byHour);
            Assert.Equal(30, r.Schedule.byMinute);
            Assert.True(r.Schedule.bStart);
        }

        [Fact]
        public void ReceiverFetchesOnlyNewReleasesOfItsNameFromLanFolder()
        {
            string dir;
            newApp(out dir);
            string lan = Path.Combine(dir, "lan");
            Directory.CreateDirectory(lan);
            // Names follow app_<release>_year_month_day_hour_minute_second_n; with LastRelease at
            // 14 Dec 00:00, the 13 Dec file is older, Other is another release and the txt file is
            // not a cab, so exactly one file is fetched.
            File.WriteAllText(Path.Combine(lan, "app_R1_2026_12_14_10_00_00_0.cab"), "new");
            File.WriteAllText(Path.Combine(lan, "app_R1_2026_12_13_10_00_00_0.cab"), "old");
            File.WriteAllText(Path.Combine(lan, "app_Other_2026_12_14_10_00_00_0.cab"), "other");
            File.WriteAllText(Path.Combine(lan, "notes.txt"), "x");
            schedule(dir, lan, "R1");
            new clsScheduleReceiveDelta().LastRelease = new DateTime(2026, 12, 14, 0, 0, 0);

            int n;
            string err;
            // err is passed as the assert's message, so a failure shows the receiver's own text.
            Assert.True(new clsDeltaReceiver().Receive(out n, out err), err);
            Assert.Equal(1, n);
            string[] got = Directory.GetFiles(Path.Combine(dir, "work"));
            Assert.Single(got);
            Assert.Equal("app_R1_2026_12_14_10_00_00_0.cab", Path.GetFileName(got[0]));
            // a daily schedule receives once in its five-minute window, not at every tick
            EPControl.clsScheduleParams p = new EPControl.clsScheduleParams();
            p.nSchedule = EPControl.enumSchedule.everyDay;
            // The schedule is set to the current hour and minute, so the first check falls inside
            // the window and receives one release, while a second check in the same window
            // receives none.
            p.byHour = (byte)DateTime.Now.Hour;
            p.byMinute = (byte)DateTime.Now.Minute;
            new clsScheduleReceiveDelta().Schedule = p;
            clsDeltaReceiver d = new clsDeltaReceiver();
            Assert.True(d.CheckReceive(out n, out err), err);
            Assert.Equal(1, n);
            Assert.True(d.CheckReceive(out n, out err), err);
            Assert.Equal(0, n);
        }

        [Fact]
        public void ReceivedReleaseIsAppliedOverTheApplicationAndBackedUp()
        {
            string dir;
            string app = newApp(out dir);
            // A real application file sits in the folder, and the LAN folder is the folder itself;
            // the cab is built straight into the work folder, so ProcessReleases applies it with
            // no receive step.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EP.PRJ0"), app);
            schedule(dir, dir, "R1");
            string src = TestFiles.NewFolder();
            File.WriteAllText(Path.Combine(src, "added.txt"), "from the release");
            string cab = Path.Combine(dir, "work", "app_R1_2026_12_14_10_00_00_0.cab");
            string msg;
            Assert.Equal(0, clsDistribution.MakeCabFile(src, cab, out msg));

            int n;
            string err;
            Assert.True(new clsDeltaReceiver().ProcessReleases(out n, out err), err);
            Assert.Equal("", err);
            Assert.Equal(1, n);
            // After processing, the cab's file lies beside the application, the cab has been moved
            // to work/Backup, LastRelease is 10:00:00 from the cab's name, and the application was
            // backed up.
            Assert.Equal("from the release", File.ReadAllText(Path.Combine(dir, "added.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "work", "Backup", Path.GetFileName(cab))));
            Assert.False(File.Exists(cab));
            Assert.Equal(new DateTime(2026, 12, 14, 10, 0, 0), new clsScheduleReceiveDelta().LastRelease);
            Assert.True(Directory.GetFiles(clsDeltaReceiver.AppBackupFolder).Length > 0);
        }

        [Fact]
        public void FolderCheckGivesNoErrorTextOnSuccess()
        {
            string dir = TestFiles.NewFolder();
            string msg;
            Assert.True(clsDistribution.CheckMakeDir(dir, out msg));
            Assert.Equal("", msg);
            Assert.True(clsDistribution.CheckMakeDir(Path.Combine(dir, "a", "b"), out msg));
            Assert.Equal("", msg);
            Assert.True(Directory.Exists(Path.Combine(dir, "a", "b")));
            File.WriteAllText(Path.Combine(dir, "f"), "");
            // A folder cannot be made under a plain file, so the check fails and gives a non-empty
            // text.
            Assert.False(clsDistribution.CheckMakeDir(Path.Combine(dir, "f", "x"), out msg));
            Assert.NotEqual("", msg);
        }

        [Fact]
        public void ReceiverRefusesMissingLanFolderOrReleaseName()
        {
            string dir;
            newApp(out dir);
            schedule(dir, Path.Combine(dir, "nolan"), "R1");
            // The LAN folder does not exist yet; once it is created the parameters pass, and an
            // empty ReleaseName on the instance fails them again.
            Assert.False(new clsDeltaReceiver().IsParameterOK());
            Directory.CreateDirectory(Path.Combine(dir, "nolan"));
            Assert.True(new clsDeltaReceiver().IsParameterOK());
            clsDeltaReceiver d = new clsDeltaReceiver();
            d.ReleaseName = "";
            Assert.False(d.IsParameterOK());
        }

        [Fact]
        public void ReleaseTimeIsReadFromTheFileName()
        {
            string dir;
            newApp(out dir);
            // The last seven parts, 2026_12_14_10_05_06_7, become 10:05:06 and 7 milliseconds; a
            // name without them gives DateTime.MinValue.
            Assert.Equal(new DateTime(2026, 12, 14, 10, 5, 6, 7),
                clsDeltaReceiver.GetReleaseDateTime("/x/app_R1_2026_12_14_10_05_06_7.cab"));
            Assert.Equal(DateTime.MinValue, clsDeltaReceiver.GetReleaseDateTime("/x/app_R1_bad.cab"));
        }

        [Fact]
        public void KioskExitNeedsTheApplicationsExitCode()
        {
            frmMain.objApp = new clsApp();
            ((EPControl.IProperties)frmMain.objApp)[clsApp.ID_ExitCode].objProperty.setProperty("4711");
            using (dlgAskKiskExit dlg = new dlgAskKiskExit())
            {
                FieldInfo txt = typeof(dlgAskKiskExit).GetField("txtCode", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo ok = typeof(dlgAskKiskExit).GetMethod("btOK_Click", BindingFlags.NonPublic | BindingFlags.Instance);
                ((TextBox)txt.GetValue(dlg)).Text = "4711";
                ok.Invoke(dlg, new object[] { null, EventArgs.Empty });
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }
            // objApp is static, so it is cleared for the tests that follow.
            frmMain.objApp = null;
        }
    }
}
