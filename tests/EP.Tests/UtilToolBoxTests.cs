/*
 * Checks that RegDataSource stores a connection string under the current application file and
 * reads it back with its name, text and AllowTop, and that another application file does not see
 * it. It also checks that the toolbox finds the test performer types and keeps its item count when
 * reloaded. Random application names keep each run's registry entries apart.
 */
using System;
using EP;
using EPControl;
using Xunit;

namespace EP.Tests
{
    /// <summary>The registry helpers and the toolbox as the program uses them.</summary>
    public class UtilToolBoxTests
    {
        [Fact]
        public void ConnectionRegistryCopyBelongsToItsApplicationAndGoesWithTheKey()
        {
            EPConnectionString c = new EPConnectionString();
            c.ConnectionID = 4;
            c.Name = "Stock";
            c.SetString(0, "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/data/stock.mdb");
            c.AllowTop = false;
            // A new GUID-based name makes it unlikely that an earlier entry for connection 4
            // already exists under this application.
            string app1 = "a" + Guid.NewGuid().ToString("N");
            WindowsUtility.clsAppReg.sPrjFile = app1;
            new RegDataSource(c).SaveConnectionString();

            EPConnectionString back = new EPConnectionString();
            back.ConnectionID = 4;
            RegDataSource rd = new RegDataSource(back);
            Assert.True(rd.HasConnectionString);
            rd.GetConnectionString();
            Assert.Equal("Stock", back.Name);
            Assert.Equal(c.GetString(), back.GetString());
            Assert.False(back.AllowTop);

            // Another application file has its own copies.
            WindowsUtility.clsAppReg.sPrjFile = "b" + Guid.NewGuid().ToString("N");
            // Changing sPrjFile changes the key that RegDataSource reads, so the same connection
            // ID is not found there.
            Assert.False(new RegDataSource(back).HasConnectionString);
            WindowsUtility.clsAppReg.sPrjFile = app1;
            c.Name = "Stock2";
            new RegDataSource(c).SaveConnectionString();
            // Saving again under the same ID replaces the stored name.
            Assert.Equal("Stock2", new RegDataSource(c).GetRegValueString(RegDataSource.VAL_Name));
        }

        [Fact]
        public void ToolboxListsTheLoadedPerformerTypesAndKeepsThemWhenReloaded()
        {
            frmMain main = DataLanguageTests.OpenApp();
            Assert.NotNull(DataLanguageTests.LoadTestTypes(main));

            frmToolBox tb = new frmToolBox();
            Assert.True(tb.SelectPerformer("TestTable"));
            Assert.False(tb.SelectPerformer("NoSuchType"));
            tb.Dispose();

            EPToolBox.ToolBox box = new EPToolBox.ToolBox();
            ToolBoxPerformer tab = new ToolBoxPerformer();
            box.AddTab(tab);
            box.LoadItems();
            int n = tab.ItemCount;
            Assert.True(tab.SelectPerformer("TestTable"));
            // Reloading must not duplicate items, so the count stays as it was after the first
            // load.
            box.LoadItems();
            Assert.Equal(n, tab.ItemCount);
            Assert.True(tab.SelectPerformer("TestTable"));
        }
    }
}
