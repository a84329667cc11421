/*
 * Drives the purchase order edit screen: it routes picks from other views (vendor, product,
 * purchase item, branch, stock-on-request) into the order model and its lines view model, and
 * reads configuration flags that switch optional behaviour on or off. The form extensions list is
 * shared state: the model and this view model are handed to each extension on model change, and
 * each extension is notified before and after a save. The save overrides check serials, item codes
 * and the store; they number and serialize lines, submit stock processing and can move the status
 * to Received. A serial generator created by the auto-generate command is kept so that saving can
 * persist it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
namespace GarbeZo.Applications
{
    [AutoCommands]
    public class PurchaseOrderEditVM : GrasslandEditVM<PurchaseOrder>
    {
        [Dependency]
        public PurchaseOrderLinesVM PurchaseOrderLines { get; set; }

        /// <summary>
        /// Backing field for VendorSearch, whose setter wires the search's create action to this
        /// view model.
        /// </summary>
        private VendorSearchVM vendorSearch;
        [Dependency]
        public VendorSearchVM VendorSearch
        {
            get { return vendorSearch; }
            set
            {
                vendorSearch = value; 
                if (vendorSearch != null)
                {
                    // Gives the vendor search a way to open a new vendor form filled in from the
                    // vendor fields already on the order.
                    vendorSearch.CreateAction = create;
                }
            }
        }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

       
        [Dependency]
        public IServiceBase<StockProcessDTO> StockProcessDTOs { get; set; }

        private CompanyBranch selectedBranch;
   

        [Dependency]
        public CustomFieldsVM CustomFields { get; set; }

        private Vendor selectedVendor;

        private DelegateCommand addCommand;

        /// <summary>
        /// The list built in the constructor is later replaced by the one the extension registry
        /// returns, so this initial instance does not outlive construction.
        /// </summary>
        private List<IFormExtension> formExtensions = new List<IFormExtension>();
        [RaiseChanged] public bool QuickSerialGeneration { get; set; }
        public BranchSelectionVM BranchSelection { get; set; }
        public bool ProcessInventory { get; set; }
        [RaiseChanged] public bool MultipleLocation { get; set; }
        public bool EnablePayment { get; set; }
        public bool EnableShipTo { get; set; }
        public bool BrachAddressSelection { get; set; }
        public bool EnableExpectedArrivalDate { get; set; }
        public bool EnableDirectPurchaseOption { get; set; }
        public string UnitValueFormat { get; set; }
        public bool ItemCodeRestriction { get; set; }
        /// <summary>
        /// Stored on the lines view model rather than here, so it reads false until
        /// PurchaseOrderLines has been injected.
        /// </summary>
        public bool DirectPurchase
        {
            get
            {
                return PurchaseOrderLines == null ? false : PurchaseOrderLines.DirectPurchase;       
            }
            set
            {
                if (PurchaseOrderLines != null)
                {
                    PurchaseOrderLines.DirectPurchase = value;
                    // Turning direct purchase on reloads the location and quick-serial flags even
                    // when ProcessInventory is off; turning it off leaves both flags as they were.
                    if (PurchaseOrderLines.DirectPurchase)
                    {
                        MultipleLocation = ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation);
                        QuickSerialGeneration = ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.QuickSerialGeneration);
                    }
                }
            }
        }

        /// <summary>
        /// Each subscribed handler below returns early unless the base class's HandleEvent is true,
        /// except the two refresh handlers, which always run.
        /// </summary>
        public PurchaseOrderEditVM(IUnityContainer container, IEventAggregator eventService, IConfigurationManager configurationManager,ExtensionRegistry eFR)
        {
            eventService.GetEvent<ItemConfirmEvent<Vendor>>().Subscribe(vendorConfirmed);
            eventService.GetEvent<ItemConfirmEvent<PurchaseItem>>().Subscribe(purchaseItemConfirmed);
            eventService.GetEvent<RefreshEvent<PurchaseItem>>().Subscribe(purchaseItemRefreshed);
            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(productConfirmed);           
            eventService.GetEvent<ItemConfirmEvent<StockOnRequest>>().Subscribe(stockOnRequestConfirmed);

            eventService.GetEvent<RefreshEvent<Product>>().Subscribe(productRefreshed);
            eventService.GetEvent<ItemConfirmEvent<CompanyBranch>>().Subscribe(companyBranchConfirmed);


            // Sets the base class's includes to the single name PurchaseOrderLines.
            includes = new string[] { "PurchaseOrderLines" };
            if (configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Attachment.Enable))
            {
                formExtensions.Add(container.Resolve<AttachmentsVM>());
            }

            if (configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.MultipleCurrency.Enable))
            {
                var multiCurrency = container.Resolve<MultiCurrencyVM>();
                multiCurrency.ForeignCurrencySelected += multiCurrency_ForeignCurrencySelected;
                formExtensions.Add(multiCurrency);
            }


            // MultipleLocation and QuickSerialGeneration are loaded here only when inventory
            // processing is on; otherwise they stay false until direct purchase is enabled.
            ProcessInventory = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.ProcessInventory);
            if (ProcessInventory)
            {
                MultipleLocation = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation);
                QuickSerialGeneration = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.QuickSerialGeneration);
            }
            EnablePayment = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.PurchasePayment.Enable);
            EnableShipTo = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.EnableShipTo);
            BrachAddressSelection = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.BranchShipAddressSelection);
            // BranchSelection is resolved only when branch address selection is on, and it is left
            // null otherwise.
            if (BrachAddressSelection)
            {
                BranchSelection = container.Resolve<BranchSelectionVM>();
            }
            EnableExpectedArrivalDate = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.EnableExpectedArrivalDate);
            EnableDirectPurchaseOption = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.EnableDirectPurchaseOption);
            ItemCodeRestriction = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.ItemCodeRestriction);
            // The current extension list is passed in through FormExtensions, and whatever list
            // the registry returns becomes the field used from here on.
            formExtensions = eFR.RetrieveExtensions(GetType(), FormExtensions);
        }


        private void companyBranchConfirmed(CompanyBranch item)
        {
            if (!HandleEvent)
            {
                return;
            }
            // Going through SelectedBranch also copies the branch address into ShipTo.
            SelectedBranch = item;
            Model.BranchId = item.Id;
        }



        private void multiCurrency_ForeignCurrencySelected(Currency currencySelected)
        {
            // The currency is set before the totals are recomputed from the model's current lines.
            PurchaseOrderLines.Summary.SetCurrency(currencySelected);
            PurchaseOrderLines.Summary.UpdateSummary(Model.PurchaseOrderLines.ToList(), null,
    null);
        }

        private void productConfirmed(Product item)
        {
            if (!HandleEvent)
            {
                return;
            }

            // A selected line whose item code is still empty is filled in place; otherwise a new
            // line is appended and linked to the product.
            if (PurchaseOrderLines.SelectedLine != null && string.IsNullOrEmpty(PurchaseOrderLines.SelectedLine.Model.Item))
            {
                PurchaseOrderLines.SelectedLine.Model.Item = item.ItemCode;
            }
            else
            {
                // The line number follows the count, so with two existing lines the new line gets
                // No 3.
                var line = new PurchaseOrderLine { No = Model.PurchaseOrderLines.Count + 1, Item = item.ItemCode };
                var lineVM = PurchaseOrderLines.AddLine(line);
                PurchaseOrderLines.LinkItem(lineVM);
            }


        }

        private void purchaseItemConfirmed(PurchaseItem item)
        {
            if (!HandleEvent)
            {
                return;
            }

            // Same fill-or-append rule as productConfirmed, but it uses the purchase item's
            // OrderCode as the item code.
            if (PurchaseOrderLines.SelectedLine != null && string.IsNullOrEmpty(PurchaseOrderLines.SelectedLine.Model.Item))
            {
                PurchaseOrderLines.SelectedLine.Model.Item = item.OrderCode;
            }
            else
            {
                var line = new PurchaseOrderLine { No = Model.PurchaseOrderLines.Count + 1, Item = item.OrderCode };
                var lineVM = PurchaseOrderLines.AddLine(line);
                PurchaseOrderLines.LinkItem(lineVM);
            }

        }

        private void purchaseItemRefreshed(PurchaseItem item)
        {
            // Lines already tied to this purchase item by id are relinked first, then untied lines
            // whose item text equals the OrderCode; ToList is needed because ForEach is a List
            // method.
            PurchaseOrderLines.PurchaseOrderLines.Where(x => x.Model.PurchaseItemId.HasValue && x.Model.PurchaseItemId.Value == item.Id).ToList().ForEach(x => PurchaseOrderLines.LinkItem(x));
            PurchaseOrderLines.PurchaseOrderLines.Where(x => !x.Model.PurchaseItemId.HasValue && x.Model.Item == item.OrderCode).ToList().ForEach(x => PurchaseOrderLines.LinkItem(x));
            // Totals are recomputed once, after both relink passes.
            PurchaseOrderLines.UpdateTotal();
        }

        private void productRefreshed(Product item)
        {
            // Same two relink passes as purchaseItemRefreshed, matching by ProductId and then by
            // ItemCode.
            PurchaseOrderLines.PurchaseOrderLines.Where(x => x.Model.ProductId.HasValue && x.Model.ProductId.Value == item.Id).ToList().ForEach(x => PurchaseOrderLines.LinkItem(x));
            PurchaseOrderLines.PurchaseOrderLines.Where(x => !x.Model.ProductId.HasValue && x.Model.Item == item.ItemCode).ToList().ForEach(x => PurchaseOrderLines.LinkItem(x));
            PurchaseOrderLines.UpdateTotal();
        }
        public CompanyBranch SelectedBranch
        {
            get { return selectedBranch; }
            set
            {
                selectedBranch = value;
                // A null branch clears the selection but leaves the current ShipTo untouched.
                if (selectedBranch != null)
                {
                    Model.ShipTo = selectedBranch.Address;
                }
                OnPropertyChanged("SelectedBranch");
            }
        }

        public Vendor SelectedVendor
        {
            get { return selectedVendor; }
            set
            {
                // Reassigning the same vendor does nothing, so contact fields the user edited are
                // not overwritten.
                if (selectedVendor == value)
                {
                    return;
                }
                selectedVendor = value;
                // Clearing the vendor empties the id and contact fields but keeps VendorName; a
                // non-null vendor copies contact fields only, without setting VendorId or
                // VendorName.
                if (selectedVendor == null)
                {
                    resetVendor();
                }
                else
                {
                    confirmVendor(selectedVendor);
                }

            }
        }
        private void vendorConfirmed(Vendor item)
        {
            if (!HandleEvent)
            {
                return;
            }

            // Name and id are set here because confirmVendor does not set them.
            Model.VendorName = item.Name;
            Model.VendorId = item.Id;
            confirmVendor(item);
        }

        private void confirmVendor(Vendor item)
        {
            Model.VendorContact = item.ContactPerson;
            Model.AttentionTo = item.Address;
            Model.VendorFax = item.Fax;
            Model.VendorPhone = item.PhonePrimary;
            Model.VendorEmail = item.Email;
        }

        private void resetVendor()
        {
            Model.VendorId = null;
            Model.VendorContact = string.Empty;
            Model.AttentionTo = string.Empty;
            Model.VendorFax = string.Empty;
            Model.VendorPhone = string.Empty;
            Model.VendorEmail = string.Empty;
        }

        /// <summary>
        /// Builds navigation parameters for a new vendor: "new" is always added, and each vendor
        /// field is added only when non-empty.
        /// </summary>
        private void create()
        {
            var query = new UriQuery();
            query.Add("new", "new");
            if (!string.IsNullOrEmpty(Model.VendorName)) query.Add("name", Model.VendorName);
            if (!string.IsNullOrEmpty(Model.VendorContact)) query.Add("contactperson", Model.VendorContact);
            if (!string.IsNullOrEmpty(Model.VendorPhone)) query.Add("phone", Model.VendorPhone);
            if (!string.IsNullOrEmpty(Model.AttentionTo)) query.Add("address", Model.AttentionTo);


            // Opens the vendor edit view with the query built above.
            this.NavigationService.RequestNavigateAction(typeof(VendorEditV), query);
        }


        public ICommand AddCommand
        {
            get { return addCommand ?? (addCommand = new DelegateCommand(Add)); }
        }

        private void Add()
        {
            Model.PurchaseOrderLines.Add(new PurchaseOrderLine
            {
                No = Model.PurchaseOrderLines.Count(x => x.No.HasValue) + 1
            });
        }

        protected override void onModelChanged(PurchaseOrder model)
        {
            // The lines view model shares the edited order, and each extension receives the model,
            // plus this view model when it implements IFormViewModelExtension.
            PurchaseOrderLines.Model = Model;
            formExtensions.ForEach(x =>
            {
                x.SetModel(Model);
                if (x is IFormViewModelExtension)
                {
                    (x as IFormViewModelExtension).SetViewModel(this);
                }
            });
            // Custom fields are bound only when the incoming model is not null.
            if (model != null)
            {
                CustomFields.SetModel(model);
            }
        }

        protected override void modelRetrieved(UriQuery query)
        {

            // SingleOrDefault throws if more than one MultiCurrencyVM is registered; with none,
            // the currency step is skipped.
            var summaryExtension = formExtensions.OfType<MultiCurrencyVM>().SingleOrDefault();
            if (summaryExtension != null)
            {
                summaryExtension.SetForeignCurrency(Model.Currency.ForeignCurrencyId);
            }
            var selectedBranchId = Model.BranchId;
            // Restores the selected branch from the stored BranchId through the branch selection's
            // search service, which also rewrites ShipTo from that branch.
            if (selectedBranchId != null) SelectedBranch = BranchSelection.BranchSearch.Service.GetItemById(Model.BranchId);
        }

        [Dependency]
        public IServiceBase<CompanyProfile> CompanyProfiles { get; set; }

        protected override void modelCreated(UriQuery query)
        {
            // Only the presence of the directPurchase key matters, not its value.
            if (query["directPurchase"] != null)
            {
                DirectPurchase = true;
                // A configured store id of zero means no default store, so StoreId is left unset.
                if (ConfigurationManager.Set<ERPConfiguration>().Get<int>(x => x.Inventory.CurrentStoreId) != 0)
                {
                    Model.StoreId = ConfigurationManager.Set<ERPConfiguration>().Get<int>(x => x.Inventory.CurrentStoreId);
                }
            }

            // When ship-to is enabled, a new order defaults ShipTo to the first company profile's
            // address, if any profile exists.
            if (Model != null && EnableShipTo)
            {
                if (CompanyProfiles.GetCollection().Any())
                {
                    Model.ShipTo = CompanyProfiles.GetCollection().First().Address;
                }
            }
        }

        public override string ItemName
        {
            get
            {
                // For example, a base name of "Purchase Order" is shown as "Direct Purchase Order"
                // while direct purchase is on.
                return (DirectPurchase ? "Direct " : "") + base.ItemName;
            }
            set
            {
                base.ItemName = value;
            }
        }
        /// <summary>
        /// Every early return must still assign the out parameter, so isNew is set to false before
        /// returning false.
        /// </summary>
        protected override bool preSave(out bool isNew)
        {
            if (PurchaseOrderLines.PurchaseOrderLines.Any(x=>x.Model.Dynamic.ContainsProperty("Serials")))
            {
                isNew = false;
                // Gathers the serials of every line into one list; for example, A, B and A give
                // three entries but two distinct ones, so the save is refused.
                var serialList = PurchaseOrderLines.PurchaseOrderLines.Where(x => x.Model.Dynamic.ContainsProperty("Serials")).
                    SelectMany(x => x.Model.Dynamic.GetProperty<List<string>>("Serials")).ToList();
                if (serialList.Distinct().Count() != serialList.Count)
                {
                    InteractionService.Error("Duplicate Serials detected.");
                    return false;
                }
            }

            if (ItemCodeRestriction)
            {
                // When item codes are restricted, any line with typed item text but no ProductId
                // blocks the save.
                if (PurchaseOrderLines.PurchaseOrderLines.Any(x => !string.IsNullOrEmpty(x.Model.Item) && !x.Model.ProductId.HasValue))
                {
                    isNew = false;
                    InteractionService.Error("Item Code must be from actual product.");
                    return false;
                }
            }

            if (MultipleLocation)
            {
                // With multiple locations enabled, a missing store shows a warning and stops the
                // save.
                if (Model.StoreId == null)
                {
                    InteractionService.Warning((string.Format("Please select a Store")), (string.Format("Store is Missing")));
                    isNew = false;
                    return false;

                }
            }

            // The tax table currently used by the summary is recorded on the order before the base
            // class prepares the save.
            Model.TaxTableUsedId = PurchaseOrderLines.Summary.CurrentTaxTableId;
            var success = base.preSave(out isNew);
            // New orders start in Open; saving an existing order flags its document for a
            // revision update.
            if (isNew)
            {
                Model.Status = PurchaseOrderStatus.Open;
            }
            else
            {
                Model.Document.UpdateRevision = true;
            }

            
            // Each line's Order becomes its zero-based position as found by IndexOf, so three
            // lines get 0, 1 and 2; its dynamic properties, including any Serials list, are
            // serialized as well.
            foreach (var item in Model.PurchaseOrderLines)
            {
                item.Order = Model.PurchaseOrderLines.ToList().IndexOf(item);
                item.Dynamic.Serialize();
                 
            }
            return success;
        }
        /// <summary>
        /// Extensions are told the model was saved only when the base post-save reports success.
        /// </summary>
        protected override bool postSave(System.Threading.Tasks.Task<PurchaseOrder> task, bool isNew)
        {
            var success = base.postSave(task, isNew);
            if (success)
            {
                formExtensions.ForEach(x => x.ModelSaved(Model));
            }
            return success;
        }
        protected override PurchaseOrder saving(PurchaseOrder model)
        {
            // Extensions get SavingModel before the base save runs, so their changes can reach the
            // saved model.
            formExtensions.ForEach(x => x.SavingModel(Model));
            var savedModel = base.saving(model);


            // serialGenerator is only set once the auto-generate command has run; otherwise
            // nothing is saved here.
            if (serialGenerator != null)
            {
                serialGenerator.Save();
            }

            // Inventory processing is requested only for orders still in Open after the save.
            if (ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.ProcessInventory) && Model.Status == PurchaseOrderStatus.Open)
            {
                // Stock processing is keyed by the id of the model the base save returned.
                StockProcessDTOs.Submit(new StockProcessDTO
                 {
                     Type = StockProcessType.Purchase,
                     StockDocumentId = savedModel.Id
                 });
            }

            // Direct purchases in Open also request inventory processing, independent of the
            // ProcessInventory setting.
            if (DirectPurchase && Model.Status == PurchaseOrderStatus.Open)
            {
                StockProcessDTOs.Submit(new StockProcessDTO
                {
                    Type = StockProcessType.Purchase,
                    StockDocumentId = savedModel.Id
                });

            }

            // Goods receiving being enabled keeps Open orders from being marked Received below.
            var grEnabled = ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.GoodsReceiving.Enable);

            // Without purchase payments, an Open order is marked fully received when goods
            // receiving is off, and a partially received one always is; the model is then
            // submitted again.
            if (!EnablePayment)
            {
                if ((Model.Status == PurchaseOrderStatus.Open && !grEnabled) ||
                    Model.Status == PurchaseOrderStatus.Receiving)
                {
                    Model.Status = PurchaseOrderStatus.Received;
                    // The resubmitted model replaces Model, while the method still returns the
                    // earlier savedModel.
                    Model = this.Service.Submit(Model);
                }
            }
            return savedModel;
        }

        protected override bool validate()
        {
            // An empty lines collection fails validation, but a null collection skips both checks
            // and defers to the base validate.
            if (PurchaseOrderLines.PurchaseOrderLines != null && !PurchaseOrderLines.PurchaseOrderLines.Any())
            {
                return false;
            }


            if (PurchaseOrderLines.PurchaseOrderLines != null)
            {
                // Any serial-tracked line that still needs serials blocks the save until they are
                // entered or generated.
                if (PurchaseOrderLines.PurchaseOrderLines.Any(x => x.SerialTracking && x.SerialRequired))
                {
                    return false;
                }
            }
            return base.validate();
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Exposes the live extension list; it is also passed to the registry in the constructor.
        /// </summary>
        public List<IFormExtension> FormExtensions
        {
            get { return formExtensions; }
        }

        /// <summary>
        /// False when the list is null or empty.
        /// </summary>
        public bool HasExtension
        {
            get { return (formExtensions != null) && formExtensions.Any(); }
        }

        private DelegateCommand previewCommand;
        public ICommand PreviewCommand
        {
            get { return previewCommand ?? (previewCommand = new DelegateCommand(Preview, CanPreview)); }
        }

        private void Preview()
        {
            // The preview changes the edited model itself, setting its summary and DocumentId
            // before the document is requested; the document id is put back once the preview is
            // requested.
            Model.Summary = PurchaseOrderLines.Summary.Items;

            var documentId = Model.DocumentId;
            Model.DocumentId = "***PREVIEW***";
            // The document request carries the order id, the model itself and an IsPreview flag in
            // its dynamic payload.
            DocumentViewData data = new DocumentViewData();
            dynamic dynamic = data.Data;
            dynamic.Id = Model.Id;
            data.DocumentName = "Preview";
            dynamic.Model = Model;
            dynamic.IsPreview = true;
            NavigationService.RequestDocument(typeof(PurchaseOrder), data);
            // The real DocumentId is restored right after the request, leaving the preview marker
            // on the model only while the document is being requested.
            Model.DocumentId = documentId;

        }

        /// <summary>
        /// Preview is always available.
        /// </summary>
        private bool CanPreview()
        {
            return true;
        }

        [Dependency]
        public IUnityContainer Container { get; set; }


        /// <summary>
        /// Created by autoGenerateSerial and read by saving, which calls Save on it.
        /// </summary>
        private SerialGenerator serialGenerator;
        private DelegateCommand autoGenerateSerialCommand;
        public ICommand AutoGenerateSerialCommand
        {
            get { return autoGenerateSerialCommand ?? (autoGenerateSerialCommand = new DelegateCommand(autoGenerateSerial, canAutoGenerateSerial)); }
        }

        private void autoGenerateSerial()
        {
            // A new generator is resolved on every run and replaces any earlier one.
            serialGenerator = Container.Resolve<SerialGenerator>();
            // Only serial-tracked lines are filled; each gets an empty Serials list first if it
            // has none.
            PurchaseOrderLines.PurchaseOrderLines.Where(x => x.SerialTracking).ToList().ForEach(x =>
            {

            if (!x.Model.Dynamic.ContainsProperty("Serials"))
            {

                x.Model.Dynamic.SetProperty("Serials", new List<string>());
            }
            // The quantity is truncated to an int, and null counts as 0; for example, quantity 3.7
            // with one serial generates two more.
            while ((int)x.Model.Quantity.GetValueOrDefault() > x.Model.Dynamic.GetProperty<List<string>>("Serials").Count)
            {
                // Every serial already on any line, including ones generated in this loop, is
                // collected and passed to Generate.
                var serialList = PurchaseOrderLines.PurchaseOrderLines.Where(y => y.Model.Dynamic.ContainsProperty("Serials")).
                    SelectMany(y => y.Model.Dynamic.GetProperty<List<string>>("Serials")).ToList();
                
                x.Model.Dynamic.GetProperty<List<string>>("Serials").Add(serialGenerator.Generate(serialList));
            }
            
            // A copy of the list is stored back under Serials, replacing the list the loop filled.
            var data = x.Model.Dynamic.GetProperty<List<string>>("Serials").ToList();
            x.Model.Dynamic.SetProperty("Serials", data);

            // Lets the line recompute whether it still requires serials, which validate checks.
            x.RefreshSerialRequirement();
        });
        }

        /// <summary>
        /// Serial generation is always available.
        /// </summary>
        private bool canAutoGenerateSerial()
        {
            return true;
        }

        public void stockOnRequestConfirmed(StockOnRequest stockOnRequest)
        {
            if (!HandleEvent)
            {
                return;
            }
            // A null request is ignored; otherwise the lines view model builds the line from the
            // stock request.
            if (stockOnRequest == null) return;
            PurchaseOrderLines.AddLine(stockOnRequest);
        }
    }
}
