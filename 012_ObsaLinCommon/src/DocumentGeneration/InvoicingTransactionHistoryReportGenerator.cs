/*
 * Builds the input for an invoicing transaction history report. It copies an embedded report
 * template into a byte array and queries customer statement-of-account items between the requested
 * start and end dates. It then attaches the date range, the first company profile's name and the
 * current user as parameters. PrepareData resolves the company profile service and the security
 * guard through the injected container, so the container must be set before the call.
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
    public class InvoicingTransactionHistoryReportGenerator : IDocumentGenerator
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<CustomerStatementofAccountItem> CustomerStatementofAccountItems { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            var assembly = GetType().Assembly;

            var templateId = "ObsaLin.Common.Reports.InvoicingTransactionHistoryReport.rdlc";

            // Start and End are cast to DateTime, so the view data must hold DateTime values
            // there; the flag asks for all receivable account items in that window.
            var query = new CustomerStatementofAccountItemQueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End,
                GetAllReceivableAccountItems = true
            };

            using (var stream = assembly.GetManifestResourceStream(templateId))
            using (StreamReader reader = new StreamReader(stream))
            {
                result.TemplateStream = ReadFully(stream);
            }

            // First() throws when the company profile collection is empty.
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();

            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
            result.Parameters.Add(new Tuple<string, object>("User", user));

            // The query result's List is handed to the report under the dataset name DataSet1.
            result.Data.Add(new Tuple<string, object>("DataSet1", CustomerStatementofAccountItems.Query(query).List));

            return result;
        }

        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Copies in 16 KB chunks until Read returns 0; a resource of exactly 32 KB takes
                // two full reads and a third that returns 0.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
