/*
 * Converts two snapshots into per-second rates. Each counter's difference is divided by the
 * seconds between the two capture times and rounded to one decimal place, while thread gauges are
 * copied from the first snapshot. ms1 is treated as the later snapshot, so elapsed time is
 * positive only when ms1.snapdate is after ms2.snapdate.
 */
namespace MySQLGlance.Engine
{
    class SampleDiff
    {
        public decimal innodb_buffer_pool_read_requests;
        public decimal v_sampl_time;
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

        public decimal iops;
        public decimal tps;

        public decimal connections;
        public decimal threads_connected;
        public decimal threads_running;

        public SampleDiff(Sample ms1, Sample ms2)
        {


            
            // Seconds from ms2 to ms1. For example, captures 60 s apart give 60, and commit
            // counters of 1600 and 1000 then give a rate of 10.0.
            v_sampl_time = (decimal)(ms1.snapdate - ms2.snapdate).TotalSeconds;

            // Identical capture times, including the same snapshot passed twice, would divide by
            // zero, so every field, the gauges included, is left at zero.
            if (v_sampl_time == decimal.Zero)
            {
                return;
            }
            handler_commit = myround((ms1.handler_commit - ms2.handler_commit) / v_sampl_time);
            handler_rollback = myround((ms1.handler_rollback - ms2.handler_rollback) / v_sampl_time);
            questions = myround((ms1.questions - ms2.questions) / v_sampl_time);
            os_data_fsyncs = myround((ms1.os_data_fsyncs - ms2.os_data_fsyncs) / v_sampl_time);
            os_data_reads = myround((ms1.os_data_reads - ms2.os_data_reads) / v_sampl_time);
            os_data_writes = myround((ms1.os_data_writes - ms2.os_data_writes) / v_sampl_time);
            dml_deletes = myround((ms1.dml_deletes - ms2.dml_deletes) / v_sampl_time);
            dml_inserts = myround((ms1.dml_inserts - ms2.dml_inserts) / v_sampl_time);
            dml_updates = myround((ms1.dml_updates - ms2.dml_updates) / v_sampl_time);
            // The byte counter is divided by 1048576 first, so this rate is in MiB per second.
            innodb_os_log_written =  myround((ms1.innodb_os_log_written - ms2.innodb_os_log_written) / 1048576 / v_sampl_time);
            // Summed from rates that are already rounded, so it can differ from rounding the raw
            // sum. For example, 0.04 + 0.04 gives 0.0 here instead of 0.1.
            tps = myround(handler_commit + handler_rollback);
            iops = myround(os_data_reads + os_data_writes);
            innodb_buffer_pool_read_requests = myround((ms1.innodb_buffer_pool_read_requests - ms2.innodb_buffer_pool_read_requests) / v_sampl_time);
            // Gauges are instantaneous readings, so the later snapshot's value is used instead of
            // a difference.
            threads_connected = ms1.threads_connected;
            connections = myround((ms1.connections - ms2.connections) / v_sampl_time);
            threads_running = ms1.threads_running;



        }


        /// <summary>
        /// decimal.Round without a mode uses banker's rounding, so 2.25 becomes 2.2 and 2.35
        /// becomes 2.4.
        /// </summary>
        public decimal myround(decimal value)
        {
            return decimal.Round(value, 1);
        }

    }
}
