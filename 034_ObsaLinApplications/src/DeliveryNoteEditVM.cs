/*
 * Drives the edit form for a delivery note, built from an invoice chosen by document id.
 * Navigation, or a hit on the invoice lookup, asks the preparation service to turn the invoice
 * into a delivery note. That note becomes Model, and the lines view model is kept on the same
 * note. Stock on hand is filled in per line for the current store and refreshed whenever the
 * note's StoreId changes. The save hooks check the store, quantities, balances and stock serials,
 * then pass the note through the form extensions and may record a delivered stock process.
 */
using Grassland.Declarative;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Grassland.Enterprise.Common;

namespace ObsaLin.Applications
{

    /// <summary>
    /// Dependencies marked [Dependency] are filled by Unity property injection after the
    /// constructor runs, so the constructor reads configuration from its own parameter rather than
    /// from the ConfigurationManager property.
    /// </summary>
    public class DeliveryNoteEditVM: GrasslandEditVM<DeliveryNote>
    {
        /// <summary>
        /// Turns an invoice id into a prepared delivery note in confirmInvoice.
        /// </summary>
        [Dependency]
        public IServiceBase<DeliveryNotePreparationDTO> DeliveryNotePreparationDTOs { get; set; }

        [Dependency]
        public DeliveryNoteLinesVM DeliveryNoteLines { get; set; }

        /// <summary>
        /// Checks outgoing stock against the chosen store in preSave.
        /// </summary>
        [Dependency]
        public IServiceBase<StockTransactionPreCheckDTO> StockTransactionPreCheckDTOs { get; set; }

        /// <summary>
        /// Resolves the product and stock unit services each time updateStockQuantity visits a
        /// line.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Set once in the constructor from the enterprise Product.RecordSerialInDescription
        /// setting.
        /// </summary>
        public bool SerialInDescription { get; set; }

        /// <summary>
        /// Read once at construction. When true, preSave demands a store and runs the stock
        /// pre-check.
        /// </summary>
        public bool MultiLocation { get; set; }

        /// <summary>
        /// Read by updateStockQuantity to decide whether stock quantities are tracked at all.
        /// </summary>
        public IConfigurationSet<ERPConfiguration> Configuration { get; set; }

        [Dependency]
        public Grassland.Enterprise.Applications.CustomFieldsVM CustomFields { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Used by saving to record a Delivered stock process when the separate delivered process
        /// is disabled.
        /// </summary>
        [Dependency]
        public IServiceBase<StockProcessDTO> StockProcessDTOs { get; set; }

        private InvoiceSearchLinkVM invoiceLink;

        public DeliveryNoteEditVM(IConfigurationManager configurationManager, ExtensionRegistry eFR)
        {
            // The empty list is what FormExtensions returns in the call below, so the registry
            // receives a non-null list.
            formExtensions = new List<IFormExtension>();

            MultiLocation = configurationManager
                .Set<ERPConfiguration>()
                .Get<bool>(x => x.Inventory.MultipleLocation);

            Configuration = configurationManager.Set<ERPConfiguration>();

            SerialInDescription = configurationManager
                .Set<EnterpriseConfiguration>()
                .Get<bool>(x => x.Product.RecordSerialInDescription);

            // Replaces the list with the extensions registered for this view model's runtime type.
            formExtensions = eFR.RetrieveExtensions(this.GetType(), FormExtensions);
        }

        /// <summary>
        /// Model is read after the base call, so it sees whatever note the base navigation set.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext != null)
            {
                if (Model != null)
                {
                    // Shows the loaded note's INVID in the lookup box. Setting QueryText also
                    // drops the cached suggestion list.
                    this.QueryText = Model.INVID;
                    DeliveryNoteLines.Model = Model;

                    // An "invoiceid" parameter triggers an invoice lookup. Its Found and NotFound
                    // events rebuild Model from that invoice or reset to a new note.
                    var invoiceid = navigationContext.Parameters["invoiceid"];
                    if (!string.IsNullOrEmpty(invoiceid))
                    {
                        InvoiceLink.FindById(invoiceid);
                    }
                }

            }
        }

        /// <summary>
        /// The setter wires Found to confirmInvoice and NotFound to resetInvoice. It also fixes the
        /// lookup filter to an invoice's document id, with {0} taking the searched value.
        /// </summary>
        [Dependency]
        public InvoiceSearchLinkVM InvoiceLink
        {
            get { return invoiceLink; }
            set
            {
                invoiceLink = value;
                RaisePropertyChanged(() => InvoiceLink);
                invoiceLink.Found += invoiceLink_Found;
                invoiceLink.NotFound += invoiceLink_NotFound;
                invoiceLink.QueryFormat = "it.Document.DocumentId = '{0}'";
            }
        }

        /// <summary>
        /// A failed invoice lookup discards the current note and starts a blank one.
        /// </summary>
        private void invoiceLink_NotFound()
        {
            resetInvoice();
        }

        private void invoiceLink_Found(Invoice item)
        {
            confirmInvoice(item);
        }

        /// <summary>
        /// Repeats the lookup only when the given invoice is the one this note is linked to.
        /// </summary>
        private void invoiceRefresh(Invoice item)
        {
            if (Model.InvoiceId == item.Id)
            {
                invoiceLink.FindById(item.Id.ToString());
            }
        }

        /// <summary>
        /// Ignored while HandleEvent is false. Otherwise it reloads the invoice through the link.
        /// </summary>
        private void invoiceConfirmed(Invoice item)
        {
            if (!this.HandleEvent)
            {
                return;
            }

            invoiceLink.FindById(item.Id.ToString());
        }

        private void resetInvoice()
        {
           NewItem();
        }

        /// <summary>
        /// The invoice's document id becomes the lookup text. The preparation service builds a
        /// fresh delivery note from the invoice id, and that note replaces Model.
        /// </summary>
        private void confirmInvoice(Invoice item)
        {
            QueryText = item.DocumentId;

            Model = DeliveryNotePreparationDTOs.Submit(new DeliveryNotePreparationDTO
            {
                InvoiceId = item.Id,
            }).DeliveryNote;

            // The lines view model must point at the new note before updateStockQuantity walks its
            // lines.
            DeliveryNoteLines.Model = Model;

            updateStockQuantity();
        }

        /// <summary>
        /// The setter nulls the cached list and raises QueryCollection, so bound controls read it
        /// again and a new query runs.
        /// </summary>
        [Required]
        public string QueryText
        {
            get { return queryText; }
            set
            {
                queryText = value;
                RaisePropertyChanged(() => QueryText);
                _QueryCollection = null;
                RaisePropertyChanged(() => QueryCollection);
            }
        }

        private string queryText;

        /// <summary>
        /// Holds only the result of the most recent Query call.
        /// </summary>
        public IEnumerable _QueryCollection;

        /// <summary>
        /// Every read runs Query, so each binding refresh queries the invoice service again.
        /// </summary>
        public IEnumerable QueryCollection
        {
            get
            {
                Query(QueryText);
                return _QueryCollection;
            }
        }

        /// <summary>
        /// Asks the invoice service for at most five invoices whose Document.DocumentId matches the
        /// text, and keeps the returned list.
        /// </summary>
        private void Query(string text)
        {
            var resultSet = InvoiceLink.Service.Query(new QueryModel()
            {
                PageSize = 5,
                Type = "Document.DocumentId",
                SearchText = text,
            });
            _QueryCollection = resultSet.List;
        }

        /// <summary>
        /// Requires Model and its Document to be set, because both are dereferenced without checks.
        /// </summary>
        protected override DocumentViewData DocumentData
        {
            get
            {
                var s = new DocumentViewData();
                s.DocumentType = Model.Document.DocumentTypeName;
                s.Data.Id = Model.Id;
                s.DocumentName = Model.Document.DocumentId;
                return s;
            }
        }

        /// <summary>
        /// The checks run in order: missing store, quantity above stock, negative balance, stock
        /// pre-check. The first failure shows a message and returns false with isNew false. The
        /// base check runs only when all of them pass.
        /// </summary>
        protected override bool preSave(out bool isNew)
        {
            isNew = false;

            if (MultiLocation)
            {
                if (Model.StoreId == null)
                {
                    InteractionService.Warning(string.Format("Please select a Store"), string.Format("Store is Missing"));
                    return false;
                }
            }

            // A null CurrentQuantity skips the line. Example: Quantity 5 with CurrentQuantity 3
            // blocks the save. Quantity 5 with a null CurrentQuantity passes.
            if (DeliveryNoteLines.DeliveryNoteLines.Any(x => x.CurrentQuantity.HasValue && x.Quantity > x.CurrentQuantity))
            {
                InteractionService.Error(string.Format("Not enough quantity to deliver."), string.Format("Quantity Error"));
                return false;
            }

            if (DeliveryNoteLines.DeliveryNoteLines.Any(x => x.Balance < 0))
            {
                InteractionService.Error(string.Format("Balance cannot be negative."), string.Format("Balance Error"));
                return false;
            }

            if (MultiLocation)
            {
                if (Model.StoreId != null)
                {
                    var items = new List<StockTransactionPreCheckItem>();
                    // Only lines with a product whose type has the Physical flag are checked. A
                    // line with Serials ["A","B"] becomes two items of quantity 1. A line without
                    // serials becomes one item, with a null quantity counted as 0.
                    foreach (var item in Model.DeliveryNoteLines.Where(x => x.ProductId != null))
                    {
                        var p = DeliveryNoteLines.Products.GetItemById(item.ProductId.Value);
                        if (p.Type.HasFlag(ProductType.Physical))
                        {
                            if (item.Dynamic.ContainsProperty("Serials"))
                            {
                                items.AddRange(item.Dynamic.GetProperty<List<string>>("Serials").Select(x => new StockTransactionPreCheckItem
                                {
                                    ProductId = item.ProductId,
                                    Quantity = 1,
                                    Serial = x,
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

                    // Direction Out asks whether the chosen store can supply these items.
                    var m = StockTransactionPreCheckDTOs.Submit(new StockTransactionPreCheckDTO
                    {
                        StoreId = Model.StoreId,
                        Direction = StockTransactionPreCheckDirection.Out,
                        Items = items,
                    });

                    // The message lists the Serial of every item that failed the check.
                    if (m.Items.Where(x => !x.Pass).Any())
                    {
                        isNew = false;
                        InteractionService.Error($"Please Check Serials \n {string.Join("\n", m.Items.Where(x => !x.Pass).Select(x => x.Serial))}\n Does Not Appears In Selected Stock ", null);
                        return false;
                    }
                }

            }

            // Runs only after every check has passed, so a rejected save leaves the lines' Dynamic
            // data unserialized.
            Model.DeliveryNoteLines.ToList().ForEach(x => x.Dynamic.Serialize());
            return base.preSave(out isNew);
        }

        /// <summary>
        /// Detaches from the outgoing note so its StoreId changes stop refreshing stock quantities.
        /// </summary>
        protected override void onModelChanging(DeliveryNote model)
        {
            if (model != null)
            {
                ((GrasslandStandardEntity)model).PropertyChanged -= model_PropertyChanged;
            }
        }

        /// <summary>
        /// The lines view model gets the new note even when it is null. Custom fields and the
        /// StoreId handler are attached only to a non-null note. Extensions receive Model, plus
        /// this view model when they implement IFormViewModelExtension.
        /// </summary>
        protected override void onModelChanged(DeliveryNote model)
        {
            DeliveryNoteLines.Model = model;

            if (model != null)
            {
                CustomFields.SetModel(model);

                ((GrasslandStandardEntity)model).PropertyChanged += model_PropertyChanged;
            }

            FormExtensions.ForEach(x =>
            {
                x.SetModel(Model);
                if (x is IFormViewModelExtension)
                {
                    ((IFormViewModelExtension)x).SetViewModel(this);
                }
            });
            if (model != null)
            {
                CustomFields.SetModel(model);
            }
        }

        /// <summary>
        /// Stock on hand depends on the store, so a store change recomputes every line's
        /// CurrentQuantity.
        /// </summary>
        void model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "StoreId")
            {
                updateStockQuantity();
            }
        }

        /// <summary>
        /// Does nothing unless QuantityStoring is Stock. Service products get a null
        /// CurrentQuantity, which exempts them from the preSave quantity check. Other products get
        /// the sum of StockUnit quantities for that product, filtered by store when one is set.
        /// Example: units of 4 and 6 give 10.
        /// </summary>
        private void updateStockQuantity()
        {
            if (Configuration.Get<StockQuantityStoring>(x => x.Inventory.QuantityStoring) == StockQuantityStoring.Stock)
            {
                var lines = DeliveryNoteLines.DeliveryNoteLines.ToList();
                lines.ForEach(x =>
                {
                    if (x.Model.ProductId != null)
                    {
                        var p = Container.Resolve<IServiceBase<Product>>().GetItemById(x.Model.ProductId.Value);
                        if (p.Type.HasFlag(ProductType.Service))
                        {
                            x.CurrentQuantity = null;
                            return;
                        }
                        var service = Container.Resolve<ICollectionService<StockUnit>>();
                        var query = new Microsoft.Practices.Prism.UriQuery();
                        query.Add("productId", x.Model.ProductId.Value.ToString());
                        if (Model.StoreId != null)
                        {
                            query.Add("storeId", Model.StoreId.Value.ToString());
                        }
                        var collection = service.GetCollection(query.ToString());
                        var sum = collection.Sum(y => y.Quantity);
                        x.CurrentQuantity = sum;
                    }
                });
            }
        }

        /// <summary>
        /// Extensions see the note before the base save. Afterwards an Open note gets a Delivered
        /// stock process for Model.Id, but only when the CRM setting EnableDeliveredProcess is off.
        /// </summary>
        protected override DeliveryNote saving(DeliveryNote model)
        {
            FormExtensions.ForEach(x =>
            {
                x.SavingModel(model);
            });

            var result = base.saving(model);

            if (!ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Delivering.EnableDeliveredProcess))
            {
                if (model.Status == DeliveryNoteStatus.Open)
                {
                    StockProcessDTOs.Submit(new StockProcessDTO
                    {
                        Type = StockProcessType.Delivered,
                        StockDocumentId = Model.Id,
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Extensions are told the note was saved only when the base post-save reports success.
        /// </summary>
        protected override bool postSave(Task<DeliveryNote> task, bool isNew)
        {
            var success = base.postSave(task, isNew);

            if (success)
            {
                FormExtensions.ForEach(x =>
                {
                    x.ModelSaved(Model);
                });
            }

            return success;
        }

        /// <summary>
        /// Fails while any line has both SerialTracking and SerialRequired set.
        /// </summary>
        protected override bool validate()
        {
            if (DeliveryNoteLines.DeliveryNoteLines.Any(x =>
            {
                return x.SerialTracking && x.SerialRequired;
            }))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        ICommand previewCommand = null;
        public ICommand PreviewCommand
        {
            get
            {
                if (previewCommand == null)
                    previewCommand = new DelegateCommand(Preview, CanPreview);
                return previewCommand;
            }
        }

        /// <summary>
        /// The preview request carries the note itself, flagged IsPreview, under the name
        /// "Preview". The finally block restores DocumentId even if the request throws.
        /// </summary>
        private void Preview()
        {
            // This overwrites the model's DocumentId in place; the original value is put back
            // once the preview has been requested.
            var documentId = Model.DocumentId;
            Model.DocumentId = "***PREVIEW***";
            var s = new DocumentViewData();

            s.Data.Id = Model.Id;
            s.DocumentName = "Preview";
            s.Data.Model = Model;
            s.Data.IsPreview = true;
            try
            {
                NavigationService.RequestDocument(typeof(DeliveryNote), s);
            }
            finally
            {
                Model.DocumentId = documentId;
            }
        }

        /// <summary>
        /// Always returns true, so the preview command is always enabled.
        /// </summary>
        private bool CanPreview()
        {
            return true;
        }

        List<IFormExtension> formExtensions;
        public List<IFormExtension> FormExtensions
        {
            get { return formExtensions; }
        }

        /// <summary>
        /// True only when at least one extension was retrieved in the constructor.
        /// </summary>
        public bool HasExtension
        {
            get
            {
                return formExtensions != null && formExtensions.Any();
            }
        }
    }

    /// <summary>
    /// Adds a contextual ribbon labelled "Delivery Note" in GreenYellow. All of its behaviour comes
    /// from ActionV.
    /// </summary>
    [RibbonContextual("Delivery Note", "GreenYellow")]
    public class DeliveryNoteActionV : ActionV
    {

    }
}
