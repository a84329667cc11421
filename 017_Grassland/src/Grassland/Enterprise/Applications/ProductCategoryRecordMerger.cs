/*
 * Adapts the generic record merger to product categories. The constructor chooses which category
 * fields appear as merge columns, and retrieveItem maps each merge row to an existing or a new
 * category. saveItem then submits or deletes that category according to the row's result and
 * records the outcome on the row.
 */
using Grassland.Business;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;

namespace Grassland.Enterprise.Applications
{
    public class ProductCategoryRecordMerger : RecordMerger<ProductCategory>
    {
        [Dependency]
        public IServiceBase<ProductCategory> ProductCategories { get; set; }

        public ProductCategoryRecordMerger(IConfigurationManager configurationManager)
        {
            #region Creates a RecordMergeTable to store templateField
            recordTable.SetColumn(x => x.Id)
                .SetColumn(x => x.Name)
                .SetColumn(x => x.Description);

            //MultiLevelCategory
            if (configurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.ProductCategory.MultiLevelCategory))
            {
                recordTable.SetColumn(x => x.ParentCategory_Id);
            }
            #endregion Creates a RecordMergeTable to store templateField
        }

        protected override ProductCategory retrieveItem(RecordMergeRow<ProductCategory> row, out bool isNew, out bool toDelete)
        {
            isNew = false;
            toDelete = false;

            // A non-empty Id means the row refers to a stored category, which is loaded and
            // flagged toDelete; a null or empty Id yields a fresh category flagged isNew.
            if(row.DataRow["Id"]!=null && !String.IsNullOrEmpty(row.DataRow["Id"].ToString()))
            {
                toDelete = true;
                return ProductCategories.GetItem(row.DataRow["Id"].ToString());
            }
            else
            {
                isNew = true;
                return new ProductCategory();
            }
        }

        protected override void saveItem(ProductCategory item, RecordMergeRow<ProductCategory> row)
        {
            if (row.Result != RecordMergeResult.Delete)
            {
                ProductCategories.Submit(item);
                row.Status = RecordMergeRowStatus.Saved;
            }
            else
            {
                ProductCategories.Delete(item);
                row.Status = RecordMergeRowStatus.Deleted;
            }
        }
    }
}
