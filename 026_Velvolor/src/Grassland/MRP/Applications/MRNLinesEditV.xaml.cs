/*
 * WPF user control code-behind that only loads the markup defined in its XAML file.
 */
namespace Grassland.MRP.Applications
{
    using Grassland;
    using Grassland.Declarative;
    using Grassland.Enterprise.Applications;
    using Grassland.Enterprise.Domain;
    using Grassland.Foundation;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Unity;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MRNLinesEditV.xaml 的交互逻辑
    /// </summary>
    public partial class MRNLinesEditV : UserControl
    {
        public MRNLinesEditV()
        {
            // Loads the XAML layout; the control's named elements exist only after this call.
            InitializeComponent();
        }
    }
}
