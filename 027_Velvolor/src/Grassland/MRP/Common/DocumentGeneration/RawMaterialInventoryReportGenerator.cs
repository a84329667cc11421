/*
 * Builds the data for the raw material inventory report. The report layout comes from a resource
 * embedded in this assembly, and the parameters and the single dataset come from the company
 * profile, the current user and a query of raw material stock items. PrepareData uses ReadFully to
 * turn the resource stream into the bytes the result carries.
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

namespace Grassland.MRP.Common.DocumentGeneration
{
    public class RawMaterialInventoryReportGenerator:IDocumentGenerator
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<RawMaterialStockItem> RawMaterialStockItems { get; set; }

        /// <summary>
        /// Both arguments are ignored, so every call gives the same template, and the query runs
        /// with a freshly created QueryModel that has no settings applied.
        /// </summary>
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var data = new DocumentGenerationData();

            //Prepare template
            var assembly = GetType().Assembly;
            var resourceName = "Grassland.MRP.Common.Reports.RawMaterialInventory.rdlc";
            var queryModel = new Foundation.DTO.QueryModel();


            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                //Template
                data.TemplateStream = ReadFully(stream);
            }

            // First throws when no company profile is stored, so at least one must exist before
            // the report can be generated.
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            //Parameter
            data.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
            data.Parameters.Add(new Tuple<string, object>("User", user));
            data.Data.Add(new Tuple<string, object>("DataSet1", RawMaterialStockItems.Query(queryModel).List));

            

            return data;
        }

        /// <summary>
        /// Copies the stream from its current position in reads of up to 16 KB until Read returns
        /// 0; a 40 KB stream, for example, is typically taken as 16, 16 and 8 KB.
        /// </summary>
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
    }
}
