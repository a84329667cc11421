using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace Grassland.Enterprise.Common
{
    public class TransactionExportConfiguration
    {
        public bool Enable { get; set; }

        /// <summary>
        /// Kept as a string of tax ids; this class does not parse or check it. Unset, it is an
        /// empty list (the export services split it when they are made).
        /// </summary>
        [DefaultConfiguration("\"\"")]
        public string InclusiveTaxIds { get; set; }

        [DefaultConfiguration("\"\"")]
        public string ExclusiveTaxIds { get; set; }

        public bool EnableCustomerCode { get; set; }

        public string DefaultSalesAccount { get; set; }

        public string DefaultDebtorCode { get; set; }

        /// <summary>
        /// Held as a double, unlike the decimal amounts used elsewhere in currency handling.
        /// </summary>
        public double TaxRate { get; set; }
    }
}
