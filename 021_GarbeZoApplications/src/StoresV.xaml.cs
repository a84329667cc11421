/*
 * Code-behind that binds an injected StoresVM as the DataContext of this control.
 */
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class StoresV : UserControl
    {
        public StoresV(StoresVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
