/*
 * Code-behind for a WPF loading animation control that only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using LoadingControl.Control;

namespace LoadingControl.Control
{
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            InitializeComponent();
        }
    }
}
