/*
 * Saves sales bills after computing their tax summary and total, and moves inventory when
 * inventory processing is on. SubmitCore runs prepareSummary and serializes Dynamic. When both the
 * retail ProcessInventory setting and the Inventory Enable setting are true, it checks stock for
 * the physical lines, hands the bill to the base submit, and only after that records a sales
 * movement for each line. The check and the deduction share deductProduct and its line filtering,
 * and differ only in the check flag.
 */
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Services
{
    public class SalesBillService : ServiceBase<SalesBill>
    {
        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public IServiceBase<CompanyBranch> CompanyBranches { get; set; }
        [Dependency]
        public ReportSummaryProcessor SummaryProcessor { get; set; }
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }
        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }
        [Dependency]
        public IServiceBase<TaxTable> TaxTables { get; set; }

        protected override void SubmitCore(IGrasslandDataContext entities, SalesBill model)
        {
            // The summary and the total are made before the save; the summary lives in Dynamic,
            // so Dynamic is serialized for it to be stored.
            prepareSummary(model);
            model.Dynamic.Serialize();

            // A bill the stock check refuses is not stored.
            if(ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x=>x.Retail.ProcessInventory))
                deductProduct(model, check: true);
            base.SubmitCore(entities, model);

            // The deduction is reached only after base.SubmitCore returns, so an exception from
            // the submit leaves stock unchanged.
            if(ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x=>x.Retail.ProcessInventory))
                deductProduct(model);
        }

        private void prepareSummary(SalesBill model)
        {
            // An existing summary (the register's: the total, then the payments) is kept as is, so
            // resubmitting a bill does not recompute its tax; the bill's total is its final row.
            if (model.Summary == null)
            {
                // Without a tax table id, or when the table is not found, SummaryProcessor keeps
                // whatever tax charge processor it already holds.
                if (model.TaxTableUsedId != null)
                {
                    var taxTable = TaxTables.GetItem(model.TaxTableUsedId.Value.ToString());
                    if (taxTable != null)
                    {
                        SummaryProcessor.TaxChargeProcessor = new GrasslandTaxChargeProcessor();
                        SummaryProcessor.TaxChargeProcessor.SetSettings(taxTable.Settings);
                    }
                }
                var summary = SummaryProcessor.GetSummary(model.Currency.ForeignCurrencyId, model.SalesBillLines.ToList<ITaxable>());
                model.Summary = summary;
                // Last throws when no summary row is marked FinalAmount, and a null Total on that
                // row becomes 0.
                model.Currency.Total = summary.Last(x => x.FinalAmount).Total.GetValueOrDefault();
                // A ForeignCurrencyId of 0 skips ProcessCurrency, and the else branch below never
                // calls it, so a kept summary does not rerun currency processing.
                if (model.Currency.ForeignCurrencyId != 0)
                {
                    var foreignCurrency = Currencies.GetItem(model.Currency.ForeignCurrencyId.ToString());
                    CurrencyProcessor.ProcessCurrency(model.Currency.Total, model.Currency, foreignCurrency);
                }
            }
            else
                model.Currency.Total = model.Summary.Last(x => x.FinalAmount).Total.GetValueOrDefault();
        }

        /// <summary>
        /// With check, nothing is deducted: the lines are only checked against the stock, all
        /// together.
        /// </summary>
        private void deductProduct(SalesBill salesBill, bool check = false)
        {
            if(ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x=>x.Inventory.Enable))
            {
                // A line qualifies only with a product id, a quantity above zero and a product
                // whose type has the Physical flag. Each line costs one product lookup here and
                // another below.
                var productPackages = salesBill.SalesBillLines.Where(x =>
                        {
                            if (x.ProductId != null && x.Quantity > 0)
                            {
                                var product = Products.GetItemById(x.ProductId.Value);
                                if (product.Type.HasFlag(ProductType.Physical))
                                    return true;
                            }
                            return false;
                        })
                .Select(x => new
                {
                    ProductId = x.ProductId.Value,
                    Quantity = (double)x.Quantity,
                    UnitPrice = x.UnitPrice,
                    Serials = x.Dynamic.GetProperty<List<string>>("Serials"),
                    ContinuousQuantity = x.Dynamic.GetProperty<double>("ContinuousQuantity")
                })
                .ToList();
                 
                var units = new List<StockUnit>();
                productPackages.ForEach(x =>
                {
                    // The store comes from the bill's branch and is looked up again for each line;
                    // with no branch, StoreId stays null.
                    int? storeId = null;
                    if(salesBill.BranchId!=null)
                    {
                        var branch = CompanyBranches.GetItemById(salesBill.BranchId.Value);
                        storeId = branch.StoreId;
                    }
                    var product = Products.GetItem(x.ProductId.ToString());
                    var quantity = x.Quantity;
                    // A nonzero ContinuousQuantity replaces the line quantity, so a line with
                    // quantity 2 and ContinuousQuantity 1.5 moves 1.5.
                    if (x.ContinuousQuantity != 0)
                        quantity = x.ContinuousQuantity;

                    // The check unit carries ProductId because no product object travels with it,
                    // and nothing is submitted in this mode.
                    if (check)
                    {
                        units.Add(new StockUnit { ProductId = x.ProductId, Quantity = quantity, StoreId = storeId, Serials = x.Serials });
                        return;
                    }
                    // Each qualifying line gives one Sales movement, valued at the line's unit
                    // price and linked back to the bill.
                    ProductProcessDTOs.Submit(new ProductProcessDTO
                    {
                        Product = product,
                        Type = ProductProcessType.Sales,
                        StockUnit = new StockUnit
                        {
                            Quantity = quantity,
                            StoreId = storeId,
                            Serials = x.Serials,
                            UnitValue = x.UnitPrice
                        },
                        DocLink = EntityLinkCreator.GenerateLink(salesBill)
                    });
                });
                // The stock service is resolved from the container at call time, not injected like
                // the other services.
                if (check)
                    Container.Resolve<IProductStockService>().CheckStock(units, sale: true);
            }
        }
    }
}
