/*
 * Reuses DataImportV as the product import screen, bound to ProductImportVM.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public class ProductImportV : DataImportV
    {
        public ProductImportV(ProductImportVM vm)
        {
            this.DataContext = vm;
        }
    }
}
