using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System;

namespace FileOrganizer
{
    /// <summary>
    /// A manager implementation for providing functionalities of indirect view navigations.
    /// </summary>
    public class PortalShortcutNavigationManager
    {
        /// <summary>
        /// Subscribers perform the actual navigation; with none attached a request does nothing.
        /// </summary>
        public event Action<Type, UriQuery> NavigateRequested;

        /// <summary>
        /// Request a indirect navigation to the view specified by given type.
        /// </summary>
        /// <param name="view">The type of the view to navigate to.</param>
        /// <param name="query">The query passed along with the navigation.</param>
        public void RequestView(Type view, UriQuery query)
        {
            // Checked so a request with no subscribers does not throw.
            if (NavigateRequested != null)
                NavigateRequested(view, query);
        }
    }
}
