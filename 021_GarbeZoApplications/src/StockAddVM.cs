/*
 * Edit view model for adding stock. Product name, quantity, unit cost and unit are held in fields
 * of its own and copied onto the stock model only in preSave. The product can come from a
 * productId navigation query or from a confirmed-product event. On save it first reads the stored
 * entry, lets the base class save, and then records a stock transaction: an add for a new entry,
 * or quantity and cost adjustments for an existing entry whose values changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Grassland.Foundation;
using Microsoft.Practices.Prism;
using GarbeZo.Services;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Grassland.Infrastructure.Event;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Regions;
using Grassland.Enterprise.Applications;
using GarbeZo.Common;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Microsoft.Practices.Prism.Interactivity;
using Grassland.Infrastructure.Interaction;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Infrastructure.Navigation;
using Grassland.Applications;
using Grassland.Enterprise.Common;
using Grassland.Domain;

namespace GarbeZo.Applications
{
    public class StockAddVM : GrasslandEditVM<Stock>
    {

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IAsyncServiceBase<Product> Products { get; set; }

        [Dependency]
        public StockTransactionService StockTransactionService { get; set; }

        /// <summary>
        /// Edit values stay apart from Model until preSave copies them over; remark is never copied
        /// onto the model and goes only to the stock transactions.
        /// </summary>
        private string productName;
        private double quantity;
        private decimal unitCost;
        private string unit;
        private string remark;
        private bool specialAdd;

        public string ProductName
        {
            get { return productName; }
            set { productName = value; RaisePropertyChanged(() => ProductName); }
        }

        public decimal Cost
        {
            // Cost is computed, not stored: quantity 2.5 at unit cost 4.00 gives 10.00. The double
            // is cast to decimal, and that cast throws OverflowException for NaN or values outside
            // decimal's range.
            get { return (decimal)quantity * unitCost; }
        }

        public double Quantity
        {
            get
            {
                return quantity;
            }
            // Cost is raised too, because Cost is derived from this value.
            set { quantity = value; RaisePropertyChanged(() => Quantity); RaisePropertyChanged(() => Cost); }
        }

        public decimal UnitCost
        {
            get { return unitCost; }
            set { unitCost = value; RaisePropertyChanged(() => UnitCost); RaisePropertyChanged(() => Cost); }
        }

        public string Unit
        {
            get { return unit; }
            set { unit = value; RaisePropertyChanged(() => Unit); }
        }

        [DataType(DataType.MultilineText)]
        public string Remark
        {
            get { return remark; }
            set { remark = value; RaisePropertyChanged(() => Remark); }
        }

        public bool SpecialAdd
        {
            get { return specialAdd; }
            set { specialAdd = value; RaisePropertyChanged(() => SpecialAdd); }
        }

        public StockAddVM(IEventAggregator eventService)
        {
            // Every confirmed product is delivered to this handler, so productConfirmed itself
            // decides whether to react.
            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(productConfirmed);
        }

        private void productConfirmed(Product item)
        {
            // HandleEvent comes from the base class; without this check any confirmed product
            // would overwrite this form's product, unit cost and unit.
            if (!HandleEvent) return;

            ProductName = item.Name;
            Model.ProductId = item.Id;

            // Choosing a product resets unit cost and unit to the product's defaults, replacing
            // anything already typed.
            UnitCost = item.UnitPrice;
            Unit = item.TypicalUnit;
        }

        protected override void modelRetrieved(UriQuery query)
        {
            // Model.Product can be null, and then the product name is left as it was.
            if (Model.Product != null)
            {
                ProductName = Model.Product.Name;
            }

            // A productId in the query is applied after the model's own product, so it overwrites
            // name, id, unit cost and unit; a missing or empty id changes nothing.
            string productId = query["productId"];

            if (!string.IsNullOrEmpty(productId))
            {
                // The lookup is synchronous, and a null result leaves every field unchanged.
                var product = Products.GetItem(productId);
                if (product != null)
                {
                    ProductName = product.Name;

                    Model.ProductId = product.Id;
                    UnitCost = product.UnitPrice;
                    Unit = product.TypicalUnit;
                }
            }

        }

        protected override bool preSave(out bool isNew)
        {
            // Without these copies the base save would store the model's old quantity, cost and
            // unit rather than the edited ones.
            Model.UnitCost = UnitCost;
            Model.Quantity = Quantity;
            Model.Unit = Unit;


            return base.preSave(out isNew);
        }

        public override string ViewName
        {
            get { return "Stock In"; }
        }

        protected override Stock saving(Stock model)
        {

            // Reloads the stored entry before saving so the transaction records the old quantity and cost.
            Stock original = model.Id == 0 ? null : this.Service.GetItem(model.Id.ToString());

            // Transactions are written only after the base save returns, and they are written
            // against the item it returns.
            var item = base.saving(model);

            // The test uses model.Id rather than item.Id, so an entry counts as new by having id 0
            // before the save.
            if (model.Id == 0)
            {
                StockTransactionService.Add(item, remark);
            }
            else
            {
                // Each change gets its own transaction: quantity 10 to 12 plus cost 3 to 4 records
                // one quantity adjustment and one cost adjustment, both with the same remark.
                if (original.Quantity != Quantity)
                {
                    StockTransactionService.AdjustQuantity(item, original.Quantity, Quantity, this.Remark);
                }

                if (original.UnitCost != UnitCost)
                {
                    // A stored null unit cost is passed as 0, so a change from null to 5 is
                    // recorded as 0 to 5.
                    StockTransactionService.AdjustCost(item, original.UnitCost.GetValueOrDefault(), UnitCost, this.Remark);
                }

            }
            return item;
        }



    }
}
