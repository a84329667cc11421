/*
 * Builds the data for today's cashier settlement report, covering midnight today up to midnight
 * tomorrow. A configuration flag picks the detailed or the plain RDLC template and shapes the
 * query to match. Both modes read their include list from a comma-separated setting. The template
 * is read from the assembly's embedded resources into bytes. Date range, company name and user
 * become parameters, and the query result becomes DataSet1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Unity;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Enterprise;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;

namespace ObsaLin.Common.DocumentGeneration
{
  /// <summary>
  /// This class provides the cashier settlement report for today
  /// </summary>
  public class TodayCashierSettlementReportGenerator : IDocumentGenerator<SettlementReportItem>
  {

    [Dependency]
    public IUnityContainer Container { get; set; }

    [Dependency]
    public IServiceBase<SettlementReportItem> SettlementReportItems { get; set; }

    [Dependency]
    public IConfigurationManager ConfigurationManager { get; set; }

    public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
    {
      var data = new DocumentGenerationData();
      Assembly assembly = GetType().Assembly;

      var reportResources = "";
      // The range starts at 00:00 today and ends at 00:00 tomorrow, so the query covers exactly
      // the current calendar day.
      SettlementReportItemQueryModel queryModel = new SettlementReportItemQueryModel
      {
        StartDate = DateTime.Today,
        EndDate = DateTime.Today.AddDays(1)
      };
      // Detailed mode asks for per-payment-method detail limited to the current branch. It also
      // sets PaymentMethodId to 0 rather than leaving it unset.
      if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Report.EnableDetailedSettlementReport))
      {

        reportResources = "ObsaLin.Common.Reports.DetailedSettlementReport.rdlc";
        queryModel.PaymentMethodDetail = true;
        queryModel.BranchId = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.CurrentBranchId);
        queryModel.PaymentMethodId = 0;
        // RemoveEmptyEntries drops blank parts, so "a,,b," gives ["a","b"] and an empty setting
        // gives an empty array. Spaces are kept, so "a, b" gives "a" and " b".
        queryModel.Includes = ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Report.CashierSettlementReportIncludes).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
      }
      else
      {
        reportResources = "ObsaLin.Common.Reports.SettlementReport.rdlc";
        queryModel.PaymentMethodDetail = false;
        queryModel.Includes = ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Report.CashierSettlementReportIncludes).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
      }

      // Read report template from assembly.
      using (System.IO.Stream stream = assembly.GetManifestResourceStream(reportResources))
      using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
        data.TemplateStream = ReadFully(stream);

      // First() throws if no company profile exists.
      var company = ((ICollectionService<CompanyProfile>)Container.Resolve<IServiceBase<CompanyProfile>>()).GetCollection().First();
      var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

      // The DateRange parameter comes from viewData, not from the queried dates. viewData must be
      // non-null, and the range shown can differ from the day that was queried.
      data.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
      data.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
      data.Parameters.Add(new Tuple<string, object>("User", user));
      // The settlement query runs only here, after the template has been loaded.
      data.Data.Add(new Tuple<string, object>("DataSet1", SettlementReportItems.Query(queryModel).List));

      return data;
    }


    /// <summary>
    /// Reads data from a stream until the end is reached. The
    /// data is returned as a byte array. An IOException is
    /// thrown if any of the underlying IO calls fail.
    /// </summary> 
    public static byte[] ReadFully(System.IO.Stream input)
    {
      // Copies in 16 KB chunks until Read returns 0; an empty stream yields an empty array.
      byte[] buffer = new byte[16 * 1024];
      using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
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
