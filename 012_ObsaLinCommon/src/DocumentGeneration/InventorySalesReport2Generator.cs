/*
 * Builds the inputs for an inventory sales report: the embedded InventorySalesReport2.rdlc layout
 * as bytes, three named parameters and one named dataset. PrepareData takes the date range from
 * viewData, loads the template through ReadFully, gets the company name and current user from the
 * Unity container, then queries the injected item service for rows between the start and end
 * dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System.Reflection;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain.DTO;
namespace ObsaLin.Common.DocumentGeneration
{
    public class InventorySalesReport2Generator : IDocumentGenerator<InventorySalesReportItem>
    {
       [Dependency()]
       public IUnityContainer Container {get;set;}
        
   
        [Dependency()]
        public IServiceBase<InventorySalesReportItem> InventorySalesReportItems {get;set;}
    
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData  viewData = null)
        {
            var result = new DocumentGenerationData();
            var assembly = this.GetType().Assembly;
            var resourceName = "ObsaLin.Common.Reports.InventorySalesReport2.rdlc";
			// Start and End are cast to DateTime, so viewData, its Data and both values must be
			// present and hold dates; they bound the dataset query below.
			var defaultModel = new QueryModel(){StartDate= (DateTime)viewData.Data.Start,EndDate= (DateTime)viewData.Data.End};
			using (var stream = assembly.GetManifestResourceStream(resourceName))
			using (var reader = new System.IO.StreamReader(stream))
            {
                result.TemplateStream = ReadFully(stream);
            }
            // First throws if no company profile exists, and only the first profile's name is
            // passed on.
            var companyProfile = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var userName = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;
            
            result.Parameters.Add(new Tuple<string,object>("DateRange",viewData.Data.DateRange));
            result.Parameters.Add(new Tuple<string,object>("CompanyName",companyProfile.Name)); 
            result.Parameters.Add(new Tuple<string,object>("User",userName));
            
            
            result.Data.Add(new Tuple<string,object>("DataSet1",InventorySalesReportItems.Query(defaultModel).List));
            
    
            return result;
        }
		
		public static byte[] ReadFully(System.IO.Stream input)
        {
            byte[] buffer = new byte[16*1024];
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                int read;
                // Copies in 16 KB chunks until Read returns 0, so a 40,000-byte stream is read as
                // 16384, 16384 and 7232 bytes, and an empty stream gives an empty array.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
