using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for MINV.xaml
    /// </summary>
    public partial class MINV : UserControl
    {
        /// <summary>
        /// The view model comes from the container and becomes the binding context after the XAML
        /// loads.
        /// </summary>
        public MINV(MINVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
