/*
 * Code-behind for the currency ribbon tab: its attribute links CurrencyContextualTabV as the
 * contextual group, and the injected CurrencyTabVM is its DataContext.
 */
using Grassland.Declarative;
using System.Windows.Controls.Ribbon;
using System.Windows;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CurrencyTabV.xaml
    /// </summary>
    [RibbonContextual(typeof(CurrencyContextualTabV))]
    public partial class CurrencyTabV : RibbonTab
    {
        public CurrencyTabV(CurrencyTabVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
