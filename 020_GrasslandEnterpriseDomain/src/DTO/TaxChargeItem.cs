/*
 * Tax or charge line with nullable totals, shown as currency text.
 */
using Grassland.Declarative;
using Newtonsoft.Json;
using System.ComponentModel;
namespace Grassland.Enterprise.Domain.DTO
{
    public class TaxChargeItem
    {
        public string Name { get; set; }
        public decimal? Total { get; set; }
        public string TotalText { get; set; }
        public string TaxCode { get; set; }
        public string Symbol { get; set; }
        public decimal? Amount { get; set; }

        public int? CurrencyId { get; set; }

        /// <summary>
        /// A null Total formats as empty text, which leaves only the name and the colon.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1:c}", Name, Total);
        }

        [JsonIgnore]
        public decimal DisplayNumber 
        {
            get 
            {
                if (! Total.HasValue)
                {
                    return 0;
                }

                // Rounds Total to the current culture's currency digits by formatting and parsing
                // it back. For example, 12.3456 becomes 12.35 where the currency uses two digits.
                // Currency style parses the symbol and negative forms back.
                var decimalNumber = decimal.Parse(string.Format("{0:c}", Total),
                    System.Globalization.NumberStyles.Currency);
                return decimalNumber;
            }
        }

        /// <summary>
        /// Indicate that this the amount to pay
        /// </summary>
        [DefaultValue(false)]
        public bool FinalAmount { get; set; }



 
    }
}
