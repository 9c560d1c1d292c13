namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A product's detail as the server gives it; not kept in the database.
    /// </summary>
    public class GoodsInfo
    {
        public string GoodsId { get; set; }

        public string Name { get; set; }

        public string Brand { get; set; }

        public string Price { get; set; }

        public string LinkUrl { get; set; }

        public string ImgUrl { get; set; }

        public string ImgPath { get; set; }
    }
}
