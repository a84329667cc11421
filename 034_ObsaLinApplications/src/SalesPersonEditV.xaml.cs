/*
 * Hosts the salesperson form. The container supplies a SalesPersonEditVM, which becomes its
 * DataContext.
 */
using Grassland.Applications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    public partial class SalesPersonEditV : UserControl
    {
        public SalesPersonEditV(SalesPersonEditVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
