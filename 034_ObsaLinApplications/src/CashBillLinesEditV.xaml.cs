/*
 * Builds the view's controls only; it sets no data context.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class CashBillLinesEditV : UserControl
    {
        public CashBillLinesEditV()
        {
            InitializeComponent();
        }
    }
}
