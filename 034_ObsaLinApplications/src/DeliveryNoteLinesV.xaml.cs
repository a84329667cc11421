/*
 * Code-behind for a WPF user control whose content is defined entirely in XAML.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// DeliveryNoteLinesV.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryNoteLinesV : UserControl
    {
        public DeliveryNoteLinesV()
        {
            // Builds the XAML-defined content.
            InitializeComponent();
        }
    }
}
