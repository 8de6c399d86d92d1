using MySQLGlance.Engine;
using Xunit;

namespace MySQLGlance.Tests
{
    public class SamplingTests
    {
        [Fact]
        public void SaveCallsWriteEachSnapshotIntoItsTable()
        {
            using (var other = Server.Open())
            using (var connection = Server.Open())
            {
                new MySql.Data.MySqlClient.MySqlCommand("select 1", other).ExecuteScalar();
                var store = Server.NewStore();
                var view = new PerfView(connection, store);

                view.SaveMetrics8();
                view.SaveWaitGlobalByLatency();
                view.SaveTopStatement();
                view.SaveLockWait();
                view.SaveProcessList();
                view.SaveAsh();

                foreach (var table in new[] { "metrics8", "waits_global_by_latency", "statement_analysis", "session", "ash" })
                {
                    Assert.True(Server.Count(store, table) > 0, table + " is empty");
                }
                Assert.Equal(0, Server.Count(store, "innodb_lock_waits"));
            }
        }
    }
}
