/*
 * Checks how PerfView reads back history written in the sampler's table layout. Each test saves
 * rows stamped with times on one day and then queries by time. PerfView gets a null MySQL
 * connection, so only history paths run. The expected values are worked out from the saved
 * numbers. The tests cover how a target time picks the nearest snapshot, the 30 s and two-minute
 * windows, and deltas between snapshots. They also cover filtering and pivots, a failed write, and
 * the transposed table.
 */
using System;
using System.Data;
using System.Linq;
using MySQLGlance.Engine;
using Xunit;
using static MySQLGlance.Tests.Server;

namespace MySQLGlance.Tests
{
    /// <summary>History written as the sampler writes it, read back at times before 10 o'clock.</summary>
    public class HistoryTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty store.
        /// </summary>
        private readonly SQLite store = NewStore();
        private readonly PerfView view;

        public HistoryTests()
        {
            // With no connection, any path that queries MySQL would fail, so the tests only touch
            // history.
            view = new PerfView(null, store);
        }

        /// <summary>
        /// Writes one metrics8 snapshot: seven variable rows sharing the same sysdate, as one
        /// sample does.
        /// </summary>
        private void SaveMetrics(string time, string commit, string rollback, string reads, string writes,
            string redo, string connected, string running)
        {
            const string columns = "variable_name,variable_value,sysdate";
            Save(view, "metrics8", columns,
                new object[] { "handler_commit", commit, At(time) },
                new object[] { "handler_rollback", rollback, At(time) },
                new object[] { "os_data_reads", reads, At(time) },
                new object[] { "os_data_writes", writes, At(time) },
                new object[] { "innodb_os_log_written", redo, At(time) },
                new object[] { "threads_connected", connected, At(time) },
                new object[] { "threads_running", running, At(time) });
        }

        [Fact]
        public void LoadRatesArePerSecondBetweenTheNearestSnapshots()
        {
            SaveMetrics("09:05:00", "100", "0", "10", "0", "0", "3", "1");
            SaveMetrics("09:05:10", "150", "10", "30", "10", "20971520", "4", "2");

            // Both targets resolve to the nearest snapshots, 09:05:10 and 09:05:00, 10 s apart.
            // TPS is ((150-100)+(10-0))/10 = 6, and IOPS is ((30-10)+(10-0))/10 = 3. Redo is
            // 20971520 bytes, which is 20 MiB, over 10 s, giving 2. The thread counts are the
            // later snapshot's values, 4 and 2, not rates.
            var rates = new SampleDiff(new Sample(store, At("09:05:11")), new Sample(store, At("09:05:01")));
            Assert.Equal(10m, rates.v_sampl_time);
            Assert.Equal(6m, rates.tps);
            Assert.Equal(3m, rates.iops);
            Assert.Equal(2m, rates.innodb_os_log_written);
            Assert.Equal(4m, rates.threads_connected);
            Assert.Equal(2m, rates.threads_running);

            // Both times resolve to the 09:05:10 snapshot. Comparing a snapshot with itself is
            // expected to give zero, including the thread count.
            var same = new SampleDiff(new Sample(store, At("09:05:09")), new Sample(store, At("09:05:12")));
            Assert.Equal(0m, same.tps);
            Assert.Equal(0m, same.threads_connected);
        }

        [Fact]
        public void WaitEventsShareTheLatencyGrowthOverFifteenMinutes()
        {
            const string columns = "events,total_latency,sysdate";
            // The first snapshot has two events. The second, 15 minutes later, adds LOCK_open.
            Save(view, "waits_global_by_latency", columns,
                new object[] { "wait/io/file/innodb/innodb_data_file", 100L, At("09:00:00") },
                new object[] { "wait/lock/table/sql/handler", 200L, At("09:00:00") });
            Save(view, "waits_global_by_latency", columns,
                new object[] { "wait/io/file/innodb/innodb_data_file", 130L, At("09:15:00") },
                new object[] { "wait/lock/table/sql/handler", 270L, At("09:15:00") },
                new object[] { "wait/synch/mutex/sql/LOCK_open", 500L, At("09:15:00") });

            // With no argument the view uses the newest snapshot, 09:15, so both calls must agree.
            foreach (var waits in new[] { view.ViewWaitEvent(), view.ViewWaitEvent(At("09:15:00")) })
            {
                Assert.Equal(2, waits.Rows.Count);
                // Rows are ordered by latency growth: lock grew 270-200=70, ahead of io at
                // 130-100=30. LOCK_open has no earlier value, so it is left out. The middle column
                // is the event's class.
                Assert.Equal(new object[] { "wait/lock/table/sql/handler", "lock", 70L }, waits.Rows[0].ItemArray);
                Assert.Equal(new object[] { "wait/io/file/innodb/innodb_data_file", "io", 30L }, waits.Rows[1].ItemArray);
            }
        }

        [Fact]
        public void TopStatementsComeFromTheSnapshotNearestTheTarget()
        {
            const string columns = "digest,query,elapsed,full_scan,exec_count,rows_sent_avg,rows_examined_avg,rows_affected_avg,sysdate";
            Save(view, "statement_analysis", columns, new object[] { "d1", "SELECT 1", 1.5m, "", 3L, 1m, 1m, 0m, At("09:00:00") });
            Save(view, "statement_analysis", columns, new object[] { "d2", "SELECT * FROM t", 2.5m, "*", 5L, 9m, 9m, 0m, At("09:01:00") });

            // 09:00:50 is 10 s from the 09:01:00 snapshot and 50 s from 09:00:00, so only d2
            // appears.
            var top = view.ViewTopStatement(At("09:00:50"));
            Assert.Equal("d2", Assert.Single(top.Rows.Cast<DataRow>())["digest"]);
            // A full_scan of "*" is shown as "yes" and an empty one as "no". 09:00:10 picks d1,
            // which has an empty full_scan.
            Assert.Equal("yes", top.Rows[0]["full_scan"]);
            Assert.Equal("no", view.ViewTopStatement(At("09:00:10")).Rows[0]["full_scan"]);
        }

        [Fact]
        public void LockWaitsAtATimeAreShownWithinTwoMinutesOnly()
        {
            const string columns = "locked_table,locked_index,locked_type,waiting_trx_id,waiting_pid,waiting_query,blocking_trx_id,blocking_pid,blocking_query,sysdate";
            Save(view, "innodb_lock_waits", columns, new object[] { "`t`.`locks`", "PRIMARY", "RECORD", "13", 9L, "update locks", "12", 8L, "", At("09:10:00") });
            Save(view, "innodb_lock_waits", columns, new object[] { "`t`.`locks`", "PRIMARY", "RECORD", "11", 7L, "update locks", "10", 6L, "", At("09:00:00") });

            // 09:01:30 is 90 s from the 09:00 snapshot, so it is picked over 09:10 and is within
            // two minutes. 09:02:30 is 150 s and 450 s from the two snapshots, so no table is
            // returned.
            Assert.Equal(7L, view.ViewLock(At("09:01:30")).Rows[0]["waiting_pid"]);
            Assert.Null(view.ViewLock(At("09:02:30")));
        }

        [Fact]
        public void SessionsAtATimeLeaveOutTheSchedulerAndIdleOnes()
        {
            const string columns = "thd_id,conn_id,user,db,command,state,time,current_statement,last_statement,sysdate";
            Save(view, "session", columns,
                new object[] { 1L, 1L, "event_scheduler", "", "Daemon", "", 9L, "", "", At("09:00:00") },
                new object[] { 2L, 2L, "app@localhost", "shop", "Sleep", "", 5L, "", "select 1", At("09:00:00") },
                new object[] { 3L, 3L, "app@localhost", "shop", "Sleep", "", 5L, "", "flush tables", At("09:00:00") },
                new object[] { 4L, 4L, "app@localhost", "shop", "Query", "Sending data", 2L, "select * from t", "", At("09:00:00") });

            // The scheduler daemon is dropped, and so is the sleeping session whose last statement
            // was "select 1". The sleeping session that ran "flush tables" is kept, along with the
            // running query. thd_id comes back as thread_id.
            var sessions = view.ViewProcessList(At("09:00:30"));
            Assert.Equal(new[] { 3L, 4L }, sessions.Rows.Cast<DataRow>().Select(r => (long)r["thread_id"]).OrderBy(x => x));
            Assert.Equal(2, view.ViewProcessList().Rows.Count);
        }

        [Fact]
        public void AshCountsSixSamplesAMinuteAndPivotsByEvent()
        {
            const string columns = "EVENT_NAME,start_time,end_time,sysdate";
            for (int i = 0; i < 12; i++)
            {
                // Twelve select samples 5 s apart fill the 09:00 minute.
                Save(view, "ash", columns, new object[] { "statement/sql/select", At("09:00:00"), At("09:00:01"), At("09:00:00").AddSeconds(5 * i) });
            }
            for (int i = 0; i < 6; i++)
            {
                // Six more samples for each event: select starting at 09:01 and update starting at
                // 09:00.
                Save(view, "ash", columns,
                    new object[] { "statement/sql/select", At("09:01:00"), At("09:01:01"), At("09:01:00").AddSeconds(5 * i) },
                    new object[] { "statement/sql/update", At("09:00:00"), At("09:00:01"), At("09:00:00").AddSeconds(5 * i) });
            }

            var chart = view.ViewAshChart(At("09:01:30"));
            // Counts are samples divided by six per minute. Select at 09:00 has 12 samples, giving
            // 2; update has 6, giving 1.
            Assert.Equal(2L, chart.Rows[0]["cnt"]);
            Assert.Equal(chart.Rows.Count, view.ViewAshChart().Rows.Count);
            var pivot = PerfView.PivotEventsByTime(chart);
            // The pivot has one row per minute and a column per event, with counts as strings.
            // Update has no 09:01 samples, so that cell is DBNull.
            Assert.Equal(new object[] { "09:00", "2", "1" }, pivot.Rows[0].ItemArray);
            Assert.Equal(new object[] { "09:01", "1", DBNull.Value }, pivot.Rows[1].ItemArray);
        }

        [Fact]
        public void HistoryIsAvailableWithinThirtySecondsOfASnapshot()
        {
            SaveMetrics("09:05:00", "1", "0", "0", "0", "0", "1", "1");

            // 20 s after the snapshot is within 30 s, so the snapshot's own time comes back. 60 s
            // after gets DateTime(0).
            Assert.Equal(At("09:05:00"), view.CheckTimeAvailable(At("09:05:20")));
            Assert.Equal(new DateTime(0), view.CheckTimeAvailable(At("09:06:00")));
        }

        [Fact]
        public void ASnapshotThatCannotBeWrittenLeavesTheNextOneToBeSaved()
        {
            var file = NewHistoryFile();
            var history = new SQLite(file);
            var sampler = new PerfView(null, history);
            var otherWriter = new SQLite(file).m_dbConnection;
            const string columns = "variable_name,variable_value,sysdate";

            // A second connection to the same file takes the write lock, so the sampler's save
            // must fail.
            new System.Data.SQLite.SQLiteCommand("begin immediate", otherWriter).ExecuteNonQuery();
            Assert.ThrowsAny<Exception>(() => Save(sampler, "metrics8", columns, new object[] { "questions", "1", At("09:00:00") }));
            new System.Data.SQLite.SQLiteCommand("end", otherWriter).ExecuteNonQuery();

            Save(sampler, "metrics8", columns, new object[] { "questions", "2", At("09:00:10") });
            // Once the lock is released, the next save succeeds. The failed snapshot left no row
            // behind, so only one row exists.
            Assert.Equal(1L, Count(history, "metrics8"));
        }

        [Fact]
        public void TransposedTableSwapsRowsAndColumns()
        {
            var table = new DataTable();
            table.Columns.Add("k");
            table.Columns.Add("x");
            table.Columns.Add("y");
            table.Rows.Add("r1", "1", "2");
            table.Rows.Add("r2", "3", "4");

            // First-column values become column names, and the other column names become
            // first-column values. Rows ["r1","1","2"] and ["r2","3","4"] turn into ["x","1","3"]
            // and ["y","2","4"].
            var swapped = PerfView.GenerateTransposedTable(table);
            Assert.Equal(new[] { "k", "r1", "r2" }, swapped.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "x", "1", "3" }, swapped.Rows[0].ItemArray);
            Assert.Equal(new object[] { "y", "2", "4" }, swapped.Rows[1].ItemArray);

            table.Rows.Add("r1", "5", "6");
            // A second "r1" key would become a duplicate column name, which DataTable rejects.
            Assert.Throws<DuplicateNameException>(() => PerfView.GenerateTransposedTable(table));
        }
    }
}
