/*
 * Builds the input for an invoice list report. It copies an embedded report template into a byte
 * array and queries invoices dated in the requested range whose status is not Closed. It then adds
 * the date range, the first company profile's name and the current user as parameters. PrepareData
 * does all of this in one call, so both injected properties must be set before it runs.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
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
    public class InvoiceListReportGenerator : IDocumentGenerator
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<Invoice> Invoices { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            var assembly = GetType().Assembly;

            var templateId = "ObsaLin.Common.Reports.InvoiceListReport.rdlc";

            // Start and End are cast to DateTime, so the view data must hold DateTime values
            // there. The range filters on the document date, and the extra predicate drops Closed
            // invoices.
            var query = new QueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End,
                Type = "Document.Date",
                QueryType = "DateTime",
                AdditionalPredicate = DocumentStatusQuery.GenerateNot(InvoiceStatus.Closed)
            };

            using (var stream = assembly.GetManifestResourceStream(templateId))
            using (StreamReader reader = new StreamReader(stream))
            {
                result.TemplateStream = ReadFully(stream);
            }

            // First() throws if no company profile exists.
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();

            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
            result.Parameters.Add(new Tuple<string, object>("User", user));

            // The query result's List is passed to the report under the dataset name DataSet1.
            result.Data.Add(new Tuple<string, object>("DataSet1", Invoices.Query(query).List));

            return result;
        }

        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Read returns 0 only at the end of the stream; a 40 KB resource takes reads of
                // 16, 16 and 8 KB before the final 0.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
