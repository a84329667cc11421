/*
 * Holds the state of a sales register view model: Unity fills the public [Dependency] properties
 * with services, printers and settings stores after the object is built, while private fields keep
 * the cart, payments, commands, cancellation source, display pole and deferred-action flags. When
 * order points are enabled, showOrderPoints resolves the table map from a given container,
 * publishes the map's view model in runtime storage, and on each table selection replaces the cart
 * with that table's ordered items and recalculates the totals.
 */
#region Using directives

using ObsaLin.Applications.Retail;
using Grassland.Declarative;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using MouseKeyboardActivityMonitor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WindowsInput;

#endregion Using directives

namespace ObsaLin.Applications
{
    [AutoCommands]
    [QuickPropertyChanged]
    public partial class SalesRegisterVM : NotificationObject, INavigationAware, IDisposable, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Unity sets [Dependency] properties after the constructor runs, so these services are
        /// still null inside the constructor.
        /// </summary>
        [Dependency]
        public IServiceBase<Product> ProductService
        {
            get; set;
        }

        [Dependency]
        public IServiceBase<SalesBill> SalesBillService
        {
            get; set;
        }

        [Dependency]
        public IServiceBase<SettlementReportItem> SettlementReportItems
        {
            get; set;
        }
        [Dependency]
        public IConfigurationManager ConfigurationManager
        {
            get; set;
        }
        [Dependency]
        public IEventAggregator EventService
        {
            get; set;
        }
        [Dependency]
        public ReceiptTextPrinter ReceiptTextPrinter
        {
            get; set;
        }
        [Dependency]
        public SlipPrinter SlipPrinter
        {
            get;set;
        }
        [Dependency]
        public IRuntimeStorage RuntimeStorage
        {
            get; set;
        }
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager
        {
            get; set;
        }
        

        /// <summary>
        /// Unlike the [Dependency] properties, this and the settings below are plain properties
        /// that the container does not fill.
        /// </summary>
        public List<ProductCategory> ProductCategories { get; set; }

        
        public SmartMovStateMachine Machine { get; set; }

        public BarcodeEnterVM BarcodeEnterVM
        {
            get; set;
        }

        public SelectionGridVM SelectionGrid
        {
            get; set;
        }

        public CashRegisterControlVM CashRegisterControl
        {
            get; set;
        }

        /// <summary>
        /// Subscribers get the ItemSelectionVM the event is raised with; raising it with no
        /// subscribers would throw, since a C# event field is null until something subscribes.
        /// </summary>
        public event Action<ItemSelectionVM> ItemSelectionChanged;

        [RaiseChanged]
        public SalesBill LastTransaction { get; set; }

        public bool EnableOrderPoint
        {
            get; set;
        }
        public bool EnableCategoryPrinter { get; set; }
        public bool UseItemCodeAsBarcode { get; set; }

        public bool EnableEasyPayment
        {
            get; set;
        }

        /// <summary>
        /// A private auto-property, so unlike the public settings it is not part of the bound
        /// surface.
        /// </summary>
        private List<SlipPrinter> slipPrinters { get; set; }

        [RaiseChanged]
        public IOrderPointLayout OrderPointLayout { get; set; }

        public IOrderPointLayout OrderPointVM
        {
            get; set;
        }

        /// <summary>
        /// With order points on, the register shows the table map (FNB registers it), keeps the
        /// map's view model as the "OrderLayout" that the POS order routes read off the window's
        /// thread, and a table picked on the map brings the items it has ordered into the cart.
        /// </summary>
        private void showOrderPoints(IUnityContainer container)
        {
            // When the flag is off, nothing is resolved and OrderPointLayout and OrderPointVM keep
            // whatever values they already had.
            if (!this.EnableOrderPoint)
                return;
            this.OrderPointLayout = container.Resolve<IOrderPointLayout>();
            // The resolved layout must be a FrameworkElement whose DataContext implements
            // IOrderPointLayout; otherwise these casts throw InvalidCastException, and a null
            // DataContext leaves OrderPointVM null.
            this.OrderPointVM = (IOrderPointLayout)((FrameworkElement)this.OrderPointLayout).DataContext;
            // Storage is resolved from the container passed in, not read from the RuntimeStorage
            // property.
            container.Resolve<IRuntimeStorage>().Configure("OrderLayout", this.OrderPointVM);
            // The handler replaces the cart rather than merging into it: a cart holding 2 items,
            // after a table with 3 ordered items is picked, holds just those 3, and totals are
            // refreshed only after the copy so they match the new contents.
            this.OrderPointLayout.OrderPointSelected += x =>
            {
                this.orderPoint = x;
                this.cartItems.Clear();
                foreach (var item in x.ItemsOrdered)
                    this.cartItems.Add(item);
                this.refreshTotals();
            };
        }

        public bool SplitItem { get; set; }
        public decimal takeAwayPrice { get; set; }
        public int OperationPaneWidth { get; set; }
        public int ProductPaneWidth { get; set; }
        public bool EnableSalesPersonPerItem { get; set; }
        public bool EnableOrderDetail { get; set; }
        public bool EnableDisplayPole { get; set; }
        public bool DisplayProductPrice { get; set; }
        public bool EnforceSalesPersonPerItem { get; set; }
        public bool ShowProductQuantity { get; set; }
        public int ButtonWidth { get; set; }

        /// <summary>
        /// One currency helper per register instance.
        /// </summary>
        GrasslandCurrency grasslandCurrency = new GrasslandCurrency();

        IEventAggregator eventService;

        bool keyboardLinked;
        bool notMaximizedKeyboardLinked;

        private KeyboardHookListener hookListener;
        
        /// <summary>
        /// Static, so one value is shared by every SalesRegisterVM in the process.
        /// </summary>
        static int counter;

        // use to flag whether we should suppress KeyUp Fire once;
        bool blockKeyUpProcessOnce = false;

        DelegateCommand holdCommand;
        
        List<ItemSelectionVM> products;

        ICollectionView collectionView;

        DelegateCommand<SmartMovKeyVM> keyPressCommand;

        DelegateCommand<ItemSelectionVM> sendToCartCommand;

        /// <summary>
        /// The cart collection that the order-point handler clears and refills.
        /// </summary>
        ObservableCollection<CartListItem> cartItems;
        
        DelegateCommand clearCommand;

        DelegateCommand payCommand;
        
        string filterText;

        List<SalesPaymentVM> payments;

        decimal change;

        SalesRegisterMode mode;

        /// <summary>
        /// The token below is a struct taken from this source; cancelling the source is seen
        /// through the token.
        /// </summary>
        CancellationTokenSource tokenSource;
        CancellationToken cancelToken;

        string instruction;

        DelegateCommand<ItemSelectionVM> selectProductItemCommand;

        DelegateCommand logoffCommand;

        DelegateCommand exitCommand;

        DelegateCommand printPreviousCommand;
        
        string optionCharacter;
        
        DisplayPoleManager displayPoleManager;

        /// <summary>
        /// Starts at None until a selection is made.
        /// </summary>
        LastSelectType lastSelect = LastSelectType.None;

        decimal tender;

        /// <summary>
        /// Set to the table most recently picked on the order-point map.
        /// </summary>
        IOrderPoint orderPoint;
        IOrderPoint previousOrderPoint;

        /// <summary>
        /// Each pending flag sits beside the index or count that goes with it.
        /// </summary>
        bool pendingRefresh;
        int pendingIndex;
        bool pendingPrint;
        int printCount;
        bool pendingHold;
        int holdCount;
        bool pendingClear;
    }
}
