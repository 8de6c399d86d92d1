using System;
using System.Data;
using System.IO;
using MySql.Data.MySqlClient;
using MySQLGlance.Engine;

namespace MySQLGlance.Tests
{
    /// <summary>The test server (scripts/start-server.sh) and a history store on a temporary file.</summary>
    static class Server
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("MYSQLGLANCE_CONN")
            ?? "Server=127.0.0.1;Port=3317;User Id=glance;Password=glance;SslMode=None";

        public static MySqlConnection Open()
        {
            var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        public static void Execute(MySqlConnection connection, string sql)
        {
            new MySqlCommand(sql, connection).ExecuteNonQuery();
        }

        public static string NewHistoryFile()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        }

        public static SQLite NewStore()
        {
            return new SQLite(NewHistoryFile());
        }

        /// <summary>A time of the test day, before 10 o'clock where the format of the look-ups matters.</summary>
        public static DateTime At(string time)
        {
            return DateTime.Parse("2026-12-13 " + time);
        }

        /// <summary>Writes rows into a history table through PerfView.SaveData, as the sampler does.</summary>
        public static void Save(PerfView view, string table, string columns, params object[][] rows)
        {
            var data = new DataTable();
            var names = columns.Split(',');
            for (int i = 0; i < names.Length; i++)
            {
                data.Columns.Add(names[i], rows[0][i].GetType());
            }
            foreach (var row in rows)
            {
                data.Rows.Add(row);
            }
            view.SaveData(data, table);
        }

        public static long Count(SQLite store, string table)
        {
            return (long)new System.Data.SQLite.SQLiteCommand("select count(*) from " + table, store.m_dbConnection).ExecuteScalar();
        }
    }
}
