/*
 * Code-behind for a WPF user control whose layout lives in XAML.
 */
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    public partial class ActionWindowV : UserControl
    {
        public ActionWindowV()
        {
            // Loads the XAML markup, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
