using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;
using Velvolor.Declarative;

namespace GarbeZo.Applications {
    public partial class PurchaseInvoiceV : UserControl {
        /// <summary>
        /// Only loads the XAML layout; there is no other code-behind.
        /// </summary>
        public PurchaseInvoiceV() {
            InitializeComponent();
        }
    }
}
