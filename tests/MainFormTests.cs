/*
 * Drives the main form and statement detail against a running MySQL test server, built exactly as
 * Program builds them. The first test checks that sampling fills the live grids and the load line.
 * It then checks that Show switches to history, or reports a missing snapshot, and that Live
 * switches back. The other tests run a known statement in glance_test and sample it on load. They
 * open its detail from Top SQL and check its database, text, summary and Explain output. Buttons
 * are pressed with PerformClick, and the grids, labels and text boxes are inspected directly.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MySQLGlance.Engine;
using Xunit;

namespace MySQLGlance.Tests
{
    /// <summary>The main form as Program builds it, on the test server, under a display (Xvfb on CI).</summary>
    public class MainFormTests
    {
        [Fact]
        public void SamplingFillsTheLiveViewsAndShowGoesToHistory()
        {
            using (var other = Server.Open())
            using (var form = Program.CreateMainForm(Server.ConnectionString, Server.NewHistoryFile()))
            {
                // Runs a statement on another connection so Top SQL and Sessions have rows.
                Server.Execute(other, "select 1");
                // Taken before Show, which samples on Load, so this time lies within 30 s of that
                // first snapshot.
                DateTime firstTick = DateTime.Now;
                form.Show();
                Server.Execute(other, "select count(*) from information_schema.tables");
                Thread.Sleep(1100);
                // Sampled directly after a one-second wait, because the timer does not tick while
                // the test thread sleeps.
                form.SampleNow();

                var grids = new[] { form.topGrid, form.waitsGrid, form.sessionsGrid, form.ashGrid };
                // The locks grid is left out because no lock wait exists, so its table can be
                // null.
                Assert.All(grids, grid => Assert.NotEqual(0, grid.Rows.Count));
                // The test holds open connections, so Threads connected must be at least 1.
                Assert.Matches(@"^TPS [\d.]+ .*Threads connected [1-9]", form.loadLabel.Text);

                var liveTables = grids.Select(grid => grid.DataSource).ToArray();
                // An hour back, no snapshot is within 30 s, so every grid must keep the same table
                // object.
                form.timePicker.Value = firstTick.AddHours(-1);
                form.showButton.PerformClick();
                Assert.StartsWith("No snapshot lies within 30 s", form.statusLabel.Text);
                Assert.Equal(liveTables, grids.Select(grid => grid.DataSource));

                form.timePicker.Value = firstTick;
                form.showButton.PerformClick();
                Assert.StartsWith("History at", form.statusLabel.Text);
                foreach (var grid in new[] { form.topGrid, form.sessionsGrid, form.ashGrid })
                {
                    // Waits are not checked here. Each of the other grids must get a new history
                    // table with rows.
                    Assert.NotSame(liveTables[Array.IndexOf(grids, grid)], grid.DataSource);
                    Assert.NotEqual(0, grid.Rows.Count);
                }

                Thread.Sleep(10000);
                // Live must redraw the load line at once, from the newest snapshot.
                form.liveButton.PerformClick();
                Assert.Matches(@"^TPS [\d.]+ .*Threads connected [1-9]", form.loadLabel.Text);
            }
        }

        /// <summary>Runs a known statement on a table of the test database, samples, and opens its detail.</summary>
        private static StatementForm OpenDetailOfTestStatement()
        {
            using (var client = Server.Open())
            {
                foreach (var sql in new[] { "create database if not exists glance_test", "use glance_test",
                    "create table if not exists detail (id int primary key, v int)", "insert ignore into detail values (1, 0)",
                    "select sleep(1) from detail where id = 1" })
                {
                    // Runs on a closed-over client, so the detail must come from the sampled
                    // history and digest, not from this session.
                    Server.Execute(client, sql);
                }
            }
            var form = Program.CreateMainForm(Server.ConnectionString, Server.NewHistoryFile());
            form.Show();
            // Top SQL shows normalized digest text, so the search matches its lowercased
            // placeholder form.
            var row = form.topGrid.Rows.Cast<DataGridViewRow>().First(r => ((string)r.Cells["query"].Value).ToLower().Contains("sleep` (?) from `detail`"));
            return form.OpenStatement(row.Index);
        }

        [Fact]
        public void StatementDetailShowsDatabaseTextAndSummary()
        {
            using (var detail = OpenDetailOfTestStatement())
            {
                // The statement ran after `use glance_test`, so that is its database.
                Assert.Equal("Database: glance_test", detail.dbLabel.Text);
                Assert.Contains("detail", detail.sqlTextBox.Text);
                var summary = ((DataTable)detail.summaryGrid.DataSource).Rows.Cast<DataRow>();
                // The summary is a variable/value table, and the statement ran at least once.
                Assert.True(Convert.ToInt64(summary.Single(r => (string)r["variable"] == "COUNT_STAR")["value"]) >= 1);
            }
            using (var connection = Server.Open())
            {
                // A null store is enough here, because these lookups query MySQL only. An unknown
                // digest gives empty strings and a null table.
                var view = new PerfView(connection, null);
                Assert.Equal("", view.GetSQLText("no such digest"));
                Assert.Equal("", view.GetDBName("no such digest"));
                Assert.Null(view.GetSQLSummaryTable("no such digest"));
            }
        }

        [Fact]
        public void ExplainShowsThePlanInTheStatementsDatabaseOrTheServersError()
        {
            using (var detail = OpenDetailOfTestStatement())
            {
                string digestText = detail.sqlTextBox.Text;
                detail.sqlTextBox.Text = "select * from detail where id = 1";
                detail.explainButton.PerformClick();
                // Plain SQL is explained, and the plan is shown as "name: value" lines.
                Assert.Contains("select_type: SIMPLE", detail.planTextBox.Text);
                Assert.Contains("table: detail", detail.planTextBox.Text);

                detail.sqlTextBox.Text = digestText;
                detail.explainButton.PerformClick();
                // The digest text holds placeholders, so the client library's error message is
                // shown instead of a plan.
                Assert.Equal("Parameter index is out of range.", detail.planTextBox.Text);

                detail.sqlTextBox.Text = "select * from no_such_table where id = 1";
                detail.explainButton.PerformClick();
                // Server errors are shown in the plan box rather than thrown.
                Assert.Contains("no_such_table' doesn't exist", detail.planTextBox.Text);
            }
        }
    }
}
