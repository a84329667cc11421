using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for SalesOrderEditHeaderV.xaml
    /// </summary>
    public partial class SalesOrderEditHeaderV : UserControl
    {
        /// <summary>
        /// Loads the markup that creates customerSearch, a SearchEntityTextBox from the
        /// Infrastructure assembly, which must be referenced for loading to succeed.
        /// </summary>
        public SalesOrderEditHeaderV()
        {
            InitializeComponent();
        }
    }
}
