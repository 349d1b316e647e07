using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace ZALRELIN.Common.Data
{
    /// <summary>
    /// One SQLite database file; the connection opens on the first query.
    /// </summary>
    public class SqliteHelper
    {
        public static readonly object SyncRoot = new object();

        private string dbPath;
        private SQLiteConnection connection;

        public SqliteHelper(string dbPath)
            : this(dbPath, SQLiteConnectionFlags.Default)
        {
        }

        public SqliteHelper(string dbPath, SQLiteConnectionFlags flags)
            : this(dbPath, flags, SQLiteDateFormats.Default, DateTimeKind.Unspecified)
        {
        }

        public SqliteHelper(string dbPath, SQLiteDateFormats dateFormat, DateTimeKind dateKind)
            : this(dbPath, SQLiteConnectionFlags.Default, dateFormat, dateKind)
        {
        }

        private SqliteHelper(string dbPath, SQLiteConnectionFlags flags, SQLiteDateFormats dateFormat, DateTimeKind dateKind)
        {
            this.dbPath = dbPath;
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = dbPath;
            builder.Flags = flags;
            builder.DateTimeFormat = dateFormat;
            builder.DateTimeKind = dateKind;
            connection = new SQLiteConnection(builder.ToString());
        }

        public bool DataBaseExists
        {
            get { return File.Exists(dbPath); }
        }

        public bool TableExists(string tableName)
        {
            return ExecuteIntScalar("select count(*) from sqlite_master where type='table' and name=@name", new SQLiteParameter("@name", tableName)) > 0;
        }

        public SQLiteDataReader ExecuteReader(string sql, params SQLiteParameter[] parameters)
        {
            return CreateCommand(sql, parameters).ExecuteReader();
        }

        public object ExecuteScalar(string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteCommand command = CreateCommand(sql, parameters))
            {
                return command.ExecuteScalar();
            }
        }

        public int ExecuteIntScalar(string sql, params SQLiteParameter[] parameters)
        {
            return Convert.ToInt32(ExecuteScalar(sql, parameters));
        }

        public DataTable ExecuteDataTable(string sql, params SQLiteParameter[] parameters)
        {
            DataTable table = new DataTable();
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(CreateCommand(sql, parameters)))
            {
                adapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// One T per row; each column goes to the public field of the same name (case ignored), NULL leaves the field as it is.
        /// </summary>
        public List<T> ExecuteDataList<T>(string sql, params SQLiteParameter[] parameters)
        {
            List<T> list = new List<T>();
            using (SQLiteDataReader reader = ExecuteReader(sql, parameters))
            {
                while (reader.Read())
                {
                    T item = (T)Activator.CreateInstance(typeof(T), true);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        FieldInfo field = typeof(T).GetField(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        object value = reader.GetValue(i);
                        if (field != null && !(value is DBNull))
                        {
                            Type type = field.FieldType;
                            field.SetValue(item, type.IsInstanceOfType(value) ? value : type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
                        }
                    }
                    list.Add(item);
                }
            }
            return list;
        }

        public long GetLastInsertRowId()
        {
            return connection.LastInsertRowId;
        }

        public void Close()
        {
            connection.Close();
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        private SQLiteCommand CreateCommand(string sql, SQLiteParameter[] parameters)
        {
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
                SQLiteFunctionHelper.BindFunctions(connection);
            }
            SQLiteCommand command = new SQLiteCommand(sql, connection);
            command.Parameters.AddRange(parameters);
            return command;
        }
    }
}
