/*
 * A list of product categories whose view model sets up the text filters and names the view used
 * to open items. The constructor passes the event aggregator to the base class and fills
 * FilterActions with pairs of a match function and a field label.
 */
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for ProductCategoriesV.xaml
    /// </summary>
    public partial class ProductCategoriesV
    {
        public ProductCategoriesV(ProductCategoriesVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }

    public class ProductCategoriesVM : GrasslandCollectionVM<ProductCategory>
    {
        public ProductCategoriesVM(IEventAggregator eventService) : base(eventService)
        {
            // Each predicate tests one field of a category against the typed text y using
            // FilterHelper.TextFilter, and the string beside it labels that field.
            FilterActions = new List<Tuple<Func<ProductCategory, string, bool>, string>>
                                       {
                                           new Tuple
                                               <Func<ProductCategory, string, bool>
                                               , string>((x, y) => FilterHelper.TextFilter(x.Name, y),
                                                         "Name"),
                                           new Tuple
                                               <Func<ProductCategory, string, bool>
                                               , string>((x, y) => FilterHelper.TextFilter(x.Description, y),
                                                         "Description"),
                                       };
        }

        public override Type ItemEditView
        {
            get { return typeof(ProductCategoryEditV); }
        }

        /// <summary>
        /// New and edit both open ProductCategoryEditV, so one form serves both cases.
        /// </summary>
        public override Type ItemNewView
        {
            get { return typeof(ProductCategoryEditV); }
        }
    }
}
