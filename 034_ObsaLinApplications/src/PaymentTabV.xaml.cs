/*
 * Ribbon tab for receipts. The RibbonContextual attribute links it to PaymentContextualTabV, and
 * the constructor loads the XAML, then binds the injected view model.
 */
using Grassland.Declarative;
using System.Windows.Controls.Ribbon;
using System.Windows.Controls;
namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for PaymentTabV.xaml
    /// </summary>
[RibbonContextual(typeof(PaymentContextualTabV))]
    public partial class PaymentTabV : RibbonTab
    {
        public PaymentTabV(PaymentTabVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
