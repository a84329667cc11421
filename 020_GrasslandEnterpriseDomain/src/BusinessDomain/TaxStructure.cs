using System.ComponentModel.DataAnnotations;

namespace Grassland.Enterprise.Domain.BusinessDomain
{
    /// <summary>
    /// 税费结构
    /// </summary>
    public enum TaxStructure
    {
        /// <summary>
        /// 单一税费
        /// </summary>
        [Display(Name = "No Tax or Charges")]
        NoTaxCharge,

        /// <summary>
        /// 单个税费(税率包含税费)
        /// </summary>
        SingleTier,

        /// <summary>
        /// 两级税费(税率包含税费, 费率基于税金)
        /// </summary>
        TwoTier,

        /// <summary>
        /// 多税费(一对多税费费率，全部的费率基于金额)
        /// </summary>
        MultiTier
    }
}
