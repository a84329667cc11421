/*
 * Contextual ribbon tab group for quotations; it only loads its XAML.
 */
using System.Windows.Controls.Ribbon;

namespace ObsaLin.Applications
{
    public partial class QuotationContextualTabV : RibbonContextualTabGroup
    {

        public QuotationContextualTabV()
        {
            InitializeComponent();
        }
    }
}
