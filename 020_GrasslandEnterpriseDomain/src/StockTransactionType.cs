using System.ComponentModel.DataAnnotations;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// 进销存类型#销售#采购#退回#返还#盘点#转仓#库存调整#面价调整#删除#采购入库#采购退货#发货#
    /// </summary>
    public enum StockTransactionType
    {
        /// <summary>
        /// None is zero, so an unset transaction type reads as None rather than Sales.
        /// </summary>
        None,

        /// <summary>
        /// 销售
        /// </summary>
        Sales,

        /// <summary>
        /// 采购
        /// </summary>
        Purchase,

        /// <summary>
        /// 退回
        /// </summary>
        Return,

        /// <summary>
        /// 返还
        /// </summary>
        StockReceive,

        /// <summary>
        /// 发货
        /// </summary>
        StockIssue,

        /// <summary>
        /// 盘点之存货相符
        /// </summary>
        StockTakeChecked,

        /// <summary>
        /// 盘点之存货盘盈
        /// </summary>
        StockTakeExtra,

        /// <summary>
        /// 盘点之盘亏
        /// </summary>
        [Display(Name = "Stock Take Missing / Spoilt")]
        StockTakeMissing,

        /// <summary>
        /// 转仓--出仓
        /// </summary>
        [Display(Name = "Transfer Out")]
        StockTransferOut,

        /// <summary>
        /// Moved from one Location to another internally in a batch
        /// </summary>
        [Display(Name = "Transferring")]
        StockInTransfer,

        /// <summary>
        /// 转仓--入仓
        /// </summary>
        [Display(Name = "Transfer In")]
        StockTransferIn,

        /// <summary>
        /// StockTake
        /// </summary>
        StockTake,

        /// <summary>
        /// 库存调整
        /// </summary>
        QuantityAdjustment,

        /// <summary>
        /// 面价调整
        /// </summary>
        CostAdjustment,

        /// <summary>
        /// 删除一切存货
        /// </summary>
        Delete,

        /// <summary>
        /// 采购入库
        /// </summary>
        Incoming,

        /// <summary>
        /// 【物料】出库
        /// </summary>
        MaterialIssue,

        /// <summary>
        /// 【物料】退回
        /// </summary>
        MaterialReturn,

        /// <summary>
        /// 间接材料
        /// </summary>
        IndirectMaterialIssue,

        /// <summary>
        /// 【物料】成品入库
        /// </summary>
        Produce,

        /// <summary>
        /// 加工商领取
        /// </summary>
        WorkInProgress,

        /// <summary>
        /// 取消出仓
        /// </summary>
        Cancel,

        /// <summary>
        /// 采购退货
        /// </summary>
        VoidReturn,

        /// <summary>
        /// 拆盒回包
        /// </summary>
        UnpackFrom,

        /// <summary>
        /// UnpackTo pairs with UnpackFrom; both sides of one unpack are recorded under these two
        /// types.
        /// </summary>
        UnpackTo,

        /// <summary>
        /// 打包
        /// </summary>
        PackFrom,
        /// <summary>
        /// PackTo pairs with PackFrom in the same way for packing.
        /// </summary>
        PackTo,

        /// <summary>
        /// 工作单-采购类退货
        /// </summary>
        PurchaseReturn,

        /// <summary>
        /// 合包从
        /// </summary>
        MergeFrom,
        /// <summary>
        /// 合包到
        /// </summary>
        MergeTo,

        /// <summary>
        /// 工作单-出借
        /// </summary>
        Loan
    }
}
