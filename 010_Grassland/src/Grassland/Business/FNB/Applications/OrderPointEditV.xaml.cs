/*
 * Hosts the order point edit form and binds it to the generic edit view model it is given.
 */
using Grassland.Applications;
using Grassland.Business.FNB.Domains;
using System.Windows.Controls;

namespace Grassland.Business.FNB.Applications
{
    public partial class OrderPointEditV : UserControl
    {
        public OrderPointEditV(GrasslandEditVM<OrderPoint> vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
