using Velvolor.Applications;
using System.Windows.Controls;
using Velvolor.Declarative;

namespace Velvolor.MRP.Applications
{
    public partial class WorkSheetsV : CollectionVBase
    {
        /// <summary>
        /// The container-supplied view model becomes the data context after InitializeComponent.
        /// </summary>
        public WorkSheetsV(WorkSheetsVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
