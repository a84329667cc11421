/*
 * Saves credit notes together with their lines, computing a tax summary and currency totals for
 * notes that arrive without a summary. SubmitCore links each line to the note, marks it added or
 * modified, and for non-empty notes runs prepareSummary and serializes dynamic properties before
 * the base save. prepareSummary may install a tax charge processor built from the note's tax
 * table. It then takes the total from the last final-amount summary row and converts it when a
 * foreign currency is set.
 */
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Common;

namespace ObsaLin.Services
{
    public class CreditNoteService : ObsaLinService<CreditNote>
    {
        #region dependency
        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }

        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        [Dependency]
        public ReportSummaryProcessor SummaryProcessor { get; set; }

        [Dependency]
        public IServiceBase<TaxTable> TaxTables { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        #endregion

        protected override void SubmitCore(IGrasslandDataContext entities, CreditNote model)
        {
            model.CreditNoteLines.ToList().ForEach(x =>
            {
                // The note's Id is copied as it stands, so for a new note this is 0.
                x.CreditNoteId = model.Id;

                // An Id of 0 is treated as a new line. Every other line is marked modified,
                // whether or not it changed.
                if (x.Id == 0)
                    x.EntityHandler.MarkAsAdded();
                else
                    x.EntityHandler.MarkAsModified();
            });

            // With no lines, summary, totals and serialization are skipped, so Summary and
            // Currency.Total keep their incoming values.
            if (model.CreditNoteLines.Any())
            {
                prepareSummary(model);

                // guarentee that the dynamic properties are serialized
                model.CreditNoteLines.ToList().ForEach(x => x.Dynamic.Serialize());
                model.Dynamic.Serialize();
            }

            base.SubmitCore(entities, model);
        }

        private void prepareSummary(CreditNote model)
        {
            // A note that already carries a summary skips all recomputation, including the
            // currency total.
            if (model.Summary == null) // be null for json deserialized instance
            {
                if (model.TaxTableUsedId != null)
                {
                    var taxTable = TaxTables.GetItem(model.TaxTableUsedId.Value.ToString());

                    if (taxTable != null)
                    {
                        // The processor is set on the injected SummaryProcessor and stays there
                        // for later calls. When no table is found, whatever processor it already
                        // held is used.
                        SummaryProcessor.TaxChargeProcessor = new GrasslandTaxChargeProcessor();
                        SummaryProcessor.TaxChargeProcessor.SetSettings(taxTable.Settings);
                    }
                }

                var summary = SummaryProcessor.GetSummary(model.Currency.ForeignCurrencyId
                    , model.CreditNoteLines.ToList<ITaxable>()
                    , null
                    );

                model.Summary = summary;

                // Last throws if no summary row has FinalAmount set, and a null Total becomes 0.
                model.Currency.Total = summary.Last(x => x.FinalAmount).Total.GetValueOrDefault();

                // A ForeignCurrencyId of 0 means no conversion.
                if (model.Currency.ForeignCurrencyId != 0)
                {
                    var currency = Currencies.GetItem(model.Currency.ForeignCurrencyId.ToString());
                    CurrencyProcessor.ProcessCurrency(model.Currency.Total, model.Currency, currency);
                }
            }
        }

    }
}
