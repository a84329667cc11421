/*
 * Builds everything needed to render the purchase item report. It copies the RDLC template
 * embedded in this assembly into a byte array, and adds the company name, current user and date
 * range as named parameters. The purchase item report rows for the requested start and end dates
 * become the data set "DataSet1". Unity sets both Dependency properties before PrepareData is
 * called, and PrepareData resolves further services from the container each time it runs.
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
    public class PurchaseItemDocumentGenerator : IDocumentGenerator<PurchaseItemInquiryReportItem>
    {

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<PurchaseItemInquiryReportItem> PurchaseItemInquiryReportItems { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null,
                                                  DocumentViewData viewData = null)
        {
            DocumentGenerationData result = new DocumentGenerationData();
            var assembly = this.GetType().Assembly;
            // Resource names are the default namespace plus the folder path joined by dots; a name
            // that matches no resource makes GetManifestResourceStream return null.
            var path = "GarbeZo.Common.Reports.PurchaseItemReport.rdlc";
            using (var stream = assembly.GetManifestResourceStream(path))
            using (var reader = new StreamReader(stream))
            {
                // The bytes are copied out of the raw stream while it is still open, so the
                // template survives the disposal at the end of the using blocks.
                result.TemplateStream = ReadFully(stream);
            }

            // First() throws InvalidOperationException when the company profile service returns no
            // rows.
            var companyProfile = this.Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var currentUser = this.Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            result.Parameters.Add(new Tuple<string, object>("CompanyName", companyProfile.Name));
            result.Parameters.Add(new Tuple<string, object>("User", currentUser));

            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));

            var query = new QueryModel()
            {
                StartDate = viewData.Data.Start,
                EndDate = viewData.Data.End,
            };

            result.Data.Add(new Tuple<string, object>("DataSet1",
                                                      this.PurchaseItemInquiryReportItems.Query(query).List));

            return result;
        }

        /// <summary>
        /// Copies in 16 KB chunks until Read returns 0, writing only the count each call actually
        /// read. For example, a 40 KB stream is read as 16, 16 and 8 KB, and a fourth call
        /// returning 0 ends the loop.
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
