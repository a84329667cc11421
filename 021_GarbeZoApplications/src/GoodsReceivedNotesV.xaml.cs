/*
 * Code-behind that binds an injected GoodsReceivedNotesVM as the DataContext of this control.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class GoodsReceivedNotesV : UserControl
    {
        public GoodsReceivedNotesV(GoodsReceivedNotesVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
