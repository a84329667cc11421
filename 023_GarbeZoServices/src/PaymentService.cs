/*
 * Prepares a payment for saving. It links each payment line to the payment and marks the line as
 * new or changed. When lines exist, it rebuilds the summary and the currency total from the line
 * values, converts the total when a foreign currency is set, and serializes the dynamic data. The
 * base submit then runs last.
 */
using Microsoft.Practices.Unity;

using System.Linq;
using System.Data.Entity;

using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Common;

namespace GarbeZo.Services
{
    public class PaymentService : GarbeZoService<Payment>
    {
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }

        [Dependency]
        public ReportSummaryProcessor SummaryProcessor { get; set; }


        protected override void SubmitCore(IGrasslandDataContext entities, Payment model)
        {
            model.PaymentLines.ToList().ForEach(x =>
            {
                x.PaymentId = model.Id;
                // A line whose Id is zero has never been stored, so it is marked added; any other
                // Id marks it modified.
                if (x.Id == 0)
                {
                    x.EntityHandler.MarkAsAdded();
                }
                else
                {
                    x.EntityHandler.MarkAsModified();
                }
            });

            if (model.PaymentLines.Any())
            {
                var summary = SummaryProcessor.GetPaymentSummary(model.Currency.ForeignCurrencyId, model.PaymentLines);
                model.Summary = summary;
                // Lines with no PaymentValue are skipped by the sum, so values 100, null and 50
                // give a total of 150.
                model.Currency.Total = model.PaymentLines.Sum(x => x.PaymentValue) ?? 0;

                // Conversion runs only when a foreign currency id is set; the default zero leaves
                // the summed total as it is.
                if (model.Currency.ForeignCurrencyId != default(int))
                {
                    var baseCurrency = Currencies.GetItem(model.Currency.ForeignCurrencyId.ToString());
                    CurrencyProcessor.ProcessCurrency(model.Currency.Total, model.Currency, baseCurrency);
                }
                
                model.PaymentLines.ToList().ForEach(x => x.Dynamic.Serialize());
                model.Dynamic.Serialize();
            }
            base.SubmitCore(entities, model);
        }
    }
}
