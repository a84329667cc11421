/*
 * Builds the input for the receivable aging report in the same shape as the other generators: the
 * embedded template is read into bytes by ReadFully, the company name and current user go in as
 * named parameters, and every item the aging service returns for a default query becomes
 * "DataSet1".
 */
using Grassland.Domain;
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
	public class ReceivableAgingReportGenerator : IDocumentGenerator<ReceivableAgingReportItem>
	{
		[Dependency]
		public IUnityContainer Container { get; set; }

		[Dependency]
		public IServiceBase<ReceivableAgingReportItem> ReceivableAgingReportItems { get; set; }

		#region IDocumentGenerator Members

		public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
		{
			var result = new DocumentGenerationData();

			//find dll location
			var assembly = this.GetType().Assembly;
			string resourcePath = "ObsaLin.Common.Reports.ReceivableAgingReport.rdlc";
			// No properties are set, so the query runs with the model's default values.
			var query = new QueryModel();

			// If the resource name is not found, GetManifestResourceStream returns null and the
			// StreamReader constructor throws before anything is read.
			using (var stream = assembly.GetManifestResourceStream(resourcePath))
			using (var reader = new StreamReader(stream))
			{
				result.TemplateStream = ReadFully(stream);
			}

			// Needs at least one company profile; First throws on an empty collection.
			var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
			var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

			result.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
			result.Parameters.Add(new Tuple<string, object>("User", user));
			result.Data.Add(new Tuple<string, object>("DataSet1", this.ReceivableAgingReportItems.Query(query).List));

			return result;
		}

		public static byte[] ReadFully(Stream input)
		{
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
		#endregion
	}
}
