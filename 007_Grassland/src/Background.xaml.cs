/*
 * Code-behind for a WPF user control that only loads its XAML layout in the constructor and holds
 * no state or logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Grassland
{
    /// <summary>
    /// Interaction logic for Background.xaml
    /// </summary>
    public partial class Background : UserControl
    {
        public Background()
        {
            InitializeComponent();
        }
    }
}
