/*
 * Builds a read-only category tree for display. GetCollection loads the top-level categories that
 * are not soft-deleted, loadChildren recursively loads and prunes each level inside one
 * EnterpriseContext, and convert maps the entity graph to view items under a single synthetic
 * root. Query flattens that root to its direct children. Delete reuses the same loading before
 * removing categories through the injected ProductCategories service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Business;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;

namespace ObsaLin.Services
{
    public class ProductCategoryMultiLevelViewService : IServiceBase<ProductCategoryMultiLevelViewItem>
    {
        [Dependency]
        public IServiceBase<ProductCategory> ProductCategories { get; set; }

        public ProductCategoryMultiLevelViewItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public ProductCategoryMultiLevelViewItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public ProductCategoryMultiLevelViewItem Submit(ProductCategoryMultiLevelViewItem model)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ProductCategoryMultiLevelViewItem> GetCollection(string query = null, string[] includes = null)
        {
            using (var context = new EnterpriseContext())
            {
                // Only categories with no parent that are not marked deleted start the tree;
                // deeper levels are filtered in loadChildren.
                var rootItems = context.ProductCategories.Where(x => x.ParentCategory_Id == null && x.Audit.Deleted==false).ToList();
                loadChildren(context, rootItems);

                // The result always holds one wrapper item with Id 0 whose Children are the real
                // top-level categories; for example, two roots "Food" and "Tools" become one item
                // with two children. Conversion runs inside the using block, so the loaded
                // collections are read while the context is still open.
                return (new List<ProductCategoryMultiLevelViewItem>(){
                    new ProductCategoryMultiLevelViewItem()
                    {
                        Id = 0,
                        Name = "(Product Category)",
                        Children = rootItems.Select(x => convert(x)).ToList()
                    }
                });
            }
        }

        /// <summary>
        /// Recurses depth-first, so the tree's depth is bounded only by the category data.
        /// </summary>
        ProductCategoryMultiLevelViewItem convert(ProductCategory proCat)
        {
            return new ProductCategoryMultiLevelViewItem()
            {
                Id = proCat.Id,
                Name = proCat.Name,
                Children = proCat.ChildCategories.Select(x => convert(x)).ToList(),
                ParentId = proCat.ParentCategory_Id
            };
        }

        void loadChildren(EnterpriseContext context, IEnumerable<ProductCategory> children) 
        {
            foreach (var productCategory in children) 
            {
                // Explicitly loads the next level. Removing soft-deleted children afterwards only
                // changes the in-memory collection, since this context is never saved here.
                context.Entry(productCategory).Collection(x => x.ChildCategories).Load();

                var deletedItems = productCategory.ChildCategories.Where(x => x.Audit.Deleted == true).ToList();

                deletedItems.ForEach(x => productCategory.ChildCategories.Remove(x));

                loadChildren(context, productCategory.ChildCategories);
            }
        }

        public void Delete(ProductCategoryMultiLevelViewItem item)
        {
            using (var context = new EnterpriseContext())
            {
                var rootItems = context.ProductCategories.Where(x => x.Id == item.Id).ToList();

                loadChildren(context, rootItems);

                // First throws when no category has item.Id. Otherwise the matched category and
                // each of its remaining direct children are passed to ProductCategories.Delete in
                // turn.
                ProductCategories.Delete(rootItems.First());

                var deletedItems = rootItems.First().ChildCategories.ToList();

                deletedItems.ForEach(x => ProductCategories.Delete(x));
            }
        }

        public IResultSet<ProductCategoryMultiLevelViewItem> Query(QueryModel query)
        {
            var list = GetCollection(query.Query);

            return new ResultSet<ProductCategoryMultiLevelViewItem>()
            {
                List = list.SelectMany(x => x.Children).OrderBy(x => x.Name).ToList()
            };
        }
    }
}
