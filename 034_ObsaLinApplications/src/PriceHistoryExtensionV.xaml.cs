/*
 * Loads the control's markup only; it sets no data context itself.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class PriceHistoryExtensionV : UserControl
    {
        public PriceHistoryExtensionV()
        {
            InitializeComponent();
        }
    }
}
