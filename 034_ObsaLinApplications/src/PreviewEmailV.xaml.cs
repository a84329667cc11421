/*
 * Builds the email preview's XAML content and binds it to the supplied PreviewEmailVM, which holds
 * all its state and commands.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for PreviewEmailV.xaml
    /// </summary>
    public partial class PreviewEmailV : UserControl
    {
        public PreviewEmailV(PreviewEmailVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
