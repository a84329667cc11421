/*
 * Turns scanned or typed text into item lookups for a form extension. Text bound to
 * RawCodeDetected is held until it ends in a line break; the code without line breaks then goes to
 * CodeDetected, whose setter runs checkCode and clears the raw text. checkCode reads configuration
 * flags to choose its lookups: an integration document, products by barcode or by item code, and
 * stock serials. Each match is published as an ItemConfirmEvent, and IsFound, IsNotFound and
 * Message report the outcome. SetModel must run first for a found document to be linked onto the
 * form's model.
 */
using Grassland.Business;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Linq;
using Grassland.Domain;

namespace Grassland.Enterprise.Applications
{
	[QuickPropertyChanged]
	public class BarcodeSerialSearchExVM : NotificationObject, Grassland.Applications.IFormExtension
    {
        /// <summary>
        /// Set by SetModel; null when the model is not IExtensible, and then the linked-document
        /// properties and the remark are left alone.
        /// </summary>
        public IExtensible currentModel;

        /// <summary>
        /// Text exactly as entered, line breaks included.
        /// </summary>
        private string rawCodeDetected;

        /// <summary>
        /// Nothing happens before or after saving; of the three model hooks, only SetModel does any
        /// work in this extension.
        /// </summary>
        public void ModelSaved<T>(T model)
        {
        }

        public void SavingModel<T>(T model)
        {
        }

        public void SetModel<T>(T model)
        {
            this.currentModel = model as IExtensible;
        }

        public string ViewName
        {
            get { return "Barcode Serial Search"; }
        }

        public string RawCodeDetected
        {
            get 
            {
                return this.rawCodeDetected;
            }
            set
            {
                this.rawCodeDetected = value;

                // A trailing CR or LF marks a finished entry; until then each keystroke only
                // stores the raw text and raises its change.
                if (this.rawCodeDetected.EndsWith("\r") || this.rawCodeDetected.EndsWith("\n"))
                {
                    var pattern = "";
                    // Every CR and LF in the text is removed, not just the trailing one; for
                    // example "A\nB\r" becomes "AB".
                    this.CodeDetected = this.rawCodeDetected.Replace("\r\n", pattern).Replace("\n", pattern).Replace("\r", pattern);
                }

                this.RaisePropertyChanged(() => this.RawCodeDetected); 
            }
        }

        private string codeDetected;
        public string CodeDetected
        {
            get
            {
                return this.codeDetected;
            }
            set
            {
                this.codeDetected = value;
                this.checkCode(this.codeDetected);


                this.RaisePropertyChanged(() => this.CodeDetected);

                // Clearing re-enters this class's RawCodeDetected setter; the empty string has no
                // line ending, so it only raises a change and leaves the box empty for the next
                // code.
                this.RawCodeDetected = string.Empty;
            }
        }

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IServiceBase<StockSerial> Stocks { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<WorkInProgressDocumentSelectionItem> WorkInProgressDocumentSelectionItems { get; set; }

        [Dependency]
        public IServiceBase<Stock> StocksService { get; set; }

        /// <summary>
        /// IsFound is only ever set to true after this reset, so IsNotFound ends true only when no
        /// lookup matched. Each later match overwrites Message: a code matching both a product and
        /// a serial publishes both events, and the message names the serial's product.
        /// </summary>
        private void checkCode(string code)
        {
            this.IsFound = false;
            this.IsNotFound = false;
            this.Message = string.Empty;

            if (this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.SystemIntegration.Enable))
            {
                // Demand Document
                var demandDocumentService = this.Container.Resolve<IServiceBase<SystemIntegrationDocument>>();

                string[] includes = new string[] { "Product", "Serials" };
                // The scanned code itself is the key of the integration document.
                var demandDocument = demandDocumentService.GetItem(code);
                if (demandDocument != null)
                {
                    this.IsFound = true;
                    this.Message = string.Format("{0} linked.", demandDocument.DocumentName);

                    if (this.currentModel != null)
                    {
                        GrasslandDynamicHelper.SetProperty(this.currentModel.Dynamic, "LinkedDocument", demandDocument.DocumentName);
                        GrasslandDynamicHelper.SetProperty(this.currentModel.Dynamic, "LinkedDocumentId", demandDocument.Id);
                    }
                    // A null remark becomes empty before appending, and the document name is added
                    // with no separator, so remark "Urgent" plus document "D1" gives "UrgentD1".
                    if (this.currentModel is GrasslandDocumentable)
                    {
                        if (string.IsNullOrEmpty((this.currentModel as GrasslandDocumentable).Remark))
                        {
                            (this.currentModel as GrasslandDocumentable).Remark = string.Empty;
                        }

                        (this.currentModel as GrasslandDocumentable).Remark += demandDocument.DocumentName;
                    }

                    // Work-in-progress items are found by document name; only the first item's
                    // stocks are used, each reloaded by id with Product and Serials included
                    // before it is published.
                    var documentItems = this.WorkInProgressDocumentSelectionItems.GetCollection(demandDocument.DocumentName);
                    if (documentItems != null && documentItems.Any())
                    {
                        var unhandledStocks = documentItems.First().Stocks.ToList();
                        unhandledStocks.ForEach(x =>
                        {
                            var s = this.StocksService.GetItemById(x.Id, includes);
                            this.EventService.GetEvent<ItemConfirmEvent<Stock>>().Publish(s);
                        });
                    }
                }
                else
                {
                    // With no matching document, any link left by an earlier scan is removed from
                    // the model.
                    if (this.currentModel != null)
                    {
                        GrasslandDynamicHelper.RemoveProperty(this.currentModel.Dynamic, "LinkedDocument");
                        GrasslandDynamicHelper.RemoveProperty(this.currentModel.Dynamic, "LinkedDocumentId");
                    }
                }
            }

            // Doubling single quotes keeps a code with an apostrophe inside the quoted literal of
            // the query strings below.
            var escapedCode = (code ?? string.Empty).Replace("'", "''");

            // Barcode mode matches the Barcode field; otherwise the code is taken as an item code.
            // In both cases only the first match is published.
            if (this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Barcode.Enable))
            {
                var productsMatchBarcode = this.Products.GetCollection(string.Format("it.Barcode = '{0}'", escapedCode)).AsEnumerable();
                if (productsMatchBarcode.Any())
                {
                    this.IsFound = true;
                    this.Message = string.Format("{0} added.", productsMatchBarcode.First().ItemCode);
                    this.EventService.GetEvent<ItemConfirmEvent<Product>>().Publish(productsMatchBarcode.First());
                }
            }
            else
            {
                var products = this.Products.GetCollection(string.Format("it.ItemCode = '{0}'", escapedCode)).AsEnumerable();
                if (products.Any())
                {
                    this.IsFound = true;
                    this.Message = string.Format("{0} added.", products.First().ItemCode);
                    this.EventService.GetEvent<ItemConfirmEvent<Product>>().Publish(products.First());
                }
            }

            // Runs whatever the product lookups found; the stock is loaded with its product so the
            // message can show the item code, and the stock rather than the serial is published.
            if (this.ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.SerialTracking))
            {
                var includeProperties = new string[] { "Stock.Product" };
                var stockSerials = this.Stocks.GetCollection(string.Format("it.Serial = '{0}'", escapedCode), includeProperties).AsEnumerable();
                if (stockSerials.Any())
                {
                    this.IsFound = true;
                    this.Message = string.Format("{0} added.", stockSerials.First().Stock.Product.ItemCode);
                    this.EventService.GetEvent<ItemConfirmEvent<Stock>>().Publish(stockSerials.First().Stock);
                }
            }
            
            if (!this.IsFound)
            {
                this.IsNotFound = true;
                this.Message = "Item not found.";
            }
        }

        #region IsFound: Get/Set Property.

        [RaiseChanged()]
        public bool IsFound
        {
            get { return this.isFound; }
            set
            {
                // The previous value is passed to OnQuickPropertyChanged with the property;
                // IsNotFound and Message follow the same read, assign, notify shape.
                var prev = this.IsFound;
                this.isFound = value;
                this.OnQuickPropertyChanged(x => x.IsFound, prev);
            }
        }
        private bool isFound;

        #endregion

        #region IsNotFound: Get/Set Property.

        [RaiseChanged()]
        public bool IsNotFound
        {
            get { return this.isNotFound; }
            set
            {
                var prev = this.IsNotFound;
                this.isNotFound = value;
                this.OnQuickPropertyChanged(x => x.IsNotFound, prev);
            }
        }
        private bool isNotFound;

        #endregion

        #region Message: Get/Set Property.

        [RaiseChanged()]
        public string Message
        {
            get { return this.message; }
            set
            {
                var prev = this.Message;
                this.message = value;
                this.OnQuickPropertyChanged(x => x.Message, prev);
            }
        }
        private string message;

        #endregion

        /// <summary>
        /// Forwards a property given by name to NotificationObject's RaisePropertyChanged.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }
    }
}
