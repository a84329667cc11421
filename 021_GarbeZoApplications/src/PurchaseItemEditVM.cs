/*
 * Edit view model for a purchase item that keeps the item's product in step with a product link
 * search. Found and NotFound from ProductLink set or clear Model.ProductId and Model.Product.
 * Product confirm and refresh events, and navigation to an item that already has a product, each
 * rerun a lookup by id. QueryText drives a product-code suggestion list that is queried afresh on
 * each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Unity;

namespace GarbeZo.Applications
{    
    public class PurchaseItemEditVM : GrasslandEditVM<PurchaseItem>
    {
        ProductLinkSearchVM productLink;
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        public PurchaseItemEditVM(IEventAggregator eventService)
        {            
            // The handlers call ProductLink only when an event fires, which is after Unity has
            // injected the property, since property injection follows construction.
            eventService.GetEvent<ItemConfirmEvent<Product>>().Subscribe(productConfirmed);
            eventService.GetEvent<RefreshEvent<Product>>().Subscribe(productRefreshed);
        }

        [Dependency]
        public ProductLinkSearchVM ProductLink
        {
            get { return productLink; }
            set
            {
                productLink = value;
                RaisePropertyChanged(() => ProductLink);
                productLink.Found += productLink_Found;
                productLink.NotFound += productLink_NotFound;
                // {0} takes the search text, so a code of A100 becomes the filter it.ItemCode =
                // 'A100'.
                productLink.QueryFormat = "it.ItemCode = '{0}'";
                
            }
        }

        private void productLink_NotFound()
        {
            this.resetProduct();
        }

        private void productLink_Found(Product obj)
        {
            this.confirmProduct(obj);
        }

        private void productRefreshed(Product item)
        {
            // Only a refresh of the product this item already uses starts a new lookup; an item
            // with no product ignores the event.
            if (Model.ProductId != null)
            {
                if (Model.ProductId.Value == item.Id)
                {
                    ProductLink.FindById(item.Id.ToString());
                }
            }
        }

        private void productConfirmed(Product item)
        {
            if (!HandleEvent) return;
            ProductLink.FindById(item.Id.ToString());
        }

        private void confirmProduct(Product item)
        {
            // Setting QueryText also clears and re-announces QueryCollection, so a bound list
            // queries again for the chosen code. The product is then fetched through Products by
            // id instead of being taken from the argument.
            QueryText = item.ItemCode;
            Model.ProductId = item.Id;
            Model.Product = Products.GetItem(item.Id.ToString(), null);

        }

        private void resetProduct()
        {
            Model.ProductId = null;
            Model.Product = null;
        }

        string queryText;
        [Required]
        public string QueryText
        {
            get { return queryText; }
            set
            {
                queryText = value;
                RaisePropertyChanged(() => QueryText);
                // Clearing the cache before notifying makes the next QueryCollection read run
                // Query for the new text.
                _QueryCollection = null;
                RaisePropertyChanged(() => QueryCollection);
            }
        }
        public System.Collections.IEnumerable _QueryCollection;
        public System.Collections.IEnumerable QueryCollection
        {
            get
            {
                // Every read calls the service and asks for a page of 5 matches on ItemCode;
                // _QueryCollection only carries the result from Query back to this getter.
                Query(QueryText);
                return _QueryCollection;
            }
        }
        private void Query(string text)
        {
            var result = ProductLink.Service.Query(new QueryModel
            {
                PageSize = 5,
                Type = "ItemCode",
                SearchText = text
            });
            _QueryCollection = result.List;
        }
        #region Command
        DelegateCommand<string> navigateCommand;
        public ICommand NavigateCommand
        {
            get { return navigateCommand ?? (navigateCommand = new DelegateCommand<string>(Navigate, CanNavigate)); }
        }

        /// <summary>
        /// The string argument is ignored: this always opens ProductsV in edit mode.
        /// </summary>
        void Navigate(string item)
        {
            NavigationService.RequestNavigateData("ProductsV", DisplayMode.Edit);

        }

        bool CanNavigate(string item)
        {
            return true;
        }
        #endregion Command
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // If there is a context and a model and the nullable ProductId has a value, that
            // product is loaded into ProductLink.
            if (navigationContext != null && Model != null)
            {
                if (Model.ProductId != null)
                {
                    ProductLink.FindById(Model.ProductId.Value.ToString());
                }         
            }
        }
        
    }
}
