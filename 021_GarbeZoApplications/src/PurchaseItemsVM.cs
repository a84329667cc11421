/*
 * Configures the purchase item list with two text filters, one on OrderCode and one on
 * Description, both handled by FilterHelper.TextFilter. Edit, new and detail requests all go to
 * PurchaseItemEditV.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;

namespace GarbeZo.Applications
{
    public class PurchaseItemsVM : GrasslandCollectionVM<PurchaseItem>
    {
        #region Constructors

        public PurchaseItemsVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Each entry pairs a predicate, which takes the item and the typed text, with the
            // label it is chosen by.
            FilterActions = new List<Tuple<Func<PurchaseItem, string, bool>, string>>()
            {
                new Tuple<Func<PurchaseItem, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.OrderCode,y),"OrderCode"),
                new Tuple<Func<PurchaseItem, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.Description,y),"Description")
            };
        }

        #endregion

        #region Overrides
        public override Type ItemEditView
        {
            get
            {
                return typeof(PurchaseItemEditV);
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(PurchaseItemEditV);
            }
        }

        /// <summary>
        /// Details open in the edit view as well, so one view serves edit, new and detail.
        /// </summary>
        public override Type ItemDetailView
        {
            get
            {
                return typeof(PurchaseItemEditV);
            }
        }
        #endregion

    }
}
