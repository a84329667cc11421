/*
 * Shows one payment in detail, loading each payment line's purchase order and purchase invoice
 * along with it. While the view is displayed, a contextual payment action menu is added, keyed by
 * the payment's id. Leaving the view removes that menu.
 */
using System.ComponentModel.DataAnnotations;
using System.Timers;
using Grassland.Applications;
using Grassland.Enterprise.Domain.DTO;

namespace GarbeZo.Applications
{
    public class PaymentVM : GrasslandDetailVM<PaymentViewItem>
    {
        public PaymentVM()
        {
            includes = new[] { "PaymentLines.PurchaseOrder", "PaymentLines.PurchaseInvoice" };
        }

        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // When no model is loaded, no menu is requested, but leaving the view still asks for
            // the menu to be removed.
            if( Model != null ){
                var id = Model.Id.ToString();
                var uri = new Microsoft.Practices.Prism.UriQuery();
                uri.Add("id", id);
                NavigationService.RequestContextualMenu(typeof(PaymentActionV), uri);
            }
        }

        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(PaymentActionV));
        }
    }
}
