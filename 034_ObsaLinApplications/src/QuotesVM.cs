/*
 * Lists quotations through ListVM, which receives the detail and action view types, with
 * management turned off. The constructor defines the grid columns in one fluent chain. These
 * include link columns that invoke ViewCommand and ViewCustomerCommand, and a Service column bound
 * to Extension.WorkInProgressDocument. ViewCustomer is marked as an auto command, and its command
 * property is built from it by name.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    [AutoCommands()]
    public class QuotesVM : ListVM<Quotation>
    {
        public bool EnableWorkInProgress { get; set; }

        public QuotesVM(IConfigurationManager configurationManager) 
            : base(typeof(QuotationV), typeof(QuotationActionV))
        {
            EnableManage = false;

            // The link templates name their commands as strings, so ViewCommand and
            // ViewCustomerCommand must keep exactly those names.
            SetColumn(x => x.Document.DocumentId, null, true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Document", "DocumentId", "ViewCommand", 200))
                .SetColumn(x => x.Document.Date)
                .SetColumn(x => x.CustomerName, null, true, 0, "EnableWorkInProgress", null, null, DataGridColumnHelper.GenerateLink("Customer", "CustomerName", "ViewCustomerCommand", -1))
                .SetColumn(x => x.Status)
                .SetColumn<string>(null, "Service", false, 0, null, new Binding("Extension.WorkInProgressDocument"))               
                .SetColumn(x => x.Audit.UpdatedDate, columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Updated On", "Audit.UpdatedDate", 120));

            this.EnableWorkInProgress = configurationManager.Set<CRMConfiguration>().Get(x => x.Quotation.WorkInProgressAutoFill);
        }

        [AutoCommand()]
        private void ViewCustomer(Quotation item)
        {
            // Quotes with no item or no customer are ignored, so navigation never runs without an
            // id.
            if (item == null || !item.CustomerId.HasValue) return;
            var query = new UriQuery();
            query.Add("id", item.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }

        public ICommand ViewCustomerCommand
        {
            get
            {
                if (viewCustomerCommand == null)
                    viewCustomerCommand = CommandAmender<QuotesVM>.Initialize(this, "ViewCustomerCommand");
                return viewCustomerCommand;
            }

            set
            {
                viewCustomerCommand = value;
            }
        }

        ICommand viewCustomerCommand;
    }
}
