/*
 * Code-behind for the payment header editor; when the customer box raises Selected, it asks the
 * customer link's search view model to find its text.
 */
using Grassland.Applications;
using ObsaLin.Applications;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// PaymentHeaderEditV.xaml 的交互逻辑
    /// </summary>
    public partial class PaymentHeaderEditV : UserControl
    {
        public PaymentHeaderEditV()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Searches with the text in the customer box at the moment Selected fires.
        /// </summary>
        private void txtCustomer_Selected(object sender, RoutedEventArgs e)
        {
            (customerLink.DataContext as LinkSearchEntityVM).Find(txtCustomer.Text);
        }
    }
}
