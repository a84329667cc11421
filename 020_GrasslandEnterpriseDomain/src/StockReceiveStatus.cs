using System;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Implicit values 0, 1, 2 match StockIssueStatus, and Open is zero.
    /// </summary>
    [Flags]
    public enum StockReceiveStatus
    {
        /// <summary>
        /// 开启
        /// </summary>
        Open,

        /// <summary>
        /// 已处理
        /// </summary>
        Processed,

        /// <summary>
        /// 已取消
        /// </summary>
        Canceled
    }
}
