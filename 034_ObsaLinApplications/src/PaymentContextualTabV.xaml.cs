/*
 * Code-behind for the receipt contextual ribbon group. It only loads its XAML.
 */
using System.Windows.Controls.Ribbon;
namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for PaymentContextualTabV.xaml
    /// </summary>
    public partial class PaymentContextualTabV : RibbonContextualTabGroup
    {
        public PaymentContextualTabV()
        {
            InitializeComponent();
        }
    }
}
