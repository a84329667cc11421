/*
 * List view model for goods received notes. The constructor passes its view types to ListVM and
 * defines eight grid columns, and processQuery adds the PurchaseOrder include to every query the
 * base builds. It also holds a date-time filter and a flag for showing the date-range filter.
 */
using System.Linq.Expressions;
using Grassland.Declarative;
using Microsoft.Practices.Prism.Events;
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class GoodsReceivedNoteListVM : ListVM<GoodsReceivedNote>
    {
        public GoodsReceivedNoteListVM(IEventAggregator eventService)
            : base(typeof(GoodsReceivedNoteV), null, typeof(GoodsReceivedNoteActionV))
        {
            // The first column is a 150-wide link on Document.DocumentId that runs ViewCommand.
            // Supplier Invoice gets width 0.
            SetColumn(x => x.Document.DocumentId, "Goods Received Note", true, 0, null, null, null,
                    DataGridColumnHelper.GenerateLink("Goods Received Note", "Document.DocumentId", "ViewCommand", 150))
                .SetColumn(x => x.PurchaseOrder.Document.DocumentId, "Purchased Order", width: 120)
                .SetColumn(x => x.VendorName, "Vendor Name", width: 120)
                .SetColumn(x => x.INVID, "Supplier Invoice ", width: 0)
                .SetColumn(x => x.Document.Date, "Date", width: 120)
                .SetColumn(x => x.Status, "Status", width: 120)
                .SetColumn(x => x.Audit.CreatedBy, "Created By", width: 120)
                .SetColumn(x => x.Audit.UpdatedDate, "Last Update", width: 120);
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            var queryModel = base.processQuery(model);
            // Assigning a new array overwrites any Includes the base query carried, leaving only
            // PurchaseOrder, which the Purchased Order column reads through
            // PurchaseOrder.Document.DocumentId.
            queryModel.Includes = new string[] { "PurchaseOrder" };
            return queryModel;
        }

        /// <summary>
        /// Plain auto-property, so replacing the filter raises no change notification.
        /// </summary>
        public Grassland.Infrastructure.DateTimeFilterVM DateTimeFilter { get; set; }

        bool showDateRangeFilter = false;

        public bool ShowDateRangeFilter
        {
            get { return showDateRangeFilter; }
            set
            {
                // There is no equality check, so every set raises PropertyChanged, even when the
                // value is the same.
                showDateRangeFilter = value;
                RaisePropertyChanged(() => ShowDateRangeFilter);
            }
        }
    }
}
