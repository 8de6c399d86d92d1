using System;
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

        public static SQLite NewStore()
        {
            return new SQLite(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite"));
        }

        public static long Count(SQLite store, string table)
        {
            return (long)new System.Data.SQLite.SQLiteCommand("select count(*) from " + table, store.m_dbConnection).ExecuteScalar();
        }
    }
}
