/*
 * Edit view model for adjusting an existing stock entry. The entry is loaded with its Product
 * included. On navigation, its own quantity, unit price and unit are filled from the model. A
 * confirmed product can replace the product together with its default price and unit, and preSave
 * writes the edited values back onto the model before the base save. No saving step is overridden
 * here, so no stock transaction is written by this class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Grassland.Foundation;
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
    public class StockChangeVM : GrasslandEditVM<Stock>
    {

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        private string productName;
        private double quantity;
        /// <summary>
        /// This is edited as a unit price here but stored as the model's UnitCost.
        /// </summary>
        private decimal unitPrice;
        private string unit;

        public string ProductName
        {
            get { return productName; }
            set { productName = value; RaisePropertyChanged(() => ProductName); }
        }

        public decimal Price
        {
            // Price is quantity times unit price: 3 at 1.50 gives 4.50. It is recalculated
            // whenever either input raises its change.
            get { return (decimal)quantity * unitPrice; }
        }


        public double Quantity
        {
            get
            {
                return quantity;
            }
            set { quantity = value; RaisePropertyChanged(() => Quantity); RaisePropertyChanged(() => Price); }
        }

        public decimal UnitPrice
        {
            get { return unitPrice; }
            set { unitPrice = value; RaisePropertyChanged(() => UnitPrice); RaisePropertyChanged(() => Price); }
        }

        public string Unit
        {
            get { return unit; }
            set { unit = value; RaisePropertyChanged(() => Unit); }
        }


        public StockChangeVM(IEventAggregator eventService)
        {
            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(productConfirmed);

            // The base load is asked to bring the Product with the entry, so that Model.Product
            // can be filled when OnNavigatedTo reads the name.
            this.includes = new string[] { "Product" };
        }

        private void productConfirmed(Product item)
        {
            // When HandleEvent is false the confirmation is ignored and this form's product, price
            // and unit stay as they are.
            if (!HandleEvent) return;

            ProductName = item.Name;
            Model.ProductId = item.Id;

            UnitPrice = item.UnitPrice;
            Unit = item.TypicalUnit;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The base call comes first, and the fields below are read from whatever Model it
            // leaves.
            base.OnNavigatedTo(navigationContext);

            // The fields are filled from the stored entry, which a save writes them back onto; the
            // product name only when the entry's product has loaded.
            if (navigationContext != null)
            {
                if (Model != null)
                {
                    if (Model.Product != null)
                    {
                        ProductName = Model.Product.Name;
                    }

                    Quantity = Model.Quantity;

                    // A null stored cost shows as 0, and preSave then writes 0 back rather than
                    // null.
                    UnitPrice = Model.UnitCost.GetValueOrDefault();

                    Unit = Model.Unit;
                }
            }
        }

       protected override bool preSave(out bool isNew)
        {
            // Without these copies the base save would store the values as loaded instead of the
            // edited ones.
            Model.UnitCost = UnitPrice;
            Model.Quantity = Quantity;
            Model.Unit = Unit;


            return base.preSave(out isNew);
        }

        public override string ViewName
        {
            get { return "Stock Adjustment"; }
        }

    }
}
