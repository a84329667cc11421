/*
 * Builds the input for a settlement report, choosing between a summary and a detailed template
 * from configuration. PrepareData takes the period from viewData.Data and sets the query's
 * PaymentMethodDetail flag to match the template it picks. It then loads that template from the
 * assembly's embedded resources and adds date range, company name and current user as parameters.
 * It attaches the SettlementReportItems query result as the report's data set. ReadFully buffers
 * the template stream into a byte array.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ObsaLin.Common.DocumentGeneration
{
    public class SettlementReportGenerator : IDocumentGenerator<SettlementReportItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }


        [Dependency]
        public IServiceBase<SettlementReportItem> SettlementReportItems { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            var assembly = GetType().Assembly;
            string templateResourceName;
            // Unlike the sales summary query, this model carries only the two dates; Start and End
            // must hold DateTime values or the casts throw.
            var model = new SettlementReportItemQueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End,
            };

            // The template and PaymentMethodDetail are switched together from one configuration
            // flag, so the chosen layout always matches the detail level asked of the query.
            if (this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Report.EnableDetailedSettlementReport))
            {
                templateResourceName = "ObsaLin.Common.Reports.DetailedSettlementReport.rdlc";
                model.PaymentMethodDetail = true;
            }
            else
            {
                templateResourceName = "ObsaLin.Common.Reports.SettlementReport.rdlc";
                model.PaymentMethodDetail = false;
            }

            // The resource name must match an embedded resource of this assembly exactly, as
            // GetManifestResourceStream finds resources by full name.
            using (Stream stream = assembly.GetManifestResourceStream(templateResourceName))
            using (StreamReader reader = new StreamReader(stream))
                result.TemplateStream = ReadFully(stream);

            // First() throws when no company profile exists; with several, only the first one's
            // name is used.
            var profile = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var username = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", profile.Name));
            result.Parameters.Add(new Tuple<string, object>("User", username));
            // Rows go in under "DataSet1" whichever template was chosen, so both templates read
            // their data by that name.
            result.Data.Add(new Tuple<string, object>("DataSet1", SettlementReportItems.Query(model).List));

            return result;
        }

        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Read returning 0 marks end of stream; a 20 KB template is copied as 16 KB then 4
                // KB.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                return ms.ToArray();
            }
        }
    }
}
