using System;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using System.Windows.Media;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Plain settable properties with no change notification, so a bound view only sees values
    /// present when it reads them. Discount, CustomizedOrder and CategoryId stay at null, null and
    /// 0 unless the creator sets them.
    /// </summary>
    public class RetailSelectionOptionVM
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 按键
        /// </summary>
        public string KeyId { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public ImageSource Image { get; set; }

        /// <summary>
        /// 折扣 Discount
        /// </summary>
        public Grassland.Enterprise.Domain.RetailDiscount Discount { get; set; }

        /// <summary>
        /// 定制订单 CustomizedOrder
        /// </summary>
        public CustomizedOrder CustomizedOrder { get; set; }

        /// <summary>
        /// 分类ID ProductCategoryId 
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// 选择方式
        /// </summary>
        public SelectionOptionType Type { get; set; }
    }
}
