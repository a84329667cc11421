using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using ObsaLin.Common;
using Grassland.Foundation;
using Grassland.Domain;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using System.Reactive.Linq;
using System.Windows.Forms;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Serves the sales module's printable reports and document templates, choosing each report's
    /// layout and data from the document type name carried in the view data.
    /// </summary>
    public class CRMDocumentManager : IDocumentViewModule
    {
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }
        /// <summary>
        /// Looks up the control record whose DocumentTypeName matches exactly. Returns null when
        /// there is none and throws when more than one record has that name.
        /// </summary>
        DocumentControl getDocumentControl(string documentName)
        {
            var documentControlService = Container.Resolve<IServiceBase<DocumentControl>>();
            return documentControlService.GetCollection().Where(x => x.DocumentTypeName == documentName).SingleOrDefault();
        }
        /// <summary>
        /// Returns a tuple of the .rdlc path, the named data sets (each name must match a data set
        /// declared in that layout) and the named report parameters. Every case must set reportFile
        /// and add its data sets before breaking.
        /// </summary>
        public Tuple<string, List<Tuple<string, object>>, List<Tuple<string, object>>> GetReportData(DocumentViewData viewData)
        {
            var configurationManager = Container.Resolve<IConfigurationManager>();
            try
            {
                var reportFile = string.Empty;
                var sqlParameters = new List<Tuple<string, object>>();
                var parameters = new List<Tuple<string, object>>();
                bool shouldSkipProcessing = false;
                // Expects at least one company profile; First throws on an empty set, and the
                // catch below then turns that into the null-filled result for every report type.
                var company = Container.Resolve<IAsyncServiceBase<CompanyProfile>>().GetCollection().First();
                var userName = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
                var summaryProcessor = Container.Resolve<ReportSummaryProcessor>();

                // Start and End are cast from dynamic data. The ranged reports throw if either is
                // missing or not a DateTime, which then ends in the catch.
                switch (viewData.DocumentType)
                {
                    // Data set names are tied to the layout: DataSet3 is the company, DataSet1 the
                    // customer, DataSet2 the receivable items and DataSet4 the aging totals.
                    // Single objects are wrapped in one-item lists because report data sets take
                    // collections.
                    case "CustomerStatementofAccount":
                        {
                            reportFile = @"Documents\CustomerStatementofAccount.rdlc";
                            // Id is read from the dynamic view data and changed to a string,
                            // because the customer service looks items up by string key.
                            var customerId = (string)viewData.Data.Id.ToString();
                            var customerService = Container.Resolve<IAsyncServiceBase<Customer>>();
                            var customer = customerService.GetItem(customerId);
                            var statementofAccountService = Container.Resolve<IStatementofAccountService>();
                            var collection = statementofAccountService.GetReceivableAccountItems(customer.Id);
                            var agingAccountItem = statementofAccountService.GetReceivableAgingAccount(customer.Id);
                            sqlParameters.Add(new Tuple<string, object>("DataSet3", new List<object> { company }));
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", new List<object> { customer }));
                            sqlParameters.Add(new Tuple<string, object>("DataSet2", collection));
                            sqlParameters.Add(new Tuple<string, object>("DataSet4", new List<object> { agingAccountItem }));
                        }
                        break;
                    case "InvoiceListReport":
                        {
                            reportFile = @"Documents\InvoiceListReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            // Only invoices whose status is not Cancelled are listed. The bounds
                            // are written to the minute, so seconds on Start or End are dropped; a
                            // range of 2024-01-01 00:00 to 2024-01-31 23:59 takes in documents up
                            // to 23:59:00 on the last day. BETWEEN keeps both ends.
                            var viewFilter = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + DocumentStatusQuery.GenerateNot(Enterprise.Domain.InvoiceStatus.Canceled),
                                (DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                            var invoiceService = Container.Resolve<IInvoiceService>();
                            var collection = invoiceService.GetCollection(viewFilter);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    case "SalesSummaryReport":
                        {
                            reportFile = @"Documents\SalesSummaryReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            var viewFilter = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')",
                                (DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                            var service = Container.Resolve<IAsyncCollectionService<SalesSummaryReportItem>>();
                            var collection = service.GetCollection(viewFilter);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    // Uses the same filter and data source as the sales summary; only the layout
                    // groups it by day.
                    case "DailySalesSummaryReport":
                        {
                            reportFile = @"Documents\DailySalesSummaryReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            var viewFilter = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')",
                                (DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                            var service = Container.Resolve<IAsyncCollectionService<SalesSummaryReportItem>>();
                            var collection = service.GetCollection(viewFilter);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    case "InventorySalesReport":
                        {
                            reportFile = @"Documents\InventorySalesReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            var service = Container.Resolve<IInventorySalesReportService>();
                            var collection = service.GetReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    // Loads the same data as the inventory sales report and differs only in the
                    // layout file.
                    case "SalesPersonPerformanceReport":
                        {
                            reportFile = @"Documents\SalesPersonPerformanceReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            var service = Container.Resolve<IInventorySalesReportService>();
                            var collection = service.GetReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    case "ItemInquiryReport":
                    case "ItemInquiryStockReport":
                        {
                            // Both item inquiry types load the same data; the layout file is named
                            // after the document type, so each type needs a matching .rdlc of that
                            // name.
                            reportFile = @"Documents\" + viewData.DocumentType + ".rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            var service = Container.Resolve<IItemInquiryReportService>();
                            var collection = service.GetReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    case "InvoicingTransactionHistoryReport":
                        {
                            reportFile = @"Documents\InvoicingTransactionHistoryReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            var service = Container.Resolve<IStatementofAccountService>();
                            var collection = service.GetAllReceivableAccountItems((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    // Aging, credit limit, back order and receivables due reports take no date
                    // range and add no DateRange parameter, so their layouts must not require it.
                    case "ReceivableAgingReport":
                        {
                            reportFile = @"Documents\ReceivableAgingReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            var service = Container.Resolve<IStatementofAccountService>();
                            var collection = service.GetReceivableAging();
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    case "CustomerCreditLimitReport":
                        {
                            reportFile = @"Documents\CustomerCreditLimitReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            var service = Container.Resolve<IStatementofAccountService>();
                            var collection = service.GetCreditLimitReportItems();
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    case "ReceiptListReport":
                        {
                            reportFile = @"Documents\ReceiptListReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            var service = Container.Resolve<IReceiptService>();
                            var collection = service.GetReportItems((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    case "BackOrderReport":
                        {
                            reportFile = @"Documents\BackOrderReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            var service = Container.Resolve<IBackOrderReportService>();
                            var collection = service.PrepareBackOrderReport();
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    // Loads the same back order data as BackOrderReport with a different layout.
                    case "BackOrderSummary":
                        {
                            reportFile = @"Documents\BackOrderSummary.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            var service = Container.Resolve<IBackOrderReportService>();
                            var collection = service.PrepareBackOrderReport();
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    case "SettlementReport":
                        {
                            reportFile = @"Documents\SettlementReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            // When branches are enabled and sales bills are kept separate per
                            // branch, the settlement report is limited to the current branch. This
                            // check comes first, so the detailed layout is never used in branch
                            // mode even when it is enabled.
                            if (Container.Resolve<IConfigurationManager>()
                                .Set<EnterpriseConfiguration>()
                                .Get<bool>(x => x.Branch.Enable) &&
                                Container.Resolve<IConfigurationManager>()
                                .Set<EnterpriseConfiguration>()
                                .Get<bool>(x => x.Branch.SeparateSalesBill))
                            {
                                int filterBranchId = Container.Resolve<IConfigurationManager>().Set<EnterpriseConfiguration>().Get<int>(x => x.Branch.CurrentBranchId);
                                var service = Container.Resolve<ISettlementReportService>();
                                var collection1 = service.GetSettlementReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End, filterBranchId);
                                sqlParameters.Add(new Tuple<string, object>("DataSet1", collection1));
                            }
                            else if (Container.Resolve<IConfigurationManager>().Set<CRMConfiguration>().Get<bool>(x => x.Report.EnableDetailedSettlementReport))
                            {
                                reportFile = @"Documents\DetailedSettlementReport.rdlc";
                                var service = Container.Resolve<ISettlementReportService>();
                                var collection2 = service.GetPaymentMethodDetailReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End, 0);
                                // ToList loads the rows at this point, before the report renders,
                                // instead of leaving them as a deferred sequence.
                                sqlParameters.Add(new Tuple<string, object>("DataSet1", collection2.ToList()));
                            }
                            else
                            {
                                var service = Container.Resolve<ISettlementReportService>();
                                var collection3 = service.GetSettlementReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                                sqlParameters.Add(new Tuple<string, object>("DataSet1", collection3));
                            }
                        }
                        break;
                    case "CashierSettlementReport":
                        {
                            reportFile = @"Documents\SettlementReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            // Stays null when the setting is empty, so the settlement service
                            // receives no includes list rather than an empty array.
                            string[] includes = null;
                            if (!string.IsNullOrEmpty(Container.Resolve<IConfigurationManager>()
                                .Set<CRMConfiguration>()
                                .Get<string>(x => x.Report.CashierSettlementReportIncludes)))
                            {
                                // Splits the comma-separated setting and drops empty pieces.
                                // "a,,b," gives ["a","b"], and entries are not trimmed, so "a, b"
                                // gives "a" and " b".
                                includes = Container.Resolve<IConfigurationManager>()
                                .Set<CRMConfiguration>()
                                .Get<string>(x => x.Report.CashierSettlementReportIncludes).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                            }
                            // Uses the same branch and detailed-layout order as the settlement
                            // report above, but every call also passes the cashier includes list.
                            if (Container.Resolve<IConfigurationManager>()
                                .Set<EnterpriseConfiguration>()
                                .Get<bool>(x => x.Branch.Enable) && Container.Resolve<IConfigurationManager>()
                                .Set<EnterpriseConfiguration>()
                                .Get<bool>(x => x.Branch.SeparateSalesBill))
                            {
                                int filterBranchId = Container.Resolve<IConfigurationManager>().Set<EnterpriseConfiguration>().Get<int>(x => x.Branch.CurrentBranchId);
                                var service = Container.Resolve<ISettlementReportService>();
                                var collection1 = service.GetSettlementReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End, filterBranchId, includes);
                                sqlParameters.Add(new Tuple<string, object>("DataSet1", collection1));
                            }
                            else if (Container.Resolve<IConfigurationManager>()
                                .Set<CRMConfiguration>()
                                .Get<bool>(x => x.Report.EnableDetailedSettlementReport))
                            {
                                // In this branch the detailed layout gets data from
                                // GetSettlementReport with includes, not the per-payment-method
                                // rows used by the plain settlement report.
                                reportFile = @"Documents\DetailedSettlementReport.rdlc";
                                var service = Container.Resolve<ISettlementReportService>();
                                var collection2 = service.GetSettlementReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End, includes: includes);
                                sqlParameters.Add(new Tuple<string, object>("DataSet1", collection2));
                            }
                            else
                            {
                                var service = Container.Resolve<ISettlementReportService>();
                                var collection3 = service.GetSettlementReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End, includes: includes);
                                sqlParameters.Add(new Tuple<string, object>("DataSet1", collection3));
                            }
                        }
                        break;
                    case "ProfitEstimation":
                        {
                            reportFile = @"Documents\ProfitEstimation.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            var reportService = Container.Resolve<IProfitEstimationService>();
                            var collection = reportService.GetProfitEstimationReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    // Reuses the profit estimation layout but fills it from transaction cost, so
                    // the two data sources must keep the same row shape.
                    case "Cost-PriceProfit":
                        {
                            reportFile = @"Documents\ProfitEstimation.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            var reportService = Container.Resolve<IProfitEstimationService>();
                            var collection = reportService.GetProfitEstimationBasedOnTransactionCost((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    case "TaxReport":
                        {
                            reportFile = @"Documents\TaxChargeReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            var start = (DateTime)viewData.Data.Start;
                            var end = (DateTime)viewData.Data.End;
                            var viewFilter = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')", start, end);
                            var reportData = Container.Resolve<ICollectionService<TaxChargeReportItem>>().GetCollection(viewFilter);

                            // Tier names from configuration replace the display names of rows
                            // coded "TIER1" and "TIER2". An empty setting leaves the stored names
                            // as they are. The rows are changed in place, so any later enumeration
                            // of reportData sees the new names.
                            var tier1Name = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.TaxCharge.Tier1Name);
                            var tier2Name = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.TaxCharge.Tier2Name);
                            if (!string.IsNullOrEmpty(tier1Name))
                            {
                                // The stored TaxCode must match exactly, letter case included, for
                                // the rename to take effect.
                                reportData.Where(x => x.TaxCode == "TIER1").ToList().ForEach(x => { x.Name = tier1Name; });
                            }
                            if (!string.IsNullOrEmpty(tier2Name))
                            {
                                reportData.Where(x => x.TaxCode == "TIER2").ToList().ForEach(x => { x.Name = tier2Name; });
                            }
                            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.TaxCharge.RemoveTotalsInReport))
                            {
                                // Drops rows with no tax code and rows whose code contains "total"
                                // in any letter case, so the layout no longer shows stored
                                // subtotal rows.
                                reportData = reportData.Where(x => (!string.IsNullOrEmpty(x.TaxCode)) && !x.TaxCode.ToLower().Contains("total"));
                            }
                            // The one filtered set is split by charge type into sales (DataSet1)
                            // and purchase (DataSet2), which are the two data sets of the tax
                            // layout.
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", reportData.Where(x => x.Type == TaxChargeType.Collected).ToList()));
                            sqlParameters.Add(new Tuple<string, object>("DataSet2", reportData.Where(x => x.Type == TaxChargeType.Paid).ToList()));
                        }
                        break;
                    case "AccountTransactionReport":
                        {
                            reportFile = @"Documents\AccountTransaction.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                            // The account name is shown on the report, while its id filters the
                            // rows; both come from the caller's view data.
                            parameters.Add(new Tuple<string, object>("AccountName", (string)viewData.Data.PaymentMethod));
                            // An unboxing cast, so PaymentMethodId must hold an int exactly. A
                            // long or a string throws here.
                            var filterAccountId = (int)viewData.Data.PaymentMethodId;
                            var service = Container.Resolve<ISettlementReportService>();
                            var collection = service.GetPaymentMethodDetailReport((DateTime)viewData.Data.Start, (DateTime)viewData.Data.End, filterAccountId);
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    case "ReceivablesDueReport":
                        {
                            reportFile = @"Documents\ReceivablesDueReport.rdlc";
                            parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                            parameters.Add(new Tuple<string, object>("User", userName));
                            var service = Container.Resolve<IAccountReceivableService>();
                            var collection = service.RetrieveReceivableDueReport();
                            sqlParameters.Add(new Tuple<string, object>("DataSet1", collection));
                        }
                        break;
                    default:
                        shouldSkipProcessing = true;
                        break;
                }
                // An unrecognised document type returns null instead of a tuple, so callers can
                // tell "not a report of this module" apart from a report whose data failed to
                // load.
                if (shouldSkipProcessing)
                {
                    return null;
                }
                return new Tuple<string, List<Tuple<string, object>>, List<Tuple<string, object>>>(reportFile, sqlParameters, parameters);
            }
            catch (Exception ex) { ExceptionManager.HandleException(ex, "GrasslandPolicy"); }
            // Reached only after an exception has gone to the "GrasslandPolicy" handler. Callers
            // get a tuple whose three items are all null, which differs from the plain null
            // returned for an unknown document type.
            return new Tuple<string, List<Tuple<string, object>>, List<Tuple<string, object>>>(null, null, null);
        }
        /// <summary>
        /// Picks which quotation lines count for tax: none, every line, or in summary mode only
        /// lines with a No. Any other total type counts nothing.
        /// </summary>
        List<ITaxable> getQuotationTaxables(Quotation quo)
        {
            switch (quo.TotalType)
            {
                case QuotationSumType.NoSum:
                    return Enumerable.Empty<ITaxable>().ToList();
                case QuotationSumType.SumAll:
                    return quo.QuotationLines.ToList<ITaxable>();
                case QuotationSumType.SumNumberedLine:
                    return quo.QuotationLines
                        .Where(x => x.No != null).ToList<ITaxable>();
                default:
                    return Enumerable.Empty<ITaxable>().ToList();
            }
        }
        /// <summary>
        /// Hands template-based sales documents and barcode labels to the generator registered for
        /// the type. Returns null for an unknown type or after a handled exception.
        /// </summary>
        public DocumentGenerationData PrepareDataForTemplate(DocumentViewData viewData)
        {
            try
            {
                DocumentTemplate template = null;
                // The view data is an expando object, so the key is checked first; reading a
                // missing member would throw. A value that is not a DocumentTemplate leaves
                // template null.
                if (((IDictionary<string, object>)viewData.Data).ContainsKey("Template")) { template = viewData.Data.Template as DocumentTemplate; }

                switch (viewData.DocumentType)
                {
                    case "CashBill":
                        var cashbillGen = Container.Resolve<CashBillDocumentGenerator>();
                        return cashbillGen.PrepareDataForTemplate(null, template, viewData);
                    case "Invoice":
                        var invoiceGen = Container.Resolve<InvoiceDocumentGenerator>();
                        return invoiceGen.PrepareDataForTemplate(null, template, viewData);
                    case "Quotation":
                        var quotationGen = Container.Resolve<QuotationDocumentGenerator>();
                        return quotationGen.PrepareDataForTemplate(null, template, viewData);
                    case "CreditNote":
                        var creditNoteGen = Container.Resolve<CreditNoteDocumentGenerator>();
                        return creditNoteGen.PrepareDataForTemplate(null, template, viewData);
                    case "Receipt":
                        var receiptGen = Container.Resolve<ReceiptDocumentGenerator>();
                        return receiptGen.PrepareDataForTemplate(null, template, viewData);
                    case "DeliveryNote":
                        var deliveryNoteGen = Container.Resolve<DeliveryNoteDocumentGenerator>();
                        return deliveryNoteGen.PrepareDataForTemplate(null, template, viewData);
                    case "SalesProtection":
                        var salesProtectionGen = Container.Resolve<ObsaLin.Common.DocumentGeneration.SalesProtectionDocumentGenerator>();
                        return salesProtectionGen.PrepareDataForTemplate(null, template, viewData);
                    case "SalesOrder":
                        var salesOrderGen = Container.Resolve<SalesOrderDocumentGenerator>();
                        return salesOrderGen.PrepareDataForTemplate(null, template, viewData);
                    case "BarcodeLabel":
                        var barcodeLabelGen = Container.Resolve<ObsaLin.Common.DocumentGeneration.BarcodeLabelDocumentGenerator>();
                        return barcodeLabelGen.PrepareDataForTemplate(null, template, viewData);
                    default: break;
                }
            }
            catch (Exception ex) { ExceptionManager.HandleException(ex, "GrasslandPolicy"); }
            return null;
        }
    }
}
