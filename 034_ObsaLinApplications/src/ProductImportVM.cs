/*
 * Defines the row shape for a product spreadsheet import and saves each imported row as a Product
 * through the injected product service.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.POSDevice;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using OfficeOpenXml;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Forms;
using Grassland.Enterprise.Common;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Its public properties, in reflection order, are the columns the import matches and the
    /// export writes; ItemCode and UnitCost carry DisplayName attributes with spaced text.
    /// </summary>
    public class ProductImport
    {
        [DisplayName("Item Code")]
        public string ItemCode { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
        public decimal UnitPrice { get; set; }
        [DisplayName("Unit Cost")]
        public decimal UnitCost { get; set; }
    }

    public class ProductImportVM : DataImportVM<ProductImport>
    {
        /// <summary>
        /// Filled in by Unity through property injection when the container builds this view model.
        /// </summary>
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        protected override void saving(ProductImport model)
        {
            // One Submit per row; Unit maps to TypicalUnit, and an exception thrown here marks
            // only that row as Error.
            Products.Submit(new Product
            {
                ItemCode = model.ItemCode,
                Name = model.Name,
                Description = model.Description,
                TypicalUnit = model.Unit,
                UnitPrice = model.UnitPrice,
                UnitCost = model.UnitCost
            });
        }
    }

}
