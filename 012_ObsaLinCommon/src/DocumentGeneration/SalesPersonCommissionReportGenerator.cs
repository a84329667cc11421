/*
 * Assembles the input for the sales person commission report: the layout bytes from a resource
 * embedded in this assembly, three named parameters and one named data set. PrepareData reads the
 * date range from the view data and queries the injected item service over it. It then resolves
 * the company profile and current user through the injected Unity container, so the object must be
 * built by Unity before the call.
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
    public class SalesPersonCommissionReportGenerator : IDocumentGenerator<InventorySalesReportItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IServiceBase<InventorySalesReportItem> InventorySalesReportItems { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            var assembly = GetType().Assembly;
            var rdlcResource = "ObsaLin.Common.Reports.SalesPersonCommissionReport.rdlc";
            var q = new QueryModel();
            // Both casts need Start and End to hold DateTime values; together they bound the item
            // query.
            q.StartDate = (DateTime)viewData.Data.Start;
            q.EndDate = (DateTime)viewData.Data.End;
            using (var stream = assembly.GetManifestResourceStream(rdlcResource))
            using (var reader = new StreamReader(stream))
            {
                result.TemplateStream = ReadFully(stream);
            }

            // First throws if no company profile is stored.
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
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Read may return fewer bytes than asked, so only the count read is copied; a
                // 40,000-byte stream takes reads of 16384, 16384 and 7232, then 0 ends the loop.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
