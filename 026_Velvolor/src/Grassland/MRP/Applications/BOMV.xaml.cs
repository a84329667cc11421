/*
 * Hosts the bill-of-materials detail view, building its XAML content and binding it to the
 * injected BOMVM as its data context.
 */
using Grassland.Declarative;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for BOMV.xaml
    /// </summary>
    public partial class BOMV : UserControl
    {
        public BOMV(BOMVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
