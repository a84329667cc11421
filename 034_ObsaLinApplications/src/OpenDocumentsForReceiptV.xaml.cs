/*
 * Hosts its XAML view and sets the injected OpenDocumentsForReceiptVM as its data context.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for OpenDocumentsForReceiptV.xaml
    /// </summary>
    public partial class OpenDocumentsForReceiptV : UserControl
    {
        public OpenDocumentsForReceiptV(OpenDocumentsForReceiptVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
