/*
 * Builds everything needed to render the stock-on-hand RDLC report. PrepareData reads the embedded
 * template into bytes and resolves the first company profile and the current user for the report
 * parameters. It then resolves the stock-on-hand query service from the container and queries it
 * with a start date, a brand search text and an optional availability flag. The result is attached
 * as DataSet1.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GarbeZo.Common.DocumentGeneration
{
    public class StockOnHandReportGenerator : IDocumentGenerator<StockOnHandReportItem>
    {
        /// <summary>
        /// Filled by Unity property injection; every service here, including the report query
        /// service, is resolved from it on each call.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {

            var reportData = new DocumentGenerationData();
            var assembly = this.GetType().Assembly;
            var resourceName = "GarbeZo.Common.Reports.StockOnHandReport.rdlc";

            // A misspelt resource name makes GetManifestResourceStream return null, so the reads
            // below fail.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    reportData.TemplateStream = readFully(stream);
                }
            }

            // First throws when no company profile exists.
            var companyProfile = this.Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var user = this.Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            reportData.Parameters.Add(new Tuple<string, object>("CompanyName", companyProfile.Name));
            reportData.Parameters.Add(new Tuple<string, object>("User", user));

            // Only a start date is set, with no end date, and Brand is passed through as the
            // search text.
            var queryModel = new QueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                SearchText = viewData.Data.Brand
            };

            queryModel.Payload = new System.Collections.Generic.Dictionary<string, string>();
            // The marker entry is added only when OnlyAvailable is true; otherwise the query
            // receives an empty payload.
            if (viewData.Data.OnlyAvailable){
                queryModel.Payload.Add("OnlyAvailable", "OnlyAvailable");
            }

            var stockOnHands = this.Container.Resolve<IServiceBase<StockOnHandReportItem>>().Query(queryModel).List;
            reportData.Data.Add(new Tuple<string, object>("DataSet1", stockOnHands));


            return reportData;
        }

        /// <summary>
        /// Copies the whole remaining stream into a byte array in 16 KB chunks, stopping when Read
        /// returns 0.
        /// </summary>
        private static byte[] readFully(Stream input)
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
