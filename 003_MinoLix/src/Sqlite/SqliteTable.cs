/*
 * Holds a table's name and its columns in order; the list starts empty and is filled in place,
 * since the property can't be reassigned.
 */
using System.Collections.Generic;

namespace MinoLix.Sqlite
{
    public class SqliteTable
    {
        public SqliteTable(string name)
        {
            Name = name;
            Columns = new List<SqliteColumn>();
        }

        public string Name
        {
            get;
            private set;
        }

        public List<SqliteColumn> Columns
        {
            get;
            private set;
        }
    }
}
