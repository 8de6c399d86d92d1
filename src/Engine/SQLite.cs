/*
 * Opens a SQLite connection on the given file and, in the constructor, runs one batch of
 * create-table statements, so all six history tables exist before any other code reads or writes
 * through the shared open connection.
 */
using System.Data.SQLite;

namespace MySQLGlance.Engine
{
    /// <summary>
    /// The local history store. Opens (and creates, when absent) the history file and makes the
    /// tables that PerfView writes with SaveData, one column for each column of its Get… query.
    /// </summary>
    public class SQLite
    {
        /// <summary>
        /// Left open after construction; other code, such as the tests' row count, runs its
        /// commands directly on this connection.
        /// </summary>
        public SQLiteConnection m_dbConnection;

        /// <summary>
        /// Six statements in one string, run as a single batch; because each says if not exists,
        /// reopening an existing file keeps its tables and rows unchanged.
        /// </summary>
        private const string schema =
            "create table if not exists metrics8 (variable_name text, variable_value numeric, sysdate datetime);" +
            "create table if not exists waits_global_by_latency (events text, total_latency integer, sysdate datetime);" +
            "create table if not exists statement_analysis (digest text, query text, elapsed numeric, full_scan text," +
            " exec_count integer, rows_sent_avg numeric, rows_examined_avg numeric, rows_affected_avg numeric, sysdate datetime);" +
            "create table if not exists innodb_lock_waits (locked_table text, locked_index text, locked_type text," +
            " waiting_trx_id text, waiting_pid integer, waiting_query text, blocking_trx_id text, blocking_pid integer," +
            " blocking_query text, sysdate datetime);" +
            "create table if not exists session (thd_id integer, conn_id integer, user text, db text, command text, state text," +
            " time integer, current_statement text, last_statement text, sysdate datetime);" +
            "create table if not exists ash (EVENT_NAME text, start_time datetime, end_time datetime, sysdate datetime);";

        public SQLite(string path)
        {
            m_dbConnection = new SQLiteConnection("Data Source=" + path);
            // Must come before the schema command, which needs an open connection.
            m_dbConnection.Open();
            new SQLiteCommand(schema, m_dbConnection).ExecuteNonQuery();
        }
    }
}
