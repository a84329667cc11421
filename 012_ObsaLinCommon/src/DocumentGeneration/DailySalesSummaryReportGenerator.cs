/*
 * Assembles the inputs for the daily sales summary report over a date range taken from viewData.
 * PrepareData ignores its template argument and builds a QueryModel from viewData.Data.Start and
 * End. It loads the embedded .rdlc template as bytes through ReadFully, and adds the date range,
 * company name and current user as parameters alongside the queried sales summary items.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;

namespace ObsaLin.Common.DocumentGeneration
{
    public class DailySalesSummaryReportGenerator : IDocumentGenerator<SalesSummaryReportItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<SalesSummaryReportItem> SalesSummaryReportItems { get; set; }
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var documentData = new DocumentGenerationData();
            var assembly = GetType().Assembly;
            #region Report1 TemplateStream
            var resourceName = "ObsaLin.Common.Reports.DailySalesSummaryReport.rdlc";
            // viewData must be supplied despite its null default. Its Start and End become the
            // query bounds on Document.Date, while DateRange only goes to the report as a
            // parameter and does not affect the query.
            var queryModel = new QueryModel
            {
                StartDate = viewData.Data.Start,
                EndDate = viewData.Data.End,
                Type = "Document.Date",
                QueryType = "DateTime"
            };

            using (var stream = assembly.GetManifestResourceStream(resourceName))
                using (var sr = new StreamReader(stream))
                    documentData.TemplateStream = ReadFully(stream);
            #endregion 

            #region Report1 DataSource, Parameters
            // First throws when no CompanyProfile is stored.
            var companyProfile = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            string user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            documentData.Parameters.Add(new System.Tuple<string, object>("DateRange", viewData.Data.DateRange));
            documentData.Parameters.Add(new System.Tuple<string, object>("CompanyName", companyProfile.Name));
            documentData.Parameters.Add(new System.Tuple<string, object>("User", user));
            documentData.Data.Add(new System.Tuple<string, object>("DataSet1", SalesSummaryReportItems.Query(queryModel).List));
            #endregion
            return documentData;
        }
        public static byte[] ReadFully(Stream input)
        {
            // Copies in 16384-byte chunks until Read returns 0, so a 40000-byte resource takes
            // reads of 16384, 16384 and 7232 bytes. The caller keeps ownership of input and
            // disposes it.
            var buffer = new byte[16 * 1024];
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
