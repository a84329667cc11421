/*
 * Stock import view that reuses the RecordImportV layout and binds it to the injected stock import
 * view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    public class StockRecordImportV : RecordImportV
    {
        public StockRecordImportV(StockRecordImportVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
