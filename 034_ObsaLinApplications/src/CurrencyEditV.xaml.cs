/*
 * Code-behind for the currency edit form, which serves both new and existing currencies; the
 * injected CurrencyEditVM becomes the DataContext for its bindings.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Unity;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CurrencyEditV.xaml
    /// </summary>
    public partial class CurrencyEditV : UserControl
    {
        public CurrencyEditV(CurrencyEditVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
