/*
 * Receipt list view model built on ListVM<Receipt>. The constructor defines the grid columns,
 * rendering the document and customer cells as links bound to ViewCommand and ViewCustomerCommand,
 * and turns off manage mode. ViewCustomer opens the customer view for the selected receipt's
 * customer.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Windows;
using Grassland.Declarative;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class ReceiptListVM : ListVM<Receipt>
    {
        /// <summary>
        /// PaymentV is passed to the base list, and ReceiptActionV is passed as its action view.
        /// </summary>
        public ReceiptListVM()
            : base(typeof(PaymentV), actionView: typeof(ReceiptActionV))
        {
            
            SetColumn(x => x.Document.DocumentId, "Document", width: 150, columnTemplate: DataGridColumnHelper.GenerateLink("Document", "Document.DocumentId", "ViewCommand"));
            SetColumn(x => x.Date, columnName: "Date", width: 120);
            SetColumn(x => x.CustomerName, "Customer", columnTemplate: DataGridColumnHelper.GenerateLink("Customer", "CustomerName", "ViewCustomerCommand",-1));
            SetColumn(x => x.Status, width: 100);
            // Shows Audit.UpdatedDate as a relative time, at a width of 120.
            SetColumn(x => x.Audit.UpdatedDate, "Last Update", columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate",120));
            this.EnableManage = false;
            
           
        }
        [AutoCommand]
        void ViewCustomer(Receipt item)
        {
            if (item == null)
                return;

            UriQuery query = new UriQuery();
            // Reads CustomerId.Value directly, so it depends on the receipt having a customer.
            query.Add("id", item.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }

        /// <summary>
        /// Returns false for a null receipt or for one without a CustomerId, which is the case
        /// where ViewCustomer would have no id to read.
        /// </summary>
        bool canViewCustomer(Receipt item)
        {
            if (item != null)
                return item.CustomerId.HasValue;

            return false;
        }
    }
}
