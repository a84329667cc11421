/*
 * Lets a product form edit the product's package contents. SetModel turns the product's
 * PackageItems pairs into editable rows. The Add and Remove commands change those rows, and
 * SavingModel writes them back onto the same product before it is stored. Model and Items are
 * shared by these steps. SetModel must therefore run before SavingModel, which reads Model without
 * checking it for null.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure.Navigation;
using System.Collections.ObjectModel;
using System.Windows;

namespace Grassland.Enterprise.Applications
{
    [AutoCommands]
    [QuickPropertyChanged]
    public class ProductPackageVM : NotificationObject, IFormExtension, INotifyPropertyChangedAmendment
    {
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public ProductSearchVM ProductSearch { get; set; }
        
        [RaiseChanged]
        public Product Model { get; set; }

        [RaiseChanged]
        public Product SelectedProduct { get; set; }

        [RaiseChanged]
        public ObservableCollection<ProductPackageItem> Items { get; set; }

        /// <summary>
        /// Items starts empty so the commands have a collection to work on before SetModel replaces
        /// it.
        /// </summary>
        public ProductPackageVM(IEventAggregator eventService)
        {
            Items = new ObservableCollection<ProductPackageItem>();
        }

        [AutoCommand]
        void Add()
        {
            // A new row has ProductId 0 and PackageQuantity 0, so if it is left unfilled,
            // SavingModel stores it as the pair (0, 0).
            Items.Add(new ProductPackageItem());
        }

        [AutoCommand]
        void Remove(ProductPackageItem item)
        {
            Items.Remove(item);
        }

        
        /// <summary>
        /// Refuses only a null row. A non-null row that is not in Items is accepted, and Remove
        /// then leaves the collection unchanged.
        /// </summary>
        bool canRemove(ProductPackageItem item)
        {
            return item != null;
        }

        public void ModelSaved<T>(T model)
        {
        }

        public void SavingModel<T>(T model)
        {
            // With at least one row the product becomes a package. For example, rows (7, 2) and
            // (9, 0.5) become PackageItems [(7, 2), (9, 0.5)], and the Package flag is OR-ed in
            // while other type flags are kept.
            if (Items.Any())
            {
                Model.PackageItems = Items.Select(x => new System.Tuple<int, double>(x.ProductId, x.PackageQuantity)).ToList();
                Model.Type |= ProductType.Package;
            } else
            {
                // With no rows, PackageItems becomes an empty list and only the Package bit is
                // cleared from Type.
                Model.PackageItems = new List<System.Tuple<int, double>>();
                Model.Type &= ~ProductType.Package;
            }
        }

        public void SetModel<T>(T model)
        {
            // The model must be a Product with non-null PackageItems, or the next statement
            // throws.
            Model = model as Product;
            // Each stored (id, quantity) pair becomes a row. Its product and display name come
            // from GetItemById, which is called twice per row. Items is replaced as a whole rather
            // than refilled.
            Items = new ObservableCollection<ProductPackageItem>(Model.PackageItems.Select(x =>
                new ProductPackageItem()
                {
                    SelectedProduct = ProductSearch.Service.GetItemById(x.Item1),
                    ProductId = x.Item1,
                    ItemCode = ProductSearch.Service.GetItemById(x.Item1).Name,
                    PackageQuantity = x.Item2
                }
                ));
        }

        public string ViewName
        {
            get
            {
                return "Package";
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises PropertyChanged with ready-made event args for callers that go through
        /// INotifyPropertyChangedAmendment.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }

    /// <summary>
    /// One package row. ProductId and PackageQuantity are what SavingModel stores, while
    /// SelectedProduct and ItemCode are filled by SetModel from the product lookup.
    /// </summary>
    [QuickPropertyChanged]
    public class ProductPackageItem : NotificationObject, INotifyPropertyChangedAmendment
    {
        [RaiseChanged]
        public Product SelectedProduct { get; set; }

        [RaiseChanged]
        public string ItemCode { get; set; }

        [RaiseChanged]
        public int ProductId { get; set; }

        [RaiseChanged]
        public double PackageQuantity { get; set; }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
