/*
 * Loads one snapshot of server status counters from the SQLite metrics store. The constructor
 * finds the stored capture time closest to a requested moment, reads every metric saved at that
 * time and copies the recognised ones into public fields. SampleDiff takes two of these objects
 * and turns their differences into per-second rates.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;

namespace MySQLGlance.Engine
{
    /// <summary>
    /// Fields start at zero, so a metric with no row at the chosen time reads as 0 instead of
    /// causing an error.
    /// </summary>
    public class Sample
    {

        public decimal innodb_buffer_pool_read_requests;
        /// <summary>
        /// Capture time of the rows that were read; it keeps the default DateTime value when the
        /// query returns no rows.
        /// </summary>
        public DateTime snapdate;
        public decimal handler_commit;
        public decimal handler_rollback;
        public decimal questions;
        public decimal os_data_fsyncs;
        public decimal os_data_reads;
        public decimal os_data_writes;
        public decimal dml_deletes;
        public decimal dml_inserts;
        public decimal dml_updates;
        public decimal innodb_os_log_written;

        public decimal threads_connected;
        public decimal connections;
        public decimal threads_running;




        public Sample(SQLite store, DateTime target)
        {
            // The subquery picks one sysdate whose Unix-seconds value is nearest the target. For
            // example, a target of 12:00:40 with captures at 12:00:00 and 12:01:00 resolves to
            // 12:01:00, because it is 20 s away instead of 40 s. Rows at that time are summed per
            // variable name, so several rows with the same name collapse into one total.
            SQLiteCommand command = new SQLiteCommand("select variable_name name,sum(variable_value) value,sysdate from metrics8 where " +
                                                         " sysdate=(select sysdate from metrics8 " +
                                                          " order by abs(strftime('%s',@sysdate) - strftime('%s', sysdate)) limit 1) " +
                                                          " group by name,sysdate"
                                                     , store.m_dbConnection);
            // The text form matches the date format that strftime in the query parses, so both
            // sides of the distance are computed the same way.
            command.Parameters.AddWithValue("@sysdate", target.ToString("yyyy-MM-dd HH:mm:ss"));
            SQLiteDataReader reader = command.ExecuteReader();
           
            while (reader.Read())
            {

                // Names must match exactly and with the same case; any other name falls to default
                // and is ignored.
                switch (reader.GetString(0))
                {

                    case "handler_commit":
                        handler_commit = reader.GetDecimal(1);
                        break;
                    case "handler_rollback":
                        handler_rollback = reader.GetDecimal(1);
                        break;
                    case "questions":
                        questions = reader.GetDecimal(1);
                        break;
                    case "os_data_fsyncs":
                        os_data_fsyncs = reader.GetDecimal(1);
                        break;
                    case "os_data_reads":
                        os_data_reads = reader.GetDecimal(1);
                        break;
                    case "os_data_writes":
                        os_data_writes = reader.GetDecimal(1);
                        break;
                    case "dml_deletes":
                        dml_deletes = reader.GetDecimal(1);
                        break;
                    case "dml_inserts":
                        dml_inserts = reader.GetDecimal(1);
                        break;
                    case "dml_updates":
                        dml_updates = reader.GetDecimal(1);
                        break;
                    case "innodb_os_log_written":
                        innodb_os_log_written = reader.GetDecimal(1);
                        break;
                    case "innodb_buffer_pool_read_requests":
                        innodb_buffer_pool_read_requests = reader.GetDecimal(1);
                        break;
                    case "threads_connected":
                        threads_connected = reader.GetDecimal(1);
                        break;
                    case "connections":
                        connections = reader.GetDecimal(1);
                        break;
                    case "threads_running":
                        threads_running = reader.GetDecimal(1);
                        break;
                    default:
                        break;
                }

                // Every row carries the same sysdate chosen by the subquery, so overwriting it on
                // each row leaves the correct value.
                snapdate = reader.GetDateTime(2);


            }
            reader.Close();


        }

    }
}
