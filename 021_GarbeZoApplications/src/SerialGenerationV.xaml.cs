/*
 * Code-behind for a user control whose constructor takes a SerialGenerationVM, loads the XAML
 * markup, and sets that view model as the data context for its bindings.
 */
using Aviad.WPF.Controls;
using Grassland.Infrastructure;
using Grassland.Utilities;
using Microsoft.Practices.Unity;
using System.Windows;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Interaction logic for SerialGenerationV.xaml
    /// </summary>
    public partial class SerialGenerationV : UserControl
    {
        public SerialGenerationV(SerialGenerationVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
