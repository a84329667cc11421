/*
 * Builds everything needed to render the stock-issues RDLC report. PrepareData loads the embedded
 * template as bytes through ReadFully and resolves the first company profile and the current user
 * from the Unity container. It then queries the injected stock-issue service for the Start–End
 * range taken from viewData. The template bytes, three parameters and the query result are
 * returned together in one DocumentGenerationData.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GarbeZo.Common.DocumentGeneration
{
    public class StockIssueReportGenerator : IDocumentGenerator<StockIssueReceivedTransferReportDTO>
    {
        /// <summary>
        /// Filled by Unity property injection and used at call time to resolve the company profile
        /// service and the security guard.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Injected query service whose result list becomes the report's only dataset.
        /// </summary>
        [Dependency]
        public IServiceBase<StockIssueReceivedTransferReportDTO> StockIssuesReportDTOs { set; get; }

        public DocumentGenerationData PrepareData(
                            DocumentTemplate template = null,
                            DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();
            var assembly = this.GetType().Assembly;
            var resourceName = "GarbeZo.Common.Reports.StockIssuesReport.rdlc";

            // Start and End are cast to DateTime, so a missing or non-date value fails here,
            // before the template is read.
            var queryModel = new QueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End
            };

            queryModel.Payload = new Dictionary<string, string>();
            var cc = queryModel.Payload;
            // The payload holds a single entry with "StockIssues" as both key and value, sent to
            // the query service along with the dates.
            cc.Add("StockIssues", "StockIssues");

            // GetManifestResourceStream returns null when no embedded resource has this exact
            // name, and reading from it then fails.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    result.TemplateStream = StockIssueReportGenerator.ReadFully(stream);
                }
            }

            // First throws if no company profile is stored.
            var companyProfile = this.Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var user = this.Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", companyProfile.Name));
            result.Parameters.Add(new Tuple<string, object>("User", user));
            // The query runs last, and its List is attached under the name DataSet1.
            result.Data.Add(new Tuple<string, object>("DataSet1", this.StockIssuesReportDTOs.Query(queryModel).List));

            return result;
        }

        /// <summary>
        /// Copies from the stream's current position in 16 KB chunks until Read returns 0. For
        /// example, a 40,000-byte resource is read as 16,384, 16,384 and 7,232 bytes, giving a
        /// 40,000-byte array. The input stream is left open for the caller's using block to
        /// dispose.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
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
