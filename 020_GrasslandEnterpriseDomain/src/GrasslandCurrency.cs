using System.ComponentModel.DataAnnotations.Schema;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// 订单交付的单据结算的货币
    /// 这几个币种在单据结算的时候转换
    /// </summary>
    public class GrasslandCurrency
    {
        /// <summary>
        /// 币种的符号
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// 币种相对于当前币种的汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 币种的总计
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// Zero when the document has no foreign currency, as DocumentListItem.DocumentBalance also
        /// assumes.
        /// </summary>
        public int ForeignCurrencyId { get; set; }

        /// <summary>
        /// 币种的外币总计
        /// </summary>
        public decimal ForeignTotal { get; set; }

        /// <summary>
        /// Shows only the local-currency total, without the symbol or foreign amount.
        /// </summary>
        public override string ToString()
        {
            return Total.ToString();
        }
    }
}
