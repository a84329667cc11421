/*
 * Lists purchase orders through the async collection base, starting from a status query built from
 * the closed and canceled states. It offers search by order number, vendor name, order date or
 * supplier invoice. Choosing the date search shows a range panel, and Refresh turns that range
 * into the date clause before the base reloads. Selecting an order in view mode opens its action
 * menu, which leaving the page removes, and a lazily built command opens the vendor of a given
 * order.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    public class PurchaseOrdersAsyncVM : GrasslandAsyncCollectionVM<PurchaseOrder>
    {
        #region Fields

        bool showDateRangeFilter;
        DelegateCommand<PurchaseOrder> viewVendorCommand;
        #endregion

        public PurchaseOrdersAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            DateTimeFilter = new DateTimeFilterVM();
            
            // Unlike the goods received note list, which starts with no query, this list starts
            // from a query generated from these two statuses.
            query = DocumentStatusQuery.Generate(PurchaseOrderStatus.Closed,PurchaseOrderStatus.Canceled);

            // Labels here must match the strings checked in SelectedQuery and Refresh exactly. The
            // LIKE patterns wrap the text in %, so a partial vendor or invoice text matches
            // anywhere in the field.
            QueryActions = new List<Tuple<string, string>>()
            {
               new Tuple<string,string>("it.Document.Serial = CAST('{0}' AS System.Int32)","Purchase Order No"),
               new Tuple<string,string>("it.VendorName LIKE '%{0}%'","Vendor"),
               new Tuple<string,string>("it.Document.Date {0}","Purchase Order Date"),
               new Tuple<string,string>("it.SupplierInvoice LIKE '%{0}%'","Supplier Invoice"),
            };

        }

        
        #region Overrides

        public override Type ItemEditView
        {
            get
            {
                return typeof(PurchaseOrderEditV);
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(PurchaseOrderEditV);
            }
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(PurchaseOrderV);
            }
        }

        protected override void SelectItem(PurchaseOrder item)
        {
            base.SelectItem(item);
            // A null selection or another mode requests no menu. OnNavigatedFrom removes the menu
            // requested here.
            if (item != null && Mode== DisplayMode.View)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());

                NavigationService.RequestContextualMenu(typeof(PurchaseOrderActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(PurchaseOrderActionV));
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
                // After the base setter, "Date" stands in until Refresh builds the range. Any
                // other choice clears the text and hides the panel.
                if (value == "Purchase Order Date")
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


        public DateTimeFilterVM DateTimeFilter { get; set; }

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

        void ViewVendor(PurchaseOrder item)
        {
            if (item == null)
            { return; }

            UriQuery query = new UriQuery();
            // VendorId.Value is read without a HasValue check. The command pairs this method with
            // CanViewVendor, which returns false when the order has no vendor id.
            query.Add("id", item.VendorId.Value.ToString());

            NavigationService.RequestNavigateAction(typeof(VendorV), query);
        }

        bool CanViewVendor(PurchaseOrder item)
        {
            if (item == null)
            { return false; }
            return item.VendorId.HasValue;
        }

        public override void Refresh()
        {
            // The HH:mm format drops seconds, so a start of 09:30:45 is written as 09:30. The
            // resulting BETWEEN clause completes the "it.Document.Date {0}" pattern and must be
            // set before base.Refresh runs.
            if (SelectedQuery == "Purchase Order Date")
            { QueryText = string.Format("BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", DateTimeFilter.FromDate, DateTimeFilter.ToDate); }
            base.Refresh();
        }

        public System.Windows.Input.ICommand ViewVendorCommand
        {
            get
            {
                // Built on first read and cached, so every later read returns the same command
                // instance.
                return viewVendorCommand ?? (viewVendorCommand = new DelegateCommand<PurchaseOrder>(ViewVendor, CanViewVendor));
            }
        }
        #endregion

    }
}
