using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Prints a number of barcode stickers of one product (the product ribbon's Bulk Sticker).
    /// </summary>
    public partial class MultipleBarcodePrintingV : UserControl
    {
        public MultipleBarcodePrintingV(MultipleBarcodePrintingVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
