/*
 * Saves quotations with their lines and, on first save, computes a tax-aware summary and currency
 * totals. SubmitCore links every line to the quotation and marks each one added or modified; when
 * lines exist, it calls prepareSummary and then serializes dynamic data before the base save.
 * prepareSummary fills only a missing Summary and chooses the lines to total by the quotation's
 * TotalType.
 */
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Services;
using Grassland.Enterprise.Common;
using Microsoft.Practices.Unity;
using Grassland;


namespace ObsaLin.Services
{
    public class QuotationService : ObsaLinService<Quotation>
    {
        /// <summary>
        /// Unity sets these Dependency properties when the service is resolved from the container.
        /// </summary>
        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor
        {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<Currency> Currencies
        {
            get;
            set;
        }

        [Dependency]
        public ReportSummaryProcessor SummaryProcessor
        {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<TaxTable> TaxTables
        {
            get;
            set;
        }

        protected override void SubmitCore(IGrasslandDataContext entities, Quotation model)
        {
            model.QuotationLines.ToList().ForEach(x =>
            {
                x.QuotationId = model.Id;
                // A zero Id marks a new line to insert; any other Id is treated as an existing
                // line to update.
                if (x.Id == 0)
                    x.EntityHandler.MarkAsAdded();
                else
                    x.EntityHandler.MarkAsModified();
            });
            if (model.QuotationLines.Any())
            {
                prepareSummary(model);

                model.QuotationLines.ToList().ForEach(x => x.Dynamic.Serialize());
                model.Dynamic.Serialize();
            }
            base.SubmitCore(entities, model);
        }

        void prepareSummary(Quotation model)
        {
            // An existing Summary is kept, so resubmitting a summarized quotation does not
            // recompute totals or exchange values.
            if (model.Summary == null)
            {
                if (model.TaxTableUsedId != null)
                {
                    var taxTableVARIABLE = TaxTables.GetItem(model.TaxTableUsedId.Value.ToString());
                    if (taxTableVARIABLE != null)
                    {
                        // The tax processor is stored on the injected SummaryProcessor and stays
                        // there for later calls on that instance; without a set or found tax
                        // table, whatever processor it already holds is used.
                        SummaryProcessor.TaxChargeProcessor = new GrasslandTaxChargeProcessor();
                        SummaryProcessor.TaxChargeProcessor.SetSettings(taxTableVARIABLE.Settings);
                    }
                }
                var summary = SummaryProcessor.GetSummary(model.Currency.ForeignCurrencyId, getQuotationTaxables(model));
                model.Summary = summary;
                // The grand total comes from the last summary row flagged FinalAmount; Last throws
                // if no row is flagged, and a null Total becomes 0.
                model.Currency.Total = summary.Last(x => x.FinalAmount).Total ?? 0;
                if (model.Currency.ForeignCurrencyId != 0)
                {
                    var exchange = Currencies.GetItem(model.Currency.ForeignCurrencyId.ToString());
                    CurrencyProcessor.ProcessCurrency(model.Currency.Total, model.Currency, exchange);
                }
            }
        }

        /// <summary>
        /// Report summary calculation based necessary lines.
        /// </summary>
        /// <param name="quo">The quo.</param>
        /// <returns></returns>
        List<ITaxable> getQuotationTaxables(Quotation quo)
        {
            switch (quo.TotalType)
            {
                case QuotationSumType.NoSum:
                    return Enumerable.Empty<ITaxable>().ToList();
                case QuotationSumType.SumAll:
                    return quo.QuotationLines.ToList<ITaxable>();
                case QuotationSumType.SumNumberedLine:
                    // Example: lines numbered 1, null and 2 give two taxable lines; NoSum and
                    // unrecognised types give an empty list.
                    return quo.QuotationLines.Where(x => x.No != null).ToList<ITaxable>();
                default:
                    return Enumerable.Empty<ITaxable>().ToList();
            }
        }
    }
}
