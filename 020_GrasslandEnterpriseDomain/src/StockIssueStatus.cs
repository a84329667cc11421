using System;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Open is zero, so HasFlag(Open) is always true; test Open by equality.
    /// </summary>
    [Flags]
    public enum StockIssueStatus
    {
        /// <summary>
        /// 开启
        /// </summary>
        Open = 0,

        /// <summary>
        /// 已处理
        /// </summary>
        Processed = 1,

        /// <summary>
        /// 已取消
        /// </summary>
        Canceled = 2
    }
}
