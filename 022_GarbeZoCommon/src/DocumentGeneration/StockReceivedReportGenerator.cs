/*
 * Builds the data for the stock-received report: the RDLC template bytes from an embedded
 * resource, date-range, company-name and user parameters, and one dataset named DataSet1 from the
 * injected query service. PrepareData reads the template through ReadFully, resolves the company
 * profile and current user from the Unity container, then queries for the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Grassland.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;

namespace GarbeZo.Common.DocumentGeneration
{
	public class StockReceivedReportGenerator : IDocumentGenerator<StockIssueReceivedTransferReportDTO>
	{
		[Dependency]
		public IUnityContainer Container { get; set; }

		[Dependency]
		public IServiceBase<StockIssueReceivedTransferReportDTO> StockReceivedReportDTOs { get; set; }

		/// <summary>
		/// viewData must be non-null, and its Data must carry Start and End values castable to
		/// DateTime plus a DateRange value.
		/// </summary>
		public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
		{
			DocumentGenerationData DocumentData = new DocumentGenerationData();

			var assembly = this.GetType().Assembly;
			// The name must match the embedded file's namespace-qualified name; otherwise
			// GetManifestResourceStream returns null and constructing the StreamReader throws
			// ArgumentNullException.
			var resourceName = "GarbeZo.Common.Reports.StockReceivedReport.rdlc";

			QueryModel queryModel = new QueryModel
			{
				StartDate = (DateTime)viewData.Data.Start,
				EndDate = (DateTime)viewData.Data.End,
				Payload = new Dictionary<string, string>()
			};

            queryModel.Payload.Add("StockReceived", "StockReceived");
                       
            using (var stream = assembly.GetManifestResourceStream(resourceName))
			using (var reader = new System.IO.StreamReader(stream))
			{
				DocumentData.TemplateStream = ReadFully(stream);
			}

			// First throws InvalidOperationException when no company profile is stored.
			CompanyProfile company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
			string loginUserId = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

			// Includes has to be set before the Query call below, the only place queryModel is
			// used.
			queryModel.Includes = new string[] { "Product" };

            //添加报告参数
            DocumentData.Parameters.Add(new Tuple<string, object>("DateRange", viewData.Data.DateRange));
			DocumentData.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
			DocumentData.Parameters.Add(new Tuple<string, object>("User", loginUserId));

            //添加数据集
            DocumentData.Data.Add(new Tuple<string, object>("DataSet1", StockReceivedReportDTOs.Query(queryModel).List));

            return DocumentData;
		}

        /// <summary>  
        /// 将 Stream 转成 byte[]  
        /// </summary>  
        public static byte[] ReadFully(System.IO.Stream input)
        {
            // Copies 16 KB chunks from the stream's current position until Read returns 0, so a
            // 40,000-byte stream is read as 16384, 16384 and 7232 bytes; an empty stream yields an
            // empty array.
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
