/*
 * Code-behind for a WPF user control in the loading library that only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace LoadingControl.Control
{
    public partial class Block : UserControl
    {
        public Block()
        {
            InitializeComponent();
        }
    }
}
