/*
 * Wraps a single open SqliteConnection. Insert, Update, Delete and Select build SQL from quoted
 * table and column names, while every value travels as a numbered parameter $p0, $p1… collected
 * into one list per statement. NewCommand binds that list and attaches any open transaction.
 * Select maps each result row onto a new T by matching column names to writable public properties
 * and converting types on the way. BeginTransaction and Commit share a depth counter over one
 * transaction object, and CloseConnection tears both down.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Microsoft.Data.Sqlite;

namespace MinoLix.Sqlite
{
    /// <summary>
    /// One connection to a SQLite file. Rows go in and out as column-name/value dictionaries and
    /// come back as objects whose public properties are named after the columns.
    /// </summary>
    public class SqliteHelper
    {
        private SqliteConnection m_Connection;
        private SqliteTransaction m_Transaction;
        private int m_nTransactionDepth;

        public SqliteHelper(string connectionString)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(connectionString);
            // Without pooling, closing really releases the file.
            builder.Pooling = false;
            m_Connection = new SqliteConnection(builder.ToString());
            // The connection is opened here, so a bad connection string or an unreachable file
            // throws from the constructor.
            m_Connection.Open();
        }

        /// <summary>
        /// Transactions nest: only the outermost Commit writes.
        /// </summary>
        public void BeginTransaction()
        {
            // Because of the post-increment, only the call that finds depth 0 opens a transaction;
            // inner calls just count.
            if (m_nTransactionDepth++ == 0)
            {
                m_Transaction = m_Connection.BeginTransaction();
            }
        }

        public void Commit()
        {
            if (m_nTransactionDepth == 0)
            {
                // A Commit without a matching BeginTransaction is ignored, so the depth never goes
                // negative.
                return;
            }
            if (--m_nTransactionDepth == 0)
            {
                // For example, Begin, Begin, Commit, Commit: the first Commit only brings the
                // depth to 1, and the second one writes.
                m_Transaction.Commit();
                m_Transaction.Dispose();
                m_Transaction = null;
            }
        }

        /// <summary>
        /// Makes the table if it is missing, and adds the columns that an older copy of it lacks.
        /// </summary>
        public void CreateTable(SqliteTable table)
        {
            List<string> defs = new List<string>();
            foreach (SqliteColumn column in table.Columns)
            {
                defs.Add(column.ToSql());
            }
            // IF NOT EXISTS leaves an existing table and its data untouched; only the column check
            // below changes it.
            Execute("CREATE TABLE IF NOT EXISTS " + QuoteName(table.Name) + " (" + string.Join(", ", defs) + ")", null);

            HashSet<string> existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (SqliteCommand command = NewCommand("PRAGMA table_info(" + QuoteName(table.Name) + ")"))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    existing.Add(reader.GetString(1));
                }
            }
            foreach (SqliteColumn column in table.Columns)
            {
                // Key columns are created only with the table and never added to an existing one.
                if (!existing.Contains(column.Name) && !column.IsKey)
                {
                    Execute("ALTER TABLE " + QuoteName(table.Name) + " ADD COLUMN " + column.ToSql(), null);
                }
            }
        }

        public void Insert(string tableName, Dictionary<string, object> values)
        {
            List<string> names = new List<string>();
            List<string> marks = new List<string>();
            List<object> args = new List<object>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                names.Add(QuoteName(pair.Key));
                // Placeholders follow args positions, so {a, b} gives ("a", "b") VALUES ($p0,
                // $p1).
                marks.Add("$p" + args.Count);
                args.Add(pair.Value);
            }
            Execute("INSERT INTO " + QuoteName(tableName) + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", marks) + ")", args);
        }

        public void Update(string tableName, Dictionary<string, object> values, Dictionary<string, object> conditions)
        {
            List<object> args = new List<object>();
            List<string> sets = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                sets.Add(QuoteName(pair.Key) + " = $p" + args.Count);
                args.Add(pair.Value);
            }
            // Where appends to the same args list, so condition placeholders continue the
            // numbering: values {a, b} with condition {id} use $p0, $p1 and $p2. Null or empty
            // conditions produce no WHERE, so every row is updated.
            Execute("UPDATE " + QuoteName(tableName) + " SET " + string.Join(", ", sets) + Where(conditions, args), args);
        }

        public void Delete(string tableName, Dictionary<string, object> conditions)
        {
            List<object> args = new List<object>();
            // Null or empty conditions delete every row of the table.
            Execute("DELETE FROM " + QuoteName(tableName) + Where(conditions, args), args);
        }

        public IList<T> SelectTable<T>(string tableName)
            where T : new()
        {
            return Select<T>(tableName, null);
        }

        /// <summary>
        /// The rows whose columns equal every value of the conditions.
        /// </summary>
        public IList<T> Select<T>(string tableName, Dictionary<string, object> conditions)
            where T : new()
        {
            List<object> args = new List<object>();
            List<T> rows = new List<T>();
            using (SqliteCommand command = NewCommand("SELECT * FROM " + QuoteName(tableName) + Where(conditions, args), args))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    rows.Add(ReadRow<T>(reader));
                }
            }
            return rows;
        }

        /// <summary>
        /// The first matching row, or null when none matches.
        /// </summary>
        public T SelectOne<T>(string tableName, Dictionary<string, object> conditions)
            where T : new()
        {
            IList<T> rows = Select<T>(tableName, conditions);
            return rows.Count > 0 ? rows[0] : default(T);
        }

        public void CloseConnection()
        {
            if (m_Transaction != null)
            {
                m_Transaction.Dispose();
                m_Transaction = null;
                // An uncommitted transaction is disposed without Commit and the depth is reset, so
                // writes since BeginTransaction are not kept.
                m_nTransactionDepth = 0;
            }
            if (m_Connection != null)
            {
                m_Connection.Close();
                m_Connection.Dispose();
                m_Connection = null;
            }
        }

        public static string QuoteName(string name)
        {
            // Embedded double quotes are doubled, so a"b becomes "a""b" and can't end the
            // identifier early.
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static string Where(Dictionary<string, object> conditions, List<object> args)
        {
            if (conditions == null || conditions.Count == 0)
            {
                return "";
            }
            List<string> terms = new List<string>();
            foreach (KeyValuePair<string, object> pair in conditions)
            {
                if (pair.Value == null)
                {
                    // A null condition becomes IS NULL because "= NULL" never matches in SQL, and
                    // it uses no parameter number.
                    terms.Add(QuoteName(pair.Key) + " IS NULL");
                    continue;
                }
                terms.Add(QuoteName(pair.Key) + " = $p" + args.Count);
                args.Add(pair.Value);
            }
            return " WHERE " + string.Join(" AND ", terms);
        }

        private void Execute(string sql, List<object> args)
        {
            using (SqliteCommand command = NewCommand(sql, args))
            {
                command.ExecuteNonQuery();
            }
        }

        private SqliteCommand NewCommand(string sql, List<object> args = null)
        {
            SqliteCommand command = m_Connection.CreateCommand();
            command.CommandText = sql;
            // Every command joins the open transaction, which Microsoft.Data.Sqlite requires while
            // one is pending on the connection.
            command.Transaction = m_Transaction;
            if (args != null)
            {
                for (int i = 0; i < args.Count; i++)
                {
                    command.Parameters.AddWithValue("$p" + i, ToDbValue(args[i]));
                }
            }
            return command;
        }

        private static object ToDbValue(object value)
        {
            if (value == null)
            {
                // SQL NULL has to be passed as DBNull.Value, and enums are stored as their integer
                // value.
                return DBNull.Value;
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            return value;
        }

        private static T ReadRow<T>(SqliteDataReader reader)
            where T : new()
        {
            T row = new T();
            Type type = typeof(T);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                PropertyInfo property = FindProperty(type, reader.GetName(i));
                if (property == null || !property.CanWrite || reader.IsDBNull(i))
                {
                    // NULL columns, and columns without a matching settable property, keep
                    // whatever new T() gave them.
                    continue;
                }
                property.SetValue(row, ToPropertyValue(reader.GetValue(i), property.PropertyType));
            }
            return row;
        }

        /// <summary>
        /// A property that a subclass declares again is taken from the most derived class.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type current = type; current != null; current = current.BaseType)
            {
                // Searching with DeclaredOnly one level at a time avoids the
                // AmbiguousMatchException that GetProperty throws when a subclass hides a property
                // with new. IgnoreCase lets column "name" fill property Name.
                PropertyInfo property = current.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property;
                }
            }
            return null;
        }

        private static object ToPropertyValue(object value, Type target)
        {
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            // Nullable targets convert through their underlying type, so an INTEGER read as long
            // becomes an int? via int.
            Type plain = Nullable.GetUnderlyingType(target) ?? target;
            if (plain.IsEnum)
            {
                // Stored enum numbers come back as long and are turned into the member with that
                // value.
                return Enum.ToObject(plain, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (plain == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (plain == typeof(bool) && value is string)
            {
                // The text "1" gives true; any other text must parse as a boolean name such as
                // "True" or "false".
                return (string)value == "1" || bool.Parse((string)value);
            }
            // Everything else, such as long into int or double into float, goes through
            // Convert.ChangeType.
            return Convert.ChangeType(value, plain, CultureInfo.InvariantCulture);
        }
    }
}
