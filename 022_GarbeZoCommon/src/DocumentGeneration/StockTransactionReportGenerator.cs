/*
 * Builds the data for the stock-transaction report: the RDLC template read from a file on disk,
 * company-name, user and date-range parameters, and a DataSet1 of stock transactions for the
 * requested period. The company profile, security guard and transaction query service are all
 * resolved from the injected container during PrepareData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain.DTO;

namespace GarbeZo.Common.DocumentGeneration
{
    public class StockTransactionReportGenerator : IDocumentGenerator<StockTransactionDTO>
    {
		[Dependency]
		public IUnityContainer Container { get; set; }

		public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
		{
			DocumentGenerationData DocumentData = new DocumentGenerationData();

            var assembly = this.GetType().Assembly;

            // The relative path resolves against the process's current directory, not the
            // assembly's location, so the Documents folder must be found there or File.OpenRead
            // throws.
            var templateFullPath = System.IO.Path.Combine("Documents", "StockTransactionReport.rdlc");
            
            using (var stream = System.IO.File.OpenRead(templateFullPath))
            using (var reader = new System.IO.StreamReader(stream))
            {
                DocumentData.TemplateStream = readFully(stream);
            }

            // First throws InvalidOperationException if no company profile is stored.
            var company = Container.Resolve<IServiceBase<Grassland.Enterprise.Domain.CompanyProfile>>()
                .GetCollection().First();

            var securityGuard = Container.Resolve<IGrasslandSecurityGuard>();

			string loginUserId = securityGuard.CurrentUser;

			//添加报告参数
			DocumentData.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
			DocumentData.Parameters.Add(new Tuple<string, object>("User", loginUserId));
            DocumentData.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
            
            // Alongside the dates cast from viewData.Data.Start and End, which require a non-null
            // viewData, the query names Audit.CreatedDate as its Type with QueryType DateTime.
            var queryModel = new QueryModel
            {
                StartDate = (DateTime)viewData.Data.Start,
                EndDate = (DateTime)viewData.Data.End,

                Type = "Audit.CreatedDate",
                QueryType = "DateTime"
            };
            var source = Container.Resolve<IServiceBase<StockTransactionDTO>>().Query(queryModel).List;

            DocumentData.Data.Add(new Tuple<string, object>("DataSet1", source));

            return DocumentData;
		}
        
        /// <summary>
        /// Same chunked copy as StockReceivedReportGenerator.ReadFully: a 20,000-byte file arrives
        /// as reads of 16384 then 3616 bytes, ending when Read returns 0.
        /// </summary>
        private static byte[] readFully(System.IO.Stream input)
        {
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
