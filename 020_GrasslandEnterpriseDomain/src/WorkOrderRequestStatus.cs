namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Values follow declaration order; keep new members at the end so stored values stay valid.
    /// </summary>
    public enum WorkOrderRequestStatus
    {
        /// <summary>
        /// 开启
        /// </summary>
        Open,

        /// <summary>
        /// 已关闭
        /// </summary>
        Closed,

        /// <summary>
        /// 已取消
        /// </summary>
        Canceled
    }
}
