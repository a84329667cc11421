/******************************************
| Document Generators: Reporting
| 结算统计明细表
******************************************/
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace ObsaLin.Common.DocumentGeneration
{
    /// <summary>
    /// Builds the inputs for the settlement report. A configuration flag picks one of two embedded
    /// RDLC templates and the query options, and the view data supplies the date range. The company
    /// name, current user and queried rows are added as named entries.
    /// </summary>
    public class CashierSettlementReportGenerator : IDocumentGenerator<SettlementReportItem>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<SettlementReportItem> SettlementReportItems { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// viewData must be non-null, and its Data.Start and Data.End must cast to DateTime, or the
        /// method throws before any work is done.
        /// </summary>
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            var assembly = GetType().Assembly;
            string fileName;

            var query = new SettlementReportItemQueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End,
            };

            // When the flag is on, the query asks for per-payment-method detail and is limited to
            // the configured current branch id. When it is off, neither is set beyond the flag.
            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Report.EnableDetailedSettlementReport))
            {
                fileName = "ObsaLin.Common.Reports.DetailedSettlementReport.rdlc";
                query.PaymentMethodDetail = true;
                query.BranchId = ConfigurationManager.Set<EnterpriseConfiguration>().Get<int>(x => x.Branch.CurrentBranchId);
                query.PaymentMethodId = 0;
	            // The comma-separated setting becomes an array with blank pieces dropped. For
	            // example, "A,,B" gives ["A","B"]. A null setting makes Split throw.
	            query.Includes = ConfigurationManager.Set<CRMConfiguration>().Get<string>(x => x.Report.CashierSettlementReportIncludes).Split(new [] {','}, StringSplitOptions.RemoveEmptyEntries).ToArray();
            }
            else
            {
                fileName = "ObsaLin.Common.Reports.SettlementReport.rdlc";
                query.PaymentMethodDetail = false;
	            query.Includes = ConfigurationManager.Set<CRMConfiguration>().Get<string>(x => x.Report.CashierSettlementReportIncludes).Split(new [] {','}, StringSplitOptions.RemoveEmptyEntries).ToArray();
            }

            // The name must match an embedded resource exactly. If it doesn't,
            // GetManifestResourceStream returns null and the StreamReader constructor throws
            // ArgumentNullException.
            using (var fileStream = assembly.GetManifestResourceStream(fileName))
            using (var templateReader = new StreamReader(fileStream))
            {
                result.TemplateStream = ReadFully(fileStream);
            }

            // First throws if no CompanyProfile exists, so at least one must be stored.
            var branch = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection()
                .First();
            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            result.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string, object>("CompanyName", branch.Name));
            result.Parameters.Add(new Tuple<string, object>("User", user));
            // The query runs here, once per call, and its List is stored under the key "DataSet1".
            result.Data.Add(new Tuple<string, object>("DataSet1", SettlementReportItems.Query(query).List));

            return result;
        }

        /// <summary>
        /// Copies the stream from its current position to the end into a new array, 16 KB at a
        /// time. Read returning 0 marks the end. For example, a 40,000-byte stream is read as
        /// 16,384, then 16,384, then 7,232 bytes, then 0. The input is not closed.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16*1024];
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
