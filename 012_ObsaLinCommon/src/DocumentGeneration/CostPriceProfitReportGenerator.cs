/*
 * Builds the input for rendering a profit estimation report. It loads an embedded RDLC template as
 * bytes, adds the date range, company name and current user as named parameters, and attaches two
 * data sets queried for the requested date span. Container and both services come from Unity
 * property injection, so they must be set before PrepareData is called.
 */
using Grassland.Domain;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;


namespace ObsaLin.Common.DocumentGeneration
{
    public class CostPriceProfitReportGenerator : IDocumentGenerator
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
            var assembly = GetType().Assembly;
            string resourceName = "ObsaLin.Common.Reports.ProfitEstimation.rdlc";
            // viewData must be supplied, with Data carrying Start and End castable to DateTime and
            // a DateRange value. The same query model feeds both data sets.
            var queryModel = new ProfitEstimationItemQueryModel { StartDate = (DateTime)viewData.Data.Start, EndDate = (DateTime)viewData.Data.End, GetProfitEstimationReport = true };
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                // The template bytes are copied out while the resource stream is still open,
                // before the using blocks dispose it.
                result.TemplateStream = ReadFully(stream);
            }
            // Uses the first company profile. First throws if none exists.
            var profile = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var currentUser = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            result.Parameters.Add(new Tuple<string, Object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, Object>("CompanyName", profile.Name));
            result.Parameters.Add(new Tuple<string, Object>("User", currentUser));
          
            result.Data.Add(new Tuple<string, object>("DataSet1", ProfitEstimationItems.Query(queryModel).List));
            result.Data.Add(new Tuple<string, object>("DataSet2", SalesSummaryReportItems.Query(queryModel).List));

            return result;
        }
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Read returns 0 only at end of stream, so the loop copies streams of unknown
                // length in 16 KB chunks.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    ms.Write(buffer, 0, read);
                return ms.ToArray();
            }
        }
    }
}
