/*
 * Drives the in-memory stock list with text filters on stock id, product name and description,
 * plus a stock-in date filter. The search override applies that date filter against
 * Audit.CreatedDate and DateTimeFilter. Choosing the date label shows the date editor. Selecting a
 * stock in view mode opens the stock action menu, leaving the view removes it, and updates are
 * never offered.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;

namespace GarbeZo.Applications
{
    public class StocksVM : GrasslandCollectionVM<Stock>
    {
        #region Fields

        bool showDateRangeFilter;

        #endregion Fields

        #region Constructors

        public StocksVM(IEventAggregator eventService)
            : base(eventService)
        {
            // The Stock ID filter turns the id into text, so it goes through the same TextFilter
            // as the name and description.
            FilterActions = new List<Tuple<Func<Stock, string, bool>, string>>()
            {
                new Tuple<Func<Stock, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.Id.ToString(),y),"Stock ID"),
                new Tuple<Func<Stock, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.Product.Name,y),"Name"),
                new Tuple<Func<Stock, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.Product.Description,y),"Description"),
                new Tuple<Func<Stock, string, bool>, string>((x, y) => true,"Stock In Date")
            };

            includes = new string[] { "Product" };
            DateTimeFilter = new DateTimeFilterVM();
        }

        #endregion

        protected override bool search(Stock item)
        {
            // The date entry in FilterActions always returns true, so the real test is here:
            // CreatedDate must be at or after FromDate and strictly before ToDate.
            if (SelectedFilter == "Stock In Date")
            { return item.Audit.CreatedDate >= DateTimeFilter.FromDate && item.Audit.CreatedDate < DateTimeFilter.ToDate; }
            return base.search(item);
        }

        #region Overrides

        public DateTimeFilterVM DateTimeFilter { get; set; }

        public override string SelectedFilter
        {
            get
            {
                return base.SelectedFilter;
            }
            set
            {
                base.SelectedFilter = value;
                // ShowDateRangeFilter is true only when the label equals the date label exactly.
                if (value == "Stock In Date")
                { ShowDateRangeFilter = true; }
                else
                { ShowDateRangeFilter = false; }
            }
        }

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

        protected override void SelectItem(Stock item)
        {
            base.SelectItem(item);
            // Only a non-null selection in view mode requests the menu, keyed by the stock id.
            if (item != null && Mode== DisplayMode.View)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());

                NavigationService.RequestContextualMenu(typeof(StockActionV), query);
            }
        }

        /// <summary>
        /// Always false, so the list never offers updating stocks.
        /// </summary>
        public override bool CanUpdate
        {
            get
            {
                return false;
            }
        }

        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(StockActionV));
        }

        #endregion
    }
}
