/*
 * Code-behind that binds the new-invoice view to its edit view model and recalculates the line
 * total whenever the grid's current cell changes.
 */
using Grassland.Declarative;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for InvoiceNewV.xaml
    /// </summary>
    public partial class InvoiceNewV : UserControl
    {   public InvoiceNewV(InvoiceEditVM vm)
      {
          InitializeComponent();

          DataContext = vm;
          // This must come after InitializeComponent, which creates invoiceLinesV and its grid.
          invoiceLinesV.dataGrid.CurrentCellChanged += dataGrid_CurrentCellChanged;
      }

		void dataGrid_CurrentCellChanged(object sender, EventArgs e)
		{
			((DataContext as InvoiceEditVM).InvoiceLines).UpdateTotal();
		}

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scv = (ScrollViewer)sender;
            // Shifts the offset by the wheel delta, so a delta of 120 scrolls up 120 units.
            // Marking the event handled keeps inner controls from consuming the wheel.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
