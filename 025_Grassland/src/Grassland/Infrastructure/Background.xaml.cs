using System.Windows.Controls;

namespace Grassland.Infrastructure
{
    /// <summary>
    /// Interaction logic for Background.xaml
    /// </summary>
    public partial class Background : UserControl
    {
        /// <summary>
        /// Only loads its XAML; this control has no behaviour of its own.
        /// </summary>
        public Background()
        {
            InitializeComponent();
        }
    }
}
