/*
 * Checks the program's packed stored values: clsADODB's pipe-separated time stamp and its PopPipe
 * splitter, the time read from a backup file name, and breakpoints saved and loaded per project.
 */
using System;
using EP;
using Xunit;

namespace EP.Tests
{
    /// <summary>The program's own packed values: database time stamps, backup names, debugger breakpoints.</summary>
    public class StoredValueTests
    {
        [Fact]
        public void TimeStampSurvivesStringFormAndBadTextGivesMinValue()
        {
            DateTime dt = new DateTime(2021, 3, 2, 9, 5, 7, 40);
            string s = clsADODB.Time2String(dt);
            // Time2String writes seven parts without leading zeros, so 9 hours and 5 minutes
            // appear as 9 and 5; a string of only two parts reads back as MinValue.
            Assert.Equal("2021|3|2|9|5|7|40", s);
            Assert.Equal(dt, clsADODB.String2Time(s));
            Assert.Equal(DateTime.MinValue, clsADODB.String2Time("2021|3"));
            string rest = "|a||b";
            // PopPipe returns the text up to the next pipe, which is empty between adjacent pipes,
            // and the last piece leaves rest empty.
            Assert.Equal("", clsADODB.PopPipe(ref rest));
            Assert.Equal("a", clsADODB.PopPipe(ref rest));
            Assert.Equal("", clsADODB.PopPipe(ref rest));
            Assert.Equal("b", clsADODB.PopPipe(ref rest));
            Assert.Equal("", rest);
        }

        [Fact]
        public void BackupTimeIsReadFromBackupFileName()
        {
            // sPrjFile is set to a project named shop, the prefix of the backup name that precedes
            // the six time parts.
            frmMain.sPrjFile = "/apps/shop.ezp";
            DateTime dt = clsDeltaReceiver.getBackupAppTime("/apps/AppBackup/shop_2024_03_02_09_05_07.ezp");
            Assert.Equal(new DateTime(2024, 3, 2, 9, 5, 7), dt);
        }

        [Fact]
        public void BreakPointsAreKeptAcrossSaveAndLoad()
        {
            // A new random project name keeps these breakpoints apart from other tests.
            WindowsUtility.clsAppReg.sPrjFile = "bp" + Guid.NewGuid().ToString("N");
            BreakPoints bps = new BreakPoints();
            bps.AddBreakPoint(7, 3, false);
            bps.AddBreakPoint(7, 4, true);
            bps.AddBreakPoint(9, 1, false);
            // Deleting removes the breakpoint again, so it is not found after loading.
            bps.DeleteBreakPoint(9, 1, false);
            // a list with more than 20 held actions and one in its ELSE branch
            for (int a = 100; a <= 120; a++)
                bps.AddBreakPoint(8, a, false);
            bps.AddBreakPoint(8, 5, true);
            BreakPoints.SaveBreakPoints(bps);
            BreakPoints loaded = BreakPoints.LoadBreakPoints();
            // A breakpoint is matched by list, action and ELSE flag together, so action 4 without
            // the flag is not a breakpoint.
            Assert.True(loaded.IsAtBreakPoint(7, 3, false));
            Assert.True(loaded.IsAtBreakPoint(7, 4, true));
            Assert.False(loaded.IsAtBreakPoint(7, 4, false));
            Assert.False(loaded.IsAtBreakPoint(9, 1, false));
            Assert.True(loaded.IsAtBreakPoint(8, 120, false));
            Assert.True(loaded.IsAtBreakPoint(8, 5, true));
            // Saving null clears the stored breakpoints, and loading then gives null.
            BreakPoints.SaveBreakPoints(null);
            Assert.Null(BreakPoints.LoadBreakPoints());
        }
    }
}
