using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// The stock check shown on a document line; its DataContext is the line's QuantityExtensionVM.
    /// </summary>
    public partial class QuantityExtensionV : UserControl
    {
        public QuantityExtensionV()
        {
            InitializeComponent();
        }
    }
}
