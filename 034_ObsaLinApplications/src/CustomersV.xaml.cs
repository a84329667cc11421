/*
 * Code-behind for the customers view, which binds to the CustomersVM supplied to its constructor.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using System.Windows;

namespace ObsaLin.Applications
{
    public partial class CustomersV
    {
        public CustomersV(CustomersVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
