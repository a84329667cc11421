/*
 * Assembles the inputs for the customer credit limit report: an .rdlc template embedded in this
 * assembly, two report parameters and one data set. PrepareData ignores both of its arguments. It
 * copies the template into a byte array through ReadFully, then resolves the company profile and
 * current user from the Unity container, and queries the injected item service with a default
 * QueryModel.
 */
using System.Collections.Generic;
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
    public class CustomerCreditLimitReportGenerator : IDocumentGenerator<CustomerCreditLimitReportItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<CustomerCreditLimitReportItem> CustomerCreditLimitReportItems { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var documentData = new DocumentGenerationData();
            var assembly = GetType().Assembly;
            #region Report1 TemplateStream
            // Manifest resource names are the default namespace plus the folder path. If this
            // string doesn't match, GetManifestResourceStream returns null and the StreamReader
            // constructor throws.
            var resourceName = "ObsaLin.Common.Reports.CustomerCreditLimitReport.rdlc";
            var queryModel = new QueryModel();

            using (var stream = assembly.GetManifestResourceStream(resourceName))
                using (var sr = new StreamReader(stream))
                    documentData.TemplateStream = ReadFully(stream);
            #endregion 

            #region Report1 DataSource, Parameters
            // First throws if no CompanyProfile is stored, so at least one must exist before any
            // report is generated.
            var companyProfile = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            string user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            documentData.Parameters.Add(new System.Tuple<string, object>("CompanyName", companyProfile.Name));
            documentData.Parameters.Add(new System.Tuple<string, object>("User", user));
            // The keys given to Data and Parameters entries must match the data set and parameter
            // names declared in the template.
            documentData.Data.Add(new System.Tuple<string, object>("DataSet1", CustomerCreditLimitReportItems.Query(queryModel).List));
            #endregion
            return documentData;
        }
        public static byte[] ReadFully(Stream input)
        {
            var buffer = new byte[16 * 1024];
            using (var ms = new MemoryStream())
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
