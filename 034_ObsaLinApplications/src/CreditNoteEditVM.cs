/*
 * Backs the credit note edit screen by filling a credit note model from a confirmed customer or
 * product, or from an invoice or cash bill named in the navigation parameters. It keeps the lines
 * view model and its tax and currency summary pointed at the same model. Customer and product
 * confirmations arrive as aggregator events and are ignored while HandleEvent is false. Saving
 * runs preSave, which copies summary data, numbers lines and checks stock serials and the store
 * when multiple locations are on. It then runs saving, which may submit a stock receipt, and
 * postSave, which refreshes a linked invoice. SaveAsDraft reuses preSave and saving on a
 * background task but forces Draft status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Grassland.Applications;
using ObsaLin.Common;
using ObsaLin.Common.DocumentGeneration;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Model, HandleEvent, EventService, InteractionService, NavigationService and the save steps
    /// overridden below come from the base edit view model.
    /// </summary>
    public class CreditNoteEditVM : GrasslandEditVM<CreditNote>
    {
        /// <summary>
        /// Backing field for MultiCurrency, whose setter also subscribes to the currency selection
        /// event.
        /// </summary>
        private MultiCurrencyVM multiCurrency;
        #region DI

        [Dependency]
        public CreditNoteLinesVM CreditNoteLines { get; set; }
        
        [Dependency]
        public IServiceBase<StockTransactionPreCheckDTO> StockTransactionPreCheckDTOs { get; set; }

        [Dependency]
        public IServiceBase<StockProcessDTO> StockProcessDTOs { get; set; }

        [Dependency]
        public MultiCurrencyVM MultiCurrency
        {
            get { return multiCurrency; }
            // Each assignment subscribes the currency handler on the newly injected instance.
            set
            {
                multiCurrency = value;
                multiCurrency.ForeignCurrencySelected += multiCurrency_ForeignCurrencySelected;
            }
        }

        /// <summary>
        /// Switches the summary to the chosen currency, then recomputes it from the model's current
        /// lines passed as ITaxable items.
        /// </summary>
        private void multiCurrency_ForeignCurrencySelected(Currency currencySelected)
        {
            CreditNoteLines.Summary.SetCurrency(currencySelected);
            CreditNoteLines.Summary.UpdateSummary(Model.CreditNoteLines.ToList<ITaxable>(), null, null);
        }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        #endregion

        public bool MultiLocation { get; set; }
        public bool EnableMultiCurrency { get; set; }
        public bool EnableAttachment { get; set; }
        public bool EnableNote { get; set; }

        /// <summary>
        /// Feature flags are read once here, so configuration changes made later are not seen by
        /// this instance. SalesPersonSelection is only resolved when the sales person feature is on
        /// and stays null otherwise, which preSave and onModelChanged account for.
        /// </summary>
        public CreditNoteEditVM(IUnityContainer container, IEventAggregator eventService, IConfigurationManager configurationManager)
        {
            eventService.GetEvent<ItemConfirmEvent<Customer>>().Subscribe(customerConfirmed);

            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(productConfirmed);
            if (configurationManager.Set<CRMConfiguration>().Get<bool>(e => e.SalesPerson.Enable))
            {
               SalesPersonSelection =  container.Resolve<SalesPersonSelectionVM>();
            }
            MultiLocation = configurationManager.Set<ERPConfiguration>().Get<bool>(e => e.Inventory.MultipleLocation);

            EnableMultiCurrency = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(e => e.MultipleCurrency.Enable);
            EnableAttachment = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(e => e.Attachment.Enable);
            EnableNote = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(e => e.Note.Enable);

            includes = new[] { "CreditNoteLines" };
        }
        public SalesPersonSelectionVM SalesPersonSelection { get; set; }


        #region Properties
        /// <summary>
        /// The text box shows Model.CustomerName, and the attribute names the views used to show,
        /// edit, create and list customers. OnNavigatedTo sets this id from the model.
        /// </summary>
        [AutoComplete(
            TextBinding = "Model.CustomerName",
            DetailView = typeof(CustomerV),
            EditView = typeof(CustomerEditV),
            CreateView = typeof(CustomerEditV),
            ListView = typeof(CustomerListV))]
        public int? CustomerId { get; set; }

        private Customer customer;
        /// <summary>
        /// Raises the change notification first, then copies the customer's contact data into the
        /// model; a null customer clears those fields instead.
        /// </summary>
        public Customer Customer
        {
            get { return customer; }
            set
            {
                customer = value;
                RaisePropertyChanged(() => Customer);
                if (customer != null)
                    confirmCustomer(customer);
                else resetCustomer();
            }
        }

        /// <summary>
        /// Handles customer confirmations from the event aggregator only while this view model is
        /// handling events.
        /// </summary>
        private void customerConfirmed(Customer item)
        {
            if (!HandleEvent) return;
            confirmCustomer(item);
        }

        /// <summary>
        /// Overwrites any values typed into the model's customer fields with the customer's stored
        /// data, mapping Address to BillTo and PhonePrimary to CustomerPhone.
        /// </summary>
        private void confirmCustomer(Customer item)
        {
            Model.CustomerId = item.Id;
            Model.CustomerName = item.Name;
            Model.CustomerContactPerson = item.ContactPerson;
            Model.BillTo = item.Address;
            Model.CustomerFax = item.Fax;
            Model.CustomerPhone = item.PhonePrimary;
            Model.CustomerEmail = item.Email;
        }

        /// <summary>
        /// Sets the id to null and the contact fields to empty strings; CustomerName is not touched
        /// here.
        /// </summary>
        private void resetCustomer()
        {
            Model.CustomerId = null;
            Model.CustomerContactPerson = string.Empty;
            Model.BillTo = string.Empty;
            Model.CustomerFax = string.Empty;
            Model.CustomerPhone = string.Empty;
            Model.CustomerEmail = string.Empty;
        }

        /// <summary>
        /// A confirmed product fills the selected line when that line has no item code yet.
        /// Otherwise a new line is appended, numbered after the current line count: with three
        /// lines it gets No 4.
        /// </summary>
        private void productConfirmed(Product item)
        {
            if (!HandleEvent) return;

            if (CreditNoteLines.SelectedLine != null && string.IsNullOrEmpty(CreditNoteLines.SelectedLine.Model.Item))
            {
                CreditNoteLines.SelectedLine.Product = item;
            }
            else
            {
                CreditNoteLine line = new CreditNoteLine
                {
                    No = Model.CreditNoteLines.Count + 1,
                    Item = item.ItemCode
                };
                var lineVM = CreditNoteLines.AddLine(line);
                // Setting Product on the line view model, not just the item code, lets the line
                // take the product's data.
                lineVM.Product = item;
                
            }
        }
        #endregion

        #region Commands
        private DelegateCommand addCommand;
        public ICommand AddCommand
        {
            get { return addCommand ?? (addCommand = new DelegateCommand(Add)); }
        }

        /// <summary>
        /// The new number counts only lines that already have a No. With lines numbered 1 and 2
        /// plus one unnumbered line, the new line gets No 3.
        /// </summary>
        private void Add()
        {
            Model.CreditNoteLines.Add(new CreditNoteLine
            {
                No = Model.CreditNoteLines.Count(x => x.No.HasValue) + 1
            });
        }
        #endregion

        #region DI

        [Dependency]
        public IServiceBase<Invoice> Invoices { get; set; }

        [Dependency]
        public IServiceBase<CashBill> CashBills { get; set; }
        #endregion

        /// <summary>
        /// After the base navigation runs, the model is linked to the lines view model. Its type is
        /// chosen, and it may be replaced by one generated from a source document. Customer,
        /// currency, totals and tax table are then synced for every non-null model.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (navigationContext != null && Model != null)
            {
                // Attaches the model only the first time; a regenerated model below is reassigned
                // explicitly.
                if (CreditNoteLines.Model == null)
                {
                    CreditNoteLines.Model = Model;
                }
                CreditNoteType type = CreditNoteType.SalesReturn;

                // A salesProtection parameter switches the type and turns MultiLocation off, so
                // preSave skips the store and serial stock checks for this credit note.
                if (navigationContext.Parameters["salesProtection"] != null)
                {
                    type = CreditNoteType.SalesProtection;
                    MultiLocation = false;
                    Model.Type = type;
                }

                // An invoice id replaces the model with one generated from the invoice and its
                // lines, using the type chosen above.
                var invoiceId = navigationContext.Parameters["invoiceid"];
                if (!string.IsNullOrEmpty(invoiceId))
                {
                    Invoice invoice = Invoices.GetItem(invoiceId, "InvoiceLines");
                    Model = CreditNoteGenerator.Generate(invoice, type);
                    CreditNoteLines.Model = Model;

                }
                var cashBillId = navigationContext.Parameters["cashBillId"];
                // A cash bill id also replaces the model, without a type argument; when both ids
                // are given the cash bill result wins because it runs last. Each line then
                // recomputes whether it still needs serials.
                if (!string.IsNullOrEmpty(cashBillId))
                {
                    CashBill cashBill = CashBills.GetItem(cashBillId, "CashBillLines");
                    Model = CreditNoteGenerator.Generate(cashBill);
                    CreditNoteLines.Model = Model;
                    CreditNoteLines.CreditNoteLines.ToList().ForEach(x => x.RefreshSerialRequirement());

                }
                CustomerId = Model.CustomerId;

                // Model.Currency is read without a null check, so the model must carry currency
                // data at this point.
                MultiCurrency.SetForeignCurrency(Model.Currency.ForeignCurrencyId);
                CreditNoteLines.UpdateTotal();
                CreditNoteLines.Summary.SetTaxTable(Model.TaxTableUsedId);
            }
        }

        #region Saving
        /// <summary>
        /// The summary and tax table are copied onto the model before the base preSave runs. The
        /// invoice reference is then held aside, the lines are ordered, stock and store checks run
        /// under multi location, and dynamic line data is serialized last. A failed stock or store
        /// check returns false with isNew forced to false.
        /// </summary>
        protected override bool preSave(out bool isNew)
        {
            var branchId = ConfigurationManager.Set<EnterpriseConfiguration>().Get<int>(x => x.Branch.CurrentBranchId);
            if (SalesPersonSelection !=null)
            {
                if (Model.SalesPersonId != null)
                {
                    // Single throws unless exactly one list entry matches the chosen sales person
                    // id.
                    Model.SalesPersonName =
                        SalesPersonSelection.SalesPersonList.Single(x => x.Item1 == Model.SalesPersonId).Item2;
                }
            }
            Model.TaxTableUsedId = CreditNoteLines.Summary.CurrentTaxTableId;
            Model.Summary = CreditNoteLines.Summary.Items;
            var preSaveSuccessful = base.preSave(out isNew);
            // New credit notes get the configured initial status; existing ones are flagged for a
            // document revision update.
            if (IsNew)
            {
                Model.Status = ConfigurationManager.Set<CRMConfiguration>().Get<CreditNoteStatus>(x => x.CreditNote.InitialStatus);
            }
            else
            {
                Model.Document.UpdateRevision = true;
            }
            // The linked invoice is kept in linkedInvoice so postSave can publish a refresh for
            // it, and is cleared on the model before saving.
            linkedInvoice = Model.Invoice;
            Model.Invoice = null;
     
            // Order follows the list position, so three lines get 0, 1 and 2; IndexOf rescans a
            // fresh copy of the list for each line.
            foreach (var detail in Model.CreditNoteLines)
            {
                detail.Order = Model.CreditNoteLines.ToList().IndexOf(detail);
            }

            if (MultiLocation)
            {
                if (Model.StoreId!=null)
                {
                    var checkList = new List<StockTransactionPreCheckItem>();
                    // Only lines with a product are checked, and of those only physical products.
                    // Lines carrying a Serials property add one entry per serial with quantity 1;
                    // other lines add their total quantity, with a null quantity giving 0.
                    foreach (var item in Model.CreditNoteLines.Where(x=>x.ProductId!=null))
                    {
                        // Looks each product up through the lines view model's product service,
                        // one call per line.
                        var product = CreditNoteLines.Products.GetItemById(item.ProductId.Value);
                        if (product.Type.HasFlag(ProductType.Physical))
                        {

                            if (item.Dynamic.ContainsProperty("Serials"))
                            {
                                checkList.AddRange(item.Dynamic.GetProperty<List<string>>("Serials").Select(x => new StockTransactionPreCheckItem
                                {
                                    ProductId = item.ProductId,
                                    Quantity = 1,
                                    Serial = x
                                }));
                            }
                            else
                            {
                                checkList.Add(new StockTransactionPreCheckItem
                                {
                                    ProductId = item.ProductId,
                                    Quantity = item.Quantity.GetValueOrDefault()
                                });
                            }
                        }
                    }
                    // Sends the incoming stock check for the chosen store; any entry that does not
                    // pass aborts the save with the failing serials listed one per line.
                    var dto = StockTransactionPreCheckDTOs.Submit(new StockTransactionPreCheckDTO
                    {
                        StoreId = Model.StoreId,
                            Direction = StockTransactionPreCheckDirection.In,
                        Items = checkList
                    });

                    if (dto.Items.Where(x => !x.Pass).Any())
                    {
                        isNew = false;
                        InteractionService.Error(
                            string.Format("Please Check Serials \n {0}\n Have Been Existed ",
                                string.Join("\n", dto.Items.Where(x => !x.Pass).Select(x => x.Serial))), null);
                        return false;
                    }
                }
            }
            
            
            // The configured current branch is only applied when it is positive and the model has
            // no branch yet.
            if (branchId > 0 && !Model.BranchId.HasValue )
            {
                Model.BranchId = branchId;
            }
            
            if (MultiLocation)
            {
                // Under multi location a sales return needs a store. The serial check above is
                // skipped when StoreId is null, so this is where a missing store stops the save.
                if (!Model.StoreId.HasValue && Model.Type == CreditNoteType.SalesReturn)
                {
                    isNew = false;
                    this.InteractionService.Error(string.Format("Please select a Store"),
                        string.Format("Store is Missing"));
                    return false;
                }
            }
            // Dynamic line data is serialized only after all checks passed, and the base preSave
            // result is returned.
            Model.CreditNoteLines.ToList().ForEach(x =>x.Dynamic.Serialize());
            return preSaveSuccessful;
        }
        /// <summary>
        /// An invoice refresh event is published only when the base postSave reports success and
        /// preSave found a linked invoice.
        /// </summary>
        protected override bool postSave(Task<CreditNote> task, bool isNew)
        {
            var result = base.postSave(task, isNew);
            if (result && linkedInvoice != null)
            {
                EventService.GetEvent<RefreshEvent<Invoice>>().Publish(linkedInvoice);
            }
            return result;
        }

        protected override CreditNote saving(CreditNote model)
        {
            var result = base.saving(model);
            // With the received process switched off, an approved sales return immediately submits
            // a CreditNoteReceived stock process for the saved id.
            if(!ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x=>x.CreditNote.EnableReceivedProcess)&&model.Status==CreditNoteStatus.Approved&& Model.Type == CreditNoteType.SalesReturn)
            {
                StockProcessDTOs.Submit(new StockProcessDTO
                {
                    Type = StockProcessType.CreditNoteReceived,
                    StockDocumentId = Model.Id
                });
            }

            return result;
        }
        /// <summary>
        /// A sales return uses the document's own type name, while a sales protection note uses the
        /// fixed SalesProtection type; both carry the model id and document id.
        /// </summary>
        protected override DocumentViewData DocumentData
        {
            get
            {
                DocumentViewData result = new DocumentViewData();
                if (Model.Type == CreditNoteType.SalesReturn)
                {
                    result.DocumentType = Model.Document.DocumentTypeName;
                }
                else
                {
                    result.DocumentType = "SalesProtection";
                }
                result.Data.Id = Model.Id;
                result.DocumentName = Model.Document.DocumentId;
                return result;
            }
        }

        protected override Type DocumentTargetType
        {
            // The generator type follows the same split as DocumentData, and Preview uses it too.
            get { return Model.Type == CreditNoteType.SalesReturn ? typeof(CreditNoteDocumentGenerator) : typeof(SalesProtectionDocumentGenerator); }
        }

        protected override bool CanAccept()
        {
            // Accepting needs at least one line and no line that tracks serials while still
            // requiring them.
            if (!CreditNoteLines.CreditNoteLines.Any()) return false;
            if (CreditNoteLines.CreditNoteLines.Any(x => x.SerialTracking && x.SerialRequired))
                return false;
            return base.CanAccept();
        }

        protected override bool CanSave()
        {
            // Saving applies the same line and serial rules as accepting before the base checks.
            if (!CreditNoteLines.CreditNoteLines.Any()) return false;
            if (CreditNoteLines.CreditNoteLines.Any(x => x.SerialTracking && x.SerialRequired))
                return false;
            return base.CanSave();
        }

        protected override void onModelChanged(CreditNote model)
        {
          // When sales persons are linked to users and the feature is enabled, the first listed
          // sales person is preselected. The Enable check guards the list access, since
          // SalesPersonSelection is only resolved when that flag is on.
          if( ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.SalesPerson.LinkUser))
                {
                    if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.SalesPerson.Enable)
                    && SalesPersonSelection.SalesPersonList.Any())
                    {
                        Model.SalesPersonId = SalesPersonSelection.SalesPersonList.FirstOrDefault().Item1;
                    }
                }



        }
        #endregion

        #region Invoice

        /// <summary>
        /// Set in preSave and read in postSave to refresh the invoice the credit note came from.
        /// </summary>
        private Invoice linkedInvoice;
        private DelegateCommand previewCommand;
        public ICommand PreviewCommand
        {
            get { return previewCommand ?? (previewCommand = new DelegateCommand(Preview,CanPreview)); }
        }

        private void Preview()
        {
            // Copies the live summary so the preview shows the current totals.
            Model.Summary = CreditNoteLines.Summary.Items;
            // The marker document id and the IsPreview flag tell the document view that this is
            // not a saved document. The document id is put back once the preview is requested.
            var documentId = Model.DocumentId;
            Model.DocumentId = "***PREVIEW***";
            DocumentViewData dv = new DocumentViewData();
            dv.Data.Id = Model.Id;
            dv.DocumentName = "Preview";
            dv.Data.Model = Model;
            dv.Data.IsPreview = true;
            NavigationService.RequestDocument(DocumentTargetType, dv);
            Model.DocumentId = documentId;
        }

        private bool CanPreview()
        {
            return true;
        }
        #endregion
        #region SaveAsDraft...
        private DelegateCommand saveAsDraftCommand;
        public ICommand SaveAsDraftCommand
        {
            get { return saveAsDraftCommand ?? (saveAsDraftCommand = new DelegateCommand(SaveAsDraft,CanSaveAsDraft)); }
        }

        /// <summary>
        /// Runs the full preSave, including its checks, invoice detach, line ordering and
        /// serialization, and returns early when it fails. The save then runs on a worker thread,
        /// and its continuation runs on the calling synchronization context so it can update the
        /// UI. postSave is not called here, so no invoice refresh is published.
        /// </summary>
        private void SaveAsDraft()
        {
            bool isNew;
            var valid = preSave(out isNew);
            // A draft is saved as Draft without a revision update, whatever preSave set.
            Model.Status = CreditNoteStatus.Draft;
            Model.Document.UpdateRevision = false;
            if (!valid)
                return;

            Task<CreditNote>.Factory.StartNew(() => saving(Model))
                .ContinueWith(task =>
                {
                    // A failed save goes through the exception manager with the named policy and
                    // shows the save error.
                    if (task.IsFaulted)
                    {
                        ExceptionManager.HandleException(task.Exception, "GrasslandPolicy");
                        showSaveError();
                    }
                    else
                    {

                        if (isNew)
                        {
                            InteractionService.Success(
                                 string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Create_Content, ItemIdentifier(Model)),
                                 string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Create_Title, ItemName));
                        }
                        else
                        {
                            InteractionService.Success(
                                string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Update_Title, ItemIdentifier(Model)),
                                string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Update_Title, ItemName));
                        }

                        // Resets the modification baseline to the saved model, then announces the
                        // new view name and publishes a credit note refresh before closing the
                        // view.
                        modificationChecker.SetOriginal(Model);
                        RaisePropertyChanged(() => ViewName);
                        EventService.GetEvent<RefreshEvent<CreditNote>>().Publish(Model);


                        IsBusy = false;
                        NavigationService.RemoveActionView(this);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            
        }

        /// <summary>
        /// Draft saving is always enabled; the validity check happens inside SaveAsDraft through
        /// preSave.
        /// </summary>
        private bool CanSaveAsDraft()
        {
            return true;
        }
        #endregion
    }
}
