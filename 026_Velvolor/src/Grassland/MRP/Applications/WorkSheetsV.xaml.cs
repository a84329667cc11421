/*
 * Code-behind for the open work sheet list: it builds the XAML content and binds the injected
 * WorkSheetsVM as its DataContext.
 */
using Grassland.Applications;
using System.Windows.Controls;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    public partial class WorkSheetsV : CollectionVBase
    {
        public WorkSheetsV(WorkSheetsVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
