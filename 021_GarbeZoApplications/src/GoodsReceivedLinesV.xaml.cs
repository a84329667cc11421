using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for GoodsReceivedLinesV.xaml
    /// </summary>
    public partial class GoodsReceivedLinesV : UserControl
    {
        public GoodsReceivedLinesV()
        {
            // Loads the markup, which declares no children.
            InitializeComponent();
        }
    }
}
