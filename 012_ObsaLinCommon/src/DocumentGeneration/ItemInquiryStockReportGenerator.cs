/*
 * Builds the rendering input for the item inquiry stock report. It loads the embedded stock report
 * definition as bytes, sets the date range, company name and user parameters, and supplies one
 * data set queried for the requested dates. The query and data shape are the same as in the item
 * inquiry report, so only the embedded definition differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.IO;
using System.Reflection;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Domain;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Common;

namespace ObsaLin.Common.DocumentGeneration
{
    public class ItemInquiryStockReportGenerator:IDocumentGenerator<ItemInquiryReportItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<ItemInquiryReportItem> ItemInquiryReportItems { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData result = new DocumentGenerationData();

            Assembly assembly = this.GetType().Assembly;
            string reportResourceItemName = "ObsaLin.Common.Reports.ItemInquiryStockReport.rdlc";

            // viewData.Data must hold Start and End values that cast to DateTime, otherwise this
            // throws before any data is read.
            QueryModel queryModel = new QueryModel()
            {
                StartDate = (DateTime)(viewData.Data.Start),
                EndDate = (DateTime)(viewData.Data.End),
            };

            // The name must equal the embedded resource's full name. If it does not, the stream is
            // null and reading fails.
            using (Stream stream = assembly.GetManifestResourceStream(reportResourceItemName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    result.TemplateStream = ReadFully(stream);
                }
            }

            // Throws when no company profile exists, and takes the first one found.
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            // The report definition looks up parameters by these names, so renaming one breaks
            // that binding.
            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
            result.Parameters.Add(new Tuple<string, object>("User", user));

            // The list is bound to the report through the name "DataSet1".
            result.Data.Add(new Tuple<string, object>("DataSet1", ItemInquiryReportItems.Query(queryModel).List));

            return result;
        }

        /// <summary>
        /// Reads until the end of the stream. An empty stream yields an empty array.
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
