/*
 * Sets up product record merging: it picks which Product fields appear as columns in the merge
 * table and decides how each row becomes a new, updated or deleted product. Id, item code, name,
 * description, unit and price are always present. Brand, cost, category, tax code, type and
 * barcode are added only when their configuration switch is on. The RecordMerger base class calls
 * retrieveItem to resolve a row to a product, then saveItem to persist it according to the row's
 * result.
 */
using Grassland.Business;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Linq.Expressions;
using Grassland.Enterprise.Common;
using ObsaLin.Common;

namespace Grassland.Enterprise.Applications
{
    public class ProductRecordMerger: RecordMerger<Product>
    {
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
                
        public ProductRecordMerger(IConfigurationManager configurationManager)
        {
            // Columns appear in the order they are set. The remarks tell users the rules
            // retrieveItem applies to the "Id" and "Item Code" columns.
            this.recordTable.SetColumn<int>(x => x.Id, remark: "Do not remove")
                            .SetColumn<string>(x => x.ItemCode, remark: "Empty to delete")
                            .SetColumn<string>(x => x.Name);

            // Each optional column is added only when its configuration value is true.
            if (configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.Field.Brand) == true)
            {
                this.recordTable.SetColumn<string>(x => x.Brand);
            }

            this.recordTable.SetColumn<string>(x => x.Description, elementStyle: "dataGridTextWrappingBlock")
                            .SetColumn<string>(x => x.TypicalUnit)
                            .SetColumn<decimal>(x => x.UnitPrice);

            if (configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Inventory.BasicCosting) == true)
            {
                this.recordTable.SetColumn<decimal?>(x => x.UnitCost);
            }
            if (configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.ProductCategory.Enable) == true)
            {
                this.recordTable.SetColumn<int?>(x => x.ProductCategoryId);
            }
            if (configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.EnableTaxCode) == true)
            {
                this.recordTable.SetColumn<string>(x => x.TaxCode);
            }
            
            if(configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Inventory.Enable) == true)
            {
                this.recordTable.SetColumn<ProductType>(x => x.Type);
            }
            
            if(configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Barcode.Enable) == true)
            {
                this.recordTable.SetColumn<string>(x => x.Barcode);
            }
            
        }        
        protected override Product retrieveItem(RecordMergeRow<Product> row, out bool isNew, out bool toDelete)
        {
            isNew = false;
            toDelete = false;
            // The null and DBNull checks must come before the cast, which throws on those values.
            // A blank or zero Id yields a new, empty Product flagged isNew, and such a row is
            // never a delete.
            if (row.DataRow["Id"] != null && row.DataRow["Id"] != DBNull.Value && (int)row.DataRow["Id"] != 0 && string.IsNullOrEmpty(row.DataRow["Id"].ToString()) == false)
            {
                // For example, Id 42 with an empty Item Code loads product 42 and flags it for
                // deletion.
                if (row.DataRow["Item Code"] == null || string.IsNullOrEmpty(row.DataRow["Item Code"].ToString()) == true)
                {
                    toDelete = true;
                }
                // The existing product is looked up with its id passed as a string.
                return this.Products.GetItem(row.DataRow["Id"].ToString());
            }
            else
            {
                isNew = true;
                return new Product();
            }
        }

        protected override void saveItem(Product item, RecordMergeRow<Product> row)
        {            
            // Only a Delete result removes the product. Every other result submits it, which
            // covers both new and changed products.
            if (row.Result == RecordMergeResult.Delete)
            {
                this.Products.Delete(item);
                row.Status = RecordMergeRowStatus.Deleted;
            }
            else
            {
                this.Products.Submit(item);
                row.Status = RecordMergeRowStatus.Saved;
            }
        }
    }
}
