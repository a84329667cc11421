namespace GarbeZo.Common
{
    /// <summary>
    /// 产品数量库存存储方式
    /// </summary>
    public enum StockQuantityStoring
    {
        /// <summary>
        /// 产品
        /// </summary>
        Product,
        /// <summary>
        /// 仓库
        /// </summary>
        Stock,
    }
}
