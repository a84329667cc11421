/*
 * Lists purchase orders for browsing, filtering and opening, and leaves out orders whose status is
 * Canceled or Received. Each filter entry pairs a predicate with a display name. The search method
 * applies the selected entry, except for the date entry, which it checks itself against the range
 * in DateTimeFilter. Choosing that entry through SelectedFilter also sets ShowDateRangeFilter so
 * the range inputs can appear. A published PurchaseOrder refresh event reloads the list, and
 * selecting an order in view mode requests its action menu, which is removed again when navigating
 * away.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    public class PurchaseOrdersVM : GrasslandCollectionVM<PurchaseOrder>
    {
        public PurchaseOrdersVM(IEventAggregator eventService)
            : base(eventService)
        {
            DateTimeFilter = new DateTimeFilterVM();

            // Each tuple holds a predicate taking the order and the typed text, plus the name
            // shown for the filter. SelectedFilter and search compare against these names, so
            // renaming one of these strings also means changing the matching literals below.
            FilterActions = new List<Tuple<Func<PurchaseOrder, string, bool>, string>>()
            {
                new Tuple<Func<PurchaseOrder, string, bool>, string>((x, y) =>   {
                    // Empty or null text matches every order.
                    if (String.IsNullOrEmpty(y))
                    {
                        return true;
                    }
                    int serial = 0;
                    // Text that isn't a whole number leaves serial at 0, so "12a" matches only
                    // orders whose serial is 0, while "12" matches serial 12.
                    Int32.TryParse(y, out serial);
                    return x.Document.Serial == serial;
                }, "Purchase Order No"),
                new Tuple<Func<PurchaseOrder, string, bool>, string>((x, y) =>
                        FilterHelper.TextFilter(x.VendorName, y, true),
                        "Vendor"
                      ),
                new Tuple<Func<PurchaseOrder, string, bool>, string>((x, y) =>
                        FilterHelper.TextFilter(x.SupplierInvoice, y, true),
                        "Supplier Invoice"),
                new Tuple<Func<PurchaseOrder, string, bool>, string>((x, y) => false,
                        "Purchase Order Date")
            };

            ((CompositePresentationEvent<PurchaseOrder>)eventService.GetEvent<RefreshEvent<PurchaseOrder>>())
                .Subscribe(PurchaseOrderListRefresh);

            // Orders in either of these statuses never appear in this list unless the query is
            // replaced.
            query = DocumentStatusQuery.GenerateNot(PurchaseOrderStatus.Canceled,
                            PurchaseOrderStatus.Received);
        }

        /// <summary>
        /// Handler for the RefreshEvent subscribed in the constructor. The published order is
        /// ignored and the whole list reloads.
        /// </summary>
        private void PurchaseOrderListRefresh(PurchaseOrder item)
        {
            Refresh();
        }

        public override Type ItemEditView
        {
            get
            {
                // New and edit share the same edit view.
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
            // The contextual menu is requested only for a non-null selection in View mode, and the
            // order's Id is passed as the "id" query parameter.
            if (item != null && Mode == DisplayMode.View)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(PurchaseOrderActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removes the menu requested in SelectItem so it doesn't stay after leaving this list.
            NavigationService.RemoveContextualMenu(typeof(PurchaseOrderActionV));
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // With a null context the method returns before the base handler, so none of its
            // navigation work runs.
            if (navigationContext == null)
            {
                return;
            }

            base.OnNavigatedTo(navigationContext);
        }

        public override bool CanUpdate
        {
            get
            {
                return false;
            }
        }

        protected override bool search(PurchaseOrder item)
        {
            // Without any filter definitions every item passes.
            if (FilterActions == null)
            {
                return true;
            }

            if (SelectedFilter == "Purchase Order Date")
            {
                // From is inclusive and To is exclusive. With From at 09:00 and To at 17:00, an
                // order at 09:00 matches and one at 17:00 does not.
                return ((item.Date >= DateTimeFilter.FromDate) && (item.Date < DateTimeFilter.ToDate));
            }
            else
            {
                return base.search(item);
            }
        }
        public DateTimeFilterVM DateTimeFilter { get; set; }

        public override string SelectedFilter
        {
            get
            {
                return base.SelectedFilter;
            }
            set
            {
                // The base setter runs first, then the date panel flag follows the new choice.
                base.SelectedFilter = value;
                if (value == "Purchase Order Date")
                {
                    ShowDateRangeFilter = true;
                }
                else
                {
                    ShowDateRangeFilter = false;
                }
            }
        }

        private bool showDateRangeFilter;

        public bool ShowDateRangeFilter
        {
            get { return showDateRangeFilter; }
            set
            {
                showDateRangeFilter = value;
                // The notification lets bound views show or hide the range inputs.
                RaisePropertyChanged(() => ShowDateRangeFilter);
            }
        }

        private DelegateCommand<PurchaseOrder> viewVendorCommand;

        public ICommand ViewVendorCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                return viewVendorCommand ?? (viewVendorCommand = new DelegateCommand<PurchaseOrder>(ViewVendor,
                    CanViewVendor));
            }
        }

        private void ViewVendor(PurchaseOrder item)
        {
            var query = new UriQuery();
            // Value assumes VendorId is set. CanViewVendor disables the command otherwise, but a
            // direct call for an order without a vendor would throw InvalidOperationException.
            query.Add("id", item.VendorId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(VendorV), query);
        }

        private bool CanViewVendor(PurchaseOrder item)
        {
            // A null item disables the command.
            if (item != null)
            {
                return item.VendorId.HasValue;
            }
            return false;
        }
    }
}
