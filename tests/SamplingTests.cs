using System;
using System.Threading;
using System.Threading.Tasks;
using MySQLGlance.Engine;
using Xunit;

namespace MySQLGlance.Tests
{
    public class SamplingTests
    {
        [Fact]
        public void SaveCallsWriteEachSnapshotIntoItsTable()
        {
            // The second connection runs a query so the server has another session whose activity
            // the snapshots can record.
            using (var other = Server.Open())
            using (var connection = Server.Open())
            {
                Server.Execute(other, "select 1");
                var store = Server.NewStore();
                var view = new PerfView(connection, store);

                view.SaveMetrics8();
                view.SaveWaitGlobalByLatency();
                view.SaveTopStatement();
                view.SaveLockWait();
                view.SaveProcessList();
                view.SaveAsh();

                // Each of these tables is expected to hold at least one row after the saves.
                foreach (var table in new[] { "metrics8", "waits_global_by_latency", "statement_analysis", "session", "ash" })
                {
                    Assert.True(Server.Count(store, table) > 0, table + " is empty");
                }
                // No transaction holds a row lock in this test, so the lock-wait table is expected
                // to stay empty.
                Assert.Equal(0, Server.Count(store, "innodb_lock_waits"));
            }
        }

        [Fact]
        public async Task LiveLockWaitShowsTheWaitingAndTheBlockingProcess()
        {
            using (var blocker = Server.Open())
            using (var waiter = Server.Open())
            using (var connection = Server.Open())
            {
                // The blocker leaves its transaction open after the FOR UPDATE select, so it keeps
                // the row lock on id 1.
                Server.Execute(blocker, "create database if not exists glance_test;" +
                    "create table if not exists glance_test.locks (id int primary key, v int) engine=InnoDB;" +
                    "insert ignore into glance_test.locks values (1, 0);" +
                    "start transaction; select v from glance_test.locks where id=1 for update;");
                // This update blocks on that lock in the background, for at most 20 seconds.
                var waiting = Task.Run(() => Server.Execute(waiter, "set innodb_lock_wait_timeout=20; update glance_test.locks set v=v+1 where id=1"));
                var view = new PerfView(connection, Server.NewStore());
                // Polls up to 50 times, 100 ms apart (about 5 seconds), until the wait becomes
                // visible.
                for (int i = 0; i < 50 && view.GetLockWait().Rows.Count == 0; i++)
                {
                    Thread.Sleep(100);
                }

                view.SaveLockWait();
                var locks = view.ViewLock();
                // Releasing the lock only after the snapshot is read keeps the wait visible to it,
                // and lets the waiting update finish.
                Server.Execute(blocker, "rollback");
                await waiting;

                // Each reported pid must match the server thread of the matching connection.
                Assert.Equal((ulong)waiter.ServerThread, Convert.ToUInt64(locks.Rows[0]["waiting_pid"]));
                Assert.Equal((ulong)blocker.ServerThread, Convert.ToUInt64(locks.Rows[0]["blocking_pid"]));
            }
        }
    }
}
