/*
 * Reports one tax charge line with its name, tax code, charge type, total and taxable total. Both
 * totals are non-nullable decimals, so an unset value reads as zero rather than null.
 */
using Grassland.Declarative;
using Grassland.Foundation;

using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    public class TaxChargeReportItem : GrasslandEntity
    {
        /// <summary>
        /// 摘要
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 合计
        /// </summary>
        [DataMember]
        public decimal Total { get; set; }

        [DataMember]
        public string TaxCode { get; set; }

        [DataMember]
        public TaxChargeType Type { get; set; }

        [DataMember]
        public decimal TaxableTotal { get; set; }
    }
}
