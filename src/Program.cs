/*
 * Starts the program. It opens a MySQL connection from the first argument and a SQLite history
 * file from the second, or a default file. It then builds one PerfView over both and runs the main
 * form on them. CreateMainForm does the building so tests get the same wiring.
 */
using System;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using MySQLGlance.Engine;

namespace MySQLGlance
{
    static class Program
    {
        /// <summary>
        /// Arguments: the MySQL connection string, and optionally the history file (default: a file
        /// in the current folder).
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                // Without a connection string, it prints usage and exits before any window is
                // created.
                Console.WriteLine("usage: mono MySQLGlance.exe \"<MySQL connection string>\" [history file]");
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The default history file name is relative, so it is created in the current folder.
            Application.Run(CreateMainForm(args[0], args.Length > 1 ? args[1] : "MySQLGlance.sqlite"));
        }

        internal static MainForm CreateMainForm(string connectionString, string historyFile)
        {
            var connection = new MySqlConnection(connectionString);
            // The connection is opened before the form exists, so a bad connection string fails
            // here and no window appears.
            connection.Open();
            var store = new SQLite(historyFile);
            return new MainForm(connection, store, new PerfView(connection, store));
        }
    }
}
