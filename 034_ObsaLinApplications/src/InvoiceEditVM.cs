/*
 * Backs an invoice editing screen built on GrasslandEditVM<Invoice>. It fills customer, line and
 * sales-order data into the Invoice model in response to confirm events, sales-order collection
 * changes and navigation parameters, then checks and prepares the model before saving.
 * Configuration values read once in the constructor decide which form extensions exist. Those
 * extensions are given the model when it is created, retrieved or changed, are called while
 * saving, and are notified after a successful save. The InvoiceLines view model works on the same
 * Invoice instance, which OnNavigatedTo assigns to it, and renumbering, totals and the summary are
 * recomputed through it.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Interaction;

namespace ObsaLin.Applications
{
    using Grassland.Enterprise.Applications;
    using Microsoft.Practices.Unity;

    public class InvoiceEditVM : GrasslandEditVM<Invoice>
    {
        private InvoiceLinesVM invoiceLines;
        [Dependency]
        public InvoiceLinesVM InvoiceLines
        {
            get { return invoiceLines; }
            // The line editor's window callbacks are taken from ActionWindow. Unity injects
            // [Dependency] properties after the constructor has run, and the constructor creates
            // ActionWindow as its last step, so it already exists here. A null value would throw
            // on the next line.
            set
            {
                invoiceLines = value;
                invoiceLines.ShowWindow = ActionWindow.ShowWindow;
                invoiceLines.CloseWindow = ActionWindow.CloseWindow;
            }
        }

        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        /// <summary>
        /// Not injected. The constructor resolves it only when the sales-person feature is enabled,
        /// so it stays null otherwise, and preSave checks for null before using it.
        /// </summary>
        public SalesPersonSelectionVM SalesPersonSelection { get; set; }

        [Dependency]
        public IServiceBase<CustomerStatementofAccountItem> CustomerStatementofAccountItems { get; set; }

        [Dependency]
        public IServiceBase<SalesOrder> SalesOrders { get; set; }

        [Dependency]
        public IServiceBase<Stock> Stocks { get; set; }

        [Dependency]
        public CustomFieldsVM CustomFields { get; set; }

        private InvoiceSalesOrderSelectionVM invoiceSalesOrderSelection;

        [Dependency]
        public InvoiceSalesOrderSelectionVM InvoiceSalesOrderSelection
        {
            get { return invoiceSalesOrderSelection; }
            set
            {
                invoiceSalesOrderSelection = value;
                // The subscription lets sales orders added to or removed from the selection
                // generate or delete invoice lines. onModelChanged later moves this handler onto a
                // fresh AddedSalesOrders collection.
                if (invoiceSalesOrderSelection != null)
                {
                    invoiceSalesOrderSelection.AddedSalesOrders.CollectionChanged += AddedSalesOrders_CollectionChanged;
                }
                RaisePropertyChanged(() => InvoiceSalesOrderSelection);
            }
        }
        /// <summary>
        /// Keeps Model.SalesOrders and the invoice lines in step with the selection. It handles Add
        /// and Remove, then renumbers all lines and recomputes the total for every action, Reset
        /// and Move included.
        /// </summary>
        private void AddedSalesOrders_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null)
                {
                    // Customer details are taken from a sales order only while the invoice has no
                    // customer, and only from the first sales order in the added batch.
                    if (Model.CustomerId == null && e.NewItems.OfType<SalesOrder>().Any())
                    {
                        var invoiceFromSalesOrder = e.NewItems.OfType<SalesOrder>().First();
                        if (invoiceFromSalesOrder.CustomerId != null)
                        {
                            var item = e.NewItems.OfType<SalesOrder>().First();
                            Model.CustomerId = item.CustomerId.Value;
                            SelectedCustomer = Customers.GetItemById(item.CustomerId.Value, null);
                            // Setting SelectedCustomer just above runs confirmCustomer, which
                            // fills these fields from the customer record and runs the credit
                            // check. Assigning them again here means the sales order's own
                            // contact, address and phone values win over the customer's.
                            Model.CustomerContactPerson = item.CustomerContactPerson;
                            Model.BillTo = item.BillTo;
                            Model.CustomerFax = item.CustomerFax;
                            Model.CustomerPhone = item.CustomerPhone;
                            Model.CustomerEmail = item.CustomerEmail;
                            // Add ShipTo with BillTo
                            Model.ShipTo = item.ShipTo;
                        }
                    }
                    // Each added order is attached to the model and then reloaded with its lines.
                    // Every sales order line becomes a new invoice line that copies the
                    // description, quantity, unit value, unit and tax code.
                    e.NewItems.OfType<SalesOrder>().ToList().ForEach(x =>
                    {
                        Model.SalesOrders.Add(x);
                        // The include path loads each line's Product, which CreateLine needs to
                        // build the invoice line.
                        var so = SalesOrders.GetItemById(x.Id, "SalesOrderLines.Product");

                        so.SalesOrderLines.ToList().ForEach(y =>
                        {
                            var invoiceLineVM = InvoiceLines.CreateLine(y.Product);
                            invoiceLineVM.Model.Description = y.Description;
                            invoiceLineVM.Model.Quantity = y.Quantity;
                            invoiceLineVM.Model.UnitValue = y.UnitValue;
                            invoiceLineVM.Model.Unit = y.Unit;
                            invoiceLineVM.Model.TaxChargeCode = y.TaxChargeCode;
                            // This tag is the only link back to the order. The Remove branch
                            // matches lines on the SalesOrderId dynamic property, so lines lacking
                            // it are never removed with an order.
                            invoiceLineVM.Model.Extension.SalesOrderId = so.Id;
                        });
                    });

                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    e.OldItems.OfType<SalesOrder>().ToList().ForEach(x =>
                    {
                        Model.SalesOrders.Remove(x);

                        // The matches are copied to a list before any removal, so InvoiceLines is
                        // not changed while it is being enumerated. Lines entered by hand have no
                        // SalesOrderId and are kept.
                        var removedInvoiceLines = InvoiceLines.InvoiceLines.Where(y => y.Model.Dynamic.ContainsProperty("SalesOrderId")
                            && y.Model.Dynamic.GetProperty<int>("SalesOrderId") == x.Id).ToList();

                        removedInvoiceLines.ForEach(y => { InvoiceLines.Remove(y); });
                    });
                }
            }

            // No is the 1-based position. For example, removing the middle of three lines
            // renumbers the remaining two as 1 and 2.
            InvoiceLines.InvoiceLines.ToList().ForEach(x => { x.Model.No = InvoiceLines.InvoiceLines.IndexOf(x) + 1; });
            InvoiceLines.UpdateTotal();
        }

        public ActionWindowVM ActionWindow { get; set; }

        /// <summary>
        /// Subscribes to the item-confirm events, reads the feature flags and builds FormExtensions
        /// in a fixed order (barcode search, work-in-progress fill, multi-currency, attachments,
        /// recurring). The ExtensionRegistry then gets the final say over that list.
        /// </summary>
        public InvoiceEditVM(IUnityContainer container, IEventAggregator eventService, IConfigurationManager configurationManager,
            ExtensionRegistry eFR)
        {
            FormExtensions = new List<IFormExtension>();

            eventService.GetEvent<ItemConfirmEvent<Customer>>().Subscribe(customerConfirmed);
            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(productConfirmed);
            eventService.GetEvent<ItemConfirmEvent<Stock>>().Subscribe(stockConfirmed);
            eventService.GetEvent<ItemConfirmEvent<PaymentTerm>>().Subscribe(paymentTermConfirmed);
            eventService.GetEvent<ItemConfirmEvent<SalesOrder>>().Subscribe(salesOrderConfirmed);

            // SalesPersonSelection is created only here and only when the feature is enabled, so
            // code elsewhere must guard against null.
            if (configurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.Enable))
            {
                SalesPersonSelection = container.Resolve<SalesPersonSelectionVM>();
            }

            includes = new string[] { "InvoiceLines", "SalesOrders" };

            EnableRecurringInvoice = configurationManager.Set<CRMConfiguration>().Get(x => x.Invoicing.EnableRecurring);
            SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.RecordSerialInDescription);
            ProcessInventory = configurationManager.Set<CRMConfiguration>().Get(x => x.Invoicing.ProcessInventory);
            // MultiLocation is read only when inventory is processed. Otherwise it stays false,
            // and the store check in preSave never fires.
            if (ProcessInventory)
                MultiLocation = configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.MultipleLocation);
            EnableMultiCurrency = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.MultipleCurrency.Enable);
            EnableAttachment = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Attachment.Enable);
            EnableNote = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Note.Enable);
            EnableBarcodeSerialSearch = configurationManager.Set<CRMConfiguration>().Get(x => x.Invoicing.BarcodeSerialSearch);
            EnableWorkInProgressAutoFill = configurationManager.Set<CRMConfiguration>().Get(x => x.Invoicing.WorkInProgressAutoFill);
            EnableSalesOrder = configurationManager.Set<CRMConfiguration>().Get(x => x.SalesOrder.Enable);

            if (EnableBarcodeSerialSearch)
            {
                var barcodeSerialSearchExtension = container.Resolve<BarcodeSerialSearchExVM>();
                FormExtensions.Add(barcodeSerialSearchExtension);
            }

            if (EnableWorkInProgressAutoFill)
            {
                var wipAutoFillExtension = container.Resolve<WorkInProgressAutoFillExVM>();
                FormExtensions.Add(wipAutoFillExtension);
            }

            if (EnableMultiCurrency)
            {
                var multiCurrency = container.Resolve<MultiCurrencyVM>();
                // Choosing a foreign currency resets the summary's currency and recomputes the
                // summary from the model's lines.
                multiCurrency.ForeignCurrencySelected += multiCurrency_ForeignCurrencySelected;
                FormExtensions.Add(multiCurrency);
            }

            if (EnableAttachment)
            {
                var attachments = container.Resolve<AttachmentsVM>();
                FormExtensions.Add(attachments);
            }

            if (EnableRecurringInvoice)
            {
                var recurringInvoice = container.Resolve<RecurringDocumentVM>();
                this.FormExtensions.Add(recurringInvoice);
            }

            // The list returned by RetrieveExtensions replaces the one built above. Every later
            // extension loop sees only what it returns.
            FormExtensions = eFR.RetrieveExtensions(GetType(), FormExtensions);

            // This is created last, yet it must exist before InvoiceLines is injected, because
            // that setter copies ActionWindow's delegates.
            ActionWindow = new ActionWindowVM();
        }

        private CustomerSearchVM customerSearch;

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

        /// <summary>
        /// Installed as CustomerSearch.CreateAction. It opens CustomerEditV in "new" mode and
        /// passes only the non-empty customer fields already typed on the invoice as query values,
        /// under the keys name, contactperson, phone, address and shippingaddress.
        /// </summary>
        private void createCustomer()
        {
            UriQuery query = new UriQuery();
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

        /// <summary>
        /// Raised by MultiCurrencyVM. The summary is rebuilt from Model.InvoiceLines so that totals
        /// show in the chosen currency.
        /// </summary>
        private void multiCurrency_ForeignCurrencySelected(Currency currencySelected)
        {
            InvoiceLines.Summary.SetCurrency(currencySelected);
            InvoiceLines.Summary.UpdateSummary(Model.InvoiceLines.ToList());
        }

        public bool EnableRecurringInvoice { get; set; }
        public bool SerialInDescription { get; set; }
        public bool ProcessInventory { get; set; }
        public bool MultiLocation { get; set; }
        public bool EnableMultiCurrency { get; set; }
        public bool EnableAttachment { get; set; }
        public bool EnableNote { get; set; }

        public bool EnableBarcodeSerialSearch { get; set; }
        public bool EnableWorkInProgressAutoFill { get; set; }

        public bool EnableSalesOrder { get; set; }

        /// <summary>
        /// A confirmed stock item either adds to the first line that already has its product, or
        /// starts a new line. Only the first serial of the stock item is considered. Example: a
        /// line with Serials ["A"] and quantity 1 becomes ["A","B"] with quantity 2 for serial "B",
        /// and confirming "A" again changes nothing.
        /// </summary>
        private void stockConfirmed(Stock item)
        {
            if (!HandleEvent)
                return;
            if (InvoiceLines.InvoiceLines.Any(x => x.Model.ProductId != null && x.Model.ProductId.Value == item.ProductId))
            {
                var existingLine = InvoiceLines.InvoiceLines.First(x => x.Model.ProductId != null && x.Model.ProductId.Value == item.ProductId);
                if (item.Serials.Any() &&
                existingLine.Model.Dynamic.GetProperty<List<string>>("Serials") != null &&
                existingLine.Model.Dynamic.GetProperty<List<string>>("Serials").Contains(item.Serials.First().Serial))
                {
                    return;
                }

                var serials = existingLine.Model.Dynamic.GetProperty<List<string>>("Serials");
                if (serials == null)
                    serials = new List<string>();
                // A stock item with no serials still raises the quantity by one, and the line's
                // serial list stays unchanged, or empty if it had none.
                if (item.Serials.Any())
                {
                    serials.Add(item.Serials.First().Serial);
                }
                // A copy of the list is stored, so the list held by the line is replaced rather
                // than changed in place.
                existingLine.Model.Dynamic.SetProperty("Serials", serials.ToList());
                existingLine.Model.Quantity = existingLine.Model.Quantity + 1;
                return;
            }
            else
            {
                InvoiceLines.CreateLine(item);
            }
        }

        /// <summary>
        /// Only the confirmed term's name is kept, as free text in OtherPaymentTerm. The Term enum
        /// value is not changed.
        /// </summary>
        private void paymentTermConfirmed(PaymentTerm item)
        {
            if (!HandleEvent)
                return;
            Model.OtherPaymentTerm = item.Name;
        }

        /// <summary>
        /// Hands the confirmed order to the selection view model. Invoice lines appear only once
        /// the order reaches AddedSalesOrders and the collection handler runs.
        /// </summary>
        private void salesOrderConfirmed(SalesOrder item)
        {
            if (!HandleEvent)
                return;
            InvoiceSalesOrderSelection.SelectedSalesOrder = item;
        }

        /// <summary>
        /// With a line selected, the confirmed product replaces that line's product. With none
        /// selected, a new line is created for it.
        /// </summary>
        private void productConfirmed(Product product)
        {
            if (!HandleEvent)
                return;

            if (InvoiceLines.SelectedLine != null)
            {
                InvoiceLines.SelectedLine.SelectedProduct = product;
                InvoiceLines.SelectedLine.Model.ProductId = product.Id;
            }
            else
            {
                this.InvoiceLines.CreateLine(product);
            }
        }

        public Dictionary<string, string> PaymentTermList
        {
            get
            {
                return typeof(InvoicePaymentTerm).GetDescription();
            }
        }

        /// <summary>
        /// CustomerId is set before SelectedCustomer. The setter then copies the customer's details
        /// and runs the credit check.
        /// </summary>
        private void customerConfirmed(Customer item)
        {
            if (!HandleEvent)
                return;
            Model.CustomerId = item.Id;
            SelectedCustomer = item;
        }

        private Customer selectedCustomer;
        /// <summary>
        /// Every assignment, even of the same customer, reruns confirmCustomer and so the credit
        /// check and its alert. Assigning null clears the contact fields and sets the term to COD.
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

        /// <summary>
        /// Contact and address fields are always overwritten. The term-related values are copied
        /// only when the customer's dynamic data holds them, so a customer without them leaves the
        /// invoice's current values in place.
        /// </summary>
        private void confirmCustomer(Customer item)
        {
            Model.CustomerContactPerson = item.ContactPerson;
            Model.BillTo = item.Address;
            Model.CustomerFax = item.Fax;
            Model.CustomerPhone = item.PhonePrimary;
            Model.CustomerEmail = item.Email;
            Model.ShipTo = item.ShippingAddress;
            if (item.Dynamic.ContainsProperty("InvoiceTermsParameter"))
                Model.InvoiceTermsParameter = (int?)item.Extension.InvoiceTermsParameter;
            if (item.Dynamic.ContainsProperty("InvoiceTermsDueOnDate"))
                Model.DueOnDate = (DateTime?)item.Extension.InvoiceTermsDueOnDate;
            if (item.Dynamic.ContainsProperty("OtherPaymentTerm"))
                Model.OtherPaymentTerm = item.Extension.OtherPaymentTerm;
            // OtherPaymentTerm is copied before Term is set. With that order, a customer whose
            // term is Others and who has its own term text does not cause the Term setter to
            // navigate to PaymentTermsV.
            if (item.Dynamic.ContainsProperty("PaymentTerm"))
                Term = (InvoicePaymentTerm)item.Extension.PaymentTerm;

            checkCreditLimit(item);
        }

        /// <summary>
        /// CustomerId and CustomerName are not touched here. Only the contact and address fields
        /// and the payment term are reset.
        /// </summary>
        private void resetCustomer()
        {
            Model.CustomerContactPerson = string.Empty;
            Model.BillTo = string.Empty;
            Model.CustomerFax = string.Empty;
            Model.CustomerPhone = string.Empty;
            Model.CustomerEmail = string.Empty;
            Model.ShipTo = string.Empty;
            // Clearing the customer resets the payment term to COD.
            Model.PaymentTerm = InvoicePaymentTerm.COD;
            Term = InvoicePaymentTerm.COD;
        }

        /// <summary>
        /// Set to true when the most recent credit check found the balance above the customer's
        /// limit. It is reset at the start of every check.
        /// </summary>
        private bool limitReached;

        /// <summary>
        /// A CreditLimit of zero skips the check entirely. Otherwise the last statement-of-account
        /// item's Balance is compared with the limit. Example: with a limit of 1000, a balance of
        /// 1200 raises the alert and sets limitReached, while a balance of exactly 1000 does not,
        /// because the test is strictly greater. The amounts are shown in the current culture's
        /// currency format.
        /// </summary>
        private void checkCreditLimit(Customer item)
        {
            limitReached = false;
            var creditLimit = item.Dynamic.GetProperty<decimal>("CreditLimit");
            if (creditLimit != 0)
            {
                var read = CustomerStatementofAccountItems.Query(new CustomerStatementofAccountItemQueryModel
                {
                    CustomerId = item.Id,
                });

                var accounts = read.List.LastOrDefault();
                if (accounts != null)
                {
                    //Customer All Accounts balance
                    if (accounts.Balance > creditLimit)
                    {
                        InteractionService.Raise(new Alert
                        {
                            Title = "Customer reaches limits",
                            Content = string.Format("Credit Limit: {0:c}, Current Balance: {1:c}", creditLimit, accounts.Balance)
                        });

                        limitReached = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returning false for a "copy" navigation makes Prism create a new view instead of reusing
        /// an open invoice view.
        /// </summary>
        public override bool IsNavigationTarget(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            if (navigationContext != null && !string.IsNullOrEmpty(navigationContext.Parameters["copy"]))
            {
                return false;
            }
            return base.IsNavigationTarget(navigationContext);
        }

        public InvoicePaymentTerm Term
        {
            get
            {
                // Without a model the term reads as COD, and a set changes only the property
                // notification.
                if (Model != null)
                {
                    return Model.PaymentTerm;
                }
                return InvoicePaymentTerm.COD;
            }
            set
            {
                if (Model != null)
                {
                    Model.PaymentTerm = value;
                    // Choosing Others while no custom term text is present opens PaymentTermsV.
                    // paymentTermConfirmed is what fills OtherPaymentTerm from a confirmed
                    // PaymentTerm.
                    if (Model.PaymentTerm == InvoicePaymentTerm.Others && string.IsNullOrEmpty(Model.OtherPaymentTerm))
                    {
                        NavigationService.RequestNavigateData(typeof(PaymentTermsV));
                    }
                }
                RaisePropertyChanged(() => Term);
            }
        }

        [Dependency]
        public IServiceBase<Quotation> Quotations { get; set; }


        /// <summary>
        /// After the base has loaded the model, the lines view is pointed at it. The "copy" and
        /// "quotationid" parameters are then applied, and the summary is refreshed last.
        /// </summary>
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (navigationContext != null)
            {
                InvoiceLines.Model = this.Model;
                InvoiceLines.UpdateTotal();

                if (!string.IsNullOrEmpty(navigationContext.Parameters["copy"]))
                {
                    // Marking the entity as added and zeroing its Id, serial, revision and
                    // document id makes the next save insert a new invoice dated today. Each line
                    // is likewise reset to Id 0 and marked added, so the original's lines stay
                    // untouched.
                    Model.EntityHandler.MarkAsAdded();
                    Model.Id = 0;
                    Model.Document.Serial = 0;
                    Model.Document.Revision = 0;
                    Model.Document.DocumentId = null;
                    Model.Audit.CreatedBy = null;
                    
                    Model.Document.Date = DateTime.Today;

                    Model.InvoiceLines.ToList().ForEach(x =>
                        {
                            x.Id = 0;
                            x.EntityHandler.MarkAsAdded();
                        });
                }

                if (!string.IsNullOrEmpty(navigationContext.Parameters["quotationid"]))
                {
                    var quotationId = navigationContext.Parameters["quotationid"];
                    var quotation = Quotations.GetItem(quotationId, "QuotationLines");
                    // The converted quotation replaces Model, so InvoiceLines has to be pointed at
                    // the new instance below. A "copy" parameter applied earlier is discarded with
                    // the old model.
                    Model = QuotationInvoiceConverter.Convert(quotation);

                    if (ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.CurrentStoreId) != 0)
                    {
                        Model.StoreId = ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.CurrentStoreId);
                    }
                    InvoiceLines.Model = this.Model;

                    if (Model.CustomerId != null)
                    {
                        var customer = Customers.GetItemById(Model.CustomerId.Value);
                        // The credit check is called directly rather than through
                        // SelectedCustomer. That keeps the contact and address values that came
                        // from the quotation.
                        checkCreditLimit(customer);
                    }
                }

                if (InvoiceLines != null && InvoiceLines.Summary != null && Model != null)
                {
                    InvoiceLines.Summary.UpdateSummary(this.Model.InvoiceLines.ToList());
                    // The summary is rebuilt from the model's lines and the tax table recorded on
                    // the invoice, so an existing invoice shows its saved tax table.
                    InvoiceLines.Summary.SetTaxTable(Model.TaxTableUsedId);
                }
            }

        }

        /// <summary>
        /// Each failed check shows an error and returns false with isNew left false, before the
        /// base pre-save runs. Only after all checks pass are the summary, status, revision flag,
        /// line order and dynamic data written into the model.
        /// </summary>
        protected override bool preSave(out bool isNew)
        {
            int currentBranchId = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.CurrentBranchId);
            if (currentBranchId > 0)
            {
                if (!Model.BranchId.HasValue) Model.BranchId = currentBranchId;
            }

            isNew = false;
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Customer.RequiredCustomerInput))
            {
                if (Model != null && string.IsNullOrEmpty(Model.CustomerName))
                {
                    InteractionService.Error("Please fill in Customer Name", null);
                    isNew = false;
                    return false;
                }
            }

            if (SalesPersonSelection != null)
            {
                if (Model.SalesPersonId != null)
                {
                    // SalesPersonId must match exactly one entry in SalesPersonList, because
                    // Single throws when there are none or several.
                    this.Model.SalesPersonName = SalesPersonSelection.SalesPersonList.Single(x => x.Item1 == this.Model.SalesPersonId).Item2;
                }

            }

            if (MultiLocation)
            {
                if (Model.StoreId == null)
                {
                    InteractionService.Error("Please select a Store", "Store is missing");                    
                    return false;
                }
            }

            // Any line whose SerialQuantityRequired is zero or below blocks the save, whether the
            // invoice is new or existing.
            if (InvoiceLines.InvoiceLines.Any(x => x.SerialQuantityRequired <= 0))
            {
                InteractionService.Error("Not enough quantity to deliver.", "Quantity Error");
                return false;
            }

            if (Model.Id == 0 && ProcessInventory)
            {
                // Applies only to new invoices that process inventory. A line quantity above the
                // known current quantity blocks the save, for example 5 against 3, while lines
                // with no current quantity always pass.
                if (InvoiceLines.InvoiceLines.Any(x => (x.CurrentQuantity != null && (x.Model.Quantity > x.CurrentQuantity))))
                {
                    InteractionService.Error("Not enough quantity to deliver.", "Quantity Error");
                    return false;
                }

            }
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Report.EnableCurrentQuantityInItemInquiry))
            {
                // Update Current QTY
                InvoiceLines.InvoiceLines.ToList()
                .ForEach(x =>
                {
                    // The on-hand figure shown by each line's QuantityExtensionVM is copied into
                    // the line model, so it goes into the model along with the rest of the
                    // invoice.
                    var extensionExVM = x.Extensions.Where(y => y.ViewModel is QuantityExtensionVM).FirstOrDefault();
                    if (extensionExVM != null && extensionExVM.ViewModel is QuantityExtensionVM)
                    {
                        x.Model.CurrentQuantity = (extensionExVM.ViewModel as QuantityExtensionVM).CurrentQuantity;
                    }
                });
            }

            // The summary's tax table and items live in InvoiceLines.Summary, so they must be
            // copied into the model before it is handed to the base pre-save.
            Model.TaxTableUsedId = InvoiceLines.Summary.CurrentTaxTableId;
            Model.Summary = InvoiceLines.Summary.Items;

            var preSaveSuccessful = base.preSave(out isNew);

            // A new invoice is saved with status Open. Edits to any invoice that is not a draft
            // bump the document revision.
            if (IsNew) Model.Status = InvoiceStatus.Open;
            else if (Model.Status != InvoiceStatus.Draft)
                Model.Document.UpdateRevision = true;

            // Order is the 0-based position, unlike the 1-based No. For example, three lines get
            // Order 0, 1 and 2 and No 1, 2 and 3.
            foreach (var line in Model.InvoiceLines)
            {
                line.Order = Model.InvoiceLines.ToList().IndexOf(line);
            }

            // Serializes each line's dynamic properties, such as Serials and SalesOrderId, into
            // the line entity.
            Model.InvoiceLines.ToList().ForEach(x => x.Dynamic.Serialize());
            return preSaveSuccessful;
        }

        #region Delivery Note
        private bool issueDeliveryNote;
        [Dependency]
        public IServiceBase<DocumentControl> DocumentControls { get; set; }

        /// <summary>
        /// A closed invoice always reports false, whatever was stored. The getter reads
        /// Model.Status, so it needs a model.
        /// </summary>
        public bool IssueDeliveryNote
        {
            get
            {
                if (Model.Status == InvoiceStatus.Closed)
                {
                    return false;
                }
                return issueDeliveryNote;
            }
            set
            {
                issueDeliveryNote = value;
                RaisePropertyChanged(() => IssueDeliveryNote);
            }
        }


        #endregion Delivery Note

        #region Preview

        private DelegateCommand previewCommand;
        public ICommand PreviewCommand
        {
            get
            {
                return this.previewCommand ?? (this.previewCommand = new DelegateCommand(this.Preview, this.CanPreview));
            }
        }

        /// <summary>
        /// Shows the live model, not a copy, as a preview. The summary copied into Model here stays
        /// there after the preview.
        /// </summary>
        private void Preview()
        {
            //Set current summary item into Model
            Model.Summary = InvoiceLines.Summary.Items;

            // The placeholder document id is written to the live model itself, not to a copy, and
            // the document id is put back once the preview is requested.
            var documentId = Model.DocumentId;
            Model.DocumentId = "***PREVIEW***";

            DocumentViewData viewData = new DocumentViewData();
            viewData.Data.Id = Model.Id;
            viewData.Data.Model = this.Model;
            viewData.Data.IsPreview = true;
            viewData.DocumentName = "Preview";
            NavigationService.RequestDocument(typeof(Invoice), viewData);
            Model.DocumentId = documentId;
        }

        private bool CanPreview()
        {
            return true;
        }

        #endregion Preview

        #region Draft

        private DelegateCommand saveAsDraftCommand;

        public ICommand SaveAsDraftCommand
        {
            get
            {
                return this.saveAsDraftCommand ?? (this.saveAsDraftCommand = new DelegateCommand(this.SaveAsDraft, this.CanSaveAsDraft));
            }
        }

        /// <summary>
        /// Runs the full preSave for its checks and model preparation. It then forces Status to
        /// Draft and turns off the revision bump, undoing the Open status or revision update that
        /// preSave chose. Both are set before the success test, so a failed check also leaves the
        /// model marked Draft.
        /// </summary>
        private void SaveAsDraft()
        {
            bool isNew;

            var preSaveSuccessful = preSave(out isNew);

            Model.Status = InvoiceStatus.Draft;
            Model.Document.UpdateRevision = false;
            if (!preSaveSuccessful)
                return;

            // saving, and with it every extension's SavingModel, runs on a pool thread. The
            // continuation is scheduled on the synchronization context captured here, so
            // notifications, the modification baseline, the refresh event and view removal happen
            // on that context.
            Task.Factory.StartNew(() => saving(this.Model))
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        ExceptionManager.HandleException(task.Exception, "GrasslandPolicy");
                        showSaveError();
                    }
                    else
                    {
                        if (isNew)
                        {
                            InteractionService.Success(string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Create_Content,
                                ItemIdentifier(this.Model)), string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Create_Title, ItemName));
                        }
                        else
                        {
                            InteractionService.Success(string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Update_Title,
                                ItemIdentifier(this.Model)), string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Update_Title, ItemName));
                        }
                        // Resetting the baseline to the saved model keeps the modification checker
                        // from treating the just-saved draft as unsaved changes.
                        modificationChecker.SetOriginal(this.Model);
                        RaisePropertyChanged(() => ViewName);
                        EventService.GetEvent<RefreshEvent<Invoice>>().Publish(this.Model);
                        IsBusy = false;
                        NavigationService.RemoveActionView(this);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private bool CanSaveAsDraft()
        {
            return true;
        }
        #endregion Draft


        private DelegateCommand previewInvoiceCommand;
        public ICommand PreviewInvoiceCommand
        {
            get
            {
                return this.previewInvoiceCommand ?? (this.previewInvoiceCommand = new DelegateCommand(this.PreviewInvoice));
            }
        }

        /// <summary>
        /// Unlike Preview, this works on a clone, so the placeholder document id, the processed
        /// date placeholders and the summary never reach the live model.
        /// </summary>
        private void PreviewInvoice()
        {
            var clone = EntityCloner.Clone(Model);
            DatePlaceholderProcessor.Process(clone, DateTime.Today);

            clone.Summary = InvoiceLines.Summary.Items;

            clone.DocumentId = "***PREVIEW***";

            DocumentViewData viewData = new DocumentViewData();
            viewData.Data.Id = clone.Id;
            viewData.Data.Model = clone;
            viewData.Data.IsPreview = true;
            viewData.DocumentName = "Preview";
            NavigationService.RequestDocument(typeof(Invoice), viewData);
        }


        /// <summary>
        /// An empty line list fails at once, while a null list skips the line checks. Any stops at
        /// the first line whose Validate fails, so later lines are not validated in that pass.
        /// </summary>
        protected override bool validate()
        {
            if (InvoiceLines.InvoiceLines != null && !InvoiceLines.InvoiceLines.Any())
            {
                return false;
            }
            if (InvoiceLines.InvoiceLines != null)
            {
                if (InvoiceLines.InvoiceLines.Any(x => !x.Validate()))
                {
                    return false;
                }
            }
            return base.validate();
        }


        protected override bool postSave(Task<Invoice> task, bool isNew)
        {
            var saveResult = base.postSave(task, isNew);
            if (saveResult)
            {
                // Extensions are told about the save only when the base post-save reports success.
                FormExtensions.ForEach(x => x.ModelSaved<Invoice>(Model));
            }

            if (Model.QuotationId != null)
            {
                // For a new invoice created from a quotation, the quotation is reloaded, set to
                // Converted and submitted back through the Quotations service.
                if (isNew)
                {
                    var quotation = Quotations.GetItemById(Model.QuotationId.Value);
                    quotation.Status = QuotationStatus.Converted;
                    Quotations.Submit(quotation);
                }
            }

            return saveResult;
        }

        /// <summary>
        /// Each extension can alter the model before the base saves it. In SaveAsDraft this runs on
        /// the background task.
        /// </summary>
        protected override Invoice saving(Invoice model)
        {
            FormExtensions.ForEach(x => x.SavingModel<Invoice>(model));
            return base.saving(model);
        }
       
        protected override void modelCreated(UriQuery query)
        {
            // A new invoice defaults to the configured current store when that setting is
            // non-zero.
            if (ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.CurrentStoreId) != 0)
            {
                Model.StoreId = ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.CurrentStoreId);
            }

            FormExtensions.ForEach(x => x.SetModel(Model));
        }

        /// <summary>
        /// Detaches the handler from the outgoing model, so a model that is later replaced stops
        /// forwarding changes to the line extensions.
        /// </summary>
        protected override void onModelChanging(Invoice model)
        {
            if (model != null)
            {
                model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(model_PropertyChanged);
            }
        }

        protected override void onModelChanged(Invoice model)
        {
            if (model != null)
            {
                model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(model_PropertyChanged);
            }

            // When sales persons are linked to users and enabled, each model change sets
            // SalesPersonId to the first entry in the list, replacing any earlier value. Enable is
            // tested first, which keeps the null SalesPersonSelection from being read when the
            // feature is off.
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.LinkUser))
            {
                if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.Enable) &&
                    SalesPersonSelection.SalesPersonList.Any())
                {
                    Model.SalesPersonId = SalesPersonSelection.SalesPersonList.FirstOrDefault().Item1;
                }
            }

            if (InvoiceSalesOrderSelection != null)
            {
                InvoiceSalesOrderSelection.AddedSalesOrders.CollectionChanged -= AddedSalesOrders_CollectionChanged;
                // The handler moves from the old collection to a new one built from the model's
                // existing orders. Building an ObservableCollection from a sequence raises no Add
                // event, so orders already on the invoice do not generate lines again.
                InvoiceSalesOrderSelection.AddedSalesOrders = new System.Collections.ObjectModel.ObservableCollection<SalesOrder>(Model.SalesOrders);
                InvoiceSalesOrderSelection.AddedSalesOrders.CollectionChanged += AddedSalesOrders_CollectionChanged;
            }

            // Every extension gets the new model. Those that also implement
            // IFormViewModelExtension get this view model as well.
            FormExtensions.ForEach(x =>
            {
                x.SetModel(Model);
                if (x is IFormViewModelExtension)
                {
                    (x as IFormViewModelExtension).SetViewModel(this);
                }
            });

            if (model != null)
            {
                CustomFields.SetModel(model);
            }
        }

        /// <summary>
        /// Relays the name of each changed invoice property to every extension of every line, so
        /// line extensions can react to header changes.
        /// </summary>
        void model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (InvoiceLines.InvoiceLines != null)
            {
                InvoiceLines.InvoiceLines.SelectMany(x => x.Extensions).ToList().ForEach(x => { x.ViewModel.ModelPropertyChanged(e.PropertyName); });
            }
        }

        /// <summary>
        /// Runs for an existing invoice. Besides handing the model to all extensions, it restores
        /// the foreign currency and, for recurring invoices only, the stored recurrence parameters.
        /// SingleOrDefault throws if the list holds more than one extension of either type.
        /// </summary>
        protected override void modelRetrieved(UriQuery query)
        {
            FormExtensions.ForEach(x => x.SetModel(Model));

            var foreignCurrencyEx = FormExtensions.OfType<MultiCurrencyVM>().SingleOrDefault();
            if (foreignCurrencyEx != null)
            {
                foreignCurrencyEx.SetForeignCurrency(Model.Currency.ForeignCurrencyId);
            }

            var recurringInvoice = FormExtensions.OfType<RecurringDocumentVM>().SingleOrDefault();
            if (recurringInvoice != null && Model.Status == InvoiceStatus.Recurring)
            {
                recurringInvoice.SetParameters(Model.Dynamic.GetProperty<RecurringDocumentParameter>("Recurring"));
            }
        }


        /// <summary>
        /// Assigned only in the constructor, first to the locally built list and then to the
        /// registry's result.
        /// </summary>
        public List<IFormExtension> FormExtensions { get; private set; }

        public bool HasExtension
        {
            get
            {
                // False both when the list is null and when it is empty.
                return FormExtensions != null ? FormExtensions.Any() : false;
            }
        }
    }
}
