using System;
using System.ComponentModel.DataAnnotations;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Each status after Normal is a distinct bit, so one value can combine several, e.g. Faulty |
    /// Loan is 20.
    /// </summary>
    [Flags]
    public enum StockStatus
    {
        /// <summary>
        /// 正常
        /// </summary>
        [Display(Name = "On Hand")]
        Normal = 0,

        /// <summary>
        /// 转移中
        /// </summary>
        [Display(Name = "Transferring")]
        InTransfer = 1,

        /// <summary>
        /// 加工中
        /// </summary>
        WorkInProgress = 2,

        /// <summary>
        /// 次品
        /// </summary>
        Faulty = 4,

        /// <summary>
        /// 部分次品
        /// </summary>
        PartiallyFaulty = 8,

        /// <summary>
        /// 借用中
        /// </summary>
        [Display(Name = "On Loan")]
        Loan = 16
    }
}
