/*
 * Prepares what the sales person performance report needs: its layout, loaded as bytes from an
 * embedded resource, plus the parameters DateRange, CompanyName and User and the data set
 * DataSet1. The sales items come from querying the injected service between the view data's start
 * and end dates. The company name and current user are looked up through the injected Unity
 * container on each call.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;

namespace ObsaLin.Common.DocumentGeneration
{
    public class SalesPersonPerformanceReportGenerator : IDocumentGenerator<InventorySalesReportItem>
    {
        /// <summary>
        /// Unity sets both properties when it builds the object, and PrepareData uses both of them.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IServiceBase<InventorySalesReportItem> InventorySalesReportItems { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            var assembly = GetType().Assembly;
            var rdlcResource = "ObsaLin.Common.Reports.SalesPersonPerformanceReport.rdlc";
            var q = new QueryModel();
            q.StartDate = (DateTime)viewData.Data.Start;
            q.EndDate = (DateTime)viewData.Data.End;
            using (var stream = assembly.GetManifestResourceStream(rdlcResource))
            using (var reader = new StreamReader(stream))
            {
                result.TemplateStream = ReadFully(stream);
            }

            // Only the first company profile is used; with none stored, First throws.
            var profile = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var currentUser = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", profile.Name));
            result.Parameters.Add(new Tuple<string, object>("User", currentUser));
            result.Data.Add(new Tuple<string, object>("DataSet1", InventorySalesReportItems.Query(q).List));

            return result;
        }

        public static byte[] ReadFully(Stream input)
        {
            // The one 16 KB buffer is reused for every read; an empty resource yields an empty
            // array, since the first Read returns 0.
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
