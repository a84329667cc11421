using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System.ComponentModel;
using System.Windows.Input;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Applications;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using System.Reactive.Linq;
using GarbeZo.Common;
using ObsaLin.Common;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain.DTO;
using System.Windows;
using Grassland.Enterprise.Common;

namespace ObsaLin.Applications
{
    public class CashBillEditVM : GrasslandEditVM<CashBill>
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IServiceBase<SalesOrder> SalesOrders { get; set; }

        [Dependency]
        public IServiceBase<StockTransactionPreCheckDTO> StockTransactionPreCheckDTOs { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        private MultiCurrencyVM multiCurrency;

        [Dependency]
        public MultiCurrencyVM MultiCurrency
        {
            get { return multiCurrency; }
            set
            {
                multiCurrency = value;
                multiCurrency.ForeignCurrencySelected += multiCurrency_ForeignCurrencySelected;
            }
        }

        private CustomerSearchVM customerSearch;

        /// <summary>
        /// Search
        /// </summary>
        [Dependency]
        public CustomerSearchVM CustomerSearch
        {
            get { return customerSearch; }
            set
            {
                customerSearch = value;
                if (customerSearch != null)
                {
                    customerSearch.CreateAction = createCustomer;
                }
            }
        }

        [Dependency]
        public CashBillLinesVM CashBillLines { get; set; }

        private void createCustomer()
        {
            var query = new UriQuery();
            query.Add("new", "new");

            if (!string.IsNullOrEmpty(Model.CustomerName))
            {
                query.Add("name", Model.CustomerName);
            }

            if (!string.IsNullOrEmpty(Model.CustomerContactPerson))
            {
                query.Add("contactperson", Model.CustomerContactPerson);
            }

            if (!string.IsNullOrEmpty(Model.CustomerPhone))
            {
                query.Add("phone", Model.CustomerPhone);
            }

            if (!string.IsNullOrEmpty(Model.BillTo))
            {
                query.Add("address", Model.BillTo);
            }

            if (!string.IsNullOrEmpty(Model.ShipTo))
            {
                query.Add("shippingaddress", Model.ShipTo);
            }

            NavigationService.RequestNavigateAction(typeof(CustomerEditV), query);
        }

        private Grassland.Enterprise.Domain.Customer selectedCustomer;

        public Customer SelectedCustomer
        {
            get
            {
                return selectedCustomer;
            }
            set
            {
                selectedCustomer = value;
                RaisePropertyChanged(() => SelectedCustomer);
                if (selectedCustomer != null)
                {
                    confirmCustomer(selectedCustomer);
                }
                else
                {
                    resetCustomer();
                }
            }
        }

        private void confirmCustomer(Customer item)
        {
            Model.CustomerContactPerson = item.ContactPerson;
            Model.BillTo = item.Address;
            Model.CustomerFax = item.Fax;
            Model.CustomerPhone = item.PhonePrimary;
            Model.CustomerEmail = item.Email;
            Model.ShipTo = item.ShippingAddress;
        }

        private void resetCustomer()
        {
            Model.CustomerContactPerson = string.Empty;
            Model.BillTo = string.Empty;
            Model.CustomerFax = string.Empty;
            Model.CustomerPhone = string.Empty;
            Model.CustomerEmail = string.Empty;
            Model.ShipTo = string.Empty;
        }

        private void customerConfirmed(Customer item)
        {
            if (!HandleEvent)
            {
                return;
            }
            Model.CustomerId = item.Id;
            SelectedCustomer = item;
        }

        public bool SerialInDescription { get; set; }

        public bool ProcessInventory { get; set; }

        public bool MultiLocation { get; set; }

        public SalesOrderSelectionVM SalesOrderSelection
        {
            get;
            set;
        }

        public bool EnableBarcodeSerialSearch { get; set; }

        public bool EnableWorkInProgressAutoFill { get; set; }

        private List<IFormExtension> formExtensions;

        public List<IFormExtension> FormExtensions
        {
            get
            {
                return formExtensions;
            }
        }

        public bool HasExtension
        {
            get
            {
                return formExtensions != null && formExtensions.Any();
            }
        }

        public CashBillEditVM(
            IUnityContainer container,
            IEventAggregator eventService,
            IConfigurationManager configurationManager)
        {
            formExtensions = new List<IFormExtension>();

            eventService.GetEvent<ItemConfirmEvent<SalesOrder>>().Subscribe(salesOrderConfirmed);
            eventService.GetEvent<ItemConfirmEvent<Customer>>().Subscribe(customerConfirmed);
            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(productConfirmed);
            eventService.GetEvent<RefreshEvent<Product>>().Subscribe(productRefreshed);
            eventService.GetEvent<ItemConfirmEvent<Stock>>().Subscribe(stockConfirmed);

            if (configurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.Enable))
            {
                SalesPersonSelection = container.Resolve<SalesPersonSelectionVM>();
            }

            includes = new[] { "CashBillLines", "CashBillReceipts" };

            SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.RecordSerialInDescription);
            ProcessInventory = configurationManager.Set<CRMConfiguration>().Get(x => x.CashBill.ProcessInventory);
            EnableBarcodeSerialSearch = configurationManager.Set<CRMConfiguration>().Get(x => x.CashBill.BarcodeSerialSearch);
            EnableWorkInProgressAutoFill = configurationManager.Set<CRMConfiguration>().Get(x => x.CashBill.WorkInProgressAutoFill);

            if (ProcessInventory)
            {
                MultiLocation = configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.MultipleLocation);
            }

            if (EnableBarcodeSerialSearch)
            {
                formExtensions.Add(container.Resolve<BarcodeSerialSearchExVM>());
            }

            if (EnableWorkInProgressAutoFill)
            {
                formExtensions.Add(container.Resolve<WorkInProgressAutoFillExVM>());
            }

            if (configurationManager.Set<CRMConfiguration>().Get(x => x.SalesOrder.Enable))
            {
                SalesOrderSelection = container.Resolve<SalesOrderSelectionVM>();
            }

            autoPriceProtection = configurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.AutoPriceProtection);
        }

        private void multiCurrency_ForeignCurrencySelected(Currency currencySelected)
        {
            CashBillLines.Summary.SetCurrency(currencySelected);
            CashBillLines.Summary.UpdateSummary(Model.CashBillLines.ToList());
        }

        private void stockConfirmed(Stock item)
        {
            if (!HandleEvent)
            {
                return;
            }

            if (CashBillLines.CashBillLines.Any(x =>
                            x.Model.ProductId.HasValue && x.Model.ProductId.Value == item.ProductId))
            {
                var queryLine = CashBillLines.CashBillLines.First(x =>
                                    x.Model.ProductId.HasValue && x.Model.ProductId.Value == item.ProductId);

                if (item.Serials.Any() && GrasslandDynamicHelper.ContainsProperty(queryLine.Model.Dynamic, "Serials") && GrasslandDynamicHelper.GetProperty<List<string>>(queryLine.Model.Dynamic, "Serials").Contains(item.Serials.First().Serial))
                {
                    return;
                }

                queryLine.Model.Quantity += 1;

                var serials = default(List<string>);

                if (GrasslandDynamicHelper.ContainsProperty(queryLine.Model.Dynamic, "Serials"))
                {
                    serials = GrasslandDynamicHelper.GetProperty<List<string>>(queryLine.Model.Dynamic, "Serials");
                }

                if (serials == null)
                {
                    serials = new List<string>();
                }

                if (item.Serials.Any())
                {
                    serials.Add(item.Serials.First().Serial);
                }

                GrasslandDynamicHelper.SetProperty(queryLine.Model.Dynamic, "Serials", serials.ToList());
                queryLine.RefreshSerialRequirement();
            }
            else
            {
                var line = new CashBillLine
                {
                    No = Model.CashBillLines.Count + 1,
                    Item = item.Product.ItemCode,
                    Quantity = 1
                };

                if (item.Serials.Any())
                {
                    GrasslandDynamicHelper.SetProperty(line.Dynamic, "Serials", new List<string>() { item.Serials.First().Serial });
                }

                var vm = CashBillLines.AddLine(line);
                vm.RefreshSerialRequirement();
                CashBillLines.LinkItem(vm);
            }

            CashBillLines.UpdateTotal();
        }

        private void salesOrderConfirmed(SalesOrder item)
        {
            if (!HandleEvent)
            {
                return;
            }

            Model.SalesOrderId = item.Id;
            SelectedSalesOrder = item;
        }

        private SalesOrder selectedSalesOrder;

        public SalesOrder SelectedSalesOrder
        {
            get
            {
                return selectedSalesOrder;
            }
            set
            {
                if (selectedSalesOrder == value)
                {
                    return;
                }

                selectedSalesOrder = value;
                RaisePropertyChanged(() => SelectedSalesOrder);
                if (selectedSalesOrder != null)
                {
                    confirmSalesOrder(selectedSalesOrder);
                }
                else
                {
                    resetSalesOrder();
                }

                CashBillLines.UpdateTotal();
            }
        }

        private void confirmSalesOrder(SalesOrder item)
        {
            var obj = SalesOrders.GetItemById(item.Id, "SalesOrderLines");

            if (CashBillLines != null)
            {
                CashBillLines.CurrentSalesOrder = obj;
            }

            Model = ObsaLin.Applications.SalesOrderConverter.Convert(obj);
            if (ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.CurrentStoreId) != 0)
            {
                Model.StoreId = ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.CurrentStoreId);
            }
            Model.SalesOrderId = item.Id;
        }

        private void resetSalesOrder()
        {
            Model = ObsaLin.Applications.SalesOrderConverter.Convert(new SalesOrder());
            CashBillLines.CurrentSalesOrder = null;
            if (ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.CurrentStoreId) != 0)
            {
                Model.StoreId = ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.CurrentStoreId);
            }
            Model.SalesOrderId = null;
        }

        private void productConfirmed(Product item)
        {
            if (!HandleEvent)
            {
                return;
            }

            if (CashBillLines.SelectedLine != null && string.IsNullOrEmpty(CashBillLines.SelectedLine.Model.Item))
            {
                CashBillLines.SelectedLine.Model.Item = item.ItemCode;
                return;
            }

            var line = new CashBillLine
            {
                No = Model.CashBillLines.Count + 1,
                Item = item.ItemCode,
                Quantity = 1
            };
            var vm = CashBillLines.AddLine(line);
            CashBillLines.LinkItem(vm);
        }

        private void productRefreshed(Product item)
        {
            CashBillLines.CashBillLines.Where(x => x.Model.ProductId.HasValue && x.Model.ProductId.Value == item.Id).ToList()
                .ForEach(x => CashBillLines.LinkItem(x));

            CashBillLines.CashBillLines.Where(x => !x.Model.ProductId.HasValue && x.Model.Item == item.ItemCode).ToList()
                .ForEach(x => CashBillLines.LinkItem(x));

            CashBillLines.UpdateTotal();
        }

        private DelegateCommand<string> navigateCommand;

        public ICommand NavigateCommand
        {
            get
            {
                return navigateCommand ?? (navigateCommand = new DelegateCommand<string>(Navigate, CanNavigate));
            }
        }

        private void Navigate(string item)
        {
            NavigationService.RequestNavigateData(typeof(CustomerListV));
        }

        private bool CanNavigate(string item)
        {
            return true;
        }

        private DelegateCommand<string> createCommand;

        public ICommand CreateCommand
        {
            get
            {
                return createCommand ?? (createCommand = new DelegateCommand<string>(Create, CanCreate));
            }
        }

        private void Create(string item)
        {
            var query = new UriQuery();
            query.Add("new", "new");

            if (string.IsNullOrEmpty(Model.CustomerName))
            {
                Model.CustomerName = string.Empty;
            }

            query.Add("name", Model.CustomerName);
            query.Add("contactperson", Model.CustomerContactPerson);
            query.Add("phone", Model.CustomerPhone);
            query.Add("address", Model.BillTo);
            query.Add("shippingaddress", Model.ShipTo);

            NavigationService.RequestNavigateAction(typeof(CustomerEditV), query);
        }

        private bool CanCreate(string item)
        {
            return true;
        }

        private DelegateCommand addCommand;

        public ICommand AddCommand
        {
            get
            {
                return addCommand ?? (addCommand = new DelegateCommand(Add));
            }
        }

        private void Add()
        {
            Model.CashBillLines.Add(new CashBillLine { No = Model.CashBillLines.Count(x => x.No.HasValue) + 1 });
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (navigationContext != null)
            {
                CashBillLines.Model = Model;

                CashBillLines.UpdateTotal();

                var copy = navigationContext.Parameters["copy"];
                if (!string.IsNullOrEmpty(copy))
                {
                    Model.EntityHandler.MarkAsAdded();
                    Model.Id = 0;
                    Model.Document.Serial = 0;
                    Model.Document.Revision = 0;
                    Model.Document.DocumentId = null;
                    Model.Audit.CreatedBy = null;
                    Model.Document.Date = DateTime.Today;

                    Model.CashBillLines.ToList().ForEach(x =>
                    {
                        x.Id = 0;
                        x.EntityHandler.MarkAsAdded();
                    });
                }
            }
        }

        protected override void modelRetrieved(UriQuery query)
        {
            formExtensions.ForEach(x => x.SetModel(Model));

            if (Model.CustomerId != null)
            {
                selectedCustomer = CustomerSearch.Service.GetItemById(Model.CustomerId.Value);
            }

            CashBillLines.Model = Model;
            MultiCurrency.SetForeignCurrency(Model.Currency.ForeignCurrencyId);
            CashBillLines.UpdateTotal();

            if (CashBillLines != null && CashBillLines.Summary != null && Model != null)
            {
                CashBillLines.Summary.UpdateSummary(Model.CashBillLines.ToList(), null, null);
                CashBillLines.Summary.SetTaxTable(Model.TaxTableUsedId);
            }
        }

        protected override void modelCreated(UriQuery query)
        {
            if (query["swap"] != null)
            {
                var original = Service.GetItem(query["swap"].ToString(), "CashBillLines");

                if (original != null)
                {
                    Model.Remark = $"Swap with {original.DocumentId} ({original.Summary.Last(x => x.FinalAmount).TotalText})";
                }

                Model.Dynamic.Extension.SwapId = query["swap"].ToString();

                if (original != null)
                {
                    original.CashBillLines.ToList().ForEach(x =>
                    {
                        Model.CashBillLines.Add(new CashBillLine
                        {
                            No = x.No,
                            ProductId = x.ProductId,
                            Item = x.Item,
                            Description = x.Description,
                            Quantity = x.Quantity,
                            UnitValue = x.UnitValue,
                            Unit = x.Unit,
                            TaxChargeCode = x.TaxChargeCode
                        });
                    });
                }

                Model = Model;

                CashBillLines.UpdateTotal();
            }

            if (ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.CurrentStoreId) != 0)
            {
                Model.StoreId = ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.CurrentStoreId);
            }

            formExtensions.ForEach(x => x.SetModel(Model));
        }

        public SalesPersonSelectionVM SalesPersonSelection { get; set; }

        private bool autoPriceProtection;

        protected override bool preSave(out bool isNew)
        {
            var branchId = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.CurrentBranchId);

            if (branchId > 0)
            {
                if (!Model.BranchId.HasValue)
                {
                    Model.BranchId = branchId;
                }
            }

            isNew = false;

            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Customer.RequiredCustomerInput) && Model != null && string.IsNullOrEmpty(Model.CustomerName))
            {
                InteractionService.Error("Please fill in Customer Name");
                return false;
            }

            if (SalesPersonSelection != null)
            {
                if (Model.SalesPersonId != null)
                {
                    Model.SalesPersonName = SalesPersonSelection.SalesPersonList
                        .Single(x => x.Item1 == Model.SalesPersonId).Item2;
                }
            }

            if (MultiLocation)
            {
                if (!Model.StoreId.HasValue)
                {
                    InteractionService.Error("Please select a Store", "Store is Missing");
                    return false;
                }
            }

            if (MultiLocation)
            {
                if (Model.StoreId.HasValue)
                {
                    var items = new List<StockTransactionPreCheckItem>();
                    foreach (var item in Model.CashBillLines.Where(x => x.ProductId != null))
                    {
                        var product = CashBillLines.Products.GetItemById(item.ProductId.Value);

                        if ((product.Type & ProductType.Physical) == ProductType.Physical)
                        {
                            if (GrasslandDynamicHelper.ContainsProperty(item.Dynamic, "Serials"))
                            {
                                items.AddRange(GrasslandDynamicHelper.GetProperty<List<string>>(item.Dynamic, "Serials").Select(x =>
                            new StockTransactionPreCheckItem
                            {
                                ProductId = item.ProductId,
                                Quantity = 1,
                                Serial = x
                            }));
                            }
                            else
                            {
                                items.Add(new StockTransactionPreCheckItem
                                {
                                    ProductId = item.ProductId,
                                    Quantity = item.Quantity.GetValueOrDefault()
                                });
                            }
                        }
                    }

                    var result = StockTransactionPreCheckDTOs.Submit(new StockTransactionPreCheckDTO()
                    {
                        StoreId = Model.StoreId,
                        Direction = StockTransactionPreCheckDirection.Out,
                        Items = items
                    });

                    if (result.Items.Where(x => !x.Pass).Any())
                    {
                        if (CashBillLines.CashBillLines.Any(x => x.CurrentQuantity.HasValue))
                        {
                            isNew = false;
                            InteractionService.Error($"Please Check Serials \n {string.Join("\n", result.Items.Where(x => !x.Pass).Select(x => x.Serial))}\n Does Not Appears In Selected Stock ");
                            return false;
                        }
                    }
                }
            }

            if (ProcessInventory && IsNew)
            {
                if (CashBillLines.CashBillLines.Any(x => x.CurrentQuantity != null && x.Model.Quantity > x.CurrentQuantity && x.Model.Quantity != null && x.CurrentQuantity != null))
                {
                    InteractionService.Error(
                        $"Not enough quantity to deliver.",
                        $"Quantity Error");
                    return false;
                }
            }

            if (CashBillLines.CashBillReceipts.Any(x => x.UnitValue < 0))
            {
                InteractionService.Error(string.Format("Negative value is not allowed."), string.Format("Payment Error"));
                return false;
            }

            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Report.EnableCurrentQuantityInItemInquiry))
            {
                CashBillLines.CashBillLines.ToList().ForEach(x => { x.Model.CurrentQuantity = x.CurrentQuantity; });
            }

            if (CashBillLines.Summary != null && CashBillLines.Summary.Items != null && CashBillLines.Summary.Items.Any())
            {
                var payment = CashBillLines.CashBillReceipts.Sum(x => x.UnitValue);
                var total = CashBillLines.Summary.Items.Last(x => x.FinalAmount).Total ?? 0;

                if (Math.Abs(payment - total) > 0.01m)
                {
                    InteractionService.Error(string.Format("Total is not tally."), string.Format("Payment Error"));
                    return false;
                }
            }

            if (Model.Id != 0)
            {
                Model.CashBillReceipts.ToList().ForEach(x => Model.CashBillReceipts.Remove(x));
            }

            CashBillLines.CashBillReceipts.Where(x => x.UnitValue != 0).Select(x => new CashBillReceipt
            {
                CashBillId = Model.Id,
                PaymentMethodId = x.PaymentMethodId,
                UnitValue = x.UnitValue,
                PaymentDetail = x.PaymentDetail
            }).ToList().ForEach(x => Model.CashBillReceipts.Add(x));

            Model.TaxTableUsedId = CashBillLines.Summary.CurrentTaxTableId;
            Model.Summary = CashBillLines.Summary.Items;

            var preSaveSuccessful = base.preSave(out isNew);

            foreach (var line in Model.CashBillLines)
            {
                line.Order = Model.CashBillLines.ToList().IndexOf(line);
            }

            Model.CashBillLines.ToList().ForEach(x => x.Dynamic.Serialize());
            return preSaveSuccessful;
        }

        private DelegateCommand previewCommand;

        public ICommand PreviewCommand
        {
            get
            {
                return previewCommand ?? (previewCommand = new DelegateCommand(Preview, CanPreview));
            }
        }

        private void Preview()
        {
            Model.Summary = CashBillLines.Summary.Items;
            var documentId = Model.DocumentId;
            Model.DocumentId = "***PREVIEW***";
            var data = new DocumentViewData();
            data.Data.Id = Model.Id;
            data.Data.Model = Model;
            data.Data.IsPreview = true;
            data.DocumentName = "Preview";

            NavigationService.RequestDocument(typeof(CashBill), data);
            Model.DocumentId = documentId;
        }

        private bool CanPreview()
        {
            return true;
        }

        protected override void onModelChanging(CashBill model)
        {
            if (model != null)
            {
                model.PropertyChanged -= model_PropertyChanged;
            }
        }

        protected override void onModelChanged(CashBill model)
        {
            if (model != null)
            {
                model.PropertyChanged += model_PropertyChanged;
            }

            CashBillLines.Model = model;

            CashBillLines.CashBillLines.ToList().ForEach(x => x.RefreshSerialRequirement());

            if (Model.SalesOrderId.HasValue)
            {
                selectedSalesOrder = SalesOrders.GetItemById(Model.SalesOrderId);
            }

            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.LinkUser))
            {
                if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.Enable) && SalesPersonSelection.SalesPersonList.Any())
                {
                    Model.SalesPersonId = SalesPersonSelection.SalesPersonList.FirstOrDefault().Item1;
                }
            }
        }

        private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "StoreId")
            {
                updateStockQuantity();
            }
        }

        protected override bool validate()
        {
            if (CashBillLines.CashBillLines != null && !CashBillLines.CashBillLines.Any())
            {
                return false;
            }

            if (CashBillLines.CashBillLines.Any(x => x.SerialTracking && x.SerialRequired))
            {
                return false;
            }

            if (CashBillLines.Summary != null && CashBillLines.Summary.Items != null && CashBillLines.Summary.Items.Any())
            {
                var payment = CashBillLines.CashBillReceipts.Sum(x => x.UnitValue);
                var total = CashBillLines.Summary.Items.Last(x => x.FinalAmount).Total ?? 0;
                if (Math.Abs(payment - total) > 0.01m)
                {
                    return false;
                }
            }

            return base.validate();
        }

        private void updateStockQuantity()
        {
            if (ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.QuantityStoring) == StockQuantityStoring.Stock)
            {
                CashBillLines.CashBillLines.ToList().ForEach(x =>
                {
                    if (x.Model.ProductId != null)
                    {
                        var service = Container.Resolve<ICollectionService<StockUnit>>();
                        var query = new UriQuery { { "productId", x.Model.ProductId.Value.ToString() } };

                        if (Model.StoreId != null)
                        {
                            query.Add("storeId", Model.StoreId.Value.ToString());
                        }

                        var product = CashBillLines.Products.GetItemById(x.Model.ProductId.Value);

                        if (ProcessInventory && (product.Type & ProductType.Physical) == ProductType.Physical)
                        {
                            var stocktakes = service.GetCollection(query.ToString());
                            x.CurrentQuantity = stocktakes.Sum(y => y.Quantity);
                        }
                    }
                });
            }
        }
    }
};
