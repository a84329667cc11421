namespace Grassland.Enterprise.Domain.DTO
{
    /// <summary>
    /// Values come from declaration order, so members must only be appended. VoidReturn and
    /// VoidReturnByProduct are distinct values and must be handled separately. Unpack is a single
    /// process type, while stock transactions record UnpackFrom and UnpackTo.
    /// </summary>
    public enum ProductProcessType
    {
        /// <summary>
        /// 库存调整(盘点存留)
        /// </summary>
        AdjustQuantity,

        /// <summary>
        /// 库存调整(成本价均值)
        /// </summary>
        AdjustCost,

        /// <summary>
        /// 盘点
        /// </summary>
        StockTake,

        /// <summary>
        /// 采购入库
        /// </summary>
        Purchase,

        /// <summary>
        /// 销售单
        /// </summary>
        Sales,

        /// <summary>
        /// 退货入库（与上面的采购同步）
        /// </summary>
        SalesReturn,

        /// <summary>
        /// 采购退货
        /// </summary>
        VoidReturn,

        /// <summary>
        /// 采购退货
        /// </summary>
        VoidReturnByProduct,

        /// <summary>
        /// 唱片返回（物料加工云返还）
        /// </summary>
        StockReceive,

        /// <summary>
        /// 唱片发件
        /// </summary>
        StockIssue,

        /// <summary>
        /// 唱片转仓
        /// </summary>
        ProductStockTransferOut,

        /// <summary>
        /// 品目仓库-移至-物料仓（退料-物料）
        /// </summary>
        ProductStockTransferIn,

        /// <summary>
        /// 退料
        /// </summary>
        MaterialReturn,

        /// <summary>
        /// 领料
        /// </summary>
        MaterialIssue,

        /// <summary>
        /// 间接物料领用
        /// </summary>
        IndirectMaterialIssue,

        /// <summary>
        /// 物料生产
        /// </summary>
        Produce,

        /// <summary>
        /// 拆包业务
        /// </summary>
        Unpack
    }
}
