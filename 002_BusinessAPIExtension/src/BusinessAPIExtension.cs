/*
 * Hosts a WCF service as a Prism module and implements the IBusinessAPI operations over the
 * injected domain services. Initialize opens a UnityServiceHost for BusinessAPIService over a
 * child of the module's container, and Dispose closes it. The service can look up a stock by
 * serial and move stocks to work in progress under a ServiceLog link. It can also submit a
 * purchase requisition. Four document builders copy customer fields, read the stocks held by the
 * work-in-progress selection named by LinkedDocument, add one line per stock, submit the document
 * through a service resolved from the container and return its DocumentId.
 */
using BusinessAPI;
using GarbeZo.Services;
using Grassland.Client;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Host;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace BusinessAPIExtension
{
    public class BusinessAPIExtensionModule : IModule, IDisposable
    {
        /// <summary>
        /// Assigned in Initialize and closed in Dispose. It stays null if the host constructor
        /// throws, in which case Dispose does nothing.
        /// </summary>
        UnityServiceHost host;

        [Dependency]
        public IUnityContainer Container { get; set; }

        public void Initialize()
        {
            Logger.Write("Starting BusinessAPIExtensionModule...", "Performance");

            // The host resolves service instances from this child container, so the service's
            // [Dependency] properties are filled from it and, through Unity's parent lookup, from
            // Container.
            IUnityContainer childContainer = Container.CreateChildContainer();
            try
            {
                host = new UnityServiceHost(typeof(BusinessAPIService));
                host.Container = childContainer;
                host.Open();
                Logger.Write($"Started BusinessAPIService...", "Performance");
            }
            catch (Exception exception)
            {
                // Only the message is logged and the exception is not rethrown, so module loading
                // carries on without the service running.
                Logger.Write(exception.Message, "Performance");
            }
        }

        public void Dispose()
        {
            if (host != null)
                host.Close();
        }
    }

    /// <summary>
    /// With UseSynchronizationContext false, WCF does not marshal calls onto the synchronization
    /// context of the thread that opened the host.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false)]
    public class BusinessAPIService : BusinessAPI.IBusinessAPI
    {
        [Dependency]
        public IServiceBase<StockSerial> StockSerials { get; set; }

        [Dependency]
        public IServiceBase<PurchaseRequisition> PurchaseRequisitions { get; set; }

        [Dependency]
        public IServiceBase<WorkInProgressDocumentSelectionItem> WorkInProgressDocumentSelectionItems { get; set; }

        [Dependency]
        public StockService Stocks { get; set; }

        [Dependency]
        public IServiceBase<Grassland.Enterprise.Domain.Stock> StocksService { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Returns null when no serial matches or when the matched stock's status is not Normal.
        /// Otherwise it returns the stock's id, product name, item code, serial and cost.
        /// </summary>
        public BusinessAPI.Stock SerialSearch(string code)
        {
            var includes = new string[] { "Stock.Product" };
            // A null code becomes empty, and each single quote is doubled so it stays inside the
            // quoted literal of the filter. For example, O'Neil becomes O''Neil.
            var escapedCode = (code ?? string.Empty).Replace("'", "''");
            // Loading Stock.Product with the serial lets the lines below read the product name and
            // item code.
            var stockSerials = StockSerials.GetCollection($"it.Serial = '{escapedCode}'", includes);
            if (stockSerials.Any())
            {
                // If several serials match, only the first one is used.
                StockSerial stockSerial = stockSerials.First();

                if (stockSerial.Stock.Status != StockStatus.Normal) return null;

                // A null UnitCost is reported as a cost of 0.
                return new BusinessAPI.Stock
                {
                    Id = stockSerial.StockId,
                    Name = stockSerial.Stock.Product.Name,
                    Item = stockSerial.Stock.Product.ItemCode,
                    Serial = stockSerial.Serial,
                    Cost = stockSerial.Stock.UnitCost ?? 0
                };
            }
            return null;
        }

        /// <summary>
        /// A null list does nothing. Each stock is reloaded with its serials and handed to
        /// Stocks.WorkInProgress in list order.
        /// </summary>
        public void StockWorkInProgress(List<BusinessAPI.Stock> stocks, string document, int documentId)
        {
            if (stocks == null) return;
            // Every stock in the list is linked to the same ServiceLog entry, identified by the
            // document text and documentId.
            var docLink = new EntityLink { EntityType = "ServiceLog", ItemIdentifier = document, LinkedId = documentId, Name = "ServiceLog", TypeName = "ServiceLog" };
            stocks.ForEach(stock =>
           {
                var stkItem = Stocks.GetItemById(stock.Id, "Serials");
                if (stkItem != null && stkItem.Status == StockStatus.WorkInProgress)
               {
                    // Stocks earlier in the list have already been passed to WorkInProgress when
                    // this throws, and nothing here undoes them.
                    throw new ApplicationException("Stock already in Work In Progress");
                }
                Stocks.WorkInProgress(stkItem, docLink);
           });
        }

        /// <summary>
        /// Builds an Open requisition with one line per request item, taking name, description,
        /// quantity and unit price from the item. It returns the DocumentId of the object that
        /// Submit returns.
        /// </summary>
        public string PurchaseRequest(BusinessAPI.PurchaseRequest request)
        {
            var pr = new Grassland.Enterprise.Domain.PurchaseRequisition { Reference = request.Reference, Status = PurchaseRequisitionStatus.Open };
            //请求系统编号
            pr.Dynamic.Extension.IntegrationId = request.Id;
            foreach (var item in request.Items)
            {
                var prLine = new Grassland.Enterprise.Domain.PurchaseRequisitionLine
                {
                    Item = item.ItemName,
                    Description = item.Description,
                    Quantity = item.Quantity,
                    UnitValue = item.UnitPrice
                };
                pr.Lines.Add(prLine);
            }
            // This runs after IntegrationId is set and before Submit, so the dynamic value is
            // serialized before the requisition is submitted.
            pr.Dynamic.Serialize();
            var submitedPR = PurchaseRequisitions.Submit(pr);
            return submitedPR.Document.DocumentId;
        }

        /// <summary>
        /// LinkedDocument is both copied to Remark and passed as the first argument of
        /// GetCollection, the position that holds the filter in SerialSearch.
        /// </summary>
        public DocumentReturnDTO CreateInvoice(DocumentDTO invoice)
        {
            var invoiceDoc = new Invoice();
            invoiceDoc.CustomerName = invoice.CustomerName;
            invoiceDoc.CustomerContactPerson = invoice.CustomerContact;
            invoiceDoc.Remark = invoice.LinkedDocument;

            var includes = new string[] { "Product", "Serials" };
            var wipDocumentItems = WorkInProgressDocumentSelectionItems.GetCollection(invoice.LinkedDocument, (string[])null);
            // If nothing matches, the invoice is still submitted, with no lines. Only the first
            // selection item's stocks are used.
            if (wipDocumentItems != null && wipDocumentItems.Any())
            {
                var stocks = wipDocumentItems.First().Stocks.ToList();
                stocks.ForEach(x =>
                {
                    // Product and Serials are loaded because each line reads the product's code
                    // and name and the stock's serials.
                    var stock = StocksService.GetItemById(x.Id, includes);
                    // Order counts from zero and No from one. The first stock gets Order 0 and No
                    // 1, and the second gets Order 1 and No 2.
                    var lineCount = invoiceDoc.InvoiceLines.Count;
                    var invoiceLine = new InvoiceLine
                    {
                        Order = lineCount,
                        No = lineCount + 1,
                        Item = stock.Product.ItemCode,
                        Description = stock.Product.Name,
                        ProductId = stock.ProductId,
                        UnitValue = stock.UnitCost,
                        Quantity = 1
                    };
                    // The serial strings of the stock are stored as a list under the dynamic
                    // property name Serials on the line.
                    GrasslandDynamicHelper.SetProperty(invoiceLine.Dynamic, "Serials", stock.Serials.Select(y => y.Serial).ToList());
                    invoiceDoc.InvoiceLines.Add(invoiceLine);
                });
            }

            // The invoice service is resolved from the container on each call.
            var invoices = Container.Resolve<IServiceBase<Invoice>>();
            invoices.Submit(invoiceDoc);
            // DocumentId is read from invoiceDoc after Submit, not from a return value as in
            // PurchaseRequest.
            return new DocumentReturnDTO() { DocumentId = invoiceDoc.DocumentId };
        }

        /// <summary>
        /// Follows the same steps as CreateInvoice but builds a Quotation and its lines. No
        /// matching selection gives a quotation with no lines.
        /// </summary>
        public DocumentReturnDTO CreateQuotation(DocumentDTO document)
        {
            var quotationDoc = new Quotation();
            quotationDoc.CustomerName = document.CustomerName;
            quotationDoc.CustomerContactPerson = document.CustomerContact;
            quotationDoc.Remark = document.LinkedDocument;

            var includes = new string[] { "Product", "Serials" };
            var wipDocumentItems = WorkInProgressDocumentSelectionItems.GetCollection(document.LinkedDocument, (string[])null);
            if (wipDocumentItems != null && wipDocumentItems.Any())
            {
                var stocks = wipDocumentItems.First().Stocks.ToList();
                stocks.ForEach(x =>
                {
                    var stock = StocksService.GetItemById(x.Id, includes);
                    // Numbering works as for invoices: Order is the current line count and No is
                    // one more.
                    var lineCount = quotationDoc.QuotationLines.Count;
                    var quotationLine = new QuotationLine
                    {
                        Order = lineCount,
                        No = lineCount + 1,
                        Item = stock.Product.ItemCode,
                        Description = stock.Product.Name,
                        ProductId = stock.ProductId,
                        UnitValue = stock.UnitCost,
                        Quantity = 1
                    };
                    GrasslandDynamicHelper.SetProperty(quotationLine.Dynamic, "Serials", stock.Serials.Select(y => y.Serial).ToList());
                    quotationDoc.QuotationLines.Add(quotationLine);
                });
            }
            // Resolved per call like the invoice service. The id returned below is read from
            // quotationDoc after Submit.
            var quotations = Container.Resolve<IServiceBase<Quotation>>();
            quotations.Submit(quotationDoc);
            return new DocumentReturnDTO() { DocumentId = quotationDoc.DocumentId };
        }

        /// <summary>
        /// Follows the same steps as CreateInvoice for a CashBill. Each stock of the first matching
        /// selection item becomes one line with quantity 1 and the stock's unit cost.
        /// </summary>
        public DocumentReturnDTO CreateCashBill(DocumentDTO document)
        {
            var cashBillDoc = new CashBill();
            cashBillDoc.CustomerName = document.CustomerName;
            cashBillDoc.CustomerContactPerson = document.CustomerContact;
            cashBillDoc.Remark = document.LinkedDocument;

            var includes = new string[] { "Product", "Serials" };
            var wipDocumentItems = WorkInProgressDocumentSelectionItems.GetCollection(document.LinkedDocument, (string[])null);
            if (wipDocumentItems != null && wipDocumentItems.Any())
            {
                var stocks = wipDocumentItems.First().Stocks.ToList();
                stocks.ForEach(x =>
                {
                    var stock = StocksService.GetItemById(x.Id, includes);
                    // Order and No come from the count of lines already added, so the line numbers
                    // follow the stock order.
                    var lineCount = cashBillDoc.CashBillLines.Count;
                    var cashBillLine = new CashBillLine
                    {
                        Order = lineCount,
                        No = lineCount + 1,
                        Item = stock.Product.ItemCode,
                        Description = stock.Product.Name,
                        ProductId = stock.ProductId,
                        UnitValue = stock.UnitCost,
                        Quantity = 1
                    };
                    GrasslandDynamicHelper.SetProperty(cashBillLine.Dynamic, "Serials", stock.Serials.Select(y => y.Serial).ToList());
                    cashBillDoc.CashBillLines.Add(cashBillLine);
                });
            }

            // The cash bill is submitted whether or not any lines were added.
            var cashBills = Container.Resolve<IServiceBase<CashBill>>();
            cashBills.Submit(cashBillDoc);
            return new DocumentReturnDTO() { DocumentId = cashBillDoc.DocumentId };
        }

        /// <summary>
        /// Follows the same steps as CreateInvoice for a SalesOrder, with Remark holding
        /// LinkedDocument.
        /// </summary>
        public DocumentReturnDTO CreateSalesOrder(DocumentDTO document)
        {
            var salesOrderDoc = new SalesOrder();
            salesOrderDoc.CustomerName = document.CustomerName;
            salesOrderDoc.CustomerContactPerson = document.CustomerContact;
            salesOrderDoc.Remark = document.LinkedDocument;

            var includes = new string[] { "Product", "Serials" };
            var wipDocumentItems = WorkInProgressDocumentSelectionItems.GetCollection(document.LinkedDocument, (string[])null);
            if (wipDocumentItems != null && wipDocumentItems.Any())
            {
                var stocks = wipDocumentItems.First().Stocks.ToList();
                stocks.ForEach(x =>
                {
                    var stock = StocksService.GetItemById(x.Id, includes);
                    // Each stock adds one line, numbered from the lines already present in
                    // SalesOrderLines.
                    var lineCount = salesOrderDoc.SalesOrderLines.Count;
                    var salesOrderLine = new SalesOrderLine
                    {
                        Order = lineCount,
                        No = lineCount + 1,
                        Item = stock.Product.ItemCode,
                        Description = stock.Product.Name,
                        ProductId = stock.ProductId,
                        UnitValue = stock.UnitCost,
                        Quantity = 1
                    };
                    GrasslandDynamicHelper.SetProperty(salesOrderLine.Dynamic, "Serials", stock.Serials.Select(y => y.Serial).ToList());
                    salesOrderDoc.SalesOrderLines.Add(salesOrderLine);
                });
            }

            // Resolved from the container on each call, like the other document services.
            var salesOrders = Container.Resolve<IServiceBase<SalesOrder>>();
            salesOrders.Submit(salesOrderDoc);
            // The id comes from salesOrderDoc after Submit has run.
            return new DocumentReturnDTO() { DocumentId = salesOrderDoc.DocumentId };
        }
    }
}
