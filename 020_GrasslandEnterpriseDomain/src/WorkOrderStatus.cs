namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Same members and values as WorkOrderRequestStatus, but the two enums are separate types.
    /// </summary>
    public enum WorkOrderStatus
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
