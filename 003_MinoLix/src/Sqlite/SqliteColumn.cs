using System.Globalization;
using System.Text;

namespace MinoLix.Sqlite
{
    public class SqliteColumn
    {
        public SqliteColumn(string name) : this(name, ColType.Text)
        {
        }

        /// <summary>
        /// A key column is the table's integer row id, numbered by the database.
        /// </summary>
        public SqliteColumn(string name, bool isKey) : this(name, ColType.Int, isKey, false, false, null)
        {
        }

        public SqliteColumn(string name, ColType type) : this(name, type, false, false, false, null)
        {
        }

        public SqliteColumn(string name, ColType type, bool isKey, bool isUnique, bool isNotNull, string defaultValue)
        {
            Name = name;
            Type = type;
            IsKey = isKey;
            IsUnique = isUnique;
            IsNotNull = isNotNull;
            DefaultValue = defaultValue;
        }

        public string Name { get; private set; }

        public ColType Type { get; private set; }

        public bool IsKey { get; private set; }

        public bool IsUnique { get; private set; }

        public bool IsNotNull { get; private set; }

        public string DefaultValue { get; private set; }

        /// <summary>
        /// The column's definition in CREATE TABLE or ALTER TABLE ADD COLUMN.
        /// </summary>
        public string ToSql()
        {
            StringBuilder sql = new StringBuilder(SqliteHelper.QuoteName(Name));
            if (IsKey)
            {
                return sql.Append(" INTEGER PRIMARY KEY AUTOINCREMENT").ToString();
            }
            sql.Append(Type == ColType.Int ? " INTEGER" : Type == ColType.Float ? " REAL" : " TEXT");
            if (IsUnique)
            {
                sql.Append(" UNIQUE");
            }
            if (IsNotNull)
            {
                sql.Append(" NOT NULL");
            }
            if (DefaultValue != null)
            {
                // A default can't be a parameter: a number goes in as it is, anything else as a quoted literal.
                double number;
                bool numeric = Type != ColType.Text && double.TryParse(DefaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                sql.Append(" DEFAULT ").Append(numeric ? DefaultValue : "'" + DefaultValue.Replace("'", "''") + "'");
            }
            return sql.ToString();
        }
    }
}
