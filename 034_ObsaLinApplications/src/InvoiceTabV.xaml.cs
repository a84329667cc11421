/*
 * Ribbon tab for invoices. The RibbonContextual attribute links it to InvoiceContextualTabV, and
 * the constructor loads the XAML, then binds the injected view model.
 */
using Grassland.Declarative;
using System.Windows.Controls.Ribbon;
using System.Windows.Controls;
namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for InvoiceTabV.xaml
    /// </summary>
[RibbonContextual(typeof(InvoiceContextualTabV))]
    public partial class InvoiceTabV : RibbonTab
    {
        public InvoiceTabV(InvoiceTabVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
