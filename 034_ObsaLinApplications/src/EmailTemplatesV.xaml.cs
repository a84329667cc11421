/*
 * Code-behind for the email templates control; the EmailTemplatesVM passed to the constructor
 * becomes its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for EmailTemplatesV.xaml
    /// </summary>
    public partial class EmailTemplatesV : UserControl
    {
        public EmailTemplatesV(EmailTemplatesVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }
    }
}
