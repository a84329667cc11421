using Velvolor.Applications;
using Velvolor.Business.FNB.Domains;
using System.Windows.Controls;

namespace Velvolor.Business.FNB.Applications
{
    public partial class OrderPointEditV : UserControl
    {
        /// <summary>
        /// The container supplies the OrderPoint edit view model, which becomes the binding source.
        /// </summary>
        public OrderPointEditV(VelvolorEditVM<OrderPoint> vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
