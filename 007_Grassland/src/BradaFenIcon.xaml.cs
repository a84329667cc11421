/*
 * Code-behind for a XAML user control that only loads its markup, adding no behavior.
 */
using System.Windows;
using System.Windows.Controls;
namespace Grassland
{
    /// <summary>
    /// BradaFenIcon.xaml 的交互逻辑
    /// </summary>
    public partial class BradaFenIcon : UserControl
    {
        public BradaFenIcon()
        {
            InitializeComponent();
        }
    }
}
