/*
 * Builds a Prism Notification for an action done on a record from resource format strings. The
 * title gets the record type's display name and the action, and the content gets the item's
 * identifier and the action, with the action lowercased invariantly. The object overload resolves
 * the action's display name through DisplayNameHelper, while the string overload uses the given
 * text as is.
 */
using Grassland.Applications.Properties;
using Grassland.Declarative;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System;

namespace Grassland.Applications
{
    public static class NotificationExtension
    {
        public static Notification Convert(this object item, object action)
        {
            var key = ItemIdentifierHelper.GetIdentifier(item);
            var recordTypeDisplay = DisplayNameHelper.GetDisplayName(item.GetType());
            var actionDisplay = DisplayNameHelper.GetDisplayName(action);
            return new Notification
            {
                Title = string.Format(Resources.Ntfcn_Action_Title, recordTypeDisplay, actionDisplay.ToLowerInvariant()),
                Content = string.Format(Resources.Ntfcn_Action_Content, key,actionDisplay.ToLowerInvariant())
            }; ;
        }

        public static Notification Convert(this object item, string action)
        {
            var key = ItemIdentifierHelper.GetIdentifier(item);
            var recordTypeDisplay = DisplayNameHelper.GetDisplayName(item.GetType());

            return new Notification
            {
                Title = string.Format(Resources.Ntfcn_Action_Title, recordTypeDisplay, action.ToLowerInvariant()),
                Content = string.Format(Resources.Ntfcn_Action_Content, key, action.ToLowerInvariant())
            }; ;
        }
    }
}
