/*
 * Code-behind for the delivery note view; it receives its view model through the constructor and
 * binds it as DataContext.
 */
using System.Windows.Controls;
using Grassland.Applications;

namespace ObsaLin.Applications
{
	public partial class DeliveryNoteV : UserControl
	{
        public DeliveryNoteV(DeliveryNoteVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
	}
}
