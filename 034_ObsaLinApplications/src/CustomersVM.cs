/*
 * Builds the customer list shown to the user: Refresh reads the controller's collection using the
 * base class's query and includes, sorts it by Name, optionally narrows it with the current filter
 * predicate, and then raises a change notification. The constructor registers labelled filter
 * predicates that match search text against one or two customer fields. Selecting a customer in
 * View mode asks the navigation service for a contextual action menu keyed by that customer's Id,
 * and navigating away removes that menu.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Applications
{
    public class CustomersVM : GrasslandCollectionVM<Customer>
    {
        public CustomersVM(IEventAggregator eventService) : base(eventService)
        {
            // Each tuple pairs a predicate taking a customer and the search text with its label;
            // Phone passes if either the primary or the alternative phone matches, and Address if
            // either the address or the shipping address matches.
            this.FilterActions = new List<Tuple<Func<Customer, string, bool>, string>>
            {
                new Tuple<Func<Customer, string, bool>, string>((x, y)=>FilterHelper.TextFilter(x.Name,y), "Name"),
                new Tuple<Func<Customer, string, bool>, string>((x, y)=>FilterHelper.TextFilter(x.PhonePrimary,y)|| FilterHelper.TextFilter(x.PhoneAlternative,y),"Phone"),
                new Tuple<Func<Customer, string, bool>, string>((x, y)=>FilterHelper.TextFilter(x.Email,y), "Email"),
                new Tuple<Func<Customer, string, bool>, string>((x, y)=>FilterHelper.TextFilter(x.Address,y)||FilterHelper.TextFilter(x.ShippingAddress,y), "Address")
            };
        }

        public override void Refresh()
        {
            this.Items = from a in this.Controller.GetCollection(this.query, this.includes)
                         orderby a.Name
                         select a;

            // The filter is applied after sorting, and Where keeps the Name order; with no filter
            // the sorted list is used as it is.
            if (this.filter != null)
            {
                this.Items = from x in this.Items
                             where this.filter(x)
                             select x;
            }
            // Raised last, so listeners only see Items after both the sort and the filter are in
            // place.
            this.OnCollectionChanged();
        }
        public override Type ItemEditView
        {
            get { return typeof(CustomerEditV); }
        }

        public override Type ItemNewView
        {
            get { return typeof(CustomerEditV); }
        }

        public override Type ItemDetailView
        {
            get { return typeof(CustomerV); }
        }

        /// <summary>
        /// The base selection runs first, and the menu is requested only for a non-null item in
        /// View mode; a customer with Id 42 sends a query whose QueryActivityKey entry is "42".
        /// </summary>
        protected override void SelectItem(Customer item)
        {
            base.SelectItem(item);
            if (item != null && this.Mode == DisplayMode.View)
            {
                Microsoft.Practices.Prism.UriQuery q = new Microsoft.Practices.Prism.UriQuery();
                q.Add(GrasslandEditVM<Customer>.QueryActivityKey, item.Id.ToString());
                this.NavigationService.RequestContextualMenu(typeof(CustomerActionV), q);
            }
        }

        /// <summary>
        /// Removes the menu that SelectItem requested, so it does not stay visible after the list
        /// is left.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            this.NavigationService.RemoveContextualMenu(typeof(CustomerActionV));
        }
    }
}
