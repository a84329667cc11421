/*
 * Design-time sample data: a fixed category tree three levels deep, with only Name set, so each Id
 * keeps its default value. Items builds a new list on every read.
 */
using Grassland.Enterprise.Domain.DTO;
using System.Collections.Generic;

namespace Grassland.Enterprise.Applications
{
    public class MultiLevelProductCategoryVSample
    {
        /// <summary>
        /// Category 1 holds Child Category 1, which has two children, and Child Category 2.
        /// Categories 2 and 3 are top-level with no children assigned.
        /// </summary>
        public List<ProductCategoryMultiLevelViewItem> Items => new List<ProductCategoryMultiLevelViewItem>()
        {
            new ProductCategoryMultiLevelViewItem()
            {
                Name="Category 1",
                Children=new List<ProductCategoryMultiLevelViewItem>()
                {
                    new ProductCategoryMultiLevelViewItem()
                    {
                        Name="Child Category 1",
                        Children=new List<ProductCategoryMultiLevelViewItem>()
                        {
                            new ProductCategoryMultiLevelViewItem()
                            {
                                // These leaves get an empty Children list, while Child Category 2
                                // and Categories 2 and 3 leave Children unassigned, so the sample
                                // covers both forms of leaf.
                                Name="Child Category 1.1",
                                Children=new List<ProductCategoryMultiLevelViewItem>()
                            },
                            new ProductCategoryMultiLevelViewItem()
                            {
                                Name="Child Category 1.2",
                                Children=new List<ProductCategoryMultiLevelViewItem>()
                            }
                        }
                    },
                    new ProductCategoryMultiLevelViewItem()
                    {
                        Name="Child Category 2"
                    }
                }
            },
            new ProductCategoryMultiLevelViewItem()
            {
                Name="Category 2"
            },
            new ProductCategoryMultiLevelViewItem()
            {
                Name="Category 3"
            }
        };
    }
}
