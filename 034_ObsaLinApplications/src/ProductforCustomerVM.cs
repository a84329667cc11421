/*
 * Edits a Customer in the context of one Product. Navigation reads a "productid" parameter and
 * loads that product through the injected Products service. A subscription to the customer refresh
 * event reloads the Model when the refreshed item has the same Id. ViewName combines the product
 * and customer names. After a successful save, the saved Model is published as a SeedUpdate event.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Grassland.Applications;
using System.Linq.Expressions;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using System.Threading.Tasks;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    public class ProductforCustomerVM : GrasslandEditVM<Customer>
    {
        /// <summary>
        /// Model.Name is read in both branches, so Model must be set before this is read. For
        /// product "Widget" and customer "Acme" it gives "Widget for Acme"; with no product it
        /// gives "Product for Acme".
        /// </summary>
        public override string ViewName
        {
            get
            {
                if (Product != null)
                    return string.Format("{0} for {1}", Product.Name, Model.Name);
                else
                    return string.Format("Product for {0}", Model.Name);
            }
        }
        Product product;
        public Product Product
        {
            get { return product; }
            // The setter raises change notification for Product only.
            set { product = value; RaisePropertyChanged(() => Product); }
        }

        /// <summary>
        /// Unity sets this property after the constructor runs, so it cannot be used inside the
        /// constructor. It is available by the time navigation calls OnNavigatedTo.
        /// </summary>
        [Dependency]
        public IAsyncServiceBase<Product> Products
        {
            get;
            set;
        }

        public ProductforCustomerVM(IEventAggregator eventService)
        {
            // Reloads the customer whenever a refresh of this customer is published.
            eventService.GetEvent<RefreshEvent<Customer>>()
                .Subscribe(customerRefreshed);
        }

        /// <summary>
        /// Ignores a null item, a missing Model, or a refresh for a different customer.
        /// Object.Equals compares the Ids by value, so boxed Ids that are equal still match. The
        /// match then re-fetches the customer by its Id as a string.
        /// </summary>
        private void customerRefreshed(Customer item)
        {
            if (item == null || Model == null || !Equals(Model.Id, item.Id))
                return;
            Model = Service.GetItem(item.Id.ToString(), null);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The base navigation handling runs first, before the product parameter is read.
            base.OnNavigatedTo(navigationContext);

            if (navigationContext != null)
            {
                var parameter_productid = navigationContext.Parameters["productid"];
                // A missing or empty "productid" leaves Product as it was.
                if (!string.IsNullOrEmpty(parameter_productid))
                {
                    Product = Products.GetItem(parameter_productid, null);
                }

                retrieveProduct();
                retrieveInvoiceline();
            }
        }

        private void retrieveProduct()
        {
        }

        private void retrieveInvoiceline()
        {
        }

        #region DisplayProperties

        /// <summary>
        /// Each Enable flag and value property below raises PropertyChanged through the expression
        /// overload, so bound controls refresh when it is set.
        /// </summary>
        private bool enableQuantity;

        public bool EnableQuantity
        {
            get { return enableQuantity; }
            set { enableQuantity = value; RaisePropertyChanged(() => EnableQuantity); }
        }

        /// <summary>
        /// Product Standard Order Quantity
        /// </summary>
        private double quantity;
        /// <summary>
        /// The Display name supplies the label the view shows for this field.
        /// </summary>
        [Display(Name = "Common Order Quantity")]
        public double Quantity
        {
            get { return quantity; }
            set { quantity = value; RaisePropertyChanged(() => Quantity); }
        }

        private bool enablePrice;

        public bool EnablePrice
        {
            get { return enablePrice; }
            set { enablePrice = value; RaisePropertyChanged(() => EnablePrice); }
        }

        private bool enableUnit;

        public bool EnableUnit
        {
            get { return enableUnit; }
            set { enableUnit = value; RaisePropertyChanged(() => EnableUnit); }
        }

        private string unit;
        [Display(Name = "Unit of Measurement")]
        public string Unit
        {
            get { return unit; }
            set { unit = value; RaisePropertyChanged(() => Unit); }
        }

        private bool enableDescription;

        public bool EnableDescription
        {
            get { return enableDescription; }
            set { enableDescription = value; RaisePropertyChanged(() => EnableDescription); }
        }

        #endregion


        #region Operation

        /// <summary>
        /// Defers to the base check and passes its isNew result through unchanged.
        /// </summary>
        protected override bool preSave(out bool isNew)
        {
            return base.preSave(out isNew);
        }

        protected override bool postSave(Task<Customer> task, bool isNew)
        {
            var saveResult = base.postSave(task, isNew);
            // The event is published only when the base save reports success. The base result is
            // then returned unchanged.
            if (saveResult)
            {
                EventService.GetEvent<SeedUpdate<Customer>>().Publish(Model);
            }
            return saveResult;
        }

        #endregion

    }
}
