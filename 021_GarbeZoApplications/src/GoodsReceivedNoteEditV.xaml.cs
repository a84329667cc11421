/*
 * Hosts the goods received note editor with the supplied view model as its data context.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class GoodsReceivedNoteEditV : UserControl
    {
        public GoodsReceivedNoteEditV(GoodsReceivedNoteEditVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
