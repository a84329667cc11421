/*
 * Builds the view's controls, then binds them to the given view model.
 */
using System.Windows.Controls;
using Grassland.Enterprise.Applications;

namespace ObsaLin.Applications
{
    public partial class CustomerRecordMergeV : UserControl
    {
        public CustomerRecordMergeV(CustomerRecordMergeVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
