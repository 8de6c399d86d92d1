/*
 * Takes snapshots of a MySQL server's sys and performance_schema views, keeps them in a local
 * SQLite store, and reads them back as DataTables for display. The Get methods query the live
 * server through GetMyData, and most of them add a now() sysdate column. The Save methods pass
 * those tables to SaveData, which builds one insert from the column names and runs it once per row
 * inside a begin/end transaction. The View methods read the SQLite tables, either at the latest
 * stored sysdate (found by GetLastDate) or at the snapshot nearest a target time. Static helpers
 * reshape tables for display, and the instance methods share the two connections given to the
 * constructor.
 */
using MySql.Data.MySqlClient;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static System.DateTime;

namespace MySQLGlance.Engine
{
    public class PerfView
    {
        /// <summary>
        /// One NLog logger shared by all instances. It records warnings when a digest lookup fails
        /// and an info line after each completed save.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Live MySQL connection used by every MySqlCommand in this class. Nothing here opens or
        /// closes it, so the caller must hand over a connection that is already open.
        /// </summary>
        private MySqlConnection connection;
        /// <summary>
        /// Local snapshot store. Every SQLiteCommand here runs on its m_dbConnection, which must be
        /// open before any Save or View call.
        /// </summary>
        private SQLite store;

        /// <summary>
        /// Only stores the two references; no query runs until a Get, Save or View method is
        /// called.
        /// </summary>
        public PerfView(MySqlConnection connection,SQLite store)
        {
            this.connection = connection;
            this.store = store;
        }

        /// <summary>
        /// Returns the greatest sysdate in the named table, or new DateTime(0), which the View
        /// methods treat as "nothing stored". An aggregate always yields one row, so an empty table
        /// passes a NULL value to GetDateTime. Any exception there is caught and also gives the
        /// sentinel.
        /// </summary>
        public DateTime GetLastDate(string tableName)
        {
            // The table name is joined into the SQL text rather than bound as a parameter, so it
            // has to be a plain table name. Every caller here passes a fixed literal.
            var lastdatecommand = new SQLiteCommand("select max(sysdate) from " + tableName, store.m_dbConnection);
            var myreader = lastdatecommand.ExecuteReader();
            try
            {
                if (myreader.Read())
                {
                    return myreader.GetDateTime(0);
                }
                return new DateTime(0);
            }
            catch (Exception)
            {
                return new DateTime(0);
            }
            finally
            {
                // Closing in finally releases the reader on every path, so the next command on the
                // shared SQLite connection can run.
                myreader.Close();
            }
        }

        /// <summary>
        /// Turns rows of (event_name, time, cnt), the shape that ViewAshChart returns, into one row
        /// per time with one column per event. For example, (A,10:00,2), (B,10:00,1) and
        /// (A,10:01,3) become columns time, A, B with rows 10:00|2|1 and 10:01|3|empty. Cells for
        /// events that have no entry at a time stay DBNull.
        /// </summary>
        public static DataTable PivotEventsByTime(DataTable inputTable)
        {
            DataTable outputTable = new DataTable();

            // Columns added with only a name are string-typed, so every output cell, including
            // cnt, ends up as text.
            outputTable.Columns.Add("time");

            List<string> eventlist = new List<string>();

            // find event column


            foreach (DataRow inRow in inputTable.Rows)
            {
                // Counts how often this event name is already listed. The name is added only when
                // the count is zero, so eventlist holds each distinct name once.
                int counter = 0;
                foreach (string str in eventlist)
                {
                    if (str == (string)inRow["event_name"])
                    {
                        counter += 1;
                    }
                }
                if (counter == 0)
                {
                    eventlist.Add((string)inRow["event_name"]);
                }
            }

            // Sorting makes the event columns appear in sorted string order, not in the order they
            // first occur in the input.
            eventlist.Sort();


            foreach (string str in eventlist)
            {
                outputTable.Columns.Add(str);
            }


            // Records the times already emitted, so each distinct time produces exactly one output
            // row, placed where that time first occurs.
            List<string> timelist = new List<string>();

            foreach (DataRow inRow in inputTable.Rows)
            {
                string tmptime = (string)inRow["time"];

                // FindIndex returns -1 only for a time not seen before. Later input rows with the
                // same time skip this block because the inner scan below already handled them.
                if (timelist.FindIndex(stringToCheck => { return stringToCheck.Equals(tmptime); }) == -1)
                {
                    timelist.Add(tmptime);
                    DataRow aRow = outputTable.NewRow();
                    aRow["time"] = tmptime;
                    
                    // Scans the whole input again for rows that share this time. If two rows share
                    // both time and event, the later row's count overwrites the earlier one.
                    foreach (DataRow inRow2 in inputTable.Rows)
                    {
                        if ((string)inRow2["time"] == (string)inRow["time"])
                        {
                            // The column lookup cannot miss, because every event_name became a
                            // column above. The cast requires cnt to arrive as a long.
                            aRow[(string)inRow2["event_name"]] = (long)inRow2["cnt"];
                        }
                    }
                    outputTable.Rows.Add(aRow);
                }
            }

            return outputTable;
        }

        /// <summary>
        /// Compares the stored waits snapshot nearest to target (dt1) with the one nearest to 15
        /// minutes before target (dt2). It reports each event's share of the total latency growth
        /// between them.
        /// </summary>
        public DataTable ViewWaitEvent(DateTime target)
        {
            SQLiteCommand command;

            // get current snapshot

            command = new SQLiteCommand("select sysdate from waits_global_by_latency " +
                "  order by abs(strftime('%s',@date1) - strftime('%s', sysdate)) limit 1", store.m_dbConnection);



            // The nearest-row search compares Unix seconds from strftime('%s'), so the target is
            // passed as text in yyyy-MM-dd HH:mm:ss form.
            command.Parameters.AddWithValue("@date1", target.ToString("yyyy-MM-dd HH:mm:ss"));

            var myreader = command.ExecuteReader();
            // Requires at least one stored snapshot. The result of Read is not checked, so with no
            // rows GetDateTime throws to the caller.
            myreader.Read();
            DateTime dt1 = myreader.GetDateTime(0);
            myreader.Close();

            // Reuses the same command with only the parameter changed. With snapshots every 5
            // minutes and a target of 10:32, dt1 is 10:30 and dt2 is 10:15, because 10:17 is 120
            // seconds from 10:15 and 180 seconds from 10:20.
            command.Parameters["@date1"].Value = target.AddMinutes(-15).ToString("yyyy-MM-dd HH:mm:ss");
            myreader = command.ExecuteReader();
            myreader.Read();
            DateTime dt2 = myreader.GetDateTime(0);
            myreader.Close();

           


            // get two snapshot value
            command = new SQLiteCommand("select new.events,   (new.total_latency-old.total_latency)*100/( " +
                " select sum(new.total_latency-old.total_latency) from\r\n" +
                "(select * from waits_global_by_latency where sysdate=@date1) new LEFT JOIN\r\n(select * from waits_global_by_latency where sysdate=@date2) old\r\n" +
                "on new.events=old.events) " +
                " impact_percent from\r\n(select * from waits_global_by_latency where sysdate=@date1) new LEFT JOIN\r\n" +
                "(select * from waits_global_by_latency where sysdate=@date2) old\r\non new.events=old.events\r\n" +
                "group by new.events having impact_percent>0\r\n" +
                "order by impact_percent desc ", store.m_dbConnection);


            // The query left-joins new to old rows by event and gives impact_percent =
            // (new-old)*100 / sum of all (new-old). If A grew by 300 and B by 100, A gets 75 and B
            // gets 25. Events missing from the old snapshot produce NULL and fail the
            // impact_percent>0 filter.
            command.Parameters.AddWithValue("@date1", dt1);
            command.Parameters.AddWithValue("@date2", dt2);


            myreader = command.ExecuteReader();
            DataTable result = new DataTable();
            result.Load(myreader);
            // wait_class is filled in after loading. The SetOrdinal calls fix the display order as
            // events, wait_class, impact_percent.
            result.Columns.Add("wait_class");
            result.Columns["events"].SetOrdinal(0);
            result.Columns["wait_class"].SetOrdinal(1);
            result.Columns["impact_percent"].SetOrdinal(2);

            for (int i = 0; i < result.Rows.Count; i++)
            {
                // The class is the second '/'-separated segment, so "wait/io/file/x" gives "io".
                // Every event name must contain at least one '/'.
                result.Rows[i]["wait_class"] = ((string)result.Rows[i]["events"]).Split('/')[1];
            }
          

            return result;
        }

        /// <summary>
        /// Same report, but comparing the latest stored snapshot with the one nearest to 15 minutes
        /// earlier. It returns null when the table is empty. Here the nearest-snapshot lookup for
        /// the old side runs as a subquery inside the SQL.
        /// </summary>
        public DataTable ViewWaitEvent()
        {
            DateTime lastdate = GetLastDate("waits_global_by_latency");
            if (lastdate == new DateTime(0))
            {
                return null;
            }
            var command = new SQLiteCommand("select new.events,   (new.total_latency-old.total_latency)*100/( " +
                  " select sum(new.total_latency-old.total_latency) from\r\n" +
                  "(select * from waits_global_by_latency where sysdate=@date1) new LEFT JOIN\r\n" +
                  "(select * from waits_global_by_latency where sysdate=" +
                  "(select sysdate from waits_global_by_latency " +
                  "  order by abs(strftime('%s',@date2) - strftime('%s', sysdate)) limit 1) ) old\r\n" +
                  "on new.events=old.events) " +
                  " impact_percent from\r\n(select * from waits_global_by_latency where sysdate=@date1) new LEFT JOIN\r\n" +
                  "(select * from waits_global_by_latency where sysdate=" +
                  "(select sysdate from waits_global_by_latency   order by" +
                  " abs(strftime('%s',@date2) - strftime('%s', sysdate)) limit 1) ) old\r\non new.events=old.events\r\n" +
                  "group by new.events having impact_percent>0\r\n" +
                  "order by impact_percent desc ", store.m_dbConnection);

            // @date1 is matched exactly against sysdate. @date2 is used only inside the
            // nearest-snapshot subqueries.
            command.Parameters.AddWithValue("@date1", lastdate.ToString("yyyy-MM-dd HH:mm:ss"));
            command.Parameters.AddWithValue("@date2", lastdate.AddMinutes(-15).ToString("yyyy-MM-dd HH:mm:ss"));    // 15 minutes ago

            var myreader = command.ExecuteReader();
            DataTable result = new DataTable();
            result.Load(myreader);
            result.Columns.Add("wait_class");
            result.Columns["events"].SetOrdinal(0);
            result.Columns["wait_class"].SetOrdinal(1);
            result.Columns["impact_percent"].SetOrdinal(2);

            for (int i = 0; i < result.Rows.Count; i++)
            {
                // Same wait_class extraction as the target overload, with the same need for a '/'
                // in every event name.
                result.Rows[i]["wait_class"] = ((string)result.Rows[i]["events"]).Split('/')[1];
            }
           

            return result;
        }

        /// <summary>
        /// Swaps rows and columns. Input columns (name,x,y) with rows (a,1,2) and (b,3,4) become
        /// columns (name,a,b) with rows (x,1,3) and (y,2,4). Every output value is a string.
        /// </summary>
        public static DataTable GenerateTransposedTable(DataTable inputTable)
        {
            DataTable outputTable = new DataTable();

            // Add columns by looping rows

            // Header row's first column is same as in inputTable
            outputTable.Columns.Add(inputTable.Columns[0].ColumnName);

            // Header row's second column onwards, 'inputTable's first column taken
            foreach (DataRow inRow in inputTable.Rows)
            {
                // Each input row's first cell becomes a column name, so these values must be
                // distinct and non-empty, or DataColumnCollection.Add throws.
                outputTable.Columns.Add(inRow[0].ToString());
            }

            // Add rows by looping columns        
            for (int rCount = 1; rCount <= inputTable.Columns.Count - 1; rCount++)
            {
                // The loop starts at 1 because input column 0 already serves as the header of the
                // output's first column.
                DataRow newRow = outputTable.NewRow();

                // First column is inputTable's Header row's second column
                newRow[0] = inputTable.Columns[rCount].ColumnName;
                for (int cCount = 0; cCount <= inputTable.Rows.Count - 1; cCount++)
                {
                    // Output column cCount+1 holds input row cCount, offset by one for the label
                    // column.
                    newRow[cCount + 1] = inputTable.Rows[cCount][rCount].ToString();
                }
                outputTable.Rows.Add(newRow);
            }

            return outputTable;
        }

        /// <summary>
        /// Looks up a digest's query text in sys.x$statement_analysis on the live server. Any
        /// failure returns "" after logging, including no matching row, where Rows[0] throws. When
        /// several rows match, the first is used.
        /// </summary>
        public string GetSQLText(string digest)
        {
            try
            {
                var command = new MySqlCommand("select query sqltext from sys.x$statement_analysis where digest=@digest", connection);
                command.Parameters.AddWithValue("@digest", digest);
                return (string)GetMyData(command).Rows[0]["sqltext"];
            }
            catch (Exception e)
            {

                logger.Warn("error in get SQL Text for digest " + digest);
                logger.Warn(e.Message + " " + e.StackTrace);
                return "";
       

            }

        }


        /// <summary>
        /// Same lookup for the digest's schema. A NULL db cannot be cast to string, so that case
        /// also ends in the catch and returns "".
        /// </summary>
        public string GetDBName(string digest)
        {
            try
            {
                var command = new MySqlCommand("select db from sys.x$statement_analysis where digest=@digest", connection);
                command.Parameters.AddWithValue("@digest", digest);
                return (string)GetMyData(command).Rows[0]["db"];
            }
            catch (Exception e)
            {

                logger.Warn("error in get database name for digest " + digest);
                logger.Warn(e.Message + " " + e.StackTrace);
                return "";
            }


        }
        /// <summary>
        /// Reads the per-digest statement summary from performance_schema. Timer columns are
        /// divided by 10^12 to turn picoseconds into seconds. The single row is returned as
        /// variable/value pairs through ConvertTable, and the result is null on error or when no
        /// row matches.
        /// </summary>
        public DataTable GetSQLSummaryTable(string digest)
        {
           
            try
            {
                var command = new MySqlCommand("select\r\n  " +
                   "SCHEMA_NAME                          ,\r\n  " +
                "COUNT_STAR                           ,\r\n  " +
                "SUM_TIMER_WAIT/1000000000000        SUM_TIMER_WAIT                ,\r\n  " +
                "MIN_TIMER_WAIT/1000000000000           MIN_TIMER_WAIT            ,\r\n  " +
                "AVG_TIMER_WAIT/1000000000000            AVG_TIMER_WAIT           ,\r\n  " +
                "MAX_TIMER_WAIT/1000000000000                 MAX_TIMER_WAIT      ,\r\n  " +
                "SUM_LOCK_TIME/1000000000000                 SUM_LOCK_TIME       ,\r\n  " +
                "SUM_ERRORS                           ,\r\n  " +
                "SUM_WARNINGS                         ,\r\n  " +
                "SUM_ROWS_AFFECTED                    ,\r\n  " +
                "SUM_ROWS_SENT                        ,\r\n  " +
                "SUM_ROWS_EXAMINED                    ,\r\n  " +
                "SUM_CREATED_TMP_DISK_TABLES          ,\r\n  " +
                "SUM_CREATED_TMP_TABLES               ,\r\n  " +
                "SUM_SELECT_FULL_JOIN                 ,\r\n  " +
                "SUM_SELECT_FULL_RANGE_JOIN           ,\r\n  " +
                "SUM_SELECT_RANGE                     ,\r\n  " +
                "SUM_SELECT_RANGE_CHECK               ,\r\n  " +
                "SUM_SELECT_SCAN                      ,\r\n  " +
                "SUM_SORT_MERGE_PASSES                ,\r\n  " +
                "SUM_SORT_RANGE                       ,\r\n  " +
                "SUM_SORT_ROWS                        ,\r\n  " +
                "SUM_SORT_SCAN                        ,\r\n  " +
                "SUM_NO_INDEX_USED                    ,\r\n  " +
                "SUM_NO_GOOD_INDEX_USED               ,\r\n  " +
                "FIRST_SEEN                           ,\r\n  " +
                "LAST_SEEN\r\nfrom  performance_schema.events_statements_summary_by_digest  where digest=@digest", connection);
                command.Parameters.AddWithValue("@digest", digest);

                // ConvertTable returns null for an empty result, so a digest with no summary row
                // gives null without reaching the catch.
                return ConvertTable(GetMyData(command));
            }
            catch (Exception e)
            {

                logger.Warn("error in get SQL Detail for digest " + digest);
                logger.Warn(e.Message + " " + e.StackTrace);
                return null;
            }

        }

        /// <summary>
        /// Same summary plus the sample query columns, formatted by RowToString as "name: value"
        /// lines. It returns "" on error or when no row matches.
        /// </summary>
        public string GetSQLSummaryText(string digest)
        {
            try {
            var command = new MySqlCommand("select\r\n  "+
                "SCHEMA_NAME                          ,\r\n  " +
                "COUNT_STAR                           ,\r\n  " +
                "SUM_TIMER_WAIT/1000000000000        SUM_TIMER_WAIT                ,\r\n  " +
                "MIN_TIMER_WAIT/1000000000000           MIN_TIMER_WAIT            ,\r\n  " +
                "AVG_TIMER_WAIT/1000000000000            AVG_TIMER_WAIT           ,\r\n  " +
                "MAX_TIMER_WAIT/1000000000000                 MAX_TIMER_WAIT      ,\r\n  " +
                "SUM_LOCK_TIME/1000000000000                 SUM_LOCK_TIME       ,\r\n  " +
                "SUM_ERRORS                           ,\r\n  " +
                "SUM_WARNINGS                         ,\r\n  " +
                "SUM_ROWS_AFFECTED                    ,\r\n  " +
                "SUM_ROWS_SENT                        ,\r\n  " +
                "SUM_ROWS_EXAMINED                    ,\r\n  " +
                "SUM_CREATED_TMP_DISK_TABLES          ,\r\n  " +
                "SUM_CREATED_TMP_TABLES               ,\r\n  " +
                "SUM_SELECT_FULL_JOIN                 ,\r\n  " +
                "SUM_SELECT_FULL_RANGE_JOIN           ,\r\n  " +
                "SUM_SELECT_RANGE                     ,\r\n  " +
                "SUM_SELECT_RANGE_CHECK               ,\r\n  " +
                "SUM_SELECT_SCAN                      ,\r\n  " +
                "SUM_SORT_MERGE_PASSES                ,\r\n  " +
                "SUM_SORT_RANGE                       ,\r\n  " +
                "SUM_SORT_ROWS                        ,\r\n  " +
                "SUM_SORT_SCAN                        ,\r\n  " +
                "SUM_NO_INDEX_USED                    ,\r\n  " +
                "SUM_NO_GOOD_INDEX_USED               ,\r\n  " +
                "FIRST_SEEN                           ,\r\n  " +
                "LAST_SEEN                            ,\r\n  " +
                "QUERY_SAMPLE_TEXT                    ,\r\n  " +
                "QUERY_SAMPLE_SEEN                    ,\r\n  " +
                "QUERY_SAMPLE_TIMER_WAIT/1000000000000          QUERY_SAMPLE_TIMER_WAIT     from  performance_schema.events_statements_summary_by_digest  where digest=@digest", connection);
            command.Parameters.AddWithValue("@digest", digest);
            return RowToString(GetMyData(command));
            }
            catch (Exception e)
            {

                logger.Warn("error in get SQL Detail for digest " + digest);
                logger.Warn(e.Message + " " + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Formats only the first row as one "column: value" line per column. A row with
        /// SCHEMA_NAME=app and COUNT_STAR=5 gives "SCHEMA_NAME: app" and "COUNT_STAR: 5".
        /// </summary>
        public string RowToString(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            // a table is returned, convert it
            if (dt.Rows.Count == 0)
            {
                return "";
            }
            foreach (DataColumn col in dt.Columns)
            {
                sb.AppendLine(col.ColumnName + ": " + dt.Rows[0][col.ColumnName]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Turns the first row into a two-column table with one (column name, value) row per input
        /// column. An empty input gives null rather than an empty table, so callers must check for
        /// null.
        /// </summary>
        public DataTable ConvertTable(DataTable dt)
        {
                DataTable newdt = new DataTable();
                if (dt.Rows.Count == 0)
                {
                    return null;
                }

                newdt.Columns.Add("variable");
                newdt.Columns.Add("value");
                foreach (DataColumn col in dt.Columns)
                {
                    newdt.Rows.Add(new Object[] { col.ColumnName,dt.Rows[0][col.ColumnName] });
                }

                return newdt;
        }

        /// <summary>
        /// Returns per-minute event counts from the 30 minutes ending at the latest stored ash
        /// sysdate, in the event_name/cnt/time shape that PivotEventsByTime reads. It returns null
        /// when nothing is stored.
        /// </summary>
        public DataTable ViewAshChart()
        {
            DateTime lastdate = GetLastDate("ash");
            if (lastdate == new DateTime(0))
            {
                return null;
            }
           

            // Ash chart

            var command = new SQLiteCommand("select event_name,count(*)/6 cnt,strftime('%H:%M', sysdate) time from ash "+
                " where sysdate between @date1 and @date2 group by event_name,strftime('%Y-%m-%d %H:%M',sysdate) " +
                "  order by time,event_name asc ", store.m_dbConnection);

            // AddMinutes throws ArgumentOutOfRangeException if the result would fall before
            // DateTime.MinValue. The catch then narrows the window to lastdate alone.
            try
            {
                command.Parameters.AddWithValue("@date1", lastdate.AddMinutes(-30).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            catch (Exception e)
            {
                logger.Info("error in ViewAshChart :" + e.Message + " "+e.StackTrace);
                command.Parameters.AddWithValue("@date1", lastdate.ToString("yyyy-MM-dd HH:mm:ss"));

            }
            command.Parameters.AddWithValue("@date2", lastdate.ToString("yyyy-MM-dd HH:mm:ss"));
            // The query groups by full date and minute but outputs only HH:MM. count(*)/6 is
            // integer division in SQLite, so 13 rows in one minute give cnt 2. BETWEEN includes
            // both ends of the window.
            var myreader = command.ExecuteReader();
            DataTable myDataTable = new DataTable();
            myDataTable.Load(myreader);

            return myDataTable;
        }

        /// <summary>
        /// Same 30-minute window, but ending at target. There is no check that data exists, so an
        /// empty table is returned when nothing falls in the window.
        /// </summary>
        public DataTable ViewAshChart(DateTime target)
        {
          


            // Ash chart

            var command = new SQLiteCommand("select event_name,count(*)/6 cnt,strftime('%H:%M', sysdate) time from ash " +
                " where sysdate between @date1 and @date2 group by event_name,strftime('%Y-%m-%d %H:%M',sysdate) " +
                "  order by time,event_name asc ", store.m_dbConnection);

            try
            {
                command.Parameters.AddWithValue("@date1", target.AddMinutes(-30).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            catch (Exception e)
            {
                logger.Info("error in ViewAshChart with target :" + e.Message + " "+ e.StackTrace);
                command.Parameters.AddWithValue("@date1", target.ToString("yyyy-MM-dd HH:mm:ss"));

            }
            command.Parameters.AddWithValue("@date2", target.ToString("yyyy-MM-dd HH:mm:ss"));
            var myreader = command.ExecuteReader();
            DataTable myDataTable = new DataTable();
            myDataTable.Load(myreader);

            return myDataTable;
        }

        /// <summary>
        /// Lists sessions stored in the minute before target, one row per thd_id. It leaves out the
        /// event_scheduler user and Sleep sessions, unless a current or last statement starts with
        /// flush. In SQLite the bare columns come from the row holding max(time). Any exception
        /// returns null.
        /// </summary>
        public DataTable ViewProcessList(DateTime target)
        {
            try
            {
                var command = new SQLiteCommand("select thd_id thread_id,conn_id connection_id, user,db,state,command,current_statement,last_statement,max(time) time " +
                    "   from session where user!='event_scheduler' and ( command!='Sleep' or last_statement like 'flush%' or current_statement like 'flush%') and sysdate between "+
                    " @date1 and @date2 group by thd_id", store.m_dbConnection);
                try
                {
                    // The fallback to target alone matches ViewAshChart: it is used only when
                    // target minus one minute is out of DateTime range.
                    command.Parameters.AddWithValue("@date1", target.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss"));
                }
                catch (Exception e)
                {
                    logger.Info("error in ViewProcessList with target :" + e.Message + " " + e.StackTrace);
                    command.Parameters.AddWithValue("@date1", target.ToString("yyyy-MM-dd HH:mm:ss"));

                }
                command.Parameters.AddWithValue("@date2", target.ToString("yyyy-MM-dd HH:mm:ss"));
                var myreader = command.ExecuteReader();
                DataTable dt = new DataTable();
                dt.Load(myreader);

                
                return dt;
            }
            catch (Exception e)
            {
                logger.Warn("error in ViewProcessList get lastdate, now using datetime(0)" + e.Message + " " + e.StackTrace);
                return null;
            }

        }
        /// <summary>
        /// Same session list for the minute ending at the latest stored session snapshot. It
        /// returns null when the store is empty. Errors from the query propagate because there is
        /// no outer catch here.
        /// </summary>
        public DataTable ViewProcessList()
        {
            DateTime lastdate = GetLastDate("session");
            if (lastdate==new DateTime(0))
            {
                return null;
            }
            var command = new SQLiteCommand("select thd_id thread_id,conn_id connection_id, user,db,state,command,current_statement,last_statement,max(time) time " +
                "   from session where user!='event_scheduler' and ( command!='Sleep' or last_statement like 'flush%' or current_statement like 'flush%') and sysdate between "+
                " @date1 and @date2 group by thd_id", store.m_dbConnection);
            try
            {

                command.Parameters.AddWithValue("@date1", lastdate.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            catch (Exception e)
            {
                logger.Info("error in ViewProcessList :" + e.Message + " " + e.StackTrace);
                command.Parameters.AddWithValue("@date1", lastdate.ToString("yyyy-MM-dd HH:mm:ss"));

            }
            command.Parameters.AddWithValue("@date2", lastdate.ToString("yyyy-MM-dd HH:mm:ss"));
            var myreader = command.ExecuteReader();
            DataTable dt = new DataTable();
            dt.Load(myreader);

            return dt;
        }

        /// <summary>
        /// Each Save method pairs a live Get with SaveData. The SQLite table must have columns
        /// named exactly like the columns the Get query returns.
        /// </summary>
        public void SaveProcessList()
        {
            SaveData(GetProcessList(), "session");
        }
        public void SaveAsh()
        {
            SaveData(GetAsh(), "ash");
        }

        /// <summary>
        /// Stores the metric counters that CheckTimeAvailable later searches by time.
        /// </summary>
        public void SaveMetrics8()
        {
            SaveData(GetMetrics8(), "metrics8");
        }

        public void SaveWaitGlobalByLatency()
        {
            SaveData(GetWaitGlobalByLatency(), "waits_global_by_latency");
        }



        /// <summary>
        /// Returns the top-statement snapshot whose sysdate is nearest to target, with no limit on
        /// how far away it may be. full_scan '*' is shown as yes and anything else as no.
        /// </summary>
        public DataTable ViewTopStatement(DateTime target  )
        {
            var command = new SQLiteCommand("select digest,query,elapsed,case full_scan when '*' then 'yes' else 'no' end as full_scan" +
                ",exec_count,rows_sent_avg," +
                "rows_examined_avg,rows_affected_avg from statement_analysis where  sysdate=" +
                "(select sysdate from statement_analysis order by abs(strftime('%s',@sysdate) - strftime('%s', sysdate)) limit 1)", store.m_dbConnection);
            command.Parameters.AddWithValue("@sysdate", target);

            var myreader = command.ExecuteReader();
            DataTable dataTable = new DataTable();
            dataTable.Load(myreader);
            
            return dataTable;
        }
        /// <summary>
        /// Returns the rows of the latest stored top-statement snapshot, or null when the table is
        /// empty.
        /// </summary>
        public DataTable ViewTopStatement(  )
        {
            DateTime lastdate = GetLastDate("statement_analysis");
            if (lastdate == new DateTime(0))
            {
                return null;
            }
            var command = new SQLiteCommand("select digest,query,elapsed,case full_scan when '*' then 'yes' else 'no' end as full_scan" +
                ",exec_count,rows_sent_avg," +
                "rows_examined_avg,rows_affected_avg from statement_analysis where sysdate=@date1", store.m_dbConnection);
            command.Parameters.AddWithValue("@date1", lastdate);

            var myreader = command.ExecuteReader();
            DataTable dataTable = new DataTable();
            dataTable.Load(myreader);

            return dataTable;

        }

  /// <summary>
  /// Returns the lock waits from the stored snapshot nearest to target, or null when that snapshot
  /// is more than 2 minutes away. Any exception, including an empty table where GetDateTime has no
  /// row to read, also gives null.
  /// </summary>
  public DataTable ViewLock(DateTime target  )
        {
            try
            {
                var command = new SQLiteCommand("select sysdate from innodb_lock_waits " +
                   " order by abs(strftime('%s',@sysdate) - strftime('%s', sysdate)) limit 1", store.m_dbConnection);

                command.Parameters.AddWithValue("@sysdate", target.ToString("yyyy-MM-dd HH:mm:ss"));

                var dr = command.ExecuteReader();
                dr.Read();
                DateTime dt = dr.GetDateTime(0);
                dr.Close();
                // The two comparisons together test whether the gap exceeds 2 minutes either way.
                // Target 10:00 with nearest 10:03 gives 3, which returns null.
                if ((target - dt).TotalMinutes > 2 || (dt - target).TotalMinutes > 2)
                {
                    return null;
                }
                var command2 = new SQLiteCommand("select \r\n" +
                    "locked_table,       \r\n" +
                    "locked_index          ,      \r\n" +
                    "locked_type           ,      \r\n" +
                    "waiting_trx_id        ,      \r\n" +
                    "waiting_pid           ,      \r\n" +
                    "waiting_query         ,      \r\n" +
                    "blocking_trx_id       ,      \r\n" +
                    "blocking_pid          ,      \r\n" +
                    "blocking_query     from innodb_lock_waits where  sysdate=@sysdate", store.m_dbConnection);
                // Binds the found sysdate in the same text format used for the search, then
                // selects only the rows of that snapshot.
                command2.Parameters.AddWithValue("@sysdate", dt.ToString("yyyy-MM-dd HH:mm:ss"));

                DataTable myDataTable = new DataTable();
                dr = command2.ExecuteReader();
                myDataTable.Load(dr);
                return myDataTable;
            }catch (Exception)
            {
                
                return null;
            }

        }
        /// <summary>
        /// Shows the latest lock snapshot only if it is at most one minute older than this
        /// machine's clock (Now). Otherwise it returns null, as it does for an empty table.
        /// </summary>
        public DataTable ViewLock(    )
        {
            DateTime lastdate = GetLastDate("innodb_lock_waits");
            if (lastdate == new DateTime(0))
            {
                return null;
            }
            if ((Now - lastdate).TotalMinutes > 1)
            {
                return null;
            }
            var command = new SQLiteCommand("select   \r\nlocked_table,       \r\nlocked_index          ,      \r\nlocked_type           ,      \r\nwaiting_trx_id        ,      \r\nwaiting_pid           ,      \r\nwaiting_query         ,      \r\nblocking_trx_id       ,      \r\nblocking_pid          ,      \r\nblocking_query " +
                " from innodb_lock_waits where sysdate=@date1", store.m_dbConnection);
            command.Parameters.AddWithValue("@date1", lastdate);

            var dr = command.ExecuteReader();
    DataTable myDataTable = new DataTable();
            myDataTable.Load(dr);

            return myDataTable;
        }

        public void SaveTopStatement()
        {
            SaveData(GetTopStatement(), "statement_analysis");
        }

        /// <summary>
        /// Inserts every row of dt into targetname as one transaction: begin, one insert per row,
        /// then end, which commits. If any insert fails, the transaction is rolled back and the
        /// exception rethrown, so no partial snapshot stays. An empty dt commits nothing and logs 0
        /// rows.
        /// </summary>
        public void SaveData(DataTable dt, string targetname)
        {
             // The insert text is built once from dt's columns and reused for every row.
             string insertSQL = BuildInsertSQL(dt, targetname);
            SQLiteCommand command = new SQLiteCommand("begin", store.m_dbConnection);
            command.ExecuteNonQuery();
            command = new SQLiteCommand(insertSQL, store.m_dbConnection);
            try
            {
                ExecuteSQL(dt, command);
            }
            catch (Exception)
            {
                command.Dispose();
                new SQLiteCommand("rollback", store.m_dbConnection).ExecuteNonQuery();
                throw;
            }
            command = new SQLiteCommand("end", store.m_dbConnection);
            command.ExecuteNonQuery();
            logger.Info("table " + targetname +" sync " + dt.Rows.Count + " rows");
            }

        public static string BuildInsertSQL(DataTable dt,string targettablename)
        {
            StringBuilder builder = new StringBuilder();

            // start building sql.
            builder.Append("insert into ");
            builder.Append(targettablename);
            builder.Append("(");

            // columns
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                builder.Append(dt.Columns[i].ColumnName);

                if (i < dt.Columns.Count - 1)
                {
                    builder.Append(",");
                }
            }

            builder.Append(") values(");

            // Data
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                builder.Append("@");
                builder.Append(dt.Columns[i].ColumnName);

                if (i < dt.Columns.Count - 1)
                {
                    builder.Append(",");
                }
            }
            builder.Append(")");
            return builder.ToString();

        }

        /// <summary>
        /// For each row, binds every column under "@"+name, matching BuildInsertSQL's placeholders,
        /// and executes the same command once.
        /// </summary>
        public void ExecuteSQL(DataTable dt, SQLiteCommand command)
        {
            foreach (DataRow row in dt.Rows)
            {
              
                // for all columns, needs to be parameterized
                foreach (DataColumn column in dt.Columns)
                {
                command.Parameters.AddWithValue("@" + column.ColumnName, row[column.ColumnName]);
                }

             command.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Reads the current sys.session rows. MySQL evaluates now() once per statement, so all
        /// rows of one snapshot share a single sysdate for the View queries to match on.
        /// </summary>
        public DataTable GetProcessList()
        {
            return GetMyData("select   \r\n  thd_id              ,\r\n  conn_id             ,\r\n" +
                "  user                ,\r\n  db                  ,\r\n" +
                "  command             ,\r\n  state               ,\r\n" +
                "  time                ,\r\n  current_statement   ,\r\n" +
                "  last_statement      ,now() sysdate from sys.session");
                
        }

        /// <summary>
        /// The ten statement groups with the highest total latency, in seconds (picoseconds divided
        /// by 10^12). The row, examined and affected columns are per-execution averages, and each
        /// row is stamped with sysdate.
        /// </summary>
        public DataTable GetTopStatement()
        {
            return GetMyData("select digest,query,sum(total_latency)" +
                "/1000000000000 elapsed,full_scan, sum(exec_count) exec_count, sum(rows_sent)/sum(exec_count) rows_sent_avg, sum(rows_examined)" +
                "/sum(exec_count) rows_examined_avg,  sum(rows_affected)" +
                "/sum(exec_count) rows_affected_avg ,  now() sysdate from sys.x$statement_analysis group by query,full_scan,digest  " +
                " order by  elapsed desc limit 0,10");
        }

        /// <summary>
        /// Reads the fourteen listed counters from sys.metrics, one row per variable, all with the
        /// same sysdate.
        /// </summary>
        public DataTable GetMetrics8()
        {
            return GetMyData("select variable_name,variable_value,now() sysdate from sys.metrics where variable_name in " +
                "('handler_commit','handler_rollback','questions','os_data_fsyncs','os_data_reads','os_data_writes','dml_deletes'" +
                ",'dml_inserts','dml_updates','innodb_os_log_written','innodb_buffer_pool_read_requests','threads_connected'" +
                ",'connections','threads_running')");
        }
        /// <summary>
        /// Uses the x$ view so total_latency stays a raw number that ViewWaitEvent can subtract and
        /// sum. The backquotes are needed because of the '$'.
        /// </summary>
        public DataTable GetWaitGlobalByLatency()
        {
           
            return GetMyData("select events,total_latency,now() sysdate from sys.`x$waits_global_by_latency`");
               
        }

        /// <summary>
        /// Reads the current lock waits from sys.innodb_lock_waits, stamped with sysdate for the
        /// ViewLock queries.
        /// </summary>
        public DataTable GetLockWait()
        {
          
            return GetMyData("select   \r\nlocked_table          ,       \r\nlocked_index          ,      \r\nlocked_type           ,      \r\nwaiting_trx_id        ,      \r\nwaiting_pid           ,      \r\nwaiting_query         ,      \r\nblocking_trx_id       ,      \r\nblocking_pid          ,      \r\nblocking_query        ,\r\nnow() sysdate\r\nfrom sys.innodb_lock_waits");
        }

        public void SaveLockWait()
        {
            SaveData(GetLockWait(), "innodb_lock_waits");
        }

        /// <summary>
        /// Fetches current statements from performance_schema whose end time is later than the
        /// newest end_time already stored, so repeated SaveAsh calls only add new entries. An empty
        /// ash table passes NULL to GetDateTime, and the catch then uses DateTime(0).
        /// </summary>
        public DataTable GetAsh()
        {
            // only get new data
            var command = new SQLiteCommand("select max(end_time) from ash", store.m_dbConnection);
            var mysqlitereader = command.ExecuteReader();
            DateTime lastEndtime;
            try
            {
                if (mysqlitereader.Read())
                {
                    lastEndtime = mysqlitereader.GetDateTime(0);
                }
                else
                {
                    lastEndtime = new DateTime(0);
                }

            }
            catch (Exception e)
            {
                lastEndtime = new DateTime(0);
                logger.Warn("error in GetAsh get lastdate, now using datetime(0)" + e.Message + " " + e.StackTrace);
            }
            finally
            {
                mysqlitereader.Close();
            }



            // Timer values are picoseconds, and the factor 10e-13 equals 1e-12, which gives
            // seconds. With UPTIME 1000 and TIMER_START 400e12, start_time is NOW() minus 600
            // seconds.
            var ashcommand = new MySqlCommand("select  \r\n   EVENT_NAME     ,\r\n" +
                "   start_time     ,\r\n   end_time   ,\r\n   sysdate    from" +
                " (select *, DATE_SUB(NOW(), INTERVAL (SELECT VARIABLE_VALUE FROM performance_schema.global_status WHERE VARIABLE_NAME='UPTIME') - TIMER_START*10e-13 second) AS" +
                " start_time,DATE_SUB(NOW(), INTERVAL (SELECT VARIABLE_VALUE FROM performance_schema.global_status WHERE VARIABLE_NAME='UPTIME') - timer_end*10e-13 second) AS " +
                " end_time, now() sysdate from performance_schema.events_statements_current) esc where esc.end_time > @lastEndtime", connection);
            // DateTime(0) is the year 1, so the fallback makes every current statement count as
            // new.
            ashcommand.Parameters.AddWithValue("@lastEndtime", lastEndtime);

            return GetMyData(ashcommand);


        }

        /// <summary>
        /// Runs "explain" followed by the given text on the live server and formats only the first
        /// plan row. The text must be one complete statement.
        /// </summary>
        public string GetExecutionPlan(string query)
        {
            return RowToString(GetMyData("explain " + query));
        }

        /// <summary>
        /// Returns the sysdate of the metrics8 snapshot nearest to target if it lies within 30
        /// seconds, else DateTime(0). With snapshots at 10:00:00 and 10:02:00, target 10:00:45 is
        /// 45 seconds from the nearest one and gives DateTime(0).
        /// </summary>
        public DateTime CheckTimeAvailable(DateTime target)
        {
            var command = new SQLiteCommand("\r\nselect * from (\r\nselect sysdate,abs(strftime('%s',@mydate) - strftime('%s', sysdate)) date1 from metrics8\r\norder by abs(strftime('%s',@mydate) - strftime('%s', sysdate))\r\nlimit 1) where date1<=30", store.m_dbConnection);
            command.Parameters.AddWithValue("@mydate",target.ToString("yyyy-MM-dd HH:mm:ss"));
            // The using block disposes the reader before the fallback return.
            using (var availability = command.ExecuteReader())
            {
                if (availability.Read()) { 
                   return availability.GetDateTime(0);
                }
            }

            return new DateTime(0);
        }
        /// <summary>
        /// Runs a query on the shared MySQL connection and returns all rows.
        /// </summary>
        public DataTable GetMyData(string thesql)
        {
            return GetMyData(new MySqlCommand(thesql, connection));
        }

        /// <summary>
        /// Loads all rows, then renames any column whose name contains '#' by replacing every '#'
        /// with '$', so "a#b" becomes "a$b". SaveData uses these names as SQLite columns and
        /// parameters.
        /// </summary>
        private DataTable GetMyData(MySqlCommand thecommand)
        {
            var myreader = thecommand.ExecuteReader();
            DataTable myDataTable = new DataTable();
            myDataTable.Load(myreader);
            foreach (DataColumn col in myDataTable.Columns)
            {
                if (col.ColumnName.Contains("#"))
                {
                    myDataTable.Columns[col.ColumnName].ColumnName = col.ColumnName.Replace("#","$");
                }
            }
            myreader.Close();

        
            return myDataTable;
        }



    }
}
