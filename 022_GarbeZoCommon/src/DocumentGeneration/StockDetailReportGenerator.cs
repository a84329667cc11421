/*
 * Prepares the stock detail report from the RDLC template embedded in this assembly. It adds the
 * company name and current user as parameters and attaches the rows of the StockDetailReportDTO
 * service as "DataSet1". The query carries no filter, so viewData is never read and no date range
 * parameter is produced. Unity injects the container and the row service.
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
using System.Reflection;
using System.Linq;

namespace GarbeZo.Common.DocumentGeneration
{
    public class StockDetailReportGenerator : IDocumentGenerator<StockDetailReportDTO>
    {

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<StockDetailReportDTO> StockDetailReportDTOs { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null,
                                                  DocumentViewData viewData = null)
        {
            DocumentGenerationData result = new DocumentGenerationData();
            var assembly = this.GetType().Assembly;
            var path = "GarbeZo.Common.Reports.StockDetailReport.rdlc";

            // The template is copied to a byte array while the stream is still open.
            using (var stream = assembly.GetManifestResourceStream(path))
            using (var reader = new StreamReader(stream))
            {
                result.TemplateStream = ReadFully(stream);
            }

            // No properties are set here, so the query runs with QueryModel defaults only; nothing
            // from viewData narrows the rows.
            var query = new QueryModel()
            {
            };

            // Resolved at each call; First() throws when no company profile exists.
            var companyProfile = this.Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var currentUser = this.Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            result.Parameters.Add(new Tuple<string, object>("CompanyName", companyProfile.Name));
            result.Parameters.Add(new Tuple<string, object>("User", currentUser));

            result.Data.Add(new Tuple<string, object>("DataSet1",
                                                      this.StockDetailReportDTOs.Query(query).List));


            return result;
        }

        /// <summary>
        /// Reads in 16 KB chunks until Read returns 0, writing only the count read each time, and
        /// returns a copy sized to the data.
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
