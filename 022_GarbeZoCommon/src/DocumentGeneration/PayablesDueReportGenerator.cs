/*
 * Prepares data for the payables-due RDLC report. The report definition embedded in this assembly
 * is read into a byte array as the template. The first company profile's name and the current user
 * are added as report parameters. Payable-due items from a default query are supplied as DataSet1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;
using Grassland.Domain;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain.DTO;


namespace GarbeZo.Common.DocumentGeneration
{
    public class PayablesDueReportGenerator: IDocumentGenerator
    {
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IServiceBase<PayableDueReportItem> PayableDueReportItems { get; set; }
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData data = new DocumentGenerationData();
            var assembly = this.GetType().Assembly;
            // Must match the embedded resource's namespace-qualified name; if it does not,
            // GetManifestResourceStream returns null.
            var resourceName = "GarbeZo.Common.Reports.PayablesDueReport.rdlc";
            using (Stream reportStream = assembly.GetManifestResourceStream(resourceName))
            using (var streamReader = new StreamReader(reportStream))
                data.TemplateStream = ReadFully(reportStream);

            // A fresh QueryModel has no criteria set here, so the service's default query is used.
            var qm = new QueryModel();

            // First throws when no company profile exists, so at least one must be stored.
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            data.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
            data.Parameters.Add(new Tuple<string, object>("User", user));

            data.Data.Add(new Tuple<string, object>("DataSet1", this.PayableDueReportItems.Query(qm).List));
            return data;
        }

        /// <summary>
        /// Copies in 16 KB chunks until Read returns 0, so it works on streams whose length is not
        /// known; e.g. 40 KB takes three reads of 16, 16 and 8 KB.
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
