using System.Windows;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for IMINLinesV.xaml
    /// </summary>
    public partial class IMINLinesV : UserControl
    {
        /// <summary>
        /// No DataContext is set here, so WPF lets it inherit one from its parent.
        /// </summary>
        public IMINLinesV()
        {
            InitializeComponent();
        }
    }
}
