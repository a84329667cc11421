/*
 * The constructor does nothing beyond InitializeComponent, so all layout and bindings live in the
 * XAML markup.
 */
using System.Windows.Controls;
using System.Windows;
using GarbeZo.Common;

namespace GarbeZo.Applications {
    /// <summary>
    /// Interaction logic for PurchaseOrderFooterV.xaml
    /// </summary>
    public partial class PurchaseOrderFooterV : UserControl {
        public PurchaseOrderFooterV() {
            InitializeComponent();
        }
    }
}
