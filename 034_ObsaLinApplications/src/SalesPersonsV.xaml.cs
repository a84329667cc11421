/*
 * Hosts the salesperson list. The container supplies a SalesPersonsVM, which becomes its
 * DataContext.
 */
using Grassland.Enterprise.Domain;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    public partial class SalesPersonsV : UserControl
    {
        public SalesPersonsV(SalesPersonsVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
