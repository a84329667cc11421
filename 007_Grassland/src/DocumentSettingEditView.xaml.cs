/*
 * Hosts the document-setting editor, bound to the view model passed to its constructor.
 */
using System.Windows.Controls;

namespace Grassland
{
    public partial class DocumentSettingEditView : UserControl
    {
        public DocumentSettingEditView(DocumentSettingEditViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
