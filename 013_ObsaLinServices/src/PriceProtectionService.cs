/*
 * Works out price-protection values for a product from a query string. The value comes either from
 * the newest stock cost of the given serials, marked up by a configured percentage, or from recent
 * sales documents. GetItem and GetCollection both parse the string and read two CRMConfiguration
 * pricing settings. When actual-cost protection is on and a Serials parameter is present, both
 * take the serial path and return a single value. Otherwise GetItem returns the product's unit
 * cost if a cost parameter is present, while GetCollection merges recent invoice, credit-note and
 * cash-bill lines. The remaining interface members throw NotSupportedException.
 */
using AutoMapper.QueryableExtensions;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace ObsaLin.Services
{
    /// <summary>
    /// Only GetItem and GetCollection do any work, so callers must pass the product and options as
    /// a query string rather than an integer id.
    /// </summary>
    public class PriceProtectionService : IServiceBase<PriceProtectionItem>,
        ICollectionService<PriceProtectionItem>,
        IDeleteService<PriceProtectionItem>
    {
        /// <summary>
        /// Set by Unity property injection, and resolves a product from the string id parameter for
        /// the cost fallback and for GetCollection.
        /// </summary>
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        /// <summary>
        /// Supplies the ActualCostMarkup percentage and the ProtectionUsingActualCost switch that
        /// choose between the serial path and the other paths.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public PriceProtectionItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public PriceProtectionItem GetItem(string id, string[] includes = null)
        {
            // The id argument is parsed as a query string, and its id, Serials and cost parameters
            // select the lookup.
            var queryParameters = QueryStringParser.Parse(id);
            var items = new List<PriceProtectionItem>();

            var protectionPercent = ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.ActualCostMarkup);

            // Comparing with true means the serial path runs only when this setting is on, and any
            // other value falls through to the cost fallback.
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.ProtectionUsingActualCost) == true)
            {
                // Get Protection From Serial
                var serialString = queryParameters["Serials"];
                if (serialString != null)
                {
                    // A new context is opened for each call and disposed at the end of the using
                    // block. Lazy loading is enabled so that calculatedPrice.Stock loads when it
                    // is accessed below.
                    using (var context = new EnterpriseContext())
                    {
                        context.Configuration.LazyLoadingEnabled = true;
                        context.Configuration.ProxyCreationEnabled = true;
                        var protectionValue = 0M;
                        // Pieces are matched exactly as split, and a repeated serial is simply
                        // looked up again without changing the maximum.
                        foreach (var serial in serialString.Split(',').ToList())
                        {
                            // Ordering by descending Id makes FirstOrDefault return the newest
                            // stock-serial record for the serial.
                            var calculatedPrice = context.StockSerials.OrderByDescending(x => x.Id).FirstOrDefault(x => x.Serial == serial);
                            if (calculatedPrice != null)
                            {
                                // A missing unit cost counts as zero, and the cost is scaled up by
                                // the configured markup percentage.
                                var protectionCalc = calculatedPrice.Stock.UnitCost.GetValueOrDefault() * (decimal)(1 + protectionPercent / 100);
                                //Choose the most protection one.
                                if(protectionCalc > protectionValue)
                                {
                                    // Only the highest marked-up cost is kept, and it starts at
                                    // zero, so if no serial is found UnitValue stays 0.
                                    protectionValue = protectionCalc;
                                }
                            }
                        }
                        // Convert.ToInt32 returns 0 for a missing id and throws on a non-numeric
                        // id.
                        var protection = new PriceProtectionItem
                        {
                            ProductId = Convert.ToInt32(queryParameters["id"]),
                            UnitValue = protectionValue,
                        };
                        return protection;
                    }
                }
            }
            // Get Protection From Product's Default Buy Cost
            if (queryParameters["cost"] != null)
            {
                // The presence of the cost parameter selects this path, but its value is not read.
                // The product's own unit cost is returned with no markup.
                var product = Products.GetItem(queryParameters["id"].ToString());
                var protection = new PriceProtectionItem
                {
                    ProductId = product.Id,
                    UnitValue = product.UnitCost.GetValueOrDefault()
                };
                return protection;
            }
            // This is reached when the serial path does not apply and there is no cost parameter.
            return null;
        }

        public PriceProtectionItem Submit(PriceProtectionItem model)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<PriceProtectionItem> GetCollection(string queryString = null, string[] includes = null)
        {
            NameValueCollection queryParameters = QueryStringParser.Parse(queryString);

            // A missing id parameter makes ToString throw here, before any branch is chosen.
            var product = Products.GetItem(queryParameters["id"].ToString());

            // A value of 0 means no customer filter, and the filter is applied to invoices and
            // cash bills but not to credit notes.
            int customerId = 0;
            if (queryParameters["customerId"] != null)
            {
                customerId = Convert.ToInt32(queryParameters["customerId"].ToString());
            }

            List<PriceProtectionItem> items = new List<PriceProtectionItem>();

            var protectionPercent = ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.ActualCostMarkup);
            // This is the same serial calculation as in GetItem, but ProductId comes from the
            // resolved product and the result is a one-element list.
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.ProtectionUsingActualCost) == true)
            {

                // Get Protection From Serial
                var serialString = queryParameters["Serials"];
                if (serialString != null)
                {
                    using (var context = new EnterpriseContext())
                    {
                        context.Configuration.LazyLoadingEnabled = true;
                        context.Configuration.ProxyCreationEnabled = true;
                        var protectionValue = 0M;
                        foreach (var serial in serialString.Split(',').ToList())
                        {
                            var calculatedPrice = context.StockSerials.OrderByDescending(x => x.Id).FirstOrDefault(x => x.Serial == serial);
                            if (calculatedPrice != null)
                            {
                                var protectionCalc = calculatedPrice.Stock.UnitCost.GetValueOrDefault() * (decimal)(1 + protectionPercent / 100);
                                //Choose the most protection one.
                                if (protectionCalc > protectionValue)
                                {
                                    protectionValue = protectionCalc;
                                }
                            }
                        }
                        items.Add(new PriceProtectionItem
                        {
                            ProductId = product.Id,
                            UnitValue = protectionValue,
                        });
                        return items;
                    }
                }
            }

            // Get Protection From Recent Document Prices
            {
                // Each document type contributes at most six lines, and the merged list is cut
                // back to six below.
                using (var context = new EnterpriseContext())
                {
                    // Invoice
                    Func<InvoiceLine, PriceProtectionItem> invoiceSelector = x =>
                    {
                        // The header is loaded explicitly for each line, with one extra query each
                        // time, because the selector runs on entities that have already been
                        // materialised while this context is still open.
                        context.Entry(x).Reference("Invoice").Load();
                        return new PriceProtectionItem
                        {
                            ProductId = x.ProductId.Value,
                            DocumentLink = EntityLinkCreator.GenerateLink(x.Invoice),
                            Quantity = x.Quantity.GetValueOrDefault(),
                            UnitValue = x.UnitValue.GetValueOrDefault(),
                            Date = x.Invoice.Document.Date,
                            CreatedOn = x.Invoice.Audit.CreatedDate
                        };
                    };
                    {
                        // Lines for the product are ordered newest document date first, so that
                        // Take keeps the most recent ones.
                        var invoiceLines = context.InvoiceLines.Where(invoiceLine => invoiceLine.ProductId == product.Id)
                                            .OrderByDescending(invoiceLine => invoiceLine.Invoice.Document.Date);
                        if (customerId != 0)
                        {
                            // Ordering is applied again after the customer filter, so Take still
                            // picks the latest matching invoices.
                            invoiceLines = invoiceLines.Where(x => x.Invoice.CustomerId == customerId).OrderByDescending(x => x.Invoice.Document.Date);
                        }
                        // Take runs in the database, and only after ToList does the selector run
                        // in memory.
                        items.AddRange(invoiceLines.Take(6).ToList().Select(invoiceSelector));
                    }
        
                    // Credit
                    Func<CreditNoteLine, PriceProtectionItem> creditSelector = x =>
                    {
                        context.Entry(x).Reference("CreditNote").Load();
                        var link = EntityLinkCreator.GenerateLink(x.CreditNote);
                        // Sales-protection credit notes get a distinct TypeName on their link,
                        // which sets them apart from other credit-note types.
                        if (x.CreditNote.Type == CreditNoteType.SalesProtection)
                        {
                            link.TypeName = "SalesProtection";
                        }
                        return new PriceProtectionItem
                        {
                            ProductId = x.ProductId.Value,
                            DocumentLink = link,
                            Quantity = x.Quantity.GetValueOrDefault(),
                            UnitValue = x.CreditNote.Type == CreditNoteType.SalesReturn ? x.UnitValue.GetValueOrDefault() : x.CurrentUnitValue.GetValueOrDefault(),
                            Date = x.CreditNote.Document.Date,
                            CreatedOn = x.CreditNote.Audit.CreatedDate
                        };
                    };
                    {
                        var creditNoteLines = context.CreditNoteLines.Where(creditNoteLine => creditNoteLine.ProductId == product.Id)
                                                .OrderByDescending(creditNoteLine => creditNoteLine.CreditNote.Document.Date);
                        // Credit-note lines are limited to six, with the same newest-first rule as
                        // invoices.
                        items.AddRange(creditNoteLines.Take(6).ToList().Select(creditSelector));
                    }
        
                    // Cash
                    Func<CashBillLine, PriceProtectionItem> cashSelector = x =>
                    {
                        context.Entry(x).Reference("CashBill").Load();
                        var link = EntityLinkCreator.GenerateLink(x.CashBill);
                        return new PriceProtectionItem
                        {
                            ProductId = x.ProductId.Value,
                            DocumentLink = link,
                            Quantity = x.Quantity.GetValueOrDefault(),
                            UnitValue = x.UnitValue.GetValueOrDefault(),
                            Date = x.CashBill.Document.Date,
                            CreatedOn = x.CashBill.Audit.CreatedDate
                        };
                    };
                    {
                        var cashBillLines = context.CashBillLines.Where(cashBillLine => cashBillLine.ProductId == product.Id)
                                                .OrderByDescending(cashBillLine => cashBillLine.CashBill.Document.Date);
                        if (customerId != 0)
                        {
                            cashBillLines = cashBillLines.Where(x => x.CashBill.CustomerId == customerId).OrderByDescending(x => x.CashBill.Document.Date);
                        }
                        // Cash-bill lines are loaded the same way, with their CashBill header
                        // loaded per line.
                        items.AddRange(cashBillLines.Take(6).ToList().Select(cashSelector));
                    }
                    // Up to eighteen candidates are re-sorted by audit creation time, not document
                    // date. For example, 6 invoices, 2 credit notes and 4 cash bills give 12
                    // items, and the six most recently created are returned. The selectors have
                    // already run, so the deferred Take does not need the disposed context.
                    return items.OrderByDescending(x => x.CreatedOn).Take(6);
                }
            }
        }

        public void Delete(PriceProtectionItem item)
        {
            // Deletion is not supported, because protection items are computed on demand rather
            // than stored.
            throw new NotSupportedException();
        }

        public IResultSet<PriceProtectionItem> Query(Grassland.Foundation.DTO.QueryModel query)
        {
            throw new NotSupportedException();
        }
    }
}
