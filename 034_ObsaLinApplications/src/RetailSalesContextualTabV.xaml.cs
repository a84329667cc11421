/*
 * Code-behind for the retail sales contextual tab, which RetailSalesTabV names in its
 * RibbonContextual attribute; the constructor only loads the XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Declarative;
using Grassland.Applications;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    /// <summary>
    /// RetailSalesContextualTabV.xaml 的交互逻辑
    /// </summary>
    public partial class RetailSalesContextualTabV
    {
        public RetailSalesContextualTabV()
        {
            InitializeComponent();
        }
    }
}
