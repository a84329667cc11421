/*
 * Summary view that shows either an editable or a read-only rate element, chosen once when the
 * control loads.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace ObsaLin.Applications
{
    /// <summary>
    /// SummaryV.xaml 的交互逻辑
    /// </summary>
    public partial class SummaryV : UserControl
    {
        /// <summary>
        /// Read only in the Loaded handler, so it must be set before the control loads; later
        /// changes do not switch the elements.
        /// </summary>
        public bool IsReadOnly { get; set; }

        public SummaryV()
        {           
            InitializeComponent();
            Loaded += new RoutedEventHandler(SummaryV_Loaded);
        }

        void SummaryV_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsReadOnly)
            {
                rateEdit.Visibility = Visibility.Collapsed;
            }
            else
            {
                rateDisplay.Visibility = Visibility.Collapsed; 
            }
        }
    }
}
