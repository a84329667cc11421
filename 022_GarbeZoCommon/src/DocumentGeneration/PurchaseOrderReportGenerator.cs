/*
 * Prepares the purchase order list report. It first builds a query over purchase orders within the
 * requested start and end dates, with a status condition built for PurchaseOrderStatus.Canceled.
 * It then loads the embedded RDLC template as bytes, adds date range, company name and current
 * user parameters, and runs the query last, storing its list as "DataSet1". The container and the
 * purchase order service arrive by Unity property injection.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GarbeZo.Common.DocumentGeneration
{
    public class PurchaseOrderReportGenerator : IDocumentGenerator
    {

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<PurchaseOrder> PurchaseOrders { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null,
                                                  DocumentViewData viewData = null)
        {
            DocumentGenerationData result = new DocumentGenerationData();
            var assembly = this.GetType().Assembly;
            var path = "GarbeZo.Common.Reports.PurchaseOrderListReport.rdlc";


            // The explicit casts fail at run time when Start or End does not hold a DateTime. Type
            // and QueryType are plain strings passed to the query service, so a renamed property
            // or type name is not caught when compiling. AdditionalPredicate adds the condition
            // produced by DocumentStatusQuery.GenerateNot.
            var query = new QueryModel()
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End,
                Type = "Document.Date",
                QueryType = "DateTime",
                AdditionalPredicate = DocumentStatusQuery.GenerateNot(PurchaseOrderStatus.Canceled)
            };

            using (var stream = assembly.GetManifestResourceStream(path))
            using (var reader = new StreamReader(stream))
            {
                // The whole template is copied into memory before the stream is disposed.
                result.TemplateStream = ReadFully(stream);
            }

            // Both services are resolved from the container at each call rather than injected;
            // First() throws if there is no company profile.
            var companyProfile = this.Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var currentUser = this.Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", companyProfile.Name));
            result.Parameters.Add(new Tuple<string, object>("User", currentUser));

            result.Data.Add(new Tuple<string, object>("DataSet1",
                                                      this.PurchaseOrders.Query(query).List));

            return result;
        }

        /// <summary>
        /// Reads 16 KB at a time until Read returns 0 and writes only the bytes actually read, so a
        /// short final chunk adds no padding.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (var memoryStream = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, read);
                }
                return memoryStream.ToArray();
            }
        }
    }
}
