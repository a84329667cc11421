/*
 * Hosts the open sales order list. The container must supply a SalesOrdersVM, which becomes the
 * DataContext.
 */
using Grassland.Enterprise.Domain;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;

namespace ObsaLin.Applications
{
    public partial class SalesOrdersV : UserControl
    {
        public SalesOrdersV(SalesOrdersVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
