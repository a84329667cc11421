/*
 * Code-behind for a WPF user control that loads its XAML layout and binds it to the
 * document-template view model passed in.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Applications
{
    /// <summary>
    /// DocumentTemplatesV.xaml 的交互逻辑
    /// </summary>
    public partial class DocumentTemplatesV : UserControl
    {
        public DocumentTemplatesV(DocumentTemplatesVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
