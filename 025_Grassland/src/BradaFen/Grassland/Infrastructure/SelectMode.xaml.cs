/*
 * Code-behind for the SelectMode user control; its constructor only loads the XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace BradaFen.Grassland.Infrastructure
{
    /// <summary>
    /// SelectMode.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMode : UserControl
    {
        public SelectMode()
        {
            InitializeComponent();
        }
    }
}
