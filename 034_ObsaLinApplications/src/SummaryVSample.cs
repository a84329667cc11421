/*
 * Supplies fixed sample values shaped like SummaryVM's Currency and Items, plus a currency symbol
 * and a short foreign-currency list. Every getter builds a new object on each read, so changes
 * made to a returned value are not kept.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    public class SummaryVSample
    {
        public GrasslandCurrency Currency
        {
            get
            {
                return new GrasslandCurrency()
                {
                    Symbol = "SGD",
                    Total = new decimal(24534D / 100D),
                    Rate = new decimal(4D / 10D)
                };
            }
        }

        public string CurrencySymbol { get { return "SGD"; } }
        
        public List<TaxChargeItem> Items
        {
            get
            {
                return new List<TaxChargeItem>() 
                { 
                     new TaxChargeItem(){Name = "Subtotal",Total = new decimal(18),TotalText = "SGD 12.00"},
                     new TaxChargeItem(){Name = "Service Charge",Total = new decimal(18),TotalText = "SGD 12.00"},
                     new TaxChargeItem(){Name = "Tax",Total = new decimal(18),TotalText = "SGD 12.00"},
                     new TaxChargeItem(){Name = "Total Long Long Text here",Total = new decimal(18),TotalText = "SGD 12.00",FinalAmount = true}
                };
            }
        }

        public List<TaxChargeItem> ForeignCurrencyItems
        {
            get
            {
                return new List<TaxChargeItem>()
                {
                    new TaxChargeItem(){Name = "Rate",Total = new decimal(256D/100D),TotalText = "2.54"},
                    new TaxChargeItem(){Name = "Total",Total = new decimal(354D/10D),TotalText = "2.54"},
                };
            }
        }
    }
}
