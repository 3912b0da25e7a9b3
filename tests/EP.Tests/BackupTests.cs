/*
 * Checks that AutoBackup writes a daily copy of the file (suffix _D) on its first run, and on a
 * second run after the content changes keeps that daily copy and writes an hourly copy (suffix
 * _H).
 */
using System;
using System.IO;
using EP;
using Xunit;

namespace EP.Tests
{
    public class BackupTests
    {
        [Fact]
        public void AutoBackupKeepsDailyCopyThenHourlyCopy()
        {
            // A folder with a GUID in its name keeps each run's backup files apart.
            string dir = Path.Combine(Path.GetTempPath(), "epbk" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string f = Path.Combine(dir, "app.ezp");
            File.WriteAllText(f, "v1");
            new Backup().AutoBackup(f);
            Assert.Equal("v1", File.ReadAllText(f + "_D"));
            Assert.False(File.Exists(f + "_H"));
            File.WriteAllText(f, "v2");
            new Backup().AutoBackup(f);
            Assert.Equal("v1", File.ReadAllText(f + "_D"));
            Assert.Equal("v2", File.ReadAllText(f + "_H"));
            Directory.Delete(dir, true);
        }
    }
}
