/*
 * Code-behind for a WPF user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GrasslandUpdater
{
    public partial class Background : UserControl
    {
        public Background()
        {
            InitializeComponent();
        }
    }
}
