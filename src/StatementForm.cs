using System;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using MySQLGlance.Engine;

namespace MySQLGlance
{
    /// <summary>The detail of one statement digest: database, text, summary, and the plan of the text.</summary>
    public partial class StatementForm : Form
    {
        private readonly MySqlConnection connection;
        private readonly PerfView view;
        private readonly string database;

        internal StatementForm(MySqlConnection connection, PerfView view, string digest)
        {
            InitializeComponent();
            this.connection = connection;
            this.view = view;
            database = view.GetDBName(digest);
            Text = "Statement " + digest;
            dbLabel.Text = "Database: " + database;
            sqlTextBox.Text = view.GetSQLText(digest);
            summaryGrid.DataSource = view.GetSQLSummaryTable(digest);
            sampleTextBox.Text = view.GetSQLSummaryText(digest);
        }

        /// <summary>
        /// A statement that the server rejects, or that the connector refuses (a '?' left in the
        /// digest text is taken for a parameter), shows the message where the plan would be.
        /// </summary>
        private void explainButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (database != "")
                {
                    connection.ChangeDatabase(database);
                }
                planTextBox.Text = view.GetExecutionPlan(sqlTextBox.Text);
            }
            catch (Exception ex)
            {
                planTextBox.Text = ex.Message;
            }
        }
    }
}
