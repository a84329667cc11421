namespace Grassland.Enterprise.Domain.DTO
{
    /// <summary>
    /// 进销存事务出入口检测
    /// </summary>
    public enum StockTransactionPreCheckDirection
    {
        /// <summary>
        /// 入口检查
        /// </summary>
        In,

        /// <summary>
        /// 出口检查
        /// </summary>
        Out
    }
}
