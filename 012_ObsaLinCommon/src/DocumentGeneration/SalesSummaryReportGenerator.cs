/*
 * Builds the input for a sales summary report by pairing an embedded report template with
 * parameters and queried rows. PrepareData takes the period from viewData.Data and filters
 * SalesSummaryReportItems by document date. It resolves the company profile and current user from
 * the container and returns everything in one DocumentGenerationData. ReadFully turns the
 * template's resource stream into a byte array.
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

namespace ObsaLin.Common.DocumentGeneration
{
    public class SalesSummaryReportGenerator : IDocumentGenerator<SalesSummaryReportItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<SalesSummaryReportItem> SalesSummaryReportItems { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            var assembly = GetType().Assembly;
            var templateResourceName = "ObsaLin.Common.Reports.SalesSummaryReport.rdlc";
            // Start and End are cast straight to DateTime, so both must hold DateTime values or
            // the cast throws.
            var model = new QueryModel { StartDate = (DateTime)viewData.Data.Start, EndDate = (DateTime)viewData.Data.End , Type = "Document.Date", QueryType = "DateTime"};

            using (Stream stream = assembly.GetManifestResourceStream(templateResourceName))
            using (StreamReader reader = new StreamReader(stream))
                result.TemplateStream = ReadFully(stream);

            // First() throws when no company profile exists, and when several exist only the first
            // name is printed.
            var profile = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var username = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", profile.Name));
            result.Parameters.Add(new Tuple<string, object>("User", username));

            // The queried rows are added under the key "DataSet1", the name the report looks its
            // data up by.
            result.Data.Add(new Tuple<string, object>("DataSet1", SalesSummaryReportItems.Query(model).List));

            return result;
        }

        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // The stream is copied in 16 KB chunks until Read returns 0, so a 40 KB template
                // takes reads of 16, 16 and 8 KB and then a final zero read.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                return ms.ToArray();
            }
        }
    }
}
