/*
 * Checks the database layer end to end. One test drives DatabaseHelper through insert, select,
 * update and delete on a GoodsItem row in the user's database. The other drives SqliteHelper
 * directly on a fresh file and shows that creating a table a second time with more columns adds
 * the missing ones to the existing table, keeping its rows. That file is closed and deleted at the
 * end.
 */
using System.Collections.Generic;
using System.IO;
using MinoLix.Core;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Sqlite;
using Xunit;

namespace Security.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Gives a new path in the temp folder on each call, because the "N" format of a new Guid
        /// yields 32 hex digits with no dashes. The file is not created here.
        /// </summary>
        private static string NewDatabase()
        {
            return Path.Combine(Path.GetTempPath(), "db-" + System.Guid.NewGuid().ToString("N") + ".db");
        }

        [Fact]
        public void RowIsWrittenReadUpdatedAndDeletedThroughDatabaseHelper()
        {
            using var root = new ProgramRoot();
            DatabaseHelper db = TSingleton<DatabaseHelper>.Instance();
            // No bundled database here: the user's copy is made with its tables.
            db.InitDatabase();

            // A value with SQL in it stays a value.
            GoodsItem item = new GoodsItem { Name = "sofa'; DROP TABLE GoodsItem; --", ResGuid = "g1", X = 1.5f, UpdateTime = 7 };
            // The insert must give the row its Id, which is checked below as greater than zero.
            db.InsertDataOne(item);

            // ResGuid is the only key used for the select, update and delete, so every call below
            // matches the one inserted row.
            var key = new Dictionary<string, object> { { "ResGuid", "g1" } };
            GoodsItem read = db.SelectDataOne<GoodsItem>("GoodsItem", key);
            Assert.Equal(item.Name, read.Name);
            Assert.Equal(1.5f, read.X);
            Assert.Equal(7, read.UpdateTime);
            Assert.True(read.Id > 0);

            // Only UpdateTime changes, from 7 to 8, and only on rows whose ResGuid is g1.
            db.UpdateValue("GoodsItem", new Dictionary<string, object> { { "UpdateTime", 8 } }, key);
            Assert.Equal(8, db.SelectDataOne<GoodsItem>("GoodsItem", key).UpdateTime);

            db.DeletData("GoodsItem", key);
            // A select that matches nothing gives null rather than throwing.
            Assert.Null(db.SelectDataOne<GoodsItem>("GoodsItem", key));
            // Reading the whole table gives nothing, so the freshly made table held only this row.
            Assert.Empty(db.ReadTables<GoodsItem>("GoodsItem"));
            db.Close();
        }

        [Fact]
        public void CreateTableAddsColumnsAnOlderTableLacks()
        {
            string file = NewDatabase();
            SqliteHelper sql = new SqliteHelper("data source=" + file);
            SqliteTable old = new SqliteTable("GoodsCategory");
            old.Columns.Add(new SqliteColumn("Id", true));
            old.Columns.Add(new SqliteColumn("CategoryName"));
            // The older table has only Id and CategoryName, and one row goes into it before the
            // schema grows.
            sql.CreateTable(old);
            sql.Insert("GoodsCategory", new Dictionary<string, object> { { "CategoryName", "beds" } });

            SqliteTable now = new SqliteTable("GoodsCategory");
            now.Columns.Add(new SqliteColumn("Id", true));
            now.Columns.Add(new SqliteColumn("CategoryName"));
            // IsEnd carries the default "0", which the row written before the column existed must
            // read back.
            now.Columns.Add(new SqliteColumn("IsEnd", ColType.Int, false, false, true, "0"));
            now.Columns.Add(new SqliteColumn("Level", ColType.Int));
            // Calling CreateTable on a table that already exists must add IsEnd and Level without
            // failing or losing the beds row.
            sql.CreateTable(now);
            sql.Insert("GoodsCategory", new Dictionary<string, object> { { "CategoryName", "lamps" }, { "Level", 2 } });

            // The beds row predates both new columns, so IsEnd reading 0 shows the default was
            // applied to it.
            GoodsCategory beds = sql.SelectOne<GoodsCategory>("GoodsCategory", new Dictionary<string, object> { { "CategoryName", "beds" } });
            Assert.Equal(0, beds.IsEnd);
            // Level, set only by the second insert, can be both written and matched in the where
            // clause.
            Assert.Equal(2, sql.SelectOne<GoodsCategory>("GoodsCategory", new Dictionary<string, object> { { "Level", 2 } }).Level);
            sql.CloseConnection();
            File.Delete(file);
        }
    }
}
