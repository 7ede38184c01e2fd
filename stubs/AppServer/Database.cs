// Stand-in for the company's application server: its in-memory SQLite database, made from schema.sql.
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;

namespace AppServer
{
    static class Database
    {
        static readonly SqliteConnection connection = Open();

        static SqliteConnection Open()
        {
            SqliteConnection opened = new SqliteConnection("Data Source=:memory:");
            opened.Open();
            using (StreamReader schema = new StreamReader(typeof(Database).Assembly.GetManifestResourceStream("schema.sql")))
            {
                Run(opened, schema.ReadToEnd(), new object[0], row => { });
            }
            return opened;
        }

        /// <summary>
        /// Runs sql with values bound as @p1, @p2…, handing each row's values (NULL as null) to row.
        /// Returns the rows read, or the rows changed by a statement that reads none.
        /// </summary>
        public static int Run(string sql, IList<object> values, Action<object[]> row)
        {
            lock (connection)
            {
                return Run(connection, sql, values, row);
            }
        }

        static int Run(SqliteConnection on, string sql, IList<object> values, Action<object[]> row)
        {
            using (SqliteCommand command = new SqliteCommand(sql, on))
            {
                for (int i = 0; i < values.Count; i++)
                    command.Parameters.AddWithValue("@p" + (i + 1), values[i] ?? DBNull.Value);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    int rows = 0;
                    while (reader.Read())
                    {
                        object[] fields = new object[reader.FieldCount];
                        reader.GetValues(fields);
                        row(Array.ConvertAll(fields, field => field is DBNull ? null : field));
                        rows++;
                    }
                    return reader.FieldCount > 0 ? rows : reader.RecordsAffected;
                }
            }
        }

        /// <summary>
        /// The quoted name of the database's table called name; a name that is none of them is refused.
        /// </summary>
        public static string Table(string name)
        {
            List<object> found = new List<object>();
            Run("select name from sqlite_master where type = 'table' and name = @p1", new object[] { name }, found.AddRange);
            if (found.Count == 0)
                throw new ArgumentException("Tabla desconocida: " + name);
            return "\"" + found[0] + "\"";
        }

        public static List<string> Columns(string table)
        {
            List<string> names = new List<string>();
            Run("pragma table_info(" + Table(table) + ")", new object[0], row => names.Add((string)row[1]));
            return names;
        }
    }
}
