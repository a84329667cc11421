using System.Windows.Controls;

namespace Grassland
{
    /// <summary>
    /// The access configurations; its view model (RestrictedAccessConfigurationsVM) is paired by
    /// name when the view is created.
    /// </summary>
    public partial class RestrictedAccessConfigurationsV : UserControl
    {
        public RestrictedAccessConfigurationsV()
        {
            InitializeComponent();
        }
    }
}
