/*
 * Hosts the QIF export view and gives it the injected ExportQIFVM as its data context, but only
 * outside the designer.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for ExportQIFV.xaml
    /// </summary>
    public partial class ExportQIFV : UserControl
    {
        public ExportQIFV(ExportQIFVM vm)
        {
            this.InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                DataContext = vm;
            }
        }
    }
}
