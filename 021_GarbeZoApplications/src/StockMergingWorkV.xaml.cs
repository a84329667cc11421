/*
 * WPF user control code-behind whose constructor only loads its XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    public partial class StockMergingWorkV : System.Windows.Controls.UserControl
    {
        public StockMergingWorkV()
        {
            InitializeComponent();
        }
    }
}
