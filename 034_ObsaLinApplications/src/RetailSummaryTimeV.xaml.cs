/*
 * Code-behind for a summary view, doing nothing beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for RetailSummaryTimeV.xaml
    /// </summary>
    public partial class RetailSummaryTimeV : UserControl
    {
        public RetailSummaryTimeV()
        {
            InitializeComponent();
        }
    }
}
