/*
 * Produces the data for a finished-good inventory report with currency. The RDLC definition is
 * embedded in this assembly and read into a byte array. The company name and current user are
 * added as parameters. The finished-good stock items returned by the injected service are added as
 * DataSet1. The template and view data arguments are not read.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace Grassland.MRP.Common.DocumentGeneration
{
    public class FinishedGoodInventoryCurrencyReportGenerator : IDocumentGenerator
    {
        /// <summary>
        /// Injected by Unity and used on each call to resolve the company profile service and the
        /// security guard.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<FinishedGoodStockItem> FinishedGoodStockItems { get; set; }


        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var data = new DocumentGenerationData();
            Assembly _assembly = this.GetType().Assembly;

            // This must match the manifest name of the embedded resource exactly. If it does not,
            // GetManifestResourceStream returns null and constructing the StreamReader throws.
            String _file = "Grassland.MRP.Common.Reports.FinishedGoodInventory-Currency.rdlc";
            // A new QueryModel with no criteria set here is passed to the stock item query.
            QueryModel _queryModel = new QueryModel();

            using (Stream stream = _assembly.GetManifestResourceStream(_file))
            {
                using (var sr = new StreamReader(stream))
                {
                    // Load report.
                    data.TemplateStream = ReadFully(stream);
                }
            }

            // First throws when no company profile exists, so at least one must be stored before
            // this report can run.
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var securityGuard = Container.Resolve<IGrasslandSecurityGuard>();
            var user = securityGuard.CurrentUser;
            data.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
            data.Parameters.Add(new Tuple<string, object>("User", user));
            // The report definition binds these rows under the name DataSet1.
            data.Data.Add(new Tuple<string, object>("DataSet1", FinishedGoodStockItems.Query(_queryModel).List));

            return data;
        }
        /// <summary>
        /// Copies the stream from its current position in 16 KB chunks until Read returns 0. A 40
        /// KB resource is read as 16, 16 and 8 KB, then 0 ends the loop.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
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
