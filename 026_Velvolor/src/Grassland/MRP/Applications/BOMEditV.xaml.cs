/*
 * Code-behind for the bill-of-materials edit view; it binds the view to the view model it is
 * given.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for BOMEditV.xaml
    /// </summary>
    public partial class BOMEditV : UserControl
    {
        public BOMEditV(BOMEditVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
