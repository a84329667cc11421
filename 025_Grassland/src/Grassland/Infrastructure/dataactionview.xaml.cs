/*
 * Code-behind for a layout split into a data row and an action row, using Prism navigation as a
 * channel for layout requests. IsNavigationTarget reads the View, data and release parameters,
 * resizes the two rows and always returns true. Before most changes it saves both heights so that
 * View=Previous can restore them, and a splitter drag also records the current heights. After each
 * request or drag it maps the rows onto DataActionVM.State. It also forwards selection changes in
 * the action region to the view models as navigated-to and navigated-from calls.
 */
namespace Grassland.Infrastructure
{
    using System.Windows.Controls;
    using Microsoft.Practices.Prism.Regions;
    using System.Linq;
    using System.Windows;
    using Microsoft.Practices.Unity;
    using Grassland.Utilities;
    using Grassland.Infrastructure.Navigation;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.Prism.Commands;
    using System.Windows.Controls.Primitives;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.ServiceLocation;
    using Grassland.Infrastructure.Event;

    public partial class DataActionView : UserControl, INavigationAware
    {
        /// <summary>
        /// These hold the heights saved before the last change. Previous restores them without
        /// saving, so a second Previous changes nothing.
        /// </summary>
        GridLength previousdata = new GridLength(1, GridUnitType.Star);
        GridLength previousaction = new GridLength(1, GridUnitType.Star);

        public DataActionView(DataActionVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            var view = navigationContext.Parameters["View"];

            var data = navigationContext.Parameters["data"];

            var release = navigationContext.Parameters["release"];

            var vm = this.DataContext as DataActionVM;

            // Lock blocks View and release but not data, so a data request can still reopen a
            // collapsed data row.
            if (!string.IsNullOrEmpty(view) && !vm.Lock)
            {
                switch (view)
                {
                    case "MaxUp":
                        previousdata = dataRow.Height;
                        previousaction = actionRow.Height;
                        dataRow.Height = new GridLength(0, GridUnitType.Star);
                        actionRow.Height = new GridLength(1, GridUnitType.Star);
                        break;
                    case "MaxDown":
                        previousdata = dataRow.Height;
                        previousaction = actionRow.Height;
                        dataRow.Height = new GridLength(1, GridUnitType.Star);
                        actionRow.Height = new GridLength(0, GridUnitType.Star);
                        break;
                    case "Combine":
                        previousdata = dataRow.Height;
                        previousaction = actionRow.Height;
                        dataRow.Height = new GridLength(1, GridUnitType.Star);
                        actionRow.Height = new GridLength(1, GridUnitType.Star);
                        break;
                    case "Previous":
                        dataRow.Height = previousdata;
                        actionRow.Height = previousaction;
                        break;
                }
            }

            //Expand data panel to minimun
            if (!string.IsNullOrEmpty(data))
            {
                // Only Value is checked, so a row of 0 pixels or 0* counts as collapsed; both rows
                // are then set to 1*, an even split.
                if (this.dataRow.Height.Value == 0)
                {
                    previousdata = dataRow.Height;
                    previousaction = actionRow.Height;
                    dataRow.Height = new GridLength(1, GridUnitType.Star);
                    actionRow.Height = new GridLength(1, GridUnitType.Star);
                }
            }

            //Release data panel
            if (!string.IsNullOrEmpty(release) && !vm.Lock)
            {
                // This runs after the data step, so a request that carries both data and release
                // ends with the data row collapsed.
                previousdata = dataRow.Height;
                previousaction = actionRow.Height;
                dataRow.Height = new GridLength(0, GridUnitType.Star);
                actionRow.Height = new GridLength(1, GridUnitType.Star);
            }

            updateSplitterState();

            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        private void actionRegion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies each list with ToList before notifying. View models of removed items get
            // OnNavigatedFrom before those of added items get OnNavigatedTo, each with a null
            // context.
            e.RemovedItems.OfType<UserControl>().Select(x => x.DataContext).OfType<INavigationAware>().ToList().ForEach(x =>
                x.OnNavigatedFrom(null)
            );

            e.AddedItems.OfType<UserControl>().Select(x => x.DataContext).OfType<INavigationAware>().ToList().ForEach(x =>
                x.OnNavigatedTo(null)
            );
        }

        private void GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Saving the heights after a drag makes Previous return to the layout the user dragged
            // to.
            previousdata = dataRow.Height;
            previousaction = actionRow.Height;
            updateSplitterState();
        }

        private void updateSplitterState()
        {
            var vm= this.DataContext as DataActionVM;

            // The data row is tested first, so if both rows are collapsed the state is MaxUp. For
            // example, a data row of 30 px gives MaxUp, and a data row of 1* with an action row of
            // 0* gives MaxDown.
            if ((dataRow.Height.IsAbsolute && dataRow.Height.Value < 50) || (dataRow.Height.IsStar && dataRow.Height.Value == 0))
            {
                vm.State = DataActionVM.PaneState.MaxUp;
            }
            else if ((actionRow.Height.IsAbsolute && actionRow.Height.Value < 50) || (actionRow.Height.IsStar && actionRow.Height.Value == 0))
            {
                vm.State = DataActionVM.PaneState.MaxDown;
            }
            else
            {
                vm.State = DataActionVM.PaneState.Normal;
            }
        }
    }
}
