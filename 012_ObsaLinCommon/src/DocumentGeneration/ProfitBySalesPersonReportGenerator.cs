/*
 * Builds the input for the profit-by-salesperson report. It loads the report definition embedded
 * in the assembly as bytes and adds three named parameters: the date range, the company name and
 * the current user. It also adds one named data set of profit estimation items, queried for the
 * requested period with the profit-estimation-report flag set to true.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ObsaLin.Common.DocumentGeneration
{
    public class ProfitBySalesPersonReportGenerator : IDocumentGenerator
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<ProfitEstimationItem> ProfitEstimationItems { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            var assembly = this.GetType().Assembly;
            var name = "ObsaLin.Common.Reports.ProfitBySalesPersonReport.rdlc";
            // viewData must be non-null, and its Data must carry Start and End values that cast to
            // DateTime; otherwise this throws before the template is loaded.
            var queryModel = new ProfitEstimationItemQueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End,
                GetProfitEstimationReport = true
            };

            using (var stream = assembly.GetManifestResourceStream(name))
            using (var reader = new StreamReader(stream))
            {
                // The template is copied into a byte array so the result still holds it after the
                // resource stream is disposed at the end of this block.
                result.TemplateStream = ReadFully(stream);
            }

            // First() throws if no company profile is stored; when several exist, only the first
            // one returned is used.
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            // The parameter names are the keys the report sees; DateRange is passed through
            // unchanged from the view data.
            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, Object>("CompanyName", company.Name));
            result.Parameters.Add(new Tuple<string, Object>("User", user));

            // DataSet1 is the key under which the queried profit estimation items are handed to
            // the report.
            result.Data.Add(new Tuple<string, Object>("DataSet1", ProfitEstimationItems.Query(queryModel).List));

            return result;
        }

        public static byte[] ReadFully(Stream input)
        {
            // Reads in 16 KB chunks until Read returns 0, starting at the stream's current
            // position; for example, a 40,000-byte stream is read as 16,384 + 16,384 + 7,232
            // bytes.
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
