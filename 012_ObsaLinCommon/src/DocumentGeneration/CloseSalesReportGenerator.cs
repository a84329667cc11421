/******************************************
| Document Generators: Reporting;
| 营业统计明细
******************************************/
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace ObsaLin.Common.DocumentGeneration
{
    /// <summary>
    /// Builds the inputs for the close sales report. It always uses one embedded RDLC template and
    /// queries rows within the view data's start and end dates.
    /// </summary>
    public class CloseSalesReportGenerator : IDocumentGenerator<CloseSalesReportItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<CloseSalesReportItem> CloseSalesReportItems { get; set; }

        /// <summary>
        /// viewData must be non-null with Data.Start and Data.End castable to DateTime. Otherwise
        /// the method throws.
        /// </summary>
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            var assembly = GetType().Assembly;
            string fileName = "ObsaLin.Common.Reports.CloseSalesReport.rdlc";

            // The date range and the fixed Type and QueryType strings are handed to the query
            // service as-is.
            var query = new QueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End,
                Type = "Document.Date",
                QueryType = "DateTime"
            };

            // A wrong resource name yields a null stream, which makes the StreamReader constructor
            // throw ArgumentNullException.
            using (var fileStream = assembly.GetManifestResourceStream(fileName))
            using (var templateReader = new StreamReader(fileStream))
            {
                result.TemplateStream = ReadFully(fileStream);
            }

            // First throws when no CompanyProfile exists.
            var branch = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection()
                .First();
            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", branch.Name));
            result.Parameters.Add(new Tuple<string, object>("User", user));
            // The rows are fetched here and stored under the key "DataSet1", next to the three
            // parameters above.
            result.Data.Add(new Tuple<string, object>("DataSet1", CloseSalesReportItems.Query(query).List));

            return result;
        }

        /// <summary>
        /// Reads from the current position to the end of the stream in 16 KB chunks and stops when
        /// Read returns 0. For example, 20,000 bytes are read as 16,384 and then 3,616. The input
        /// stream is left open.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16*1024];
            using (MemoryStream ms = new MemoryStream())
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
