namespace MinoLix.FloorTile
{
    /// <summary>
    /// 铺贴样式
    /// </summary>
    public enum PaveStyle
    {
        /// <summary>
        /// The order sets the stored values: None is 5, and the two styles after it are 6 and 7, so
        /// new items must go at the end.
        /// </summary>
        lianxuzhipu = 0,  //连续直铺
        gongzipu,         //工字铺
        fengchepu,        //丰车铺
        wujiaozhuan,      //五角砖
        youjiaozhuan,     //右角砖
        None,
        jiaocuopu,        //交错铺
        sanliujiupu,      //366铺
    }
}
