/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;


namespace Grassland.Enterprise.Applications
{
    public partial class ProductTypeV : UserControl
    {
        public ProductTypeV()
        {
            InitializeComponent();
        }
    }
}
