/*
 * Code-behind for a contextual tab view whose constructor only loads the content declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Declarative;
using Grassland.Applications;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    /// <summary>
    /// CustomerContextualTabV.xaml 的交互逻辑
    /// </summary>
    public partial class CustomerContextualTabV 

    {
        public CustomerContextualTabV()
        {
            // Must run first so the elements declared in XAML exist.
            InitializeComponent();
        }
    }
}
