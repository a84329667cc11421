/*
 * Code-behind for the ribbon contextual tab group that CurrencyTabV names in its RibbonContextual
 * attribute; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CurrencyContextualTabV.xaml
    /// </summary>
    public partial class CurrencyContextualTabV : System.Windows.Controls.Ribbon.RibbonContextualTabGroup
    {
        public CurrencyContextualTabV()
        {
            InitializeComponent();
        }
    }
}
