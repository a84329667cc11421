/*
 * Code-behind that builds the payments view and sets the supplied PaymentsVM as its DataContext.
 */
using Grassland.Applications;
using System.Windows;

namespace ObsaLin.Applications
{
    /// <summary>
    /// PaymentsV.xaml 的交互逻辑
    /// </summary>
    public partial class PaymentsV
    {
        public PaymentsV(PaymentsVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
