using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Grassland.Applications
{
    /// <summary>
    /// The side menu tree of a MenuItemVM: selecting an entry runs the view model's
    /// SelectMenuCommand with it.
    /// </summary>
    public partial class StandardMenuV : UserControl
    {
        public StandardMenuV()
        {
            InitializeComponent();
        }

        private void menuTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var command = (this.DataContext as MenuItemVM)?.SelectMenuCommand;
            if (e.NewValue is StandardMenu && command != null && command.CanExecute(e.NewValue))
            {
                command.Execute(e.NewValue);
            }
        }
    }
}
