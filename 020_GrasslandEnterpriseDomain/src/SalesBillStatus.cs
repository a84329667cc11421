using System;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Members take implicit values 0 and 1, so Paid is zero and cannot be tested as a flag.
    /// </summary>
    [Flags]
    public enum SalesBillStatus
    {
        /// <summary>
        /// 已支付
        /// </summary>
        Paid,

        /// <summary>
        /// 已作废
        /// </summary>
        Void
    }
}
