using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for SalesOrderLinesV.xaml
    /// </summary>
    public partial class SalesOrderLinesV : UserControl
    {
        /// <summary>
        /// Loads the markup that defines the DataGrid named dataGrid; that field stays null until
        /// InitializeComponent runs.
        /// </summary>
        public SalesOrderLinesV()
        {
            InitializeComponent();
        }
    }
}
