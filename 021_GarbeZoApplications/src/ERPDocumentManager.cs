/*
 * Assembles what is needed to render a document or report from a document type name. GetReportData
 * maps a report name to an .rdlc path, a list of named parameters (company name, current user and
 * sometimes a date range) and one dataset named "DataSet1", all fetched from services resolved
 * from the container. PrepareDataForTemplate instead hands the request to a type-specific
 * generator, passing an optional template taken from the request's data. Both methods return null
 * for an unrecognized type, and the container must be injected before either is called.
 */
using GarbeZo.Common.DocumentGeneration;
using Grassland.Foundation;
using Grassland.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using GarbeZo.Common;
using System.IO;
using Grassland.Enterprise.Domain.DTO;

namespace GarbeZo.Applications {
    public class ERPDocumentManager : IDocumentViewModule {

        #region Dependent Dependencies

        /// <summary>
        /// Set by Unity property injection; every service lookup in this class goes through it.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Used only by the catch block in PrepareDataForTemplate.
        /// </summary>
        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        #endregion

        /// <summary>
        /// Returns the one DocumentControl whose DocumentTypeName matches, or null if none does;
        /// SingleOrDefault throws if more than one matches.
        /// </summary>
        private DocumentControl getDocumentControl(string documentName) {
            var dcService = Container.Resolve<IServiceBase<DocumentControl>>();
            return (from x in dcService.GetCollection() where x.DocumentTypeName == documentName select x).SingleOrDefault();
        }

        /// <summary>
        /// Returns (report file path, datasets, parameters), each dataset and parameter being a
        /// name/value pair, or null when DocumentType matches no case.
        /// </summary>
        public Tuple<string, List<Tuple<string, object>>, List<Tuple<string, object>>> GetReportData(DocumentViewData viewData) {
            string reportFileName = string.Empty;
            List<Tuple<string, object>> datasets = new List<Tuple<string, object>>();
            List<Tuple<string, object>> parameters = new List<Tuple<string, object>>();

            // Set only by the default case so that unknown types return null instead of a tuple
            // with an empty file name.
            bool error = false;

            #region Retrieve Common Dependencies

            var cpService = Container.Resolve<IAsyncServiceBase<CompanyProfile>>();

            // The company profile and user are fetched before the switch, so First() throws when
            // no profile exists, even for an unknown document type.
            var company = cpService.GetCollection().First();
            var userName = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            #endregion

            switch (viewData.DocumentType) {
                case "PurchaseOrderListReport":
                    reportFileName = @"Documents\PurchaseOrderListReport.rdlc";
                    parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                    parameters.Add(new Tuple<string, object>("User", userName));
                    parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                    // Both bounds are formatted to the minute, so seconds on Start or End are
                    // dropped; canceled purchase orders are excluded by the appended status
                    // clause. The casts throw if Start or End is not a DateTime.
                    string criteria = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " +
                            DocumentStatusQuery.GenerateNot(PurchaseOrderStatus.Canceled), 
                        (DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                    var dpoProvider = Container.Resolve<IAsyncCollectionService<PurchaseOrder>>();
                    var purchaseOrders = dpoProvider.GetCollection(criteria);
                    datasets.Add(new Tuple<string, object>("DataSet1", purchaseOrders));
                    break;
                case "StockTransactionReport":
                    reportFileName = @"Documents\StockTransactionReport.rdlc";
                    parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                    parameters.Add(new Tuple<string, object>("User", userName));
                    parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                    // Filters on the audit creation date with the same minute precision, but
                    // applies no status filter.
                    string criteriastr = string.Format("(it.Audit.CreatedDate BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')", 
                        (DateTime)viewData.Data.Start, (DateTime)viewData.Data.End);
                    var dstProvider = Container.Resolve<IAsyncCollectionService<StockTransaction>>();
                    // "Product" is passed as an extra argument to GetCollection alongside the
                    // criteria.
                    var dst = dstProvider.GetCollection(criteriastr, "Product");
                    datasets.Add(new Tuple<string, object>("DataSet1", dst));
                    break;
                case "StockReport":
                    reportFileName = @"Documents\StockReport.rdlc";
                    parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                    parameters.Add(new Tuple<string, object>("User", userName));
                    var stService = Container.Resolve<IAsyncCollectionService<StockDetailViewItem>>();
                    // A null criteria string means no filter, so every stock row is requested;
                    // "Product" and "Store" are passed as extra arguments.
                    var stocks = stService.GetCollection(null, "Product", "Store");
                    datasets.Add(new Tuple<string, object>("DataSet1", stocks));
                    
                    break;
                case "PayablesDueReport":
                    reportFileName = @"Documents\PayablesDueReport.rdlc";
                    parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                    parameters.Add(new Tuple<string, object>("User", userName));
                    var apService = Container.Resolve<IAccountPayableService>();
                    // Payables come from a dedicated service call with no date range, so no
                    // DateRange parameter is added.
                    var payables = apService.RetrievePayableDueReport();
                    datasets.Add(new Tuple<string, object>("DataSet1", payables));

                    break;
                case "PurchaseItemReport":
                    reportFileName = @"Documents\PurchaseItemReport.rdlc";
                    parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                    parameters.Add(new Tuple<string, object>("User", userName));
                    parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
                    // Unlike the criteria-string reports, this one sends the range as query values
                    // formatted to the second (yyyyMMddHHmmss).
                    UriQuery purquery = new UriQuery();
                    purquery.Add("start", ((DateTime)viewData.Data.Start).ToString("yyyyMMddHHmmss"));
                    purquery.Add("end", ((DateTime)viewData.Data.End).ToString("yyyyMMddHHmmss"));
                    var prrService = Container.Resolve<IAsyncCollectionService<PurchaseItemInquiryReportItem>>();
                    var purchaseItems = prrService.GetCollection(purquery.ToString());
                    datasets.Add(new Tuple<string, object>("DataSet1", purchaseItems));
                    break;
                case "ProductBarcodeList":
                    reportFileName = @"Documents\ProductBarcodeList.rdlc";
                    parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                    parameters.Add(new Tuple<string, object>("User", userName));
                    // Counters captured by the lambda below; count is the position within a row
                    // and row is the group number.
                    int count = 0;
                    int row = 0;
                    // Product pictures are looked up under the data folder when one is set,
                    // otherwise under the executing assembly's directory.
                    string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    if (!string.IsNullOrEmpty(Container.Resolve<ILocalSettingsManager>().CurrentDataFolder)) {
                        path = Container.Resolve<ILocalSettingsManager>().CurrentDataFolder;
                    }
                    path = Path.Combine(path, @"ProductPictures");
                    // Select is lazy, so the counters change only when the report enumerates the
                    // sequence, and a second enumeration continues from the previous values
                    // instead of restarting at zero.
                    var pbs = Container.Resolve<IServiceBase<Product>>().GetCollection()
                        .Select(x => {
                            var pb = ProductBarcodeGenerator.GenerateBarcode(x, path);
                            // Lays barcodes out four per row: the first four products get row 0
                            // with counts 0 to 3, and the fifth finds count at 4, moves to row 1
                            // and resets to count 0.
                            if (count > 3) {
                                row++;
                                count = 0;
                            }
                            pb.Group = row;
                            pb.Count = count;
                            count++;
                            return pb;
                        });
                    datasets.Add(new Tuple<string, object>("DataSet1", pbs));
                    break;
                // Any name not listed above falls here.
                default: error = true; break;
            }

            if (error) {
                return null;
            }
            return new Tuple<string, List<Tuple<string, object>>, List<Tuple<string, object>>>(reportFileName, datasets, parameters);
        }

        /// <summary>
        /// Prepare datasets and filling parameters for report pages that being viewed.
        /// </summary>
        /// <param name="viewData">context containing any additional information for the document to be generated.</param>
        public DocumentGenerationData PrepareDataForTemplate(DocumentViewData viewData) {
            try {
                DocumentTemplate template = null;
                // The cast requires Data to implement IDictionary<string, object>; checking the
                // key first avoids reading a Template member that is absent. The as-cast leaves
                // template null when the value is not a DocumentTemplate.
                if (((IDictionary<string, object>)viewData.Data).ContainsKey("Template")) {
                    template = viewData.Data.Template as DocumentTemplate;
                }
                switch (viewData.DocumentType) {
                    case "PurchaseOrder":
                        var poGenerator = Container.Resolve<PurchaseOrderDocumentGenerator>();
                        // Each case passes a null entity cast to the generator's own type, so the
                        // overload for that document type is chosen, together with the template,
                        // which may be null, and the full viewData.
                        return poGenerator.PrepareDataForTemplate((PurchaseOrder)null, template, viewData);
                    case "StockTransfer":
                        var stockTransferGenerator = Container.Resolve<StockTransferDocumentGenerator>();
                        return stockTransferGenerator.PrepareDataForTemplate((StockTransfer)null, template, viewData);
                    case "GoodsReceivedNote":
                        var grnGenerator = Container.Resolve<GoodsReceivedNoteDocumentGenerator>();
                        return grnGenerator.PrepareDataForTemplate((GoodsReceivedNote)null, template, viewData);
                    case "StockIssue":
                        var stockIssueGenerator = Container.Resolve<StockIssueDocumentGenerator>();
                        return stockIssueGenerator.PrepareDataForTemplate((StockIssue)null, template, viewData);
                    case "StockReceive":
                        var stockReceivedGenerator = Container.Resolve<StockReceivedDocumentGenerator>();
                        return stockReceivedGenerator.PrepareDataForTemplate((StockReceive)null, template, viewData);
                    // Unknown document types leave the switch and reach the null return below.
                    default:
                        break;
                }
            }
            catch (Exception e) {
                // Any exception from the cast, resolution or generation goes to the
                // "GrasslandPolicy" policy; if the policy does not rethrow, the method returns
                // null.
                ExceptionManager.HandleException(e, "GrasslandPolicy");
            }
            return null;
        }
    }
}
