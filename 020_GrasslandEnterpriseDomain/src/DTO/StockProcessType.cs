namespace Grassland.Enterprise.Domain.DTO
{
    /// <summary>
    /// Issue and Receive keep their numeric positions; renaming a member does not change stored
    /// values, but reordering does.
    /// </summary>
    public enum StockProcessType
    {
        /// <summary>
        /// 固定资产转仓出
        /// </summary>
        TransferOut,

        /// <summary>
        /// 固定资产转仓入
        /// </summary>
        TransferIn,

        /// <summary>
        /// 购入（原名：Issue）
        /// </summary>
        Issue,

        /// <summary>
        /// 退回（原名：Recieve）
        /// </summary>
        Receive,

        /// <summary>
        /// 采购入库
        /// </summary>
        Purchase,

        /// <summary>
        /// 供应者退货
        /// </summary>
        GoodsReceive,

        /// <summary>
        /// 销售发货
        /// </summary>
        Delivered,

        /// <summary>
        /// 购入退回
        /// </summary>
        CreditNoteReceived
    }
}
