/*
 * Saves purchase orders. On submit, it ties each line to its order and marks the line added or
 * modified. It then rebuilds the tax summary and total and converts currency before the base save.
 * After base.Submit returns, and only when requisition integration is switched on in
 * configuration, each line linked to a requisition line is looked up in a fresh context. A
 * requisition carrying a nonzero IntegrationId is then reported to the external system. A tax
 * processor installed during submit stays on SummaryProcessor after the call, until another tax
 * table replaces it.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using System.Linq;

namespace GarbeZo.Services
{
    public class PurchaseOrderService : GarbeZoService<PurchaseOrder>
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
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IServiceBase<PurchaseRequisition> PurchaseRequisitions { get; set; }

        protected override void SubmitCore(IGrasslandDataContext entities, PurchaseOrder model)
        {
            // Each line gets the order's Id. An Id of 0 means the line is flagged as added; any
            // other Id is flagged as modified, even when the line did not change.
            model.PurchaseOrderLines.ToList().ForEach(x =>
            {
                x.PurchaseOrderId = model.Id;
                if (x.Id == 0)
                {
                    x.EntityHandler.MarkAsAdded();
                }
                else
                {
                    x.EntityHandler.MarkAsModified();
                }
            });
            // The summary, total, currency and serialization steps run only when the order has at
            // least one line. An order with no lines is saved with whatever Summary and Total it
            // already holds.
            if (model.PurchaseOrderLines.Any())
            {
                // A new tax processor is installed only when a tax table Id is set and that table
                // is found. Otherwise SummaryProcessor keeps whichever TaxChargeProcessor it
                // already had.
                if (model.TaxTableUsedId != null)
                {
                    var taxTable = TaxTables.GetItem(model.TaxTableUsedId.Value.ToString());
                    if (taxTable != null)
                    {
                        this.SummaryProcessor.TaxChargeProcessor = new GrasslandTaxChargeProcessor();
                        this.SummaryProcessor.TaxChargeProcessor.SetSettings(taxTable.Settings);
                    }
                }

                var taxCharge = SummaryProcessor.GetSummary(model.Currency.ForeignCurrencyId, model.PurchaseOrderLines.ToList());
                model.Summary = taxCharge;
                // Last with a predicate throws when no summary entry has FinalAmount set. A null
                // Total on the matching entry becomes 0: entries {FinalAmount false, Total 100}
                // then {FinalAmount true, Total null} give Total 0.
                model.Currency.Total = taxCharge.Last(x => x.FinalAmount).Total ?? 0;
                // A ForeignCurrencyId of 0 skips conversion. Otherwise ProcessCurrency works from
                // the Total just computed.
                if (model.Currency.ForeignCurrencyId != 0)
                {
                    var currency = Currencies.GetItem(model.Currency.ForeignCurrencyId.ToString());
                    CurrencyProcessor.ProcessCurrency(model.Currency.Total, model.Currency, currency);
                }
                // Dynamic properties of every line and of the order are serialized after Summary
                // and Total are set, just before the base save.
                model.PurchaseOrderLines.ToList().ForEach(x =>
                {
                    x.Dynamic.Serialize();
                });
                model.Dynamic.Serialize();
            }
            base.SubmitCore(entities, model);
        }

        public override PurchaseOrder Submit(PurchaseOrder model)
        {
            // The integration calls run only after base.Submit has returned, so any failure in
            // them surfaces after the order has been submitted.
            var po = base.Submit(model);
            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.SystemIntegration.PurchaseRequisitionIntegration))
            {
                bool isIntegration = model.PurchaseOrderLines.Any(x => x.PurchaseRequisitionLine_Id.HasValue);
                if (isIntegration)
                {
                    // Only lines with a positive requisition line Id are reported, each in its own
                    // EnterpriseContext. Several lines from one requisition therefore report that
                    // requisition once per line.
                    foreach (var item in model.PurchaseOrderLines.Where(x => x.PurchaseRequisitionLine_Id != null && x.PurchaseRequisitionLine_Id.Value > 0))
                    {
                        using (EnterpriseContext ctx = new EnterpriseContext())
                        {
                            // Lazy loading and proxies are enabled so that pr.PurchaseRequisition
                            // loads on access while this context is open.
                            ctx.Configuration.LazyLoadingEnabled = true;
                            ctx.Configuration.ProxyCreationEnabled = true;
                            var pr = ctx.PurchaseRequisitionLines.Find(item.PurchaseRequisitionLine_Id);
                            var integrationId = pr.PurchaseRequisition.Dynamic.GetProperty<int>("IntegrationId");
                            if (integrationId != 0)
                            {
                                var integrationService = this.Container.Resolve<PurchaseRequisitionIntegrationService>();
                                integrationService.SubmitPurchaseOrder(pr.PurchaseRequisition, model);
                            }
                        }
                    }
                }
            }
            return po;
        }
    }
}
