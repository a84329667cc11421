/*
 * Builds the view's controls, then binds them to the given edit view model.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class DeliveryNoteEditV : UserControl
    {
        public DeliveryNoteEditV(DeliveryNoteEditVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
