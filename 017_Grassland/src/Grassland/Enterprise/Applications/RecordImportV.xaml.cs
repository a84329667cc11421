using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// The import screen of a RecordImportVM: template export, file choice, import, and the rows
    /// read.
    /// </summary>
    public partial class RecordImportV : UserControl
    {
        public RecordImportV()
        {
            InitializeComponent();
        }
    }
}
