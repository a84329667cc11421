/*
 * Drives an asynchronous stock list. Each record loads with its product, store, transactions with
 * their stores, and serials. Users can search by item code, product name, creation date range,
 * document identifier or serial. The list refreshes itself whenever a refresh event is published
 * for stock receives, issues, transfers or stock. Choosing the date search shows a range filter
 * that Refresh turns into query text. Selecting a record requests the stock action menu, and
 * leaving the view removes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using GarbeZo.Common;

namespace GarbeZo.Applications
{
    public class StocksAsyncVM : GrasslandAsyncCollectionVM<StockDetailViewItem>
    {
        public Boolean MultiLocation { get; set; }

        /// <summary>
        /// Filled by Unity property injection after the constructor runs, so the constructor cannot
        /// use it.
        /// </summary>
        [Dependency]
        public GrasslandEntityNavigationService EntityNavigationService { get; set; }

        private DelegateCommand<EntityLink> viewDocumentCommand;

        public DateTimeFilterVM DateTimeFilter { get; set; }

        public StocksAsyncVM(IEventAggregator eventAggregator, IConfigurationManager configurationManager)
            : base(eventAggregator)
        {
            DateTimeFilter = new DateTimeFilterVM();
            includes = new string[] { "Product", "Store", "StockTransactions.Store", "Serials" };
            // Read once from configuration at construction; the value is kept for the life of this
            // view model.
            MultiLocation = configurationManager.Set<ERPConfiguration>().Get<Boolean>(x => x.Inventory.MultipleLocation);

            // The Serial template uses an EXISTS subquery, so a stock row matches when any one of
            // its serials contains the text. The Stock Date label is what SelectedQuery and
            // Refresh look for.
            QueryActions = new List<Tuple<string, string>>
                               {
                                   new Tuple<string, string>("it.Product.ItemCode LIKE '%{0}%'", "Item Code"),
                                   new Tuple<string, string>("it.Product.Name LIKE '%{0}%'", "Product Name"),
                                   new Tuple<string, string>("it.Audit.CreatedDate {0}", "Stock Date"),
                                   new Tuple<string, string>("it.Link.ItemIdentifier LIKE '%{0}%'", "Document"),
                                   new Tuple<string, string>("EXISTS(SELECT r.Id FROM it.Serials AS r WHERE r.Serial LIKE'%{0}%')", "Serial"),
                               };

            // Each of the four subscriptions calls Refresh, so publishing a RefreshEvent for any
            // of these types reloads this list with its current search.
            eventAggregator.GetEvent<RefreshEvent<StockReceive>>().Subscribe(x => { Refresh(); });

            eventAggregator.GetEvent<RefreshEvent<StockIssue>>().Subscribe(x => { Refresh(); });

            eventAggregator.GetEvent<RefreshEvent<StockTransfer>>().Subscribe(x => { Refresh(); });

            eventAggregator.GetEvent<RefreshEvent<Stock>>().Subscribe(x => { Refresh(); });
        }

        public ICommand ViewDocumentCommand
        {
            get
            {
                // The command is built on first read and cached, pairing ViewDocument with
                // CanViewDocument.
                return viewDocumentCommand ?? (viewDocumentCommand = new DelegateCommand<EntityLink>(ViewDocument, CanViewDocument));
            }
        }

        private void ViewDocument(EntityLink item)
        {
            EntityNavigationService.Navigate(item);
        }

        private bool CanViewDocument(EntityLink item)
        {
            // The command is disabled only when there is no link to follow.
            return item != null;
        }

        public override string SelectedQuery
        {
            get
            {
                return base.SelectedQuery;
            }
            set
            {
                base.SelectedQuery = value;
                // For the date search, QueryText holds the placeholder "Date" until Refresh
                // replaces it with a range. Any other label clears the text and hides the range
                // filter.
                if (value == "Stock Date")
                {
                    QueryText = "Date";
                    ShowDateRangeFilter = true;
                }
                else
                {
                    QueryText = string.Empty;
                    ShowDateRangeFilter = false;
                }
            }
        }
        
        private bool showDateRangeFilter;
        /// <summary>
        /// The setter raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool ShowDateRangeFilter
        {
            get
            {
                return showDateRangeFilter;
            }
            set
            {
                showDateRangeFilter = value;
                RaisePropertyChanged(() => ShowDateRangeFilter);
            }
        }

        public override void Refresh()
        {
            // The range runs from FromDate to ToDate, each formatted yyyy-MM-dd HH:mm, and is
            // written before base.Refresh so the reload uses it instead of the placeholder.
            if (SelectedQuery == "Stock Date")
                QueryText = string.Format("BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", DateTimeFilter.FromDate, DateTimeFilter.ToDate);
            base.Refresh();
        }

        protected override void SelectItem(StockDetailViewItem item)
        {
            // Runs the base selection first, then requests the stock action menu keyed by the
            // record's id. A null selection only reaches the base.
            base.SelectItem(item);
            if(item != null)
            {
                var query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(StockActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Pairs with SelectItem so the stock action menu does not outlive this view.
            NavigationService.RemoveContextualMenu(typeof(StockActionV));
        }
    }
}
