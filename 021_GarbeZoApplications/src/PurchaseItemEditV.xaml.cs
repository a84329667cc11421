/*
 * Code-behind for the purchase item editor: the container-supplied view model becomes the
 * DataContext, and a selection in the product box starts a link search with that box's text.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Applications
{
    public partial class PurchaseItemEditV : UserControl
    {
        public PurchaseItemEditV(PurchaseItemEditVM vm)
        {            
            InitializeComponent();            
            DataContext = vm;
        }        

        private void txtProduct_Selected(object sender, RoutedEventArgs e)
        {
            ((productLink.DataContext) as LinkSearchEntityVM).Find(txtProduct.Text);
        }
    }
}
