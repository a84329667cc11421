/*
 * Code-behind for a WPF user control that only builds its XAML-defined content when constructed.
 */
namespace ObsaLin.Applications {
    using System.Windows.Controls;

    /// <summary>
    /// QuotationEditFooterV.xaml 的交互逻辑
    /// </summary>
    public partial class QuotationEditFooterV : UserControl {

        public QuotationEditFooterV() {
            InitializeComponent();
        }
    }
}
