/*
 * Lets a user keep a list of products with package quantities, with commands to browse products,
 * drop an entry or open an entry's product for editing. The view only loads its XAML. All behavior
 * lives in ProductPackageVM, which holds the Items collection and sends navigation through the
 * injected navigation service. Each command is created on first read and reused after that.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Xceed.Wpf.Toolkit;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Infrastructure;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Grassland.Declarative;
using Grassland.Domain;

namespace ObsaLin.Applications
{
    /// <summary>
    /// ProductPackageV.xaml 的交互逻辑
    /// </summary>
    public partial class ProductPackageV : UserControl
    {
        public ProductPackageV()
        {
            InitializeComponent();

        }

    }

    public class ProductPackageVM : NotificationObject
    {
        /// <summary>
        /// Filled by the Unity container through property injection, so it is null if the view
        /// model is created with new instead of resolved from the container.
        /// </summary>
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        /// <summary>
        /// An ObservableCollection, so bound lists update as entries are removed.
        /// </summary>
        public ObservableCollection<ProductPackageItem> Items { get; set; }

        public ProductPackageVM()
        {
            Items = new ObservableCollection<ProductPackageItem>();

        }

        DelegateCommand addCommand;
        public ICommand AddCommand
        {
            // Created lazily and cached, so bindings always get the same command instance.
            get { return addCommand = addCommand ?? new DelegateCommand(Add, CanAdd); }
        }
        void Add()
        {
            // Opens the product list in view mode with no query; nothing here adds to Items.
            NavigationService.RequestNavigateData(typeof(ProductsV), DisplayMode.View, null);

        }
        private bool CanAdd()
        {
            return true;
        }

        DelegateCommand<ProductPackageItem> removeCommand;
        public ICommand RemoveCommand
        {
            get { return removeCommand = removeCommand ?? new DelegateCommand<ProductPackageItem>(Remove, CanRemove); }
        }
        void Remove(ProductPackageItem item)
        {
            Items.Remove(item);
        }
        private bool CanRemove(ProductPackageItem item)
        {
            // Disables removal when the command parameter is null.
            return item != null;
        }

        DelegateCommand<ProductPackageItem> viewCommand;
        public ICommand ViewCommand
        {
            get { return viewCommand = viewCommand ?? new DelegateCommand<ProductPackageItem>(View); }
        }
        void View(ProductPackageItem item)
        {
            // Passes the product's Id as the "id" query value, so the item must have a Product
            // set.
            var query = new UriQuery
                {
                    {"id",item.Product.Id.ToString()}
                };
            NavigationService.RequestNavigateAction(typeof(ProductEditV), query);
        }

    }

    public class ProductPackageItem
    {
        public Product Product { get; set; }
        public int PackageQuantity { get; set; }
    }

}
