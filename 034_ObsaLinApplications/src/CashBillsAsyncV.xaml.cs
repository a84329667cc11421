/*
 * Hosts the cash bills view, receiving its CashBillsAsyncVM through the constructor so that the
 * container supplies it.
 */
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Infrastructure;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// CashBillsAsyncV.xaml 的交互逻辑
    /// </summary>
    public partial class CashBillsAsyncV : UserControl
    {
        public CashBillsAsyncV(CashBillsAsyncVM vm)
        {
            InitializeComponent();
            // The view model is assigned after InitializeComponent, so XAML bindings resolve
            // against it.
            this.DataContext = vm;
        }
    }
}
