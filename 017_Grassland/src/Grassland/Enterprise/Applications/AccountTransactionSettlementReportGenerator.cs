/*
 * Builds the data for the detailed settlement report of one payment method over a date range. It
 * loads the report template from an embedded resource and adds the header parameters: date range,
 * payment method, company name and current user. It queries the settlement items and supplies them
 * as the report's only data set.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using ObsaLin.Common.DocumentGeneration;
using System;
using System.IO;
using System.Linq;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// The account transaction report: the detailed settlement report of one payment method over
    /// the date range that AccountTransactionReportGeneratorVM puts in the view data.
    /// </summary>
    public class AccountTransactionSettlementReportGenerator : IDocumentGenerator<SettlementReportItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<SettlementReportItem> SettlementReportItems { get; set; }

        /// <summary>
        /// The template argument is not used. viewData is required, and its Data must carry Start
        /// and End as DateTime and PaymentMethodId as int, otherwise the casts throw.
        /// </summary>
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();
            var model = new SettlementReportItemQueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End,
                PaymentMethodId = (int)viewData.Data.PaymentMethodId,
                PaymentMethodDetail = true
            };

            // The template is taken from the assembly that holds SettlementReportGenerator. The
            // using block disposes the resource stream once ReadFully has produced TemplateStream.
            using (Stream stream = typeof(SettlementReportGenerator).Assembly.GetManifestResourceStream("ObsaLin.Common.Reports.DetailedSettlementReport.rdlc"))
                result.TemplateStream = SettlementReportGenerator.ReadFully(stream);

            // First throws when no company profile exists; only the first one supplies the company
            // name.
            var profile = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("PaymentMethod", viewData.Data.PaymentMethod));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", profile.Name));
            result.Parameters.Add(new Tuple<string, object>("User", Container.Resolve<IGrasslandSecurityGuard>().CurrentUser));
            // The query model above filters the items by date range and payment method.
            result.Data.Add(new Tuple<string, object>("DataSet1", SettlementReportItems.Query(model).List));
            return result;
        }
    }
}
