/*
 * Prepares the input for the stock transfer report. PrepareData reads the embedded RDLC template
 * into bytes through ReadFully and builds a date query from the dynamic view data. It then adds
 * the date range, company name and current user as parameters, and the queried rows as DataSet1.
 * Both properties are set by Unity injection, so instances must come from a container.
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

namespace GarbeZo.Common.DocumentGeneration
{
    public class StockTransferReportGenerator : IDocumentGenerator<StockIssueReceivedTransferReportDTO>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IServiceBase<StockIssueReceivedTransferReportDTO> StockTransferReportDTOs { get; set; }
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData dgData = new DocumentGenerationData();

            var assembly = this.GetType().Assembly;
            var resourceName = "GarbeZo.Common.Reports.StockTransferReport.rdlc";

            // viewData defaults to null but is dereferenced here, so callers must pass it. Its
            // Data must expose Start, End and DateRange at run time, or the dynamic binding
            // throws.
            QueryModel queryModel = new QueryModel() { StartDate = ((dynamic)viewData.Data).Start, EndDate = ((dynamic)viewData.Data).End };

            queryModel.Payload = new Dictionary<string, string>();
            queryModel.Payload.Add("StockTransfer","StockTransfer");

            // If the resource name does not match an embedded resource, the stream is null and the
            // reader constructor throws.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                dgData.TemplateStream = ReadFully(stream);
            }
            // First throws when no company profile exists.
            CompanyProfile companyProfile = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection(null).First();
            string currentUser = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            dgData.Parameters.Add(new { DateRange = ((dynamic)viewData.Data).DateRange }.ToTupled("DateRange"));
            dgData.Parameters.Add(new Tuple<string, object>("CompanyName", companyProfile.Name));
            dgData.Parameters.Add(new Tuple<string, object>("User", currentUser));
            dgData.Data.Add(new Tuple<string, object>("DataSet1", StockTransferReportDTOs.Query(queryModel).List));

            return dgData;
        }


        public static byte[] ReadFully(Stream input)
        {
            // Copies in 16 KB chunks from the stream's current position; a 40,000-byte input takes
            // reads of 16384, 16384 and 7232 bytes, and then a read of 0 ends the loop.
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
