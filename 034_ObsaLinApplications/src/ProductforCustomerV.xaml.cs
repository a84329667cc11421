using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class ProductforCustomerV : UserControl
    {
        //view constructor, inject the view model in construction to enable databinding
        public ProductforCustomerV(ProductforCustomerVM vm)
        {
            InitializeComponent();
            // InitializeComponent runs first so the named checkboxes exist before bindings against
            // the view model resolve.
            DataContext = vm;
        }
    }
}
