/*
 * Code-behind that binds an injected GoodsReceivedNotesAsyncVM as the DataContext of this control.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class GoodsReceivedNotesAsyncV : UserControl
    {
        public GoodsReceivedNotesAsyncV(GoodsReceivedNotesAsyncVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
