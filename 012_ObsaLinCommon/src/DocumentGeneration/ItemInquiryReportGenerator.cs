/*
 * Builds the rendering input for the item inquiry report. It reads the embedded report definition
 * into bytes, adds three named parameters, and adds one data set queried over the date range in
 * viewData. The company profile and current user are resolved from the container on each call,
 * while the report item service is injected.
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
    public class ItemInquiryReportGenerator:IDocumentGenerator<ItemInquiryReportItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<ItemInquiryReportItem> ItemInquiryReportItems { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData result = new DocumentGenerationData();

            Assembly assembly = this.GetType().Assembly;
            string reportResourceItemName = "ObsaLin.Common.Reports.ItemInquiryReport.rdlc";

            // Start and End are cast to DateTime, so viewData and its Data must be supplied with
            // both values set, even though viewData defaults to null.
            QueryModel queryModel = new QueryModel()
            {
                StartDate = (DateTime)(viewData.Data.Start),
                EndDate = (DateTime)(viewData.Data.End),
            };

            // GetManifestResourceStream returns null when no embedded resource has this exact
            // name, and reading would then fail.
            using (Stream stream = assembly.GetManifestResourceStream(reportResourceItemName))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    // The bytes come straight from the resource stream, so the template is passed
                    // on unchanged.
                    result.TemplateStream = ReadFully(stream);
                }
            }

            // First() throws when no company profile is stored, and only the first profile is
            // used.
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            // These names must match the parameter names declared in the report definition.
            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
            result.Parameters.Add(new Tuple<string, object>("User", user));

            // "DataSet1" must match the data set name the report definition binds to.
            result.Data.Add(new Tuple<string, object>("DataSet1", ItemInquiryReportItems.Query(queryModel).List));

            return result;
        }

        /// <summary>
        /// Copies the stream in 16 KB chunks until Read returns 0. For example, a 40 KB resource
        /// typically takes reads of 16, 16 and 8 KB.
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
