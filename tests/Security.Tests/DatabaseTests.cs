using System.Collections.Generic;
using System.IO;
using MinoLix.DatabaseTableObj;
using MinoLix.Sqlite;
using Xunit;

namespace Security.Tests
{
    // DatabaseHelper waits for the rest of part 003; these go through SqliteHelper as it calls it.
    public class DatabaseTests
    {
        private static string NewDatabase()
        {
            return Path.Combine(Path.GetTempPath(), "db-" + System.Guid.NewGuid().ToString("N") + ".db");
        }

        [Fact]
        public void RowIsWrittenReadUpdatedAndDeleted()
        {
            string file = NewDatabase();
            SqliteHelper sql = new SqliteHelper(string.Format(@"data source={0}", file));
            SqliteTable table = new SqliteTable("GoodsItem");
            table.Columns.Add(new SqliteColumn("Id", true));
            table.Columns.Add(new SqliteColumn("Name"));
            table.Columns.Add(new SqliteColumn("ResGuid"));
            table.Columns.Add(new SqliteColumn("X", ColType.Float));
            table.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            sql.BeginTransaction();
            sql.CreateTable(table);
            sql.Commit();

            // A value with SQL in it stays a value.
            GoodsItem item = new GoodsItem { Name = "sofa'; DROP TABLE GoodsItem; --", ResGuid = "g1", X = 1.5f, UpdateTime = 7 };
            sql.BeginTransaction();
            sql.Insert(item.GetTableName(), new Dictionary<string, object> { { "Name", item.Name }, { "ResGuid", item.ResGuid }, { "X", item.X }, { "UpdateTime", item.UpdateTime } });
            sql.Commit();

            var key = new Dictionary<string, object> { { "ResGuid", "g1" } };
            GoodsItem read = sql.SelectOne<GoodsItem>("GoodsItem", key);
            Assert.Equal(item.Name, read.Name);
            Assert.Equal(1.5f, read.X);
            Assert.Equal(7, read.UpdateTime);
            Assert.True(read.Id > 0);

            sql.Update("GoodsItem", new Dictionary<string, object> { { "UpdateTime", 8 } }, key);
            Assert.Equal(8, sql.SelectOne<GoodsItem>("GoodsItem", key).UpdateTime);

            sql.Delete("GoodsItem", key);
            Assert.Null(sql.SelectOne<GoodsItem>("GoodsItem", key));
            Assert.Empty(sql.SelectTable<GoodsItem>("GoodsItem"));
            sql.CloseConnection();
            File.Delete(file);
        }

        [Fact]
        public void CreateTableAddsColumnsAnOlderTableLacks()
        {
            string file = NewDatabase();
            SqliteHelper sql = new SqliteHelper("data source=" + file);
            SqliteTable old = new SqliteTable("GoodsCategory");
            old.Columns.Add(new SqliteColumn("Id", true));
            old.Columns.Add(new SqliteColumn("CategoryName"));
            sql.CreateTable(old);
            sql.Insert("GoodsCategory", new Dictionary<string, object> { { "CategoryName", "beds" } });

            SqliteTable now = new SqliteTable("GoodsCategory");
            now.Columns.Add(new SqliteColumn("Id", true));
            now.Columns.Add(new SqliteColumn("CategoryName"));
            now.Columns.Add(new SqliteColumn("IsEnd", ColType.Int, false, false, true, "0"));
            now.Columns.Add(new SqliteColumn("Level", ColType.Int));
            sql.CreateTable(now);
            sql.Insert("GoodsCategory", new Dictionary<string, object> { { "CategoryName", "lamps" }, { "Level", 2 } });

            GoodsCategory beds = sql.SelectOne<GoodsCategory>("GoodsCategory", new Dictionary<string, object> { { "CategoryName", "beds" } });
            Assert.Equal(0, beds.IsEnd);
            Assert.Equal(2, sql.SelectOne<GoodsCategory>("GoodsCategory", new Dictionary<string, object> { { "Level", 2 } }).Level);
            sql.CloseConnection();
            File.Delete(file);
        }
    }
}
