// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit): Wizard and WizardPage as the project's
// CompanySetupWizard uses them. Only the current page is shown; the NextPage/PreviousPage commands
// raise Next/Previous (which may cancel or re-point the page's NextPage/PreviousPage) and then move,
// and the Finish command on the last page raises Finish.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Core;

namespace Xceed.Wpf.Toolkit.Core
{
    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        public CancelRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }

        public bool Cancel { get; set; }
    }

    public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);
}

namespace Xceed.Wpf.Toolkit
{
    public enum WizardPageType { Exterior, Interior, Blank }

    public class WizardPage : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(WizardPage));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(WizardPage));
        public static readonly DependencyProperty PageTypeProperty = DependencyProperty.Register(
            "PageType", typeof(WizardPageType), typeof(WizardPage), new PropertyMetadata(WizardPageType.Interior));
        public static readonly DependencyProperty CanSelectNextPageProperty = DependencyProperty.Register(
            "CanSelectNextPage", typeof(bool), typeof(WizardPage), new PropertyMetadata(true));
        public static readonly DependencyProperty NextPageProperty = DependencyProperty.Register("NextPage", typeof(WizardPage), typeof(WizardPage));
        public static readonly DependencyProperty PreviousPageProperty = DependencyProperty.Register("PreviousPage", typeof(WizardPage), typeof(WizardPage));

        /// <summary>
        /// Title, Description and PageType are stored but never displayed, because this stub has no
        /// template. The toolkit's Wizard shows them in a page header and lays out Exterior pages
        /// differently.
        /// </summary>
        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public string Description { get { return (string)GetValue(DescriptionProperty); } set { SetValue(DescriptionProperty, value); } }
        public WizardPageType PageType { get { return (WizardPageType)GetValue(PageTypeProperty); } set { SetValue(PageTypeProperty, value); } }
        public bool CanSelectNextPage { get { return (bool)GetValue(CanSelectNextPageProperty); } set { SetValue(CanSelectNextPageProperty, value); } }
        public WizardPage NextPage { get { return (WizardPage)GetValue(NextPageProperty); } set { SetValue(NextPageProperty, value); } }
        public WizardPage PreviousPage { get { return (WizardPage)GetValue(PreviousPageProperty); } set { SetValue(PreviousPageProperty, value); } }
    }

    public class Wizard : ItemsControl
    {
        public static readonly RoutedCommand FinishCommand = new RoutedCommand("Finish", typeof(Wizard));

        public static readonly RoutedEvent NextEvent = EventManager.RegisterRoutedEvent(
            "Next", RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Wizard));
        public static readonly RoutedEvent PreviousEvent = EventManager.RegisterRoutedEvent(
            "Previous", RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Wizard));
        public static readonly RoutedEvent FinishEvent = EventManager.RegisterRoutedEvent(
            "Finish", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Wizard));

        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(
            "CurrentPage", typeof(WizardPage), typeof(Wizard), new PropertyMetadata(null, (d, e) => ((Wizard)d).ShowCurrent()));

        public Wizard()
        {
            // Only NextPage, PreviousPage and Finish are bound, and no buttons are drawn. The
            // toolkit's Wizard draws its own navigation buttons and also offers Cancel and Help.
            CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, (s, e) => Move(NextEvent),
                (s, e) => e.CanExecute = CurrentPage != null && CurrentPage.CanSelectNextPage && Neighbour(1) != null));
            CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, (s, e) => Move(PreviousEvent),
                (s, e) => e.CanExecute = Neighbour(-1) != null));
            // Finish only raises the event here. The toolkit's Wizard also closes its parent
            // window while FinishButtonClosesWindow is on, which is its default.
            CommandBindings.Add(new CommandBinding(FinishCommand, (s, e) => RaiseEvent(new RoutedEventArgs(FinishEvent, this)),
                (s, e) => e.CanExecute = CurrentPage != null && Neighbour(1) == null));
        }

        public event CancelRoutedEventHandler Next { add { AddHandler(NextEvent, value); } remove { RemoveHandler(NextEvent, value); } }
        public event CancelRoutedEventHandler Previous { add { AddHandler(PreviousEvent, value); } remove { RemoveHandler(PreviousEvent, value); } }
        public event RoutedEventHandler Finish { add { AddHandler(FinishEvent, value); } remove { RemoveHandler(FinishEvent, value); } }

        public WizardPage CurrentPage
        {
            get { return (WizardPage)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (CurrentPage == null || !Items.Contains(CurrentPage))
                CurrentPage = Items.OfType<WizardPage>().FirstOrDefault();
            ShowCurrent();
        }

        /// <summary>The page's own NextPage/PreviousPage, else the neighbouring item.</summary>
        private WizardPage Neighbour(int step)
        {
            if (CurrentPage == null) return null;
            var linked = step > 0 ? CurrentPage.NextPage : CurrentPage.PreviousPage;
            if (linked != null) return linked;
            var index = Items.IndexOf(CurrentPage) + step;
            return index >= 0 && index < Items.Count ? Items[index] as WizardPage : null;
        }

        private void Move(RoutedEvent routedEvent)
        {
            var args = new CancelRoutedEventArgs(routedEvent) { Source = this };
            RaiseEvent(args);
            var target = Neighbour(routedEvent == NextEvent ? 1 : -1);
            if (!args.Cancel && target != null)
                CurrentPage = target;
        }

        private void ShowCurrent()
        {
            foreach (var page in Items.OfType<WizardPage>())
                page.Visibility = page == CurrentPage ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
