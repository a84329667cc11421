/*
 * Prepares data for the product barcode list RDLC report. The embedded report definition is used
 * as the template. The company name and current user are added as parameters. A barcode record is
 * built for every product, using a ProductPictures folder, and each record is numbered into a row
 * group and a position so the report can lay out four barcodes per row.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Domain;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Common.DocumentGeneration
{
    public class ProductBarcodeListReportGenerator: IDocumentGenerator
    {
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        public DocumentGenerationData PrepareData(DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData data = new DocumentGenerationData();
            var assembly = this.GetType().Assembly;
            var resourceName = "GarbeZo.Common.Reports.ProductBarcodeList.rdlc";
            var qm = new QueryModel();

            using (Stream reportStream = assembly.GetManifestResourceStream(resourceName))
            using (var streamReader = new StreamReader(reportStream))
                data.TemplateStream = ReadFully(reportStream);

            // First throws when no company profile exists.
            var company = Container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First();
            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            data.Parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
            data.Parameters.Add(new Tuple<string, object>("User", user));

            int count = 0;
            int row = 0;
            // Pictures default to the folder of the executing assembly; a non-empty current data
            // folder overrides it.
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if(!String.IsNullOrEmpty(Container.Resolve<ILocalSettingsManager>().CurrentDataFolder))
                path = Container.Resolve<ILocalSettingsManager>().CurrentDataFolder;
            path = Path.Combine(path, "ProductPictures");
            // Four records share a group: products 1 to 4 get Group 0 and Count 0 to 3; the fifth
            // finds count 4 > 3, so row becomes 1 and count resets to 0.
            var productBarCodeList = this.Products.GetCollection().Select(x => {
                var dto = ProductBarcodeGenerator.GenerateBarcode(x, path);
                if(count > 3)
                {
                    row++;
                    count = 0;
                }
                dto.Group = row;
                dto.Count = count;
                count++;
                return dto; 
            });

            // Select is deferred, so barcodes are generated and numbered when the report
            // enumerates DataSet1, not here.
            data.Data.Add(new Tuple<string, object>("DataSet1", productBarCodeList));
            return data;
        }

        /// <summary>
        /// Reads in 16 KB chunks until Read returns 0 and returns everything read as one array.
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
