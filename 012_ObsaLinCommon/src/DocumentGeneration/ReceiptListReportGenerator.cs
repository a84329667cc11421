/*
 * Builds the input for the receipt list report: PrepareData loads the embedded report template
 * into bytes through ReadFully, then adds the date range, company name and current user as named
 * parameters and the payment items queried between the start and end dates as "DataSet1".
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ObsaLin.Common.DocumentGeneration
{
	public class ReceiptListReportGenerator : IDocumentGenerator
	{
		[Dependency]
		public IUnityContainer Container { get; set; }

		[Dependency]
		public IServiceBase<PaymentReportItem> PaymentReportItems { get; set; }

		#region IDocumentGenerator Members

		public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
		{
			var result = new DocumentGenerationData();

			//find dll location
			var assembly = this.GetType().Assembly;
			string resourcePath = "ObsaLin.Common.Reports.ReceiptListReport.rdlc";
			var query = new QueryModel();
			// viewData is required despite its null default; its Data is read dynamically, so
			// Start and End must convert to DateTime at runtime or the call throws.
			query.StartDate = (DateTime)(((dynamic)viewData.Data).Start);
			query.EndDate = (DateTime)(((dynamic)viewData.Data).End);

			using (var stream = assembly.GetManifestResourceStream(resourcePath))
			using (var reader = new StreamReader(stream))
			{
				result.TemplateStream = ReadFully(stream);
			}

			// First throws when no company profile exists.
			var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
			var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

			result.Parameters.Add(new Tuple<string, object>("DateRange", ((dynamic)viewData.Data).DateRange));
			result.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
			result.Parameters.Add(new Tuple<string, object>("User", user));
			result.Data.Add(new Tuple<string, object>("DataSet1", this.PaymentReportItems.Query(query).List));

			return result;
		}

		public static byte[] ReadFully(Stream input)
		{
			byte[] buffer = new byte[16 * 1024];
			using (MemoryStream ms = new MemoryStream())
			{
				int read;
				// Copies in 16 KB chunks until Read returns zero; a 40,000-byte template takes at
				// least three reads, for example 16384, 16384 and 7232 bytes.
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}
				return ms.ToArray();
			}
		}
		#endregion
	}
}
