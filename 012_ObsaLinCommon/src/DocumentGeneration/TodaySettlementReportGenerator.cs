/*
 * Assembles the inputs for today's settlement report. PrepareData reads a configuration flag that
 * picks either the detailed or the plain RDLC template embedded in this assembly, and the same
 * flag sets the query's PaymentMethodDetail. It loads that template into bytes through ReadFully,
 * then adds the date range, the first company profile's name and the current user as parameters,
 * and the day's settlement items as the data set. Template, parameters and data are all returned
 * in one DocumentGenerationData object.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ObsaLin.Common.DocumentGeneration
{
    public class TodaySettlementReportGenerator : IDocumentGenerator<SettlementReportItem>
    {
        #region Injections
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IServiceBase<SettlementReportItem> SettlementReportItems { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        #endregion Injections

        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var tpl = new DocumentGenerationData();
            var assembly = GetType().Assembly;
            // Prepare template:
            string reportResourceName;

            // The window runs from midnight today to midnight tomorrow, whatever the time of the
            // call: any call on the 10th covers the 10th 00:00 to the 11th 00:00.
            var reportQM = new SettlementReportItemQueryModel() { StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(1) };

            // Check if detailed report option is enabled:
            bool enableDetailUserSetting = this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Report.EnableDetailedSettlementReport);
            // Template and PaymentMethodDetail are set in the same branch, so the detailed layout
            // always goes with a detail query and the plain layout with a non-detail one.
            if(enableDetailUserSetting)
            {
                reportResourceName = "ObsaLin.Common.Reports.DetailedSettlementReport.rdlc";
                reportQM.PaymentMethodDetail = true;
            }
            else
            {
                reportResourceName = "ObsaLin.Common.Reports.SettlementReport.rdlc";
                reportQM.PaymentMethodDetail = false;
            }
                       
            // The name must match an embedded resource in this assembly exactly, including its
            // namespace path.
            using (Stream stream = assembly.GetManifestResourceStream(reportResourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                tpl.TemplateStream = ReadFully(stream);
            }


            // Prepare data:
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var currentUser = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            // Set parameters:
            tpl.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            tpl.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
            tpl.Parameters.Add(new Tuple<string, object>("User", currentUser));
            // Set data
            tpl.Data.Add(new Tuple<string, object>("DataSet1", this.SettlementReportItems.Query(reportQM).List));
            return tpl;
        }

        /// <summary>
        /// For stream to byte conversion
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] ReadFully(Stream input)
        {
            // Copies in 16 KB chunks until Read returns 0; a 40,000-byte template takes reads of
            // 16,384, 16,384 and 7,232 bytes, and a short read does no harm because only the bytes
            // read are written.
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
