/*
 * Each call opens its own SQLite connection from the "zadmin" connection string and binds the
 * arguments as parameters. Every row is copied into a DataTable before the connection is disposed,
 * so callers get data that no longer needs the connection.
 */
using System;
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;

namespace DataUtils
{
    public static class SqlInvoker
    {
        // Runs the SQL on the site's database and returns its rows; nameValuePairs holds each
        // parameter's name followed by its value.
        public static DataTable ExecuteReader(string sql, bool isStoredProcedure, params object[] nameValuePairs)
        {
            using (SqliteConnection connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["zadmin"].ConnectionString))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                command.CommandType = isStoredProcedure ? CommandType.StoredProcedure : CommandType.Text;
                // The bound i + 1 < Length skips a trailing name that has no value. With five
                // arguments, pairs 0–1 and 2–3 are bound and the fifth is ignored.
                for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
                {
                    command.Parameters.AddWithValue(nameValuePairs[i].ToString(), nameValuePairs[i + 1]);
                }

                connection.Open();
                DataTable table = new DataTable();
                using (IDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
        }
    }
}
