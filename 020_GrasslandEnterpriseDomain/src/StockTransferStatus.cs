using System;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Canceled is 3, which equals TransferedOut | TransferedIn, so flag tests cannot tell a
    /// cancelled transfer from one both moved out and in.
    /// </summary>
    [Flags]
    public enum StockTransferStatus
    {
        /// <summary>
        /// 等待移出
        /// </summary>
        Open = 0,

        /// <summary>
        /// 已移出
        /// </summary>
        TransferedOut = 1,

        /// <summary>
        /// 已移入
        /// </summary>
        TransferedIn = 2,

        /// <summary>
        /// 已取消
        /// </summary>
        Canceled = 3
    }
}
