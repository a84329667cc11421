/*
 * Hosts the rate update screen, taking its UpdateRateVM from the constructor and using it as the
 * DataContext.
 */
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for UpdateRateV.xaml
    /// </summary>
    public partial class UpdateRateV : UserControl
    {
        public UpdateRateV(UpdateRateVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
