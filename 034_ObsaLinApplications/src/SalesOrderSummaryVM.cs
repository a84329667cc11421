/*
 * Recomputes a sales order's summary rows from its taxable lines and receipts and converts the
 * final total into currency information.
 */
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Unity;
using System.Collections.Generic;

using Grassland.Foundation;
using System.Linq;

namespace ObsaLin.Applications
{
    public class SalesOrderSummaryVM : SummaryVM
    {
        public SalesOrderSummaryVM(ReportSummaryProcessor summaryProcessor, IUnityContainer container, 
            IConfigurationManager configurationManager, IRuntimeStorage runtimeStorage)
            : base(summaryProcessor, container, configurationManager, runtimeStorage)
        {
        }


        public void UpdateSummary(IEnumerable<ITaxable> taxables, List<SalesOrderReceipt> receipts)
        {
            currentTaxables = taxables.ToList();
            // With no foreign currency the processor receives id 0.
            this.Items = SummaryProcessor.GetSalesOrderSummary(foreignCurrency == null ? 0 : foreignCurrency.Id, taxables, receipts);
            // The last row flagged FinalAmount gives the total; for rows with totals 100 and 118
            // both flagged, 118 is used, and with no flagged row or a null Total the amount is 0.
            decimal finalTotal = Items.Any(x => x.FinalAmount) ? Items.Last(x => x.FinalAmount).Total.GetValueOrDefault() : 0.0M;
            this.CurrencyInformation = CurrencyProcessor.ProcessCurrency(finalTotal, this.Currency, foreignCurrency);
        }

    }
}
