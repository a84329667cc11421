/*
 * Prepares a purchase invoice and its lines before the base save. Every line is tied to the
 * invoice id and marked added or modified. When lines exist, a summary is built from them and the
 * invoice total is taken from it. Foreign-currency amounts are then processed, and all dynamic
 * fields are serialized.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace GarbeZo.Services
{
    public class PurchaseInvoiceService
         : ServiceBase<PurchaseInvoice>
    {
        /*COMMON*/
        [Dependency]
        public IServiceBase<TaxTable> TaxTables { get; set; }

        [Dependency]
        public ReportSummaryProcessor SummaryProcessor { get; set; }

        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }

        protected override void SubmitCore(IGrasslandDataContext entities, PurchaseInvoice model)
        {
            model
                .PurchaseInvoiceLines
                .ToList()
                .ForEach(x =>
                {
                    x.PurchaseInvoiceId = model.Id;
                    // An Id of 0 marks the line to be inserted; any other Id marks it as an update
                    // of an existing row.
                    if (x.Id == 0)
                    {
                        x.EntityHandler.MarkAsAdded();
                    }
                    else
                    {
                        x.EntityHandler.MarkAsModified();
                    }
                });

            if (model.PurchaseInvoiceLines.Any())
            {
                // Get and set tax settings from TaxTableUse (only setting no need rate)
                if (model.TaxTableUsedId != null)
                {
                    // The shared SummaryProcessor gets a new tax processor only when the
                    // referenced table is found; otherwise it keeps whatever processor it already
                    // holds.
                    var taxTable = TaxTables.GetItem(model.TaxTableUsedId.Value.ToString());
                    if (taxTable != null)
                    {
                        SummaryProcessor.TaxChargeProcessor = new GrasslandTaxChargeProcessor();
                        SummaryProcessor.TaxChargeProcessor.SetSettings(taxTable.Settings);
                    }
                }

                var summary = SummaryProcessor.GetSummary(
                    model.Currency.ForeignCurrencyId
                    , model.PurchaseInvoiceLines.ToList()
                    );

                model.Summary = summary;

                // [1] For SUMMARY in Document
                // -- SUMMARY DEFINITION
                model.Currency.Total = summary.Last(x => x.FinalAmount).Total.GetValueOrDefault();

                // [2] For AMOUNT TO BASE in LINE ITEM
                if (model.Currency.ForeignCurrencyId != 0)
                {
                    var currency = Currencies.GetItem(model.Currency.ForeignCurrencyId.ToString());
                    CurrencyProcessor.ProcessCurrency(model.Currency.Total, model.Currency, currency);
                }

                // Serialize Dynamic
                model.PurchaseInvoiceLines.ToList().ForEach(x => x.Dynamic.Serialize());
                model.Dynamic.Serialize();
            }
            // With no lines, the summary, total, currency and serialization steps are skipped, and
            // the invoice is saved as is.
            base.SubmitCore(entities, model);
        }

    }
}
