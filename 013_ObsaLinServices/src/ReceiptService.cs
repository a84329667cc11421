/*
 * Saves receipts with their lines and exposes payment report rows. GetReportItems resolves a
 * PaymentReportItemService from the container on each call and delegates to it. SubmitCore links
 * and marks each line, then, when lines exist, rebuilds the summary, total and currency conversion
 * on every save, before serializing dynamic data and calling the base save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using ObsaLin.Common;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Services;
using Microsoft.Practices.Unity;
using AutoMapper;
using Grassland;
using Grassland.Enterprise.Common;

namespace ObsaLin.Services
{
    public class ReceiptService : ServiceBase<Receipt>, IReceiptService
    {
        /// <summary>
        /// Service method to inject currencies
        /// </summary>
        /// <value>The currencies.</value>
        [Dependency]
        public IServiceBase<Currency> Currencies
        {
            get;
            set;
        }

        /// <summary>
        /// Service method to inject currency processor
        /// </summary>
        /// <value>The currency processor.</value>
        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the summary processor.
        /// </summary>
        /// <value>The summary processor.</value>
        [Dependency]
        public ReportSummaryProcessor SummaryProcessor
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the configuration manager.
        /// </summary>
        /// <value>The configuration manager.</value>
        [Dependency]
        public IConfigurationManager ConfigurationManager
        {
            get;
            set;
        }

        /// <summary>
        /// The receipts dated within the range as payment report rows.
        /// </summary>
        public IEnumerable<PaymentReportItem> GetReportItems(DateTime start, DateTime end)
        {
            return this.Container.Resolve<PaymentReportItemService>().GetReportItems(start, end);
        }

        protected override void SubmitCore(IGrasslandDataContext entities, Receipt model)
        {
            model.ReceiptLines.ToList().ForEach(x =>
            {
                x.ReceiptId = model.Id;
                // A zero Id marks the line as new and added; any other Id marks it modified.
                if (x.Id == 0)
                    x.EntityHandler.MarkAsAdded();
                else
                    x.EntityHandler.MarkAsModified();
            });
            // With no lines, the summary, total and currency values are left as they were.
            if (model.ReceiptLines.Any())
            {
                // There is no Summary null check here, unlike the quotation flow, so every save
                // rebuilds the summary.
                var summary = SummaryProcessor
                    .GetReceiptSummary(model.Currency.ForeignCurrencyId, model.ReceiptLines);
                model.Summary = summary;
                // The total is the sum of line payment values rather than a value read from the
                // summary; Sum skips nulls, so payments of 100, null and 50 give 150.
                model.Currency.Total = model.ReceiptLines.Sum(x => x.PaymentValue) ?? 0;
                // A ForeignCurrencyId of 0 leaves the total unconverted.
                if (model.Currency.ForeignCurrencyId != 0)
                {
                    var exchange = Currencies.GetItem(model.Currency.ForeignCurrencyId.ToString());
                    CurrencyProcessor.ProcessCurrency(model.Currency.Total, model.Currency, exchange);
                }
                model.ReceiptLines.ToList().ForEach(x => x.Dynamic.Serialize());
                model.Dynamic.Serialize();
            }

            base.SubmitCore(entities, model);
        }
    }
}
