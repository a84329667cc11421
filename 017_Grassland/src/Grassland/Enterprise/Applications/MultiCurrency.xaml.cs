/*
 * Backs a WPF user control whose layout and behavior also live wholly in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Domain;
using Grassland.Infrastructure;
using Grassland.Business;
using Grassland.Declarative;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Domain;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for MultiCurrency.xaml
    /// </summary>
    public partial class MultiCurrency : UserControl
    {
        public MultiCurrency()
        {
            // Must run before any named element from the markup is used, because those fields stay
            // null until this builds the tree.
            InitializeComponent();
        }
    }
}
