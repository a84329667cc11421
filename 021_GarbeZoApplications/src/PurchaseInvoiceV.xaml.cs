/*
 * Code-behind for a WPF user control; the constructor only loads its XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace GarbeZo.Applications {
    public partial class PurchaseInvoiceV : UserControl {
        public PurchaseInvoiceV() {
            InitializeComponent();
        }
    }
}
