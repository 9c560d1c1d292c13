/*
 * Keeps a local SQLite store of catalogue, resource, blueprint, house-model, picture and grouping
 * records. InitDatabase must run before any data call: it closes any previous connection, copies
 * the bundled database into the user's root directory when no copy exists there yet, opens a
 * SqliteHelper on that copy and declares every table inside one transaction. The write methods
 * then share one pattern under the m_objSync lock: look a record up by its key columns, insert it
 * from InitDic when absent, and otherwise update a chosen subset of columns, sometimes only when a
 * name or UpdateTime differs. Close drops the helper, after which InitDatabase has to run again
 * before the data methods can work.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Sqlite;
using MinoLix.Core;
using MinoLix.Core.IO;
using MinoLix.DatabaseTableObj;
using UnityEngine;
using MinoLix.Tool;

namespace MinoLix.DatabaseOption
{
    /// <summary>
    /// 数据库帮助类
    /// </summary>
    public class DatabaseHelper : TSingleton<DatabaseHelper>
    {
        //数据库目标地址
        public static string m_DatabaseFile = Application.streamingAssetsPath + @"\Database\huanwuvr.db";
        /// <summary>
        /// The single open helper that every data method goes through. It is null before
        /// InitDatabase and after Close, and the data methods use it without a null check, so a
        /// call in either state throws NullReferenceException.
        /// </summary>
        MinoLix.Sqlite.SqliteHelper m_SqlHelper;
        /// <summary>
        /// Builds the connection string handed to SqliteHelper by putting the path after "data
        /// source=". For example, D:\data\x.db gives "data source=D:\data\x.db".
        /// </summary>
        public static String DataSource(String filepath)
        {
            // No quoting or escaping is added, so the path goes into the string exactly as given.
            return string.Format(@"data source={0}", filepath);
        }

        /// <summary>
        /// 初始化数据库
        /// </summary>
        public void InitDatabase()
        {
            //先关闭数据库链接
            Close();
            // 用户数据库目录
            String dstFile = Path.Combine(UserHelper.Instance().GetRootDirectory(), "huanwuvr.db");
            // The bundled file is copied only when the user directory holds no database yet. An
            // existing user copy, with whatever rows it already has, is opened as it is and is not
            // replaced by this method.
            if (!FileHelper.Exists(dstFile))
            {
                //直接复制数据库到用户目录
                FileHelper.CopyFile(m_DatabaseFile, dstFile, false);
            }
            // The connection targets the per-user copy, not the bundled file, so every later read
            // and write changes only that copy.
            m_SqlHelper = new SqliteHelper(DataSource(dstFile));

            //创建数据表
            CreateTables();
        }

        /// <summary>
        /// 创建数据表
        /// </summary>
        void CreateTables()
        {

            // All table declarations below run inside one transaction that is committed at the
            // end. This runs on every InitDatabase, including against a file copied from the
            // bundle or kept from an earlier session, so CreateTable is also called for tables
            // that may already exist.
            m_SqlHelper.BeginTransaction();

            //创建GoodsCategory产品分类表
            SqliteTable tbGoodsCategroy = new SqliteTable("GoodsCategory");
            // Each of the sixteen tables starts with an Id column built with the two-argument
            // constructor and true. Columns given only a name use SqliteColumn's default type;
            // timestamps, Level, Position and similar numeric fields are declared ColType.Int.
            tbGoodsCategroy.Columns.Add(new SqliteColumn("Id", true));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("ServerId"));
            // GoodsCategoryId, not Id, is the column GoodsCategroyDataFill uses to find an
            // existing row.
            tbGoodsCategroy.Columns.Add(new SqliteColumn("GoodsCategoryId"));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("ParentId"));
            // IsEnd is the only column built with the six-argument constructor ending in "0", here
            // and in NewCupboardGoods.
            tbGoodsCategroy.Columns.Add(new SqliteColumn("IsEnd", ColType.Int, false, false, true, "0"));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("CategoryName"));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("Level", ColType.Int));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("CreateTime", ColType.Int));
            m_SqlHelper.CreateTable(tbGoodsCategroy);

            //创建NewCupboardGoods 新的厨柜类表
            tbGoodsCategroy = new SqliteTable("NewCupboardGoods");
            tbGoodsCategroy.Columns.Add(new SqliteColumn("Id", true));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("ServerId"));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("GoodsCategoryId"));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("ParentId"));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("IsEnd", ColType.Int, false, false, true, "0"));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("CategoryName"));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("Level", ColType.Int));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("CreateTime", ColType.Int));
            // Hide and Sort take the default column type, and Official is declared ColType.Int.
            tbGoodsCategroy.Columns.Add(new SqliteColumn("Hide"));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("Sort"));
            tbGoodsCategroy.Columns.Add(new SqliteColumn("Official", ColType.Int));
            m_SqlHelper.CreateTable(tbGoodsCategroy);

            //创建GoodsItem产品表
            SqliteTable tbGoodsItem = new SqliteTable("GoodsItem");
            tbGoodsItem.Columns.Add(new SqliteColumn("Id", true));
            tbGoodsItem.Columns.Add(new SqliteColumn("CategoryId"));
            tbGoodsItem.Columns.Add(new SqliteColumn("CategoryPath"));
            tbGoodsItem.Columns.Add(new SqliteColumn("Name"));
            tbGoodsItem.Columns.Add(new SqliteColumn("ImgUrl"));
            tbGoodsItem.Columns.Add(new SqliteColumn("LocalPath"));
            // GoodsGuid, not Id, is the key that GoodsItemDataFill and GoodsItemDataOne search by.
            // ResGuid is among the columns GoodsItemDataOne rewrites when UpdateTime changes.
            tbGoodsItem.Columns.Add(new SqliteColumn("GoodsGuid"));
            tbGoodsItem.Columns.Add(new SqliteColumn("ResGuid"));
            // X, Y and Z are the only Float columns, here and in Resource.
            tbGoodsItem.Columns.Add(new SqliteColumn("X", ColType.Float));
            tbGoodsItem.Columns.Add(new SqliteColumn("Y", ColType.Float));
            tbGoodsItem.Columns.Add(new SqliteColumn("Z",ColType.Float));
            tbGoodsItem.Columns.Add(new SqliteColumn("Position", ColType.Int));
            tbGoodsItem.Columns.Add(new SqliteColumn("Description"));
            tbGoodsItem.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            tbGoodsItem.Columns.Add(new SqliteColumn("CreateTime", ColType.Int));
            m_SqlHelper.CreateTable(tbGoodsItem);

            //创建Resource资源表
            SqliteTable tbResource = new SqliteTable("Resource");
            // ResourceDataOne matches Resource rows by Guid. Its update writes thirteen of these
            // columns and leaves MeshName, cid0, cid1, cid2 and ImgUrl untouched.
            tbResource.Columns.Add(new SqliteColumn("Id", true));
            tbResource.Columns.Add(new SqliteColumn("Name"));
            tbResource.Columns.Add(new SqliteColumn("MeshName"));
            tbResource.Columns.Add(new SqliteColumn("Guid"));
            tbResource.Columns.Add(new SqliteColumn("GoodId"));
            tbResource.Columns.Add(new SqliteColumn("MapId"));
            tbResource.Columns.Add(new SqliteColumn("CompanyId"));
            tbResource.Columns.Add(new SqliteColumn("AssetUrl"));
            tbResource.Columns.Add(new SqliteColumn("LowAssetUrl"));
            tbResource.Columns.Add(new SqliteColumn("X", ColType.Float));
            tbResource.Columns.Add(new SqliteColumn("Y", ColType.Float));
            tbResource.Columns.Add(new SqliteColumn("Z", ColType.Float));
            tbResource.Columns.Add(new SqliteColumn("Position", ColType.Int));
            tbResource.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            tbResource.Columns.Add(new SqliteColumn("CreateTime", ColType.Int));
            // cid0, cid1 and cid2 are written only through the full insert from InitDic, never by
            // the update path in this class.
            tbResource.Columns.Add(new SqliteColumn("cid0"));
            tbResource.Columns.Add(new SqliteColumn("cid1"));
            tbResource.Columns.Add(new SqliteColumn("cid2"));
            tbResource.Columns.Add(new SqliteColumn("ImgUrl"));
            m_SqlHelper.CreateTable(tbResource);

            //创建GroupResource组合表
            SqliteTable tbGroupResource = new SqliteTable("GroupResource");
            // GroupResourceDataOne and ObjGroupResourceDataOne key GroupResource and
            // ObjGroupResource by Guid. Their updates rewrite every column of these tables except
            // Id.
            tbGroupResource.Columns.Add(new SqliteColumn("Id", true));
            tbGroupResource.Columns.Add(new SqliteColumn("Name"));
            tbGroupResource.Columns.Add(new SqliteColumn("Guid"));
            tbGroupResource.Columns.Add(new SqliteColumn("GroupType"));
            tbGroupResource.Columns.Add(new SqliteColumn("GroupBrand"));
            tbGroupResource.Columns.Add(new SqliteColumn("GroupDescription"));
            tbGroupResource.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            tbGroupResource.Columns.Add(new SqliteColumn("CreateTime", ColType.Int));
            m_SqlHelper.CreateTable(tbGroupResource);

            //创建ObjGroupResource组合中模型引用信息表
            SqliteTable tbObjGroupResource = new SqliteTable("ObjGroupResource");
            tbObjGroupResource.Columns.Add(new SqliteColumn("Id", true));
            tbObjGroupResource.Columns.Add(new SqliteColumn("Name"));
            tbObjGroupResource.Columns.Add(new SqliteColumn("Guid"));
            tbObjGroupResource.Columns.Add(new SqliteColumn("ObjGroupDescription"));
            tbObjGroupResource.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            tbObjGroupResource.Columns.Add(new SqliteColumn("CreateTime", ColType.Int));	
            tbObjGroupResource.Columns.Add(new SqliteColumn("Position", ColType.Int));
            m_SqlHelper.CreateTable(tbObjGroupResource);

            //创建BluePrintInfo蓝图信息表
            SqliteTable tbBluePrintInfo = new SqliteTable("BluePrintInfo");
            // BluePrintInfo and HouseModelInfo carry an IsDelete integer that their DataOne
            // methods copy from the incoming object on update. HxGuid is stored on insert but is
            // not in BulePrintDataOne's update set.
            tbBluePrintInfo.Columns.Add(new SqliteColumn("Id", true));
            tbBluePrintInfo.Columns.Add(new SqliteColumn("Title"));
            tbBluePrintInfo.Columns.Add(new SqliteColumn("Guid"));
            tbBluePrintInfo.Columns.Add(new SqliteColumn("HxGuid"));
            tbBluePrintInfo.Columns.Add(new SqliteColumn("ImgPath"));
            tbBluePrintInfo.Columns.Add(new SqliteColumn("ImgUrl"));
            tbBluePrintInfo.Columns.Add(new SqliteColumn("IsDelete", ColType.Int));
            tbBluePrintInfo.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            m_SqlHelper.CreateTable(tbBluePrintInfo);

            //创建HouseModelInfo户型方案表
            SqliteTable tbHouseModelInfo = new SqliteTable("HouseModelInfo");
            // HouseModelInfo has the same columns as BluePrintInfo minus HxGuid, and it is updated
            // through the same UpdateTime gate.
            tbHouseModelInfo.Columns.Add(new SqliteColumn("Id", true));
            tbHouseModelInfo.Columns.Add(new SqliteColumn("Title"));
            tbHouseModelInfo.Columns.Add(new SqliteColumn("Guid"));
            tbHouseModelInfo.Columns.Add(new SqliteColumn("ImgUrl"));
            tbHouseModelInfo.Columns.Add(new SqliteColumn("ImgPath"));
            tbHouseModelInfo.Columns.Add(new SqliteColumn("IsDelete", ColType.Int));
            tbHouseModelInfo.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            m_SqlHelper.CreateTable(tbHouseModelInfo);

            //创建MyBluePrintDetails蓝图详情表
            SqliteTable tbMyBluePrintDetails = new SqliteTable("MyBluePrintDetails");
            // MyBluePrintDetails and HouseModelDetails share Title, Guid, ImgPath, the two
            // timestamps, FileUrl and FilePath. MyBluePrintDetails adds Desc.
            tbMyBluePrintDetails.Columns.Add(new SqliteColumn("Id", true));
            tbMyBluePrintDetails.Columns.Add(new SqliteColumn("Title"));
            tbMyBluePrintDetails.Columns.Add(new SqliteColumn("Guid"));
            tbMyBluePrintDetails.Columns.Add(new SqliteColumn("ImgPath"));
            tbMyBluePrintDetails.Columns.Add(new SqliteColumn("Desc"));
            tbMyBluePrintDetails.Columns.Add(new SqliteColumn("CreateTime", ColType.Int));
            tbMyBluePrintDetails.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            tbMyBluePrintDetails.Columns.Add(new SqliteColumn("FileUrl"));
            tbMyBluePrintDetails.Columns.Add(new SqliteColumn("FilePath"));
            m_SqlHelper.CreateTable(tbMyBluePrintDetails);

            //创建HouseModelDetails户型方案详情表
            SqliteTable tbHouseModelDetails = new SqliteTable("HouseModelDetails");
            // HouseModelDetails adds LoupanName, City and the integer columns Area and RoomCount
            // to the shared detail columns.
            tbHouseModelDetails.Columns.Add(new SqliteColumn("Id", true));
            tbHouseModelDetails.Columns.Add(new SqliteColumn("Title"));
            tbHouseModelDetails.Columns.Add(new SqliteColumn("Guid"));
            tbHouseModelDetails.Columns.Add(new SqliteColumn("ImgPath"));
            tbHouseModelDetails.Columns.Add(new SqliteColumn("LoupanName"));
            tbHouseModelDetails.Columns.Add(new SqliteColumn("City"));
            tbHouseModelDetails.Columns.Add(new SqliteColumn("Area", ColType.Int)); 
            tbHouseModelDetails.Columns.Add(new SqliteColumn("RoomCount", ColType.Int)); 
            tbHouseModelDetails.Columns.Add(new SqliteColumn("CreateTime", ColType.Int));
            tbHouseModelDetails.Columns.Add(new SqliteColumn("UpdateTime", ColType.Int));
            tbHouseModelDetails.Columns.Add(new SqliteColumn("FileUrl"));
            tbHouseModelDetails.Columns.Add(new SqliteColumn("FilePath"));
            m_SqlHelper.CreateTable(tbHouseModelDetails);

            //MyRenderPic 创建渲染效果图表
            SqliteTable tbMyRenderPic = new SqliteTable("MyRenderPic");
            // MyRenderPic and MyPanoramaPic are keyed by the pair Guid and Resolution, so one Guid
            // can hold one row per resolution. Their Add_Time and Mdy_Time use the default column
            // type rather than ColType.Int.
            tbMyRenderPic.Columns.Add(new SqliteColumn("Id", true));
            tbMyRenderPic.Columns.Add(new SqliteColumn("Guid"));
            tbMyRenderPic.Columns.Add(new SqliteColumn("Home_Guid"));
            tbMyRenderPic.Columns.Add(new SqliteColumn("State", ColType.Int));
            tbMyRenderPic.Columns.Add(new SqliteColumn("Add_Time"));
            tbMyRenderPic.Columns.Add(new SqliteColumn("Mdy_Time"));
            tbMyRenderPic.Columns.Add(new SqliteColumn("Img"));
            tbMyRenderPic.Columns.Add(new SqliteColumn("File"));
            tbMyRenderPic.Columns.Add(new SqliteColumn("Resolution"));
            m_SqlHelper.CreateTable(tbMyRenderPic);

            //MyPanoramaPic 创建全景图表
            SqliteTable tbMyPanoramaPic = new SqliteTable("MyPanoramaPic");
            // The panorama table has the render-picture columns plus Show_Url and Qrcode.
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("Id", true));
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("Guid"));
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("Home_Guid"));
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("State", ColType.Int));
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("Add_Time"));
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("Mdy_Time"));
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("Img"));
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("Show_Url"));
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("Qrcode"));
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("File"));
            tbMyPanoramaPic.Columns.Add(new SqliteColumn("Resolution"));
            m_SqlHelper.CreateTable(tbMyPanoramaPic);

            //创建截图表
            SqliteTable tbScreenShot = new SqliteTable("ScreenShot");
            // ScreenShot holds only Guid and File. ScreenShotDataOne looks rows up by Guid and on
            // update rewrites File alone.
            tbScreenShot.Columns.Add(new SqliteColumn("Id", true));
            tbScreenShot.Columns.Add(new SqliteColumn("Guid"));
            tbScreenShot.Columns.Add(new SqliteColumn("File"));
            m_SqlHelper.CreateTable(tbScreenShot);

            // BrandDataFill matches Brand rows by BrandId and only ever rewrites BrandName.
            SqliteTable tbBrand = new SqliteTable("Brand");
            tbBrand.Columns.Add(new SqliteColumn("Id", true)); 
            tbBrand.Columns.Add(new SqliteColumn("BrandId"));
            tbBrand.Columns.Add(new SqliteColumn("BrandName"));
            m_SqlHelper.CreateTable(tbBrand);

            //创建组合表 GroupItem
            SqliteTable tbGroupItem = new SqliteTable("GroupItem");
            // GroupItem and ObjGroupItem share Name, Guid, ImgUrl and LocalPath and differ only in
            // the name of their description column. Both are looked up by Guid.
            tbGroupItem.Columns.Add(new SqliteColumn("Id", true));
            tbGroupItem.Columns.Add(new SqliteColumn("Name"));
            tbGroupItem.Columns.Add(new SqliteColumn("Guid"));
            tbGroupItem.Columns.Add(new SqliteColumn("ImgUrl"));
            tbGroupItem.Columns.Add(new SqliteColumn("LocalPath"));
            tbGroupItem.Columns.Add(new SqliteColumn("GroupDescription"));
            m_SqlHelper.CreateTable(tbGroupItem);

            //创建产品详情模型引用信息 ObjGroupItem
            SqliteTable tbObjGroupItem = new SqliteTable("ObjGroupItem");
            tbObjGroupItem.Columns.Add(new SqliteColumn("Id", true));
            tbObjGroupItem.Columns.Add(new SqliteColumn("Name"));
            tbObjGroupItem.Columns.Add(new SqliteColumn("Guid"));
            tbObjGroupItem.Columns.Add(new SqliteColumn("ImgUrl"));
            tbObjGroupItem.Columns.Add(new SqliteColumn("LocalPath"));
            tbObjGroupItem.Columns.Add(new SqliteColumn("ObjGroupDescription"));
            m_SqlHelper.CreateTable(tbObjGroupItem);

            // This single Commit closes the transaction opened at the top, so all sixteen
            // declarations form one unit. An exception from any CreateTable leaves the method
            // before this line.
            m_SqlHelper.Commit();
        }


        /// <summary>
        /// 读取数据表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public IList<T> ReadTables<T>(string tableName)
            where T : new()
        {
            // Returns every row of the named table mapped to T, which must have a parameterless
            // constructor. It does not take m_objSync.
            return m_SqlHelper.SelectTable<T>(tableName);
        }

        public IList<T> SelectTableData<T>(string tableName, Dictionary<string, object> dicCond)
            where T : new()
        {
            // Like ReadTables, but passes dicCond, a column-name-to-value map, for SqliteHelper to
            // filter by. The write methods below build the same kind of map, for example {"Guid":
            // g}, for their own lookups.
            return m_SqlHelper.Select<T>(tableName, dicCond);
        }

        /// <summary>
        /// 插入一行数据
        /// </summary>
        /// <param name="tableObj"></param>
        public void InsertDataOne(TableBase tableObj)
        {
            // Holding m_objSync keeps the other locked methods from interleaving with this insert.
            // Both the table name and the column values come from the TableBase object itself.
            lock (m_objSync)
            {
                // The insert gets its own transaction. If Insert throws, the exception leaves
                // before Commit, and the lock is still released as the lock block exits.
                m_SqlHelper.BeginTransaction();
                m_SqlHelper.Insert(tableObj.GetTableName(), tableObj.InitDic());
                m_SqlHelper.Commit();
            }
        }

        /// <summary>
        /// 产品分类数据入库
        /// </summary>
        /// <param name="lis"></param>
        public void GoodsCategroyDataFill(IList<GoodsCategory> lis)
        {
            // The lock spans the whole list, so no other locked call runs between the per-item
            // lookups and writes. The nested UpdateValue call locks m_objSync again on the same
            // thread, which C# lock allows because the monitor is reentrant.
            lock (m_objSync)
            {
                // One transaction covers every item and is committed once after the loop. An empty
                // list just begins and commits with nothing written.
                m_SqlHelper.BeginTransaction();

                // Each item is handled on its own; nothing is removed for stored categories that
                // are absent from the list.
                foreach (var item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("GoodsCategoryId", item.GoodsCategoryId);
                    // The lookup key is GoodsCategoryId; Id and ServerId play no part in matching.
                    GoodsCategory goodsCategory = m_SqlHelper.SelectOne<GoodsCategory>(item.GetTableName(), dicCond);

                    // Each item has three outcomes. No stored row gives a full insert from
                    // InitDic. A stored row with a different CategoryName gets only that column
                    // rewritten. A stored row with the same name is left alone, even if Level,
                    // ParentId or the timestamps differ. For example, stored "Chairs" with
                    // incoming "Chair" gives one update, while incoming "Chairs" gives nothing.
                    if (goodsCategory == null)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                        continue;
                    }
                    else if (!goodsCategory.CategoryName.Equals(item.CategoryName))
                    {                       
                        //如果已经存在数据则更新这个表的数据
                        Dictionary<string, object> dicVals = new Dictionary<string, object>();
                        // Only CategoryName goes into the update, keyed again on GoodsCategoryId.
                        // UpdateValue runs inside the transaction opened above.
                        dicVals.Add("CategoryName", item.CategoryName);

                        Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                        dicCondW.Add("GoodsCategoryId", item.GoodsCategoryId);
                        UpdateValue(item.GetTableName(), dicVals, dicCondW);
                    }                  
                }
                // Inserts and renames for the whole list become durable together here.
                m_SqlHelper.Commit();
            }
        }
        /// <summary>
        /// 产品分类数据入库
        /// </summary>
        /// <param name="lis"></param>
        public void NewCupboardGoodsDataFill(IList<NewCupboardGoods> lis)
        {
            // Applies the same insert-or-rename logic as GoodsCategroyDataFill to the
            // NewCupboardGoods table. Hide, Sort and Official of an existing row are not changed
            // here, only CategoryName.
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();

                foreach (var item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("GoodsCategoryId", item.GoodsCategoryId);

                    // Matching again uses GoodsCategoryId, the key column this table shares with
                    // GoodsCategory.
                    NewCupboardGoods goodsCategory = m_SqlHelper.SelectOne<NewCupboardGoods>(item.GetTableName(), dicCond);
                    
                    if (goodsCategory == null)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                        continue;
                    }
                    else if (!goodsCategory.CategoryName.Equals(item.CategoryName))
                    {
                        // On the rename path only CategoryName is written, to rows matched by the
                        // incoming GoodsCategoryId.
                        Dictionary<string, object> dicVals = new Dictionary<string, object>();
                        dicVals.Add("CategoryName", item.CategoryName);

                        Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                        dicCondW.Add("GoodsCategoryId", item.GoodsCategoryId);
                        UpdateValue(item.GetTableName(), dicVals, dicCondW);
                    }
                }
                m_SqlHelper.Commit();
            }
        }

        /// <summary>
        /// 产品入库
        /// </summary>
        /// <param name="lis"></param>
        public void GoodsItemDataFill(IList<GoodsItem> lis)
        {
            // Performs an insert-only merge. An item whose GoodsGuid is already stored is skipped
            // entirely, so changed names or images in the list are not applied here;
            // GoodsItemDataOne is the method that updates existing rows.
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();
                foreach (var item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("GoodsGuid", item.GoodsGuid);

                    // Select returns the matching rows, and a Count() of zero means the GoodsGuid
                    // is new. For example, with items G1 (stored) and G2 (new), only G2 is
                    // inserted, and both checks run within the one transaction.
                    if (m_SqlHelper.Select<GoodsItem>(item.GetTableName(), dicCond).Count() == 0)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                        continue;
                    }

                }
                // Commits every insert made in the loop at once.
                m_SqlHelper.Commit();
            }
        }

        /// <summary>
        /// 资源入库
        /// </summary>
        /// <param name="item"></param>
        public void ResourceDataOne(Resource item)
        {
            // Unlike the batch methods, the existence check runs before any transaction, and each
            // branch opens its own short transaction for its single write.
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);

                // Only emptiness of the match list matters; any number of matching rows leads to
                // the update branch.
                if (m_SqlHelper.Select<Resource>(item.GetTableName(), dicCond).Count() == 0)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    // On a match, every listed column is overwritten with the incoming values
                    // whether or not they changed; no UpdateTime comparison is made here. Guid is
                    // rewritten with the same value it was matched on.
                    Dictionary<string, object> dicData = new Dictionary<string, object>();
                    dicData.Add("Name", item.Name);
                    dicData.Add("Guid", item.Guid);
                    dicData.Add("GoodId", item.GoodId);
                    dicData.Add("MapId", item.MapId);
                    dicData.Add("CompanyId", item.CompanyId);
                    dicData.Add("AssetUrl", item.AssetUrl);
                    dicData.Add("LowAssetUrl", item.LowAssetUrl);
                    dicData.Add("X", item.X);
                    dicData.Add("Y", item.Y);
                    dicData.Add("Z", item.Z);
                    dicData.Add("Position", item.Position);
                    dicData.Add("UpdateTime", item.UpdateTime);
                    dicData.Add("CreateTime", item.CreateTime);

                    // The where map holds only Guid, so the update reaches the row or rows
                    // carrying this Guid.
                    Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                    dicCondW.Add("Guid", item.Guid);

                    // The update is wrapped in its own BeginTransaction and Commit pair.
                    // UpdateValue takes m_objSync again, which is allowed because this thread
                    // already holds it.
                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicData, dicCondW);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// Keeps GoodsItem rows per GoodsGuid: it inserts when the GoodsGuid is missing and
        /// otherwise updates only if the stored UpdateTime differs from the incoming one.
        /// </summary>
        public void GoodsItemDataOne(GoodsItem item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("GoodsGuid", item.GoodsGuid);

                // The stored product is looked up by GoodsGuid.
                GoodsItem litem = m_SqlHelper.SelectOne<GoodsItem>(item.GetTableName(), dicCond);
                if (litem == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    // Any difference triggers the update, newer or older: stored 200 with incoming
                    // 150 still overwrites. Equal values skip the write even if other fields
                    // differ.
                    if (item.UpdateTime != litem.UpdateTime)
                    {
                        // Six columns are refreshed. CategoryId, LocalPath, X, Y, Z, Position and
                        // CreateTime keep their stored values.
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("CategoryPath", item.CategoryPath);
                        dicData.Add("Name", item.Name);
                        dicData.Add("ImgUrl", item.ImgUrl);
                        dicData.Add("Description", item.Description);
                        dicData.Add("UpdateTime", item.UpdateTime);
                        dicData.Add("ResGuid", item.ResGuid);

                        Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                        dicCondW.Add("GoodsGuid", item.GoodsGuid);

                        m_SqlHelper.BeginTransaction();
                        UpdateValue(item.GetTableName(), dicData, dicCondW);
                        m_SqlHelper.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Render pictures are identified by Guid and Resolution together. The same Guid at two
        /// resolutions is stored as two rows, and each row is inserted or updated on its own.
        /// </summary>
        public void MyRenderPicDataOne(RenderPicInfo item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                dicWhere.Add("Guid", item.Guid);
                dicWhere.Add("Resolution", item.Resolution);

                RenderPicInfo litem = m_SqlHelper.SelectOne<RenderPicInfo>(item.GetTableName(), dicWhere);
                if (litem == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    // The update rewrites seven columns unconditionally. Resolution is left out
                    // because it is part of the match condition and so already equals the incoming
                    // value.
                    Dictionary<string, object> dicData = new Dictionary<string, object>();
                    dicData.Add("Guid", item.Guid);
                    dicData.Add("Home_Guid", item.Home_Guid);
                    dicData.Add("State", item.State);
                    dicData.Add("Add_Time", item.Add_Time);
                    dicData.Add("Mdy_Time", item.Mdy_Time);
                    dicData.Add("File", item.File);
                    dicData.Add("Img", item.Img);

                    // The where map repeats both key columns, so only the row for this Guid at
                    // this Resolution changes.
                    Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                    dicCondW.Add("Guid", item.Guid);
                    dicCondW.Add("Resolution", item.Resolution);

                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicData, dicCondW);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// Performs the same Guid-plus-Resolution upsert as MyRenderPicDataOne, for the panorama
        /// table.
        /// </summary>
        public void MyPanoramaPicDataOne(PanoramaPicInfo item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                dicWhere.Add("Guid", item.Guid);
                dicWhere.Add("Resolution", item.Resolution);

                PanoramaPicInfo litem = m_SqlHelper.SelectOne<PanoramaPicInfo>(item.GetTableName(), dicWhere);
                if (litem == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    // Show_Url and Qrcode are set only when the row is first inserted from
                    // InitDic. This update writes the same seven columns as the render-picture
                    // path and leaves those two untouched.
                    Dictionary<string, object> dicData = new Dictionary<string, object>();
                    dicData.Add("Guid", item.Guid);
                    dicData.Add("Home_Guid", item.Home_Guid);
                    dicData.Add("State", item.State);
                    dicData.Add("Add_Time", item.Add_Time);
                    dicData.Add("Mdy_Time", item.Mdy_Time);
                    dicData.Add("File", item.File);
                    dicData.Add("Img", item.Img);

                    Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                    dicCondW.Add("Guid", item.Guid);
                    dicCondW.Add("Resolution", item.Resolution);

                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicData, dicCondW);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// Upserts into the ScreenShot table, keyed by Guid alone, with no timestamp gate.
        /// </summary>
        public void ScreenShotDataOne(ScreenShotInfo item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicWhere = new Dictionary<string, object>();
                dicWhere.Add("Guid", item.Guid);

                // The returned object is used only for its null test; null means no row carries
                // this Guid, so the whole item is inserted.
                RenderPicInfo litem = m_SqlHelper.SelectOne<RenderPicInfo>(item.GetTableName(), dicWhere);
                if (litem == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    // An existing screenshot only has its File value replaced.
                    Dictionary<string, object> dicData = new Dictionary<string, object>();
                    dicData.Add("File", item.File);
                    
                    Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                    dicCondW.Add("Guid", item.Guid);

                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicData, dicCondW);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// Upserts a blueprint keyed by Guid, skipping the write when the stored UpdateTime equals
        /// the incoming one.
        /// </summary>
        public void BulePrintDataOne(BluePrintInfo item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);

                BluePrintInfo litem = m_SqlHelper.SelectOne<BluePrintInfo>(item.GetTableName(), dicCond);
                if (litem == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    // Any mismatch, earlier or later, triggers the update. Equal timestamps leave
                    // Title, the image fields and IsDelete unchanged even if the incoming values
                    // differ.
                    if (litem.UpdateTime != item.UpdateTime)
                    {
                        // Five columns are refreshed, and HxGuid keeps its stored value.
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("Title", item.Title);
                        dicData.Add("ImgPath", item.ImgPath);
                        dicData.Add("ImgUrl", item.ImgUrl);
                        dicData.Add("IsDelete", item.IsDelete);
                        dicData.Add("UpdateTime", item.UpdateTime);

                        Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                        dicCondW.Add("Guid", item.Guid);

                        m_SqlHelper.BeginTransaction();
                        UpdateValue(item.GetTableName(), dicData, dicCondW);
                        m_SqlHelper.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Upserts a blueprint detail by Guid with the same UpdateTime gate as BulePrintDataOne.
        /// </summary>
        public void MyBluePrintDetailsDataOne(MyBluePrintDetails item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);

                MyBluePrintDetails litem = m_SqlHelper.SelectOne<MyBluePrintDetails>(item.GetTableName(), dicCond);
                if (litem == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    // For example, stored UpdateTime 10 with incoming 10 writes nothing, while
                    // incoming 11 or 9 rewrites the row.
                    if (litem.UpdateTime != item.UpdateTime)
                    {
                        // Every column except Id and Guid is rewritten, including CreateTime, so a
                        // changed CreateTime on the incoming object replaces the stored one.
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("Title", item.Title);
                        dicData.Add("ImgPath", item.ImgPath);
                        dicData.Add("Desc", item.Desc);
                        dicData.Add("CreateTime", item.CreateTime);
                        dicData.Add("FileUrl", item.FileUrl);
                        dicData.Add("UpdateTime", item.UpdateTime);
                        dicData.Add("FilePath", item.FilePath);

                        Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                        dicCondW.Add("Guid", item.Guid);

                        m_SqlHelper.BeginTransaction();
                        UpdateValue(item.GetTableName(), dicData, dicCondW);
                        m_SqlHelper.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Upserts a house model by Guid, writing only when UpdateTime differs.
        /// </summary>
        public void HouseModelInfoDataOne(HouseModelInfo item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);

                HouseModelInfo litem = m_SqlHelper.SelectOne<HouseModelInfo>(item.GetTableName(), dicCond);
                if (litem == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    if (litem.UpdateTime != item.UpdateTime)
                    {
                        // Every column except Id and Guid is refreshed: Title, both image fields,
                        // IsDelete and UpdateTime.
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("Title", item.Title);
                        dicData.Add("ImgUrl", item.ImgUrl);
                        dicData.Add("ImgPath", item.ImgPath);
                        dicData.Add("IsDelete", item.IsDelete);
                        dicData.Add("UpdateTime", item.UpdateTime);

                        Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                        dicCondW.Add("Guid", item.Guid);

                        m_SqlHelper.BeginTransaction();
                        UpdateValue(item.GetTableName(), dicData, dicCondW);
                        m_SqlHelper.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Upserts a house-model detail by Guid, behind the UpdateTime gate.
        /// </summary>
        public void HouseModelDetailsDataOne(HouseModelDetails item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);

                // The stored row is read only for its null test and for the UpdateTime compared
                // below.
                MyBluePrintDetails litem = m_SqlHelper.SelectOne<MyBluePrintDetails>(item.GetTableName(), dicCond);
                if (litem == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    if (litem.UpdateTime != item.UpdateTime)
                    {
                        // Nine columns are rewritten. FilePath is set on insert but is not
                        // included here, so an incoming FilePath change does not reach an existing
                        // row.
                        Dictionary<string, object> dicData = new Dictionary<string, object>();
                        dicData.Add("Title", item.Title);
                        dicData.Add("ImgPath", item.ImgPath);
                        dicData.Add("CreateTime", item.CreateTime);
                        dicData.Add("FileUrl", item.FileUrl);
                        dicData.Add("UpdateTime", item.UpdateTime);
                        dicData.Add("LoupanName", item.LoupanName);
                        dicData.Add("City", item.City);
                        dicData.Add("Area", item.Area);
                        dicData.Add("RoomCount", item.RoomCount);

                        Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                        dicCondW.Add("Guid", item.Guid);

                        m_SqlHelper.BeginTransaction();
                        UpdateValue(item.GetTableName(), dicData, dicCondW);
                        m_SqlHelper.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Merges brands keyed by BrandId under one transaction: it inserts a brand when missing,
        /// rewrites BrandName when it differs, and otherwise leaves the row alone. For example,
        /// stored BrandId 7 "A" with incoming 7 "B" gives one rename, and incoming 8 "C" with no
        /// stored row gives one insert.
        /// </summary>
        public void BrandDataFill(IList<Brand> lis)
        {
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();

                foreach (var item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("BrandId", item.BrandId);
                    // The lookup uses BrandId; the Id column is not used for matching.
                    Brand brand = m_SqlHelper.SelectOne<Brand>(item.GetTableName(), dicCond);

                    if (brand == null)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                        continue;
                    }
                    else if (!brand.BrandName.Equals(item.BrandName))
                    {
                        // Only BrandName changes, on rows matched by the same BrandId.
                        Dictionary<string, object> dicVals = new Dictionary<string, object>();
                        dicVals.Add("BrandName", item.BrandName);

                        Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                        dicCondW.Add("BrandId", item.BrandId);
                        UpdateValue(item.GetTableName(), dicVals, dicCondW);
                    }
                }
                m_SqlHelper.Commit();
            }
        }

        /// <summary>
        /// Performs an insert-only merge by Guid in one transaction. Items already stored are
        /// skipped without updating; GroupItemDataOne is the method that updates existing rows.
        /// </summary>
        public void GroupItemDataFill(IList<GroupItem> lis)
        {
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();
                foreach (var item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("Guid", item.Guid);

                    // Zero matches means the Guid is new; any positive count skips the item.
                    if (m_SqlHelper.Select<GroupItem>(item.GetTableName(), dicCond).Count() == 0)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                        continue;
                    }

                }
                m_SqlHelper.Commit();
            }
        }    

        /// <summary>
        /// Performs the same insert-only merge for ObjGroupItem, keyed by Guid, with every insert
        /// committed together after the loop.
        /// </summary>
        public void ObjGroupItemDataFill(IList<ObjGroupItem> lis)
        {
            lock (m_objSync)
            {
                m_SqlHelper.BeginTransaction();
                foreach (var item in lis)
                {
                    Dictionary<string, object> dicCond = new Dictionary<string, object>();
                    dicCond.Add("Guid", item.Guid);

                    // An existing Guid leaves its stored row as it is, whatever the incoming Name,
                    // ImgUrl or description.
                    if (m_SqlHelper.Select<ObjGroupItem>(item.GetTableName(), dicCond).Count() == 0)
                    {
                        m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                        continue;
                    }

                }
                m_SqlHelper.Commit();
            }
        }

        /// <summary>
        /// Upserts a GroupItem by Guid with no timestamp gate, so an existing row is rewritten on
        /// every call.
        /// </summary>
        public void  GroupItemDataOne(GroupItem item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);

                GroupItem litem = m_SqlHelper.SelectOne<GroupItem>(item.GetTableName(), dicCond); 
                if (litem == null)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    // Name, ImgUrl and GroupDescription are refreshed, and LocalPath keeps its
                    // stored value.
                    Dictionary<string, object> dicData = new Dictionary<string, object>();
                    dicData.Add("Name", item.Name);
                    dicData.Add("ImgUrl", item.ImgUrl);
                    dicData.Add("GroupDescription", item.GroupDescription);

                    Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                    dicCondW.Add("Guid", item.Guid);

                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicData, dicCondW);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// 资源入库
        /// </summary>
        /// <param name="item"></param>
        public void GroupResourceDataOne(GroupResource item)
        {
            // Upserts a group resource by Guid with no timestamp gate.
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);

                // The match list is only tested for being empty. The insert and the update each
                // get their own transaction.
                if (m_SqlHelper.Select<GroupResource>(item.GetTableName(), dicCond).Count() == 0)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    // Every column except Id is written, with Guid set to the value it was matched
                    // on.
                    Dictionary<string, object> dicData = new Dictionary<string, object>();
                    dicData.Add("Name", item.Name);
                    dicData.Add("Guid", item.Guid);
                    dicData.Add("GroupType", item.GroupType);
                    dicData.Add("GroupBrand", item.GroupBrand);
                    dicData.Add("GroupDescription", item.GroupDescription);
                    dicData.Add("UpdateTime", item.UpdateTime);
                    dicData.Add("CreateTime", item.CreateTime);

                    Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                    dicCondW.Add("Guid", item.Guid);

                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicData, dicCondW);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// Upserts an object-group resource by Guid, in the same shape as GroupResourceDataOne.
        /// </summary>
        public void ObjGroupResourceDataOne(ObjGroupResource item)
        {
            lock (m_objSync)
            {
                Dictionary<string, object> dicCond = new Dictionary<string, object>();
                dicCond.Add("Guid", item.Guid);

                if (m_SqlHelper.Select<ObjGroupResource>(item.GetTableName(), dicCond).Count() == 0)
                {
                    m_SqlHelper.BeginTransaction();
                    m_SqlHelper.Insert(item.GetTableName(), item.InitDic());
                    m_SqlHelper.Commit();
                    return;
                }
                else
                {
                    // All six non-Id columns are written, including Position, on every call for an
                    // existing row.
                    Dictionary<string, object> dicData = new Dictionary<string, object>();
                    dicData.Add("Name", item.Name);
                    dicData.Add("Guid", item.Guid);
                    dicData.Add("ObjGroupDescription", item.ObjGroupDescription);
                    dicData.Add("UpdateTime", item.UpdateTime);
                    dicData.Add("CreateTime", item.CreateTime);
                    dicData.Add("Position", item.Position);

                    Dictionary<string, object> dicCondW = new Dictionary<string, object>();
                    dicCondW.Add("Guid", item.Guid);

                    m_SqlHelper.BeginTransaction();
                    UpdateValue(item.GetTableName(), dicData, dicCondW);
                    m_SqlHelper.Commit();
                }
            }
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dicData"></param>
        /// <param name="dicCond"></param>
        public void UpdateValue(string tableName, Dictionary<string, object> dicData, Dictionary<string, object> dicCond)
        {
            // Locks m_objSync itself, so it can be called on its own from outside. When called
            // from the methods above, it runs inside their already-held lock and open transaction;
            // called directly, it begins no transaction of its own.
            lock (m_objSync)
            {
                m_SqlHelper.Update(tableName, dicData, dicCond);
            }
        }


        /// <summary>
        /// 选择单个数据对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T SelectDataOne<T>(string tableName, Dictionary<string, object> dicWhere)
            where T : new()
        {
            // Returns what SqliteHelper.SelectOne gives for the where map. The upsert methods
            // above treat a null from the same call as no matching row.
            lock (m_objSync)
            {
                return m_SqlHelper.SelectOne<T>(tableName, dicWhere);
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dicCond"></param>
        public void DeletData(string tableName, Dictionary<string, object> dicCond)
        {
            lock (m_objSync)
            {
                // Removes the rows matching dicCond under the lock, with no transaction begun
                // here.
                m_SqlHelper.Delete(tableName, dicCond);
            }
        }


        /// <summary>
        /// Closes the connection, as Close does.
        /// </summary>
        public void Finish()
        {
            Close();
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public void Close()
        {
            // The null check makes repeated Close calls harmless, including the Close at the start
            // of InitDatabase on the first run.
            if (m_SqlHelper != null)
            {
                m_SqlHelper.CloseConnection();
                // Clearing the field lets InitDatabase open a fresh helper; until it runs, the
                // data methods throw on the null field.
                m_SqlHelper = null;
            }
        }

        /// <summary>
        /// This is the one lock object shared by every locking method of this instance. Because C#
        /// locks are reentrant per thread, the Fill and DataOne methods can hold it while calling
        /// UpdateValue, which locks it again.
        /// </summary>
        protected object m_objSync = new object();
    }
}
