/*
 * Prepares an inventory sales report from the embedded InventorySalesReport.rdlc layout, read into
 * a byte array by ReadFully. It adds the parameters DateRange, CompanyName and User, and adds one
 * dataset, DataSet1. The company profile and security guard are resolved from the Unity container.
 * The dataset rows come from the injected item service, filtered by the dates in viewData.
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
    public class InventorySalesReportGenerator : IDocumentGenerator<InventorySalesReportItem>
    {
       [Dependency()]
       public IUnityContainer Container {get;set;}
        
   
        [Dependency()]
        public IServiceBase<InventorySalesReportItem> InventorySalesReportItems {get;set;}
    
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData  viewData = null)
        {
            var result = new DocumentGenerationData();
            var assembly = this.GetType().Assembly;
            var resourceName = "ObsaLin.Common.Reports.InventorySalesReport.rdlc";
			// Both dates are cast straight to DateTime, so viewData.Data must carry Start and End
			// as dates or the cast throws before any template is read.
			var defaultModel = new QueryModel(){StartDate= (DateTime)viewData.Data.Start,EndDate= (DateTime)viewData.Data.End};
			using (var stream = assembly.GetManifestResourceStream(resourceName))
			using (var reader = new System.IO.StreamReader(stream))
            {
                result.TemplateStream = ReadFully(stream);
            }
            // LINQ First throws InvalidOperationException on an empty profile collection; with
            // several profiles only the first is used.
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
                // Read may return fewer bytes than requested, so only the returned count is
                // written each pass; the loop ends on the first zero-byte read.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
