/*
 * Carries one amount in both local and foreign currency, with the rate between them and text forms
 * ready for display. ForeignCurrencyFormat acts as the switch: while it is null the foreign text
 * properties return null and ForeignCurrencyUsed is false.
 */
using System.Globalization;
using Grassland.Enterprise.Domain;

namespace Grassland.Enterprise.Common
{
    public class CurrencyProcessResult
    {
        private decimal forignCurrency;
        private decimal localCurrency;

        public NumberFormatInfo ForeignCurrencyFormat { get; set; }

        public decimal LocalCurrency
        {
            get { return localCurrency; }
            set { localCurrency = value; }
        }

        public decimal ForeignCurrency
        {
            get { return forignCurrency; }
            set { forignCurrency = value; }
        }


        public decimal Rate { get; set; }

        public GrasslandCurrency Currency { get; set; }

        /// <summary>
        /// True exactly when a foreign number format has been set, whatever the amounts hold.
        /// </summary>
        public bool ForeignCurrencyUsed
        {
            get { return ForeignCurrencyFormat != null; }
        }

        public string LocalCurrencyText
        {
            // Formats with the current culture's currency settings, not the foreign format.
            get { return LocalCurrency.ToString("c"); }
        }

        public string ForeignCurrencyText
        {
            get
            {
                return ForeignCurrencyFormat == null ? null : ForeignCurrency.ToString("c", ForeignCurrencyFormat);
            }
        }

        public string ExchangedLocalCurrency
        {
            // The c4 format shows the rate with four decimals in the current culture's currency
            // style.
            get { return Rate.ToString("c4"); }
        }

        public string OneForeignCurrency
        {
            // Gives the text for one unit of the foreign currency, for lines such as one foreign
            // unit equals Rate.
            get { return ForeignCurrencyFormat == null ? null : 1.ToString("c", ForeignCurrencyFormat); }
        }
    }
}
