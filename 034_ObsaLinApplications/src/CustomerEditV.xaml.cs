/*
 * Binds the view to the given view model and blocks Enter in text boxes that already hold more
 * than three lines.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public partial class CustomerEditV : UserControl
    {
        public CustomerEditV(CustomerEditVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // At three lines Enter still adds a fourth line; from four lines on, the key is
            // swallowed.
            if (e.Key == Key.Enter && (sender as TextBox).LineCount > 3)
            {
                e.Handled = true;
                return;
            }
        }
    }
}
