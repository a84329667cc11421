/*
 * Quotation ribbon tab bound to QuotationTabVM. Its RibbonContextual attribute names
 * QuotationContextualTabV as the contextual group.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Grassland.Declarative;
using System.Windows.Controls.Ribbon;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for QuotationTabV.xaml
    /// </summary>
    [RibbonContextual(typeof(QuotationContextualTabV))]
    public partial class QuotationTabV : RibbonTab
    {
        public QuotationTabV(QuotationTabVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
