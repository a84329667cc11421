using System;
using System.Linq;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;

namespace BradaFen.Grassland.Infrastructure.Utility
{
    /// <summary>
    /// How the region's current view came: by going back or forward in its navigation journal,
    /// or by a new navigation.
    /// </summary>
    public static class RegionExtension
    {
        /// <summary>
        /// While the journal navigates (goes back or forward) the view being shown is the one
        /// whose Uri is on top of the back stack (Back) or of the forward stack (Forward).
        /// </summary>
        public static NavigationStatus Status(this IRegion region)
        {
            var journal = region.NavigationService.Journal;
            if (!journal.GetIsNavigatingInternal()) return NavigationStatus.New;
            var active = region.ActiveViews.FirstOrDefault();
            if (active == null) return NavigationStatus.New;
            if (Names(journal.NextBack(), active)) return NavigationStatus.Back;
            if (Names(journal.NextForward(), active)) return NavigationStatus.Forward;
            return NavigationStatus.New;
        }

        private static bool Names(IRegionNavigationJournalEntry entry, object view)
        {
            if (entry == null || entry.Uri == null) return false;
            string contract = UriParsingHelper.GetAbsolutePath(entry.Uri).TrimStart('/');
            return contract == view.GetType().Name || contract == view.GetType().FullName;
        }
    }
}
