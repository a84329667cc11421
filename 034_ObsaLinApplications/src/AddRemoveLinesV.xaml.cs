/*
 * Code-behind pairing a MultipleDelete flag and its inverse, a bindable Target DataGrid, and a
 * menu click handler that closes the split button.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for AddRemoveLinesV.xaml
    /// </summary>
    public partial class AddRemoveLinesV : UserControl
    {
        public bool MultipleDelete
        {
            get;
            set;
        }

        public bool SingleDelete
        {
            // Computed on each read as the inverse of MultipleDelete, with no storage of its own.
            get { return !MultipleDelete; }
        }

        public AddRemoveLinesV()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Default null; registering Target as a dependency property lets XAML bind it.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(DataGrid), typeof(AddRemoveLinesV), new UIPropertyMetadata(null));
        public DataGrid Target
        {
            get { return (DataGrid)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Closes the split button's drop-down once a menu item is clicked.
            this.splitButton.IsOpen = false;
        }
    }
}
