// Stand-in for the back office's database behind the SalesAnywhere web service: one SQLite file,
// built from seed.sql when it is missing. Values always go in as parameters @p0, @p1, ...
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;

namespace SalesAnywhere.Service1StandIn
{
    sealed class Db
    {
        readonly string connectionString;

        public Db(string file, string seedFile)
        {
            if (!File.Exists(file))
            {
                string building = file + ".building";
                File.Delete(building);
                connectionString = new SqliteConnectionStringBuilder { DataSource = building, Pooling = false }.ToString();
                Exec(File.ReadAllText(seedFile));
                File.Move(building, file);
            }
            connectionString = new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString();
        }

        SqliteConnection Open()
        {
            var connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        static SqliteCommand Command(SqliteConnection connection, string sql, object[] args)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
                command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return command;
        }

        public int Exec(string sql, params object[] args)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, args))
                return command.ExecuteNonQuery();
        }

        public object Scalar(string sql, params object[] args)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, args))
            {
                object value = command.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        public List<string> Strings(string sql, params object[] args)
        {
            var list = new List<string>();
            using (var connection = Open())
            using (var command = Command(connection, sql, args))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    list.Add(reader.IsDBNull(0) ? "" : Convert.ToString(reader.GetValue(0), CultureInfo.InvariantCulture));
            return list;
        }

        /// <summary>
        /// Reads a result into a named DataTable (an unnamed one cannot be serialized). A column's type
        /// comes from its declared type in seed.sql (BOOLEAN, INTEGER, DECIMAL, REAL, TEXT); a computed
        /// column takes the type of its first value.
        /// </summary>
        public DataTable Table(string name, string sql, params object[] args)
        {
            var table = new DataTable(name);
            using (var connection = Open())
            using (var command = Command(connection, sql, args))
            using (var reader = command.ExecuteReader())
            {
                var declared = new string[reader.FieldCount];
                for (int i = 0; i < declared.Length; i++)
                    try { declared[i] = reader.GetDataTypeName(i); } catch (Exception) { }
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(values);
                }
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), ColumnType(declared[i], i, rows));
                foreach (var values in rows)
                {
                    var row = table.NewRow();
                    for (int i = 0; i < values.Length; i++)
                        row[i] = values[i] == DBNull.Value ? DBNull.Value : Convert.ChangeType(values[i], table.Columns[i].DataType, CultureInfo.InvariantCulture);
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        static Type ColumnType(string declared, int i, List<object[]> rows)
        {
            switch ((declared ?? "").ToUpperInvariant())
            {
                case "BOOLEAN": return typeof(bool);
                case "INTEGER": return typeof(int);
                case "DECIMAL": return typeof(decimal);
                case "REAL": return typeof(double);
                case "TEXT": return typeof(string);
            }
            foreach (var values in rows)
            {
                if (values[i] is long) return typeof(int);
                if (values[i] is double) return typeof(decimal);
                if (values[i] != DBNull.Value) return typeof(string);
            }
            return typeof(string);
        }
    }
}
