/*
 * WPF user control whose code-behind only builds the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace GarbeZo.Applications
{
    /// <summary>
    /// PurchaseRequisitionV.xaml 的交互逻辑
    /// </summary>
    public partial class PurchaseRequisitionV : UserControl
    {
        public PurchaseRequisitionV()
        {
            // Loads the generated XAML; named elements stay null until this call runs.
            InitializeComponent();
        }	

    }
}
