/*
 * Builds the data for a tax charge report. It queries tax charge items between the view's start
 * and end dates, renames the TIER1 and TIER2 rows when tier names are configured, and, if
 * configured, drops rows whose tax code is empty or contains "total". It then loads the embedded
 * RDLC template into bytes. Date range, company name and current user become report parameters,
 * and the items are split into a collected list (DataSet1) and a paid list (DataSet2).
 */
using Grassland.Domain;
using Grassland.Enterprise.Common;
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
  public class TaxReportGenerator : IDocumentGenerator
  {
    [Dependency]
    public IUnityContainer Container { get; set; } 
    [Dependency]
    public IServiceBase<TaxChargeReportItem> TaxChargeReportItems { get; set; } 
    [Dependency]
    public IConfigurationManager configurationManager { get;set; }

    public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
    {
      // viewData.Data.Start and End are cast to DateTime, so viewData must be non-null and carry
      // both values; the query filters on the document date field.
      var dateRange = new QueryModel()
      {
        StartDate = (DateTime)viewData.Data.Start,
        EndDate = (DateTime)viewData.Data.End,
        Type="Document.Date",
        QueryType="DateTime"
      };
      IEnumerable<TaxChargeReportItem> taxCharges = TaxChargeReportItems.Query(dateRange).List;
     

      var data = new DocumentGenerationData();
      
      Assembly assembly = GetType().Assembly;
      var reportResources = "ObsaLin.Common.Reports.TaxChargeReport.rdlc";

      var tier1Name = configurationManager.Set<EnterpriseConfiguration>().Get<string>(x => x.TaxCharge.Tier1Name);
      var tier2Name = configurationManager.Set<EnterpriseConfiguration>().Get<string>(x => x.TaxCharge.Tier2Name);

      // Names are overwritten only when a tier name is configured. The totals filter below tests
      // TaxCode, not Name, so renaming never changes which rows remain.
      if(!string.IsNullOrEmpty(tier1Name))
        taxCharges.Where(x => x.TaxCode == "TIER1").ToList().ForEach(x => x.Name = tier1Name);

      if (!string.IsNullOrEmpty(tier2Name))
        taxCharges.Where(x => x.TaxCode == "TIER2").ToList().ForEach(x => x.Name = tier2Name);

      if( configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.TaxCharge.RemoveTotalsInReport))
        taxCharges = taxCharges.Where(x => !string.IsNullOrEmpty(x.TaxCode) && !x.TaxCode.ToLower().Contains("total") );



      // Read report template from assembly.
      using (Stream stream = assembly.GetManifestResourceStream(reportResources) )
      {
        using (var reader = new StreamReader(stream))
        {
          // The template bytes are copied straight from the resource stream into TemplateStream.
          data.TemplateStream = ReadFully(stream);
        }
      }

      // First() takes the first company profile and throws if the collection is empty.
      var company = ((ICollectionService<CompanyProfile>)Container.Resolve<IServiceBase<CompanyProfile>>()).GetCollection().First();
      var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

      data.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
      data.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
      data.Parameters.Add(new Tuple<string, object>("User", user));
      // Rows whose Type is neither Collected nor Paid appear in neither dataset.
      data.Data.Add(new Tuple<string, object>("DataSet1", taxCharges.Where( x => x.Type == TaxChargeType.Collected).ToList() ));
      data.Data.Add(new Tuple<string, object>("DataSet2", taxCharges.Where(x => x.Type == TaxChargeType.Paid).ToList()));

      return data;
    }

    ///Reads data from a stream until the end is reached. The
    ///data is returned as a byte array. An IOException is
    ///thrown if any of the underlying IO calls fail.
    ///<param name="input">The stream to read data from</param>
    public static byte[] ReadFully(System.IO.Stream input)
    {
      // Copies in 16 KB chunks until Read returns 0, so a 40 KB stream takes three reads plus a
      // final empty one; an empty stream gives an empty array.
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

  };

}
