/*
 * Code-behind for the currency list view: the container supplies a CurrenciesVM through the
 * constructor, and it becomes the DataContext for the XAML bindings.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for CurrenciesV.xaml
    /// </summary>
    public partial class CurrenciesV : UserControl
    {
        public CurrenciesV(CurrenciesVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
