namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Receiving was appended after Canceled, so numeric order does not follow the document
    /// lifecycle.
    /// </summary>
    public enum SelfBillInvoiceStatus
    {
        /// <summary>
        /// 开启
        /// </summary>
        Open,

        /// <summary>
        /// 已收单
        /// </summary>
        Received,

        /// <summary>
        /// 已关闭
        /// </summary>
        Closed,

        /// <summary>
        /// 已取消
        /// </summary>
        Canceled,

        /// <summary>
        /// 收单中
        /// </summary>
        Receiving,

        /// <summary>
        /// 已支付
        /// </summary>
        Paid
    }
}
