/*
 * Code-behind for the price history view, which receives its view model through the constructor.
 */
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class PriceHistoryV : UserControl
    {
        public PriceHistoryV(PriceHistoryVM vm)
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against the view model.
            this.DataContext = vm;
        }
    }
}
