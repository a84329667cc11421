/*
 * Code-behind for the rate update screen; the container injects an UpdateRateVM, which becomes the
 * DataContext so the form edits that currency's rate.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Unity;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for UpdateRateV.xaml
    /// </summary>
    public partial class UpdateRateV : UserControl
    {
        public UpdateRateV(UpdateRateVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
