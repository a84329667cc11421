/*
 * Extension methods that append child entries to a StandardMenu, mirroring the top-level SetMenu
 * calls of MenuItemVM.
 */
using Grassland.Infrastructure;
using System;
using System.Windows;

namespace Grassland.Applications
{
    public static class StandardMenuVMEx
    {
        public static StandardMenu SetChildMenuAction( this StandardMenu menu, string displayName, Action action, bool show = true, Func<StandardMenu, MenuItemV> children = null )
        {
            return menu.SetChildMenu( displayName, action, null, show, children );
        }

        public static StandardMenu SetChildMenuActionWithName( this StandardMenu menu, string displayName, Action<string> actionWithName, bool show = true, Func<StandardMenu, MenuItemV> children = null )
        {
            return menu.SetChildMenu( displayName, null, actionWithName, show, children );
        }

        /// <summary>
        /// Returns the parent, not the new child, so chained calls add siblings. Deeper nesting
        /// goes through the children callback, which receives the new child and whose result is
        /// discarded. Keys drop spaces as in SetMenu.
        /// </summary>
        public static StandardMenu SetChildMenu( this StandardMenu menu, string displayName, Action action, Action<string> actionWithName, bool show = true, Func<StandardMenu, MenuItemV> children = null )
        {
            var name = displayName.Replace( " ", String.Empty );
            var m = new StandardMenu( name, displayName, Hide: !show, ActionWithName: actionWithName, Action: action );
            menu.ChildMenus.Add( m );

            if ( children != null )
            {
                children.Invoke( m );
            }
            return menu;
        }
    }
}
