using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for SalesOrderHeaderV.xaml
    /// </summary>
    public partial class SalesOrderHeaderV : UserControl
    {
        /// <summary>
        /// Builds the element tree from the markup; the header view declares only an empty Grid, so
        /// it shows nothing until content is added.
        /// </summary>
        public SalesOrderHeaderV()
        {
            InitializeComponent();
        }
    }
}
