/*
 * Supplies fixed sample data in the shape ProductOptionsEditVM exposes: an Options list and a
 * WorkingModel, but no commands or load and save methods. Both getters build new objects on every
 * read, so changes made to a returned list or editor are not kept.
 */
using Grassland.Enterprise.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Grassland.Enterprise.Applications
{
    public class ProductOptionsEditVSample
    {
        public List<ProductOptionVM> Options
        {
            get
            {
                // Builds three options, Test A to Test C, each with three values. Only names are
                // set, so sort orders keep whatever a new ProductOptionValue starts with.
                var temp = new List<ProductOptionVM>();

                temp.Add(new ProductOptionVM(new ProductOptionData()
                {
                    Name = "Test A",
                    OptionValues = new ProductOptionValues()
                        {
                            new ProductOptionValue() {Name="Option 1"},
                            new ProductOptionValue() {Name="Option 2"},
                            new ProductOptionValue() {Name="Option 3"}
                        }
                }));
                temp.Add(new ProductOptionVM(new ProductOptionData()
                {
                    Name = "Test B",
                    OptionValues = new ProductOptionValues()
                        {
                            new ProductOptionValue() {Name="Option 1 Very Long"},
                            new ProductOptionValue() {Name="Option 2"},
                            new ProductOptionValue() {Name="Option 3"}
                        }
                }));
                temp.Add(new ProductOptionVM(new ProductOptionData()
                {
                    Name = "Test C",
                    OptionValues = new ProductOptionValues()
                        {
                            new ProductOptionValue() {Name="Option 1"},
                            new ProductOptionValue() {Name="Option 2"},
                            new ProductOptionValue() {Name="Option 3"}
                        }
                }));

                return temp;
            }
        }

        public ProductOptionEditVM WorkingModel
        {
            get
            {
                // The initializer replaces the empty Options list that the constructor creates.
                // The three value editors get No 1 to 3 and keep the name and SortOrder of a new
                // ProductOptionValue.
                return new ProductOptionEditVM()
                {
                    Options = new ObservableCollection<ProductOptionValueEditVM>()
                    {
                        new ProductOptionValueEditVM(){No=1},
                        new ProductOptionValueEditVM(){No=2},
                        new ProductOptionValueEditVM(){No=3},
                    }
                };
            }
        }
    }
}
