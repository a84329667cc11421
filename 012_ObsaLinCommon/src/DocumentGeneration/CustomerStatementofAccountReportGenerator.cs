/*
 * Assembles the inputs for one customer's statement of account. PrepareData ignores its template
 * argument and uses the last stored DocumentTemplate of type CustomerStatementofAccount when one
 * exists, otherwise the .rdlc embedded in this assembly. It then loads the customer named by
 * viewData.Data.Id, that customer's aging record and statement lines, and the company profile.
 * Each of these goes to the report as a separate data set, and no report parameters are set.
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
    public class CustomerStatementofAccountReportGenerator : IDocumentGenerator<AgingAccountItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<AgingAccountItem> AgingAccountItems { get; set; }

        [Dependency]
        public IServiceBase<CustomerStatementofAccountItem> CustomerStatementofAccountItems { get; set; }

        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var documentData = new DocumentGenerationData();
            // LastOrDefault takes whichever matching template the collection returns last and
            // yields null when none is stored, which selects the embedded fallback below.
            DocumentTemplate documentTemplate = DocumentTemplates.GetCollection(string.Format("it.DocumentType = '{0}'", "CustomerStatementofAccount")).LastOrDefault();
            if (documentTemplate != null)
            {
                // The template is reloaded by Id, and only the reloaded item's FileStream supplies
                // the template bytes.
                documentTemplate = DocumentTemplates.GetItemById(documentTemplate.Id);
                documentData.TemplateStream = documentTemplate.FileStream;
            }
            else
            {
                var assembly = GetType().Assembly;
                #region Report1 TemplateStream
                var resourceName = "ObsaLin.Common.Reports.CustomerStatementofAccount.rdlc";

                using (var stream = assembly.GetManifestResourceStream(resourceName))
                    using (var sr = new StreamReader(stream))
                        documentData.TemplateStream = ReadFully(stream);
            #endregion 
            }

            #region Report1 DataSource, Parameters
            var companyProfile = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            string user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            var customerService = Container.Resolve<IServiceBase<Customer>>();
            // viewData has a null default but must be passed here, with Data.Id naming the
            // customer; that customer's Id then keys both the aging lookup and the statement
            // query.
            var customer = customerService.GetItem((string)viewData.Data.Id.ToString());
            var agingAccountItem = AgingAccountItems.GetItem(customer.Id.ToString());
            var customerStatementofAccountItems = CustomerStatementofAccountItems.Query(new CustomerStatementofAccountItemQueryModel { CustomerId = customer.Id }).List.ToList();
            // Single objects are wrapped in one-element lists so that every data set is a list.
            // The template's data set names, DataSet1 to DataSet4, must match these keys.
            documentData.Data.Add(new System.Tuple<string, object>("DataSet3", new List<object>() { companyProfile }));
            documentData.Data.Add(new System.Tuple<string, object>("DataSet1", new List<object>() { customer }));
            documentData.Data.Add(new System.Tuple<string, object>("DataSet2", customerStatementofAccountItems));
            documentData.Data.Add(new System.Tuple<string, object>("DataSet4", new List<object>() { agingAccountItem }));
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
