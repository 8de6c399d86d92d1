/*
 * Keeps a history store filled with server performance snapshots and shows them in tabbed grids.
 * Sampling runs on form load and on every 10 s tick of sampleTimer. The `live` flag decides what
 * the grids show: while it is true, each sample also redraws the newest snapshot. Show moves to a
 * chosen past snapshot by clearing the flag, and Live sets it again. Ticks keep saving while
 * history is shown, so later samples do not replace the past view. Double-clicking a Top SQL row
 * opens a StatementForm on that row's digest, using the same connection and PerfView.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using MySQLGlance.Engine;

namespace MySQLGlance
{
    public partial class MainForm : Form
    {
        private readonly MySqlConnection connection;
        private readonly SQLite store;
        private readonly PerfView view;
        /// <summary>
        /// Starts true, so the first sample taken in MainForm_Load fills the grids.
        /// </summary>
        private bool live = true;

        internal MainForm(MySqlConnection connection, SQLite store, PerfView view)
        {
            InitializeComponent();
            this.connection = connection;
            this.store = store;
            this.view = view;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            SampleNow();
            sampleTimer.Start();
        }

        private void sampleTimer_Tick(object sender, EventArgs e)
        {
            SampleNow();
        }

        /// <summary>Takes one sample of every history table, then refreshes the views when live.</summary>
        internal void SampleNow()
        {
            // Every save runs before any view is read, so the live views see the sample just
            // taken. If one save throws, the saves after it and the refresh do not run for that
            // sample.
            view.SaveMetrics8();
            view.SaveWaitGlobalByLatency();
            view.SaveTopStatement();
            view.SaveLockWait();
            view.SaveProcessList();
            view.SaveAsh();
            if (live)
            {
                ShowLive();
            }
        }

        private void ShowLive()
        {
            // The load line uses the time of the newest metrics8 snapshot.
            ShowLoad(view.GetLastDate("metrics8"));
            ShowViews(view.ViewTopStatement(), view.ViewWaitEvent(), view.ViewLock(), view.ViewProcessList(), view.ViewAshChart());
        }

        private void ShowLoad(DateTime time)
        {
            // Compares the snapshot at `time` with the one about 10 s earlier, matching the timer
            // interval. For example, commits going from 100 to 150 and rollbacks from 0 to 10 over
            // 10 s give TPS 6.
            var rates = new SampleDiff(new Sample(store, time), new Sample(store, time.AddSeconds(-10)));
            loadLabel.Text = string.Format("TPS {0}   IOPS {1}   Questions/s {2}   Inserts/s {3}   Updates/s {4}   Deletes/s {5}   " +
                "Redo MiB/s {6}   BP read requests/s {7}   Connections/s {8}   Threads connected {9}   Threads running {10}",
                rates.tps, rates.iops, rates.questions, rates.dml_inserts, rates.dml_updates, rates.dml_deletes,
                rates.innodb_os_log_written, rates.innodb_buffer_pool_read_requests, rates.connections,
                rates.threads_connected, rates.threads_running);
        }

        private void ShowViews(DataTable top, DataTable waits, DataTable locks, DataTable sessions, DataTable ash)
        {
            topGrid.DataSource = top;
            waitsGrid.DataSource = waits;
            locksGrid.DataSource = locks;
            sessionsGrid.DataSource = sessions;
            // Only the ASH table is pivoted into one row per minute with one column per event. A
            // null table clears the grid.
            ashGrid.DataSource = ash == null ? null : PerfView.PivotEventsByTime(ash);
        }

        private void showButton_Click(object sender, EventArgs e)
        {
            DateTime time = view.CheckTimeAvailable(timePicker.Value);
            // DateTime(0) is the result when no snapshot lies within 30 s. The grids and the live
            // flag then stay unchanged.
            if (time == new DateTime(0))
            {
                statusLabel.Text = "No snapshot lies within 30 s of " + timePicker.Value.ToString("yyyy-MM-dd HH:mm:ss");
                return;
            }
            // Cleared before the views are redrawn, so the next tick only saves and leaves this
            // history on screen.
            live = false;
            statusLabel.Text = "History at " + time.ToString("yyyy-MM-dd HH:mm:ss");
            ShowLoad(time);
            ShowViews(view.ViewTopStatement(time), view.ViewWaitEvent(time), view.ViewLock(time), view.ViewProcessList(time), view.ViewAshChart(time));
        }

        private void topGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks have row index -1 and open nothing.
            if (e.RowIndex >= 0)
            {
                OpenStatement(e.RowIndex);
            }
        }

        /// <summary>Opens the detail of the digest in that row of Top SQL.</summary>
        internal StatementForm OpenStatement(int row)
        {
            // The cell is cast to string, so the row needs a string "digest" column. The form is
            // returned so callers can drive it.
            var detail = new StatementForm(connection, view, (string)topGrid.Rows[row].Cells["digest"].Value);
            detail.Show();
            return detail;
        }

        private void liveButton_Click(object sender, EventArgs e)
        {
            live = true;
            statusLabel.Text = "Live";
            // Redraws at once rather than waiting up to 10 s for the next tick.
            ShowLive();
        }
    }
}
