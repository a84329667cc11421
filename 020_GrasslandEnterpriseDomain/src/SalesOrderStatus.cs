namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Values follow declaration order; inserting a member renumbers stored statuses.
    /// </summary>
    public enum SalesOrderStatus
    {
        /// <summary>
        /// 开启
        /// </summary>
        Open,

        /// <summary>
        /// 取消
        /// </summary>
        Canceled,

        /// <summary>
        /// 关闭
        /// </summary>
        Closed
    }
}
