/*
 * Builds its controls and binds them to the given quotation edit view model.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class QuotationNewV : UserControl
    {
        public QuotationNewV(QuotationEditVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
