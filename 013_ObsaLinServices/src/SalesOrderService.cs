/*
 * Saves a sales order with its lines and receipts. Each child row is linked to the order and
 * flagged as added or modified. When the order has lines, a summary and total are computed, the
 * dynamic data is serialized, and the base service persists everything. The summary uses the tax
 * table, currency and processors injected as Unity properties.
 */
using System.Linq;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.Unity;

namespace ObsaLin.Services
{
  public class SalesOrderService : ServiceBase<SalesOrder>
  {
    [Dependency]
    public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }

    [Dependency]
    public ReportSummaryProcessor SummaryProcessor { get; set; }

    [Dependency]
    public IServiceBase<Currency> Currencies { get; set; }

    [Dependency]
    public IServiceBase<TaxTable> TaxTables { get; set; }

    [Dependency]
    public IConfigurationManager ConfigurationManager { get; set; }

    [Dependency]
    public IServiceBase<Product> Products { get; set; }

    protected override void SubmitCore(IGrasslandDataContext entities, SalesOrder model)
    {
      model.SalesOrderLines.ToList().ForEach(x =>
      {
        x.SalesOrderId = model.Id;
        // An Id of 0 marks a row not yet saved; any other value is treated as an existing row to
        // update.
        if (x.Id == 0)
        {
          x.EntityHandler.MarkAsAdded();
        }
        else
        {
          x.EntityHandler.MarkAsModified();
        }
      });

      model.SalesOrderReceipts.ToList().ForEach(x =>
      {
        x.SalesOrderId = model.Id;
        if (x.Id == 0)
        {
          x.EntityHandler.MarkAsAdded();
        }
        else
        {
          x.EntityHandler.MarkAsModified();
        }
      });

      // Orders without lines skip both the summary step and serialization.
      if (model.SalesOrderLines.Any())
      {
        prepareSummary(model);
        model.SalesOrderLines.ToList().ForEach(x =>
        {
          x.Dynamic.Serialize();
        });

        model.Dynamic.Serialize();
      }

      base.SubmitCore(entities, model);
    }

    private void prepareSummary(SalesOrder model)
    {
      // An existing summary is kept, so the summary and total are computed only while Summary is
      // null.
      if (model.Summary == null)
      {
        if (model.TaxTableUsedId != null)
        {
          var taxTableUsed = this.TaxTables.GetItem(model.TaxTableUsedId.Value.ToString());
          // If the tax table id is null or not found, SummaryProcessor keeps whatever
          // TaxChargeProcessor it already held.
          if (taxTableUsed != null)
          {
            this.SummaryProcessor.TaxChargeProcessor = new GrasslandTaxChargeProcessor();
            this.SummaryProcessor.TaxChargeProcessor.SetSettings(taxTableUsed.Settings);
          }
        }

        var salesOrderSummary = this.SummaryProcessor.GetSalesOrderSummary(
          model.Currency.ForeignCurrencyId,
          model.SalesOrderLines.ToList<ITaxable>(),
          model.SalesOrderReceipts);

        model.Summary = salesOrderSummary;
        // The order's total is the tax table's grand total; the summary's final row is the deposit.
        model.Currency.Total = this.SummaryProcessor.TaxChargeProcessor.RetrieveGrandTotal(model.SalesOrderLines.ToList<ITaxable>());

        // A ForeignCurrencyId of 0 skips conversion. Any other id is looked up, and the total is
        // processed against that currency.
        if (model.Currency.ForeignCurrencyId != 0)
        {
          var currency = this.Currencies.GetItem(model.Currency.ForeignCurrencyId.ToString());
          this.CurrencyProcessor.ProcessCurrency(model.Currency.Total, model.Currency, currency);
        }
      }
    }
  }
}
