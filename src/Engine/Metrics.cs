/*
 * Turns two snapshots of cumulative counters into per-second rates: the constructor divides each
 * counter's difference by the seconds between the snapshot times and rounds it to one decimal
 * place. Rates come out positive when ms1 is the later snapshot.
 */
using System;

namespace MySQLGlance.Engine
{
    class Metrics
    {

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
        public decimal innodb_buffer_pool_read_requests;
        public decimal v_sampl_time;

        /// <summary>
        /// Math.Round on a decimal rounds midpoints to even by default, so 2.25 becomes 2.2 and
        /// 2.35 becomes 2.4.
        /// </summary>
        public decimal myround(decimal value)
        { 
            return Math.Round(value,1);
        }

        public Metrics(Sample ms1, Sample ms2)
        {
            v_sampl_time = (decimal) (ms1.snapdate - ms2.snapdate).TotalSeconds;

            // Decimal division by zero throws, so equal snapshot times leave every rate at its
            // default of zero.
            if (v_sampl_time == 0)
            {
                return;
            }

            handler_commit = myround((ms1.handler_commit - ms2.handler_commit) / v_sampl_time);
            handler_rollback = myround((ms1.handler_rollback - ms2.handler_rollback) / v_sampl_time);
            // For example, counts of 1500 and 1000 taken 10 seconds apart give (1500 - 1000) / 10
            // = 50.0.
            questions = myround((ms1.questions - ms2.questions) / v_sampl_time);
            os_data_fsyncs = myround((ms1.os_data_fsyncs - ms2.os_data_fsyncs) / v_sampl_time);
            os_data_reads = myround((ms1.os_data_reads - ms2.os_data_reads) / v_sampl_time);
            os_data_writes = myround((ms1.os_data_writes - ms2.os_data_writes) / v_sampl_time);
            dml_deletes = myround((ms1.dml_deletes - ms2.dml_deletes) / v_sampl_time);
            dml_inserts = myround((ms1.dml_inserts - ms2.dml_inserts) / v_sampl_time);
            dml_updates = myround((ms1.dml_updates - ms2.dml_updates) / v_sampl_time);
            innodb_os_log_written = myround((ms1.innodb_os_log_written - ms2.innodb_os_log_written) / v_sampl_time);
            innodb_buffer_pool_read_requests = myround((ms1.innodb_buffer_pool_read_requests - ms2.innodb_buffer_pool_read_requests) / v_sampl_time);


        }

    }
}
