/*
 * Builds the input for the profit estimation report. It loads the embedded report definition as
 * bytes and adds the date range, company name and current user as parameters. It then adds two
 * data sets, profit estimation items and sales summary items, which are both queried with one
 * query model for the requested period. The profit-estimation-report flag is set to false in that
 * model.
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
    public class ProfitEstimationReportGenerator : IDocumentGenerator
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<ProfitEstimationItem> ProfitEstimationItems { get; set; }
        
        [Dependency]
        public IServiceBase<SalesSummaryReportItem> SalesSummaryReportItems { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            var assembly = this.GetType().Assembly;
            var name = "ObsaLin.Common.Reports.ProfitEstimation.rdlc";
            // viewData must be non-null, and its Data must have Start and End values that cast to
            // DateTime; otherwise this throws before anything is loaded.
            var queryModel = new ProfitEstimationItemQueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End,
                GetProfitEstimationReport = false
            };

            using (var stream = assembly.GetManifestResourceStream(name))
            using (var reader = new StreamReader(stream))
            {
                // The template is copied into bytes so the result keeps it after the resource
                // stream is disposed here.
                result.TemplateStream = ReadFully(stream);
            }

            // First() throws if no company profile exists; only the first profile returned
            // supplies the company name.
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            // These parameter names and DataSet keys are how the report finds its inputs.
            result.Parameters.Add(new Tuple<String, Object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<String, Object>("CompanyName", company.Name));
            result.Parameters.Add(new Tuple<String, Object>("User", user));

            result.Data.Add(new Tuple<string, object>("DataSet1", ProfitEstimationItems.Query(queryModel).List));
            // Both data sets use the same queryModel, so they cover the same start and end dates
            // and share the same flag.
            result.Data.Add(new Tuple<string, object>("DataSet2", SalesSummaryReportItems.Query(queryModel).List));

            return result;
        }

        public static byte[] ReadFully(Stream input)
        {
            // Copies in 16 KB chunks until Read returns 0; for example, a 20,000-byte input is
            // read as 16,384 then 3,616 bytes, and the input stream is left open.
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
