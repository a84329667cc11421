/*
 * Hosts the sales order edit form: the view model arrives through the constructor and becomes the
 * data context once the XAML is loaded.
 */
using Grassland.Applications;
using Grassland.Enterprise.Applications;
using Microsoft.Practices.Unity;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for SalesOrderEditV.xaml
    /// </summary>
    public partial class SalesOrderEditV : UserControl
    {
        public SalesOrderEditV(SalesOrderEditVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
