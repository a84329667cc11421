using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for MRNV.xaml
    /// </summary>
    public partial class MRNV : UserControl
    {
        /// <summary>
        /// The view model comes from the container and becomes the binding context after the XAML
        /// loads.
        /// </summary>
        public MRNV(MRNVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
