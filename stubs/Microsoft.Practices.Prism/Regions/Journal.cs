// Stand-in for Prism 4: the region navigation journal. Each navigation of the region records its
// Uri; GoBack and GoForward navigate the region again to the previous or next Uri and move the
// entry between the stacks once that navigation succeeded. While the journal itself navigates
// (isNavigatingInternal) nothing new is recorded. The private fields isNavigatingInternal,
// backStack and forwardStack are read by name (by reflection) in Grassland.Infrastructure.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionNavigationJournalEntry
    {
        Uri Uri { get; set; }
    }

    public class RegionNavigationJournalEntry : IRegionNavigationJournalEntry
    {
        public Uri Uri { get; set; }

        public override string ToString() => Uri == null ? base.ToString() : Uri.ToString();
    }

    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        bool CanGoForward { get; }

        IRegionNavigationJournalEntry CurrentEntry { get; }

        INavigateAsynchronously NavigationTarget { get; set; }

        void GoBack();

        void GoForward();

        void RecordNavigation(IRegionNavigationJournalEntry entry);

        void Clear();
    }

    public class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly Stack<IRegionNavigationJournalEntry> backStack = new Stack<IRegionNavigationJournalEntry>();
        private readonly Stack<IRegionNavigationJournalEntry> forwardStack = new Stack<IRegionNavigationJournalEntry>();
        private bool isNavigatingInternal;

        public INavigateAsynchronously NavigationTarget { get; set; }

        public IRegionNavigationJournalEntry CurrentEntry { get; private set; }

        public bool CanGoBack => backStack.Count > 0;

        public bool CanGoForward => forwardStack.Count > 0;

        public void GoBack()
        {
            if (!CanGoBack) return;
            NavigateInternal(backStack.Peek(), () =>
            {
                forwardStack.Push(CurrentEntry);
                CurrentEntry = backStack.Pop();
            });
        }

        public void GoForward()
        {
            if (!CanGoForward) return;
            NavigateInternal(forwardStack.Peek(), () =>
            {
                backStack.Push(CurrentEntry);
                CurrentEntry = forwardStack.Pop();
            });
        }

        public void RecordNavigation(IRegionNavigationJournalEntry entry)
        {
            if (isNavigatingInternal) return;
            if (CurrentEntry != null) backStack.Push(CurrentEntry);
            forwardStack.Clear();
            CurrentEntry = entry;
        }

        public void Clear()
        {
            CurrentEntry = null;
            backStack.Clear();
            forwardStack.Clear();
        }

        private void NavigateInternal(IRegionNavigationJournalEntry entry, Action onSuccess)
        {
            if (NavigationTarget == null) throw new InvalidOperationException("The journal has no navigation target.");
            isNavigatingInternal = true;
            NavigationTarget.RequestNavigate(entry.Uri, result =>
            {
                isNavigatingInternal = false;
                if (result.Result == true) onSuccess();
            });
        }
    }
}
