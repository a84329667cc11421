using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class QuotationsV : UserControl
    {
        //view constructor, inject the view model in construction to enable databinding
        public QuotationsV(QuotationsVM vm)
        {
            InitializeComponent();
            // InitializeComponent runs first so the grid exists before bindings against the view
            // model resolve.
            DataContext = vm;
        }
    }
}
