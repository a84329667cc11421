/*
 * Code-behind that builds the company profile edit view and binds it to the view model passed in
 * by the caller.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// CompanyProfileEditV.xaml 的交互逻辑
    /// </summary>
    public partial class CompanyProfileEditV : UserControl
    {
        public CompanyProfileEditV(CompanyProfileEditVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
