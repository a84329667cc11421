/*
 * WPF user control code-behind whose constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;
using GarbeZo.Common;

namespace GarbeZo.Applications {
    public partial class PurchaseOrderFooterEditV : UserControl {
        public PurchaseOrderFooterEditV() {
            InitializeComponent();
        }
    }
}
