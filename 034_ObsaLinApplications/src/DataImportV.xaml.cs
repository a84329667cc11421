/*
 * Builds the data grid's columns at run time from the import model type. One text column is made
 * per public property of the row's Model, with a header from its display name.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for DataImportV.xaml
    /// </summary>
    public partial class DataImportV : UserControl
    {
        public DataImportV()
        {
            InitializeComponent();

            // Columns are built on Loaded rather than in the constructor, because
            // dataGrid.ItemsSource has to be bound before its item type can be read.
            this.Loaded += new RoutedEventHandler(DataImportV_Loaded);
        }

        void DataImportV_Loaded(object sender, RoutedEventArgs e)
        {
            // Takes the first generic argument of the source's type, e.g. X for a List<X>. A
            // non-generic ItemsSource makes First throw.
            var type = dataGrid.ItemsSource.GetType().GetGenericArguments().First();

            // The row type must expose a Model property. Otherwise GetProperty returns null and
            // reading PropertyType throws.
            var modelImportType = type.GetProperty("Model").PropertyType;

            var props = modelImportType.GetProperties().ToList();

            foreach (var prop in props)
            {
                DataGridTextColumn textColumn = new DataGridTextColumn();
                textColumn.Header = Grassland.Declarative.DisplayNameHelper.GetDisplayName(prop);
                // The binding goes through the row's Model, e.g. "Model.Email" for an Email
                // property.
                textColumn.Binding = new Binding(string.Format("Model.{0}", prop.Name));
                dataGrid.Columns.Add(textColumn);
            }
        }
    }
}
