// Stand-in for Enterprise Library's Data block (not served by NuGet), with only the members the page calls.
// SQL Server can't be had here, so the stored procedure call is handed on to MariaDB through MySqlConnector.
using System.Data.SqlClient;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string connectionString, bool isConnectionString)
        {
            return new Database(connectionString);
        }
    }

    public class Database
    {
        private readonly string connectionString;

        public Database(string sqlServerConnectionString)
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(sqlServerConnectionString);
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = sqlBuilder.DataSource;
            builder.Database = sqlBuilder.InitialCatalog;
            builder.UserID = sqlBuilder.UserID;
            builder.Password = sqlBuilder.Password;
            connectionString = builder.ConnectionString;
        }

        public int ExecuteNonQuery(string storedProcedureName, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = connection.CreateCommand())
            {
                string[] names = new string[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    names[i] = "@p" + i;
                    command.Parameters.AddWithValue(names[i], values[i]);
                }
                command.CommandText = "CALL " + storedProcedureName + "(" + string.Join(",", names) + ")";
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }
    }
}
