/*
 * Backs the sales order edit form. The constructor subscribes to confirmation events for
 * customers, products and stock. Their handlers act only while HandleEvent is true, and they fill
 * header fields or add and update order lines through SalesOrderLines. The constructor also reads
 * configuration flags once to decide whether salesperson selection and the barcode serial search
 * and multi-currency extensions are set up. Form extensions receive the model when it is retrieved
 * and again through SavingModel when saving, while preSave sets branch, salesperson name, tax
 * table, summary, receipts, line order and serialized line data before the base save.
 * CustomerSearchVM looks customers up by name, five at a time.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class SalesOrderEditVM : GrasslandEditVM<SalesOrder>
    {
        public SalesOrderEditVM(IUnityContainer container, IEventAggregator eventService, IConfigurationManager configurationManager)
            : base()
        {
            eventService.GetEvent<ItemConfirmEvent<Customer>>().Subscribe(customerConfirmed);
            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(productConfirmed);
            eventService.GetEvent<ItemConfirmEvent<Stock>>().Subscribe(stockConfirmed);

            // These flags are read once here, so a later configuration change does not reach a
            // view model that is already built.
            EnableBarcodeSerialSearch = configurationManager.Set<CRMConfiguration>().Get(z => z.SalesOrder.BarcodeSerialSearch);
            ShowSerialInDescription = configurationManager.Set<CRMConfiguration>().Get(z => z.SalesOrder.ShowSerialInDescription);

            var multipleCurrency = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.MultipleCurrency.Enable);

            // When salespersons are disabled, SalesPersonSelection stays null; preSave checks for
            // null, and onModelChanged reads it only after testing the same Enable flag.
            if (configurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.Enable))
            {
                SalesPersonSelection = container.Resolve<SalesPersonSelectionVM>();
            }

            // Extensions in formExtensions receive SetModel on retrieval and SavingModel before
            // each save.
            if (EnableBarcodeSerialSearch)
            {
                formExtensions.Add(container.Resolve<BarcodeSerialSearchExVM>());
            }

            if (multipleCurrency)
            {
                // The handler keeps the lines summary in the chosen currency; the extension also
                // joins formExtensions, where modelRetrieved finds it to restore the order's
                // foreign currency.
                var ex = container.Resolve<MultiCurrencyVM>();
                ex.ForeignCurrencySelected += new Action<Currency>(multiCurrency_ForeignCurrencySelected);
                formExtensions.Add(ex);
            }




            includes = new string[] { "SalesOrderLines", "SalesOrderReceipts" };
        }

        private void productConfirmed(Product product)
        {
            if (!HandleEvent) return;

            if (SalesOrderLines.SelectedLine != null)
            {
                SalesOrderLines.SelectedLine.Model.ProductId = product.Id;
                SalesOrderLines.SelectedLine.SelectedProduct = product;
            }
            else
            {
                SalesOrderLines.CreateLine(product);
            }

        }

        /// <summary>
        /// Stock merges into the first line with the same ProductId, and that line's Serials list
        /// blocks repeats: with quantity 2 and serials A and B, confirming serial C gives quantity
        /// 3 and serials A, B, C, while confirming B again changes nothing. Stock without serials
        /// still adds one. With no matching line a new line is created.
        /// </summary>
        private void stockConfirmed(Stock item)
        {
            if (!HandleEvent) return;

            if (SalesOrderLines.SalesOrderLines.Any(x => x.Model.ProductId.HasValue && x.Model.ProductId.Value == item.ProductId))
            {
                var l = SalesOrderLines.SalesOrderLines.First(x => x.Model.ProductId.HasValue && x.Model.ProductId.Value == item.ProductId);
                var existing = l.Model.Dynamic.GetProperty<List<string>>("Serials");
                if (existing != null && item.Serials.Any() && existing.Contains(item.Serials.First().Serial)) return;
                l.Model.Quantity = l.Model.Quantity + 1;
                var serials = l.Model.Dynamic.GetProperty<List<string>>("Serials");
                if (serials == null) serials = new List<string>();
                if (item.Serials.Any())
                    serials.Add(item.Serials.First().Serial);
                l.Model.Dynamic.SetProperty("Serials", serials.ToList());
            }
            else
            {
                SalesOrderLines.CreateLine(item);
            }

        }

        private void customerConfirmed(Customer item)
        {
            // Setting SelectedCustomer after the id copies the customer's contact and address
            // fields into the order.
            if (!HandleEvent) return;

            Model.CustomerId = item.Id;
            SelectedCustomer = item;
        }

        private CustomerSearchVM customerSearch;
        /// <summary>
        /// The setter runs on each injection and gives the search a create action, so creating a
        /// customer from the search opens the customer editor prefilled from the order.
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
                    customerSearch.CreateAction = new Action(createCustomer);
                }
            }
        }

        [Dependency]
        public SalesOrderLinesVM SalesOrderLines { get; set; }


        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public CustomFieldsVM CustomFields { get; set; }

        public SalesPersonSelectionVM SalesPersonSelection { get; set; }



        private MultiCurrencyVM multiCurrency;
        /// <summary>
        /// Each assignment adds the currency handler to the assigned instance; onModelChanged uses
        /// this property, while modelRetrieved uses the instance in formExtensions.
        /// </summary>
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
        public bool ShowSerialInDescription { get; set; }
        /// <summary>
        /// Switching currency re-runs the summary over the model's current lines, so Model must be
        /// loaded.
        /// </summary>
        private void multiCurrency_ForeignCurrencySelected(Currency currencySelected)
        {
            SalesOrderLines.Summary.SetCurrency(currencySelected);
            SalesOrderLines.Summary.UpdateSummary(Model.SalesOrderLines.ToList());
        }



        /// <summary>
        /// Only non-empty header fields go into the query beside new=new; an order with just a
        /// customer name and phone yields new, name and phone.
        /// </summary>
        private void createCustomer()
        {
            var query = new UriQuery();
            query.Add("new", "new");
            if (!string.IsNullOrEmpty(Model.CustomerName)) query.Add("name", Model.CustomerName);
            if (!string.IsNullOrEmpty(Model.CustomerContactPerson)) query.Add("contactperson", Model.CustomerContactPerson);
            if (!string.IsNullOrEmpty(Model.CustomerPhone)) query.Add("phone", Model.CustomerPhone);
            if (!string.IsNullOrEmpty(Model.BillTo)) query.Add("address", Model.BillTo);
            if (!string.IsNullOrEmpty(Model.ShipTo)) query.Add("shippingaddress", Model.ShipTo);

            NavigationService.RequestNavigateAction(typeof(CustomerEditV), query);
        }


        private Customer selectedCustomer;
        /// <summary>
        /// A non-null customer copies contact person, both addresses, fax, phone and email into the
        /// order; null clears those six fields to empty strings but leaves CustomerId and
        /// CustomerName as they are.
        /// </summary>
        public Customer SelectedCustomer
        {
            get { return selectedCustomer; }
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

        /// <summary>
        /// Each form extension may adjust the model before the base class saves it.
        /// </summary>
        protected override SalesOrder saving(SalesOrder model)
        {
            formExtensions.ForEach(x => x.SavingModel(model));
            return base.saving(model);
        }

        /// <summary>
        /// SalesOrderLines receives Model even when it is null, while custom fields, currency and
        /// summary are refreshed only for a loaded model; UpdateTotal runs every time. With
        /// salesperson LinkUser and Enable both on and a non-empty list, the salesperson is set to
        /// the first list entry on every model change, replacing any earlier value.
        /// </summary>
        protected override void onModelChanged(SalesOrder model)
        {
            SalesOrderLines.Model = Model;

            if (model != null)
                CustomFields.SetModel(model);

            // This reads Model.Currency, so it runs only when a model is loaded.
            if (Model != null)
                MultiCurrency.SetForeignCurrency(Model.Currency.ForeignCurrencyId);

            if (SalesOrderLines != null && SalesOrderLines.Summary != null && Model != null)
            {
                SalesOrderLines.Summary.UpdateSummary(Model.SalesOrderLines.ToList());
                SalesOrderLines.Summary.SetTaxTable(Model.TaxTableUsedId);
            }
            SalesOrderLines.UpdateTotal();

            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.LinkUser))
            {
                if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.Enable) && SalesPersonSelection.SalesPersonList.Any())
                    Model.SalesPersonId = SalesPersonSelection.SalesPersonList.FirstOrDefault().Item1;
            }

        }

        /// <summary>
        /// Every extension gets the retrieved model; SingleOrDefault relies on the constructor
        /// adding at most one MultiCurrencyVM.
        /// </summary>
        protected override void modelRetrieved(UriQuery query)
        {
            formExtensions.ForEach(x => x.SetModel(Model));

            var vm = formExtensions.OfType<MultiCurrencyVM>().SingleOrDefault();
            if (vm != null)
            {
                vm.SetForeignCurrency(Model.Currency.ForeignCurrencyId);
            }
        }

        protected override bool preSave(out bool isNew)
        {
            var branchId = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.CurrentBranchId);
            // The configured branch fills BranchId only when one is set (greater than zero) and
            // the order has none yet, so an existing branch is kept.
            if (branchId > 0)
            {
                var bid = Model.BranchId;
                if (!bid.HasValue)
                {
                    Model.BranchId = branchId;
                }
            }


            isNew = false;
            // A required but empty customer name shows an error and returns false before the
            // salesperson, summary and receipts are touched.
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Customer.RequiredCustomerInput) && this.Model != null)
            {
                if (string.IsNullOrEmpty(this.Model.CustomerName))
                {
                    InteractionService.Error("Please fill in Customer Name", null);
                    isNew = false;
                    return false;
                }
            }

            if (SalesPersonSelection != null)
            {
                if (Model.SalesPersonId.HasValue)
                {
                    // Single needs exactly one list entry with the chosen id, otherwise it throws.
                    Model.SalesPersonName = SalesPersonSelection.SalesPersonList.Single(x => x.Item1 == Model.SalesPersonId).Item2;
                }
            }

            // Tax table and summary are copied from the lines view model so the stored order
            // matches what the form shows.
            Model.TaxTableUsedId = SalesOrderLines.Summary.CurrentTaxTableId;
            Model.Summary = SalesOrderLines.Summary.Items;

            //process receipts
            if (Model.Id != default(int)) Model.SalesOrderReceipts.ToList().ForEach(x => Model.SalesOrderReceipts.Remove(x));
            // For an order that already has an Id, the stored receipts are first cleared through a
            // copy, since the collection itself is being changed; then only receipts with a
            // non-zero value are added, so an entry of 0 is dropped.
            SalesOrderLines.SalesOrderReceipts.Where(x => x.UnitValue != 0).Select(x => new SalesOrderReceipt()
            {
                SalesOrderId = Model.Id,
                PaymentMethodId = x.PaymentMethodId,
                UnitValue = x.UnitValue,
                PaymentDetail = x.PaymentDetail
            }).ToList().ForEach(x => Model.SalesOrderReceipts.Add(x));
            // Status is set after the base preSave and only when IsNew is true, so new orders
            // start as Open.
            var preSaveSuccessful = base.preSave(out isNew);
            if (IsNew)
            {
                Model.Status = SalesOrderStatus.Open;
            }
            // Order stores each line's position, so three lines get 0, 1 and 2.
            foreach (var item in Model.SalesOrderLines)
            {
                item.Order = Model.SalesOrderLines.ToList().IndexOf(item);
            }

            // Each line's dynamic properties, such as the Serials list kept by stockConfirmed, are
            // serialized as the last step.
            Model.SalesOrderLines.ToList().ForEach(x =>
            {
                x.Dynamic.Serialize();
            });
            return preSaveSuccessful;
        }

        /// <summary>
        /// Saving is refused when the lines collection exists but is empty; a null collection skips
        /// this check.
        /// </summary>
        protected override bool validate()
        {
            if (SalesOrderLines.SalesOrderLines != null)
            {
                if (!SalesOrderLines.SalesOrderLines.Any())
                {
                    return false;
                }
            }

            return base.validate();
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
            // Copying the summary first lets the preview show the current totals.
            Model.Summary = SalesOrderLines.Summary.Items;
            // The placeholder document id marks the printout as a preview, because no number
            // exists before saving; the document id is put back once the preview is requested.
            var documentId = Model.DocumentId;
            Model.DocumentId = "***PREVIEW***";
            DocumentViewData data = new DocumentViewData();
            data.DocumentType = "SalesOrder";
            data.Data.Id = Model.Id;
            data.DocumentName = "Preview";
            data.Data.Model = Model;
            data.Data.IsPreview = true;
            NavigationService.RequestDocument(typeof(SalesOrder), data);
            Model.DocumentId = documentId;
        }

        private bool CanPreview()
        {
            return true;
        }


        private List<IFormExtension> formExtensions = new List<IFormExtension>();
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


        public bool EnableBarcodeSerialSearch { get; set; }
    }

    /// <summary>
    /// Empty search text leaves the previous results in place; otherwise up to five customers
    /// matched by name replace them.
    /// </summary>
    public class CustomerSearchVM : GrasslandEntitySearchVM<Customer>
    {
        public CustomerSearchVM() : base(typeof(CustomerListV), typeof(CustomerV), typeof(CustomerEditV))
        {
        }

        protected override void query(string item)
        {
            if (!string.IsNullOrEmpty(item))
            {
                var r = Service.Query(new QueryModel() { PageSize = 5, Type = "Name", SearchText = item });
                QueryCollection = r.List;
            }
        }
    }
}
