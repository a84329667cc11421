/*
 * Code-behind for a WPF progress user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using LoadingControl.Control;

namespace GrasslandUpdater
{
    public partial class LoadingProgress : UserControl
    {
        public LoadingProgress()
        {
            InitializeComponent();
        }
    }
}
