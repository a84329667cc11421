/*
 * Shows credit notes in a grid whose view model sets up the columns, filters rows by status and
 * offers commands that open a note's invoice or customer. The view model keeps an archive flag
 * that OnNavigatedTo sets from the navigation parameters and processQuery reads, so the status
 * filter depends on the flag set by the latest navigation. Both commands open the target view with
 * its id passed as the "id" query parameter.
 */
using Grassland.Applications;
using Grassland.Declarative;
using ObsaLin.Common;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using System;
using System.Windows;

namespace ObsaLin.Applications
{
    /// <summary>
    /// يمثل فئة عرض قائمة مذكرات الائتمان
    /// </summary>
    public partial class CreditNoteListV : ListV
    {
        /// <summary>
        /// مُنشئ (constructor) ل"CreditNoteListV"
        /// </summary>
        public CreditNoteListV()
        {
        }

    }

    /// <summary>
    /// يمثل نموذج العرض لقائمة مذكرات الائتمان
    /// </summary>
    [AutoCommands]
    public class CreditNoteListVM : ListVM<CreditNote>
    {
        /// <summary>
        /// False by default, so the list filters to Approved notes until a navigation carries the
        /// archive parameter.
        /// </summary>
        private bool archive;
        public CreditNoteListVM() : base(typeof(CreditNoteV), null, typeof(CreditNoteActionV))
        {
            // The link columns bind by string paths such as "ViewCommand" and
            // "ViewCustomerCommand", so a typo in these strings is not caught at compile time; the
            // Amount column is 120 wide and uses the "C" currency format string.
            SetColumn(x => x.Document.DocumentId, "Credit Note", true, 0, null, null, null, DataGridColumnHelper.GenerateLink("Credit Note", "Document.DocumentId", "ViewCommand", -1))
                .SetColumn(x => x.Document.Date, "Date")
                .SetColumn(x => x.Currency.Total, "Amount", false, 120, null, null, null, null, "C")
                .SetColumn(x => x.InvoiceDocumentId, "Linked Document")
                .SetColumn(x => x.ReferenceNumber, "Reference Number")
                .SetColumn(x => x.CustomerName, "Customer", true, 150, null, null, null, DataGridColumnHelper.GenerateLink("Customer", "CustomerName", "ViewCustomerCommand", -1))
                .SetColumn(x => x.Status)
                .SetColumn(x => x.Audit.UpdatedDate, "Last Update", true, 0, null, null, null, DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120))
                ;
            // Asks for the related Invoice to be loaded with each credit note.
            includes = new[]{ "Invoice" };
            
        }

        /// <summary>
        /// 进行导航时的处理逻辑
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // The base navigation handling runs before the archive flag changes.
            base.OnNavigatedTo(navigationContext);
            // With a null context the flag keeps whatever value the previous navigation gave it.
            if (navigationContext != null)
            {
                // Only whether the parameter is present counts: archive=false or archive=0 still
                // turns archive mode on.
                if (navigationContext.Parameters["archive"] != null)
                {
                    archive = true;
                }
                else
                {
                    // Cleared here so a flag from an earlier archive navigation does not carry
                    // over into a plain navigation.
                    archive = false;
                }
            }
        }
        /// <summary>
        /// 处理查询条件
        /// </summary>
        protected override Grassland.Foundation.DTO.QueryModel processQuery(Grassland.Foundation.DTO.QueryModel model)
        {
            // The base builds the query model first; the lines below overwrite its
            // AdditionalPredicate, replacing any predicate the base set.
            var result = base.processQuery(model);
            if (archive)
            {
                // Archive lists every finished or non-open status; the normal list shows only
                // Approved notes. Each status condition is joined with OR.
                result.AdditionalPredicate = DocumentStatusQuery.Generate(CreditNoteStatus.Received) + " OR " +
                    DocumentStatusQuery.Generate(CreditNoteStatus.Canceled) + " OR " +
                    DocumentStatusQuery.Generate(CreditNoteStatus.Closed) + " OR " +
                    DocumentStatusQuery.Generate(CreditNoteStatus.Draft);
            }
            else
            {
                
                result.AdditionalPredicate = DocumentStatusQuery.Generate(CreditNoteStatus.Approved);
            }
            return result;
        }
        /// <summary>
        /// 查看发票命令
        /// </summary>
        [AutoCommand]
        private void ViewInvoice(CreditNote item)
        {
            // The command does nothing for a null row or for a note with no linked invoice.
            if (item == null || !item.InvoiceId.HasValue)
            {
                return;
            }

            var query = new Microsoft.Practices.Prism.UriQuery();
            // A note with no invoice returns above; there is no CanViewInvoice check,
            // unlike the customer command.
            query.Add("id", item.InvoiceId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceV), query);
        }
        /// <summary>
        /// 查看客户命令
        /// </summary>     
        [AutoCommand]
        private void ViewCustomer(CreditNote item)
        {
            // A null row is ignored; a row without a customer makes CanViewCustomer return false.
            if (item == null)
            {
                return;
            }
            var query = new Microsoft.Practices.Prism.UriQuery();
            query.Add("id", item.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }
        /// <summary>
        /// 检查是否可以查看客户
        /// </summary>
        private bool CanViewCustomer(CreditNote item)
        {
            if(item != null)
            {
                // True only for a non-null note that has a CustomerId.
                return item.CustomerId.HasValue;
            }
            return false;
        }
    }
}
