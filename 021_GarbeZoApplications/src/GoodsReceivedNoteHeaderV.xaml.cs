/*
 * Code-behind for the goods received note header control; it only loads the XAML content on
 * construction.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for GoodsReceivedNoteHeaderV.xaml
    /// </summary>
    public partial class GoodsReceivedNoteHeaderV : UserControl
    {
        public GoodsReceivedNoteHeaderV()
        {
            InitializeComponent();
        }
    }
}
