/*
 * Code-behind for the retail discount edit control: it builds the XAML-defined content and binds
 * it to the view model it is given.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;
using ObsaLin.Applications;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    /// <summary>
    /// RetailDiscountEditV.xaml 的交互逻辑
    /// </summary>
    public partial class RetailDiscountEditV : System.Windows.Controls.UserControl
    {
        public RetailDiscountEditV(RetailDiscountEditVM vm)
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this view model.
            this.DataContext = vm;
        }

    }
}
