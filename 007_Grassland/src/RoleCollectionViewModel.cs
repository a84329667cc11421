/*
 * Adapts a generic collection view model to Role items, passing the event aggregator to the base
 * and pointing the new, edit and detail views all at RoleEditView.
 */
using Grassland.Applications;
using Grassland.Domain;
using Microsoft.Practices.Prism.Events;
using System;
namespace Grassland
{
    public class RoleCollectionViewModel : GrasslandCollectionVM<Role>
    {
        public RoleCollectionViewModel(IEventAggregator eventService) : base(eventService)
        {
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(RoleEditView);
            }
        }

        public override Type ItemEditView
        {
            get
            {
                return typeof(RoleEditView);
            }
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(RoleEditView);
            }
        }

        /// <summary>
        /// Ignores the item, so every role counts as editable.
        /// </summary>
        protected override bool CanEdit(Role item)
        {
            return true;
        }

        /// <summary>
        /// A null item throws here, since Name is read directly.
        /// </summary>
        public override string ItemIdentifier(Role item)
        {
            return item.Name;
        }
    }
}
