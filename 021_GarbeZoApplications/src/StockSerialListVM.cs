/*
 * Lists stock serials with their item, product, date and source document columns. A secondary
 * serial column and filter are added only when the ERP stock setting enables them. Each query
 * loads every serial's Stock and Stock.Product, because the item and product columns and the
 * document link read them. Clicking the Document link runs ViewDocumentCommand, which navigates to
 * the stock's linked entity.
 */
using System.Windows.Input;

using Grassland.Applications;
using Grassland.Declarative;
using GarbeZo.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class StockSerialListVM : ListVM<StockSerial>
    {
        public StockSerialListVM(IConfigurationManager configurationManager)
            : base(null, null, null)
        {
            SetColumn(x => x.Serial, "Serial", true, width: -1);

            var config = configurationManager.Set<ERPConfiguration>();
            if (config.Get<bool>(x => x.Stock.EnableSecondarySerial))
            {
                SetColumn(x => x.SecondarySerial, null, false, 0);
                // Adds a Secondary Serial filter that searches the JSON text in Expansion. The
                // entered value goes into the {0} slot, so entering 42 matches rows whose
                // Expansion contains "SecondarySerial":"42".
                ListTopBar.Filters.Add(new System.Tuple<string, string, System.Type>("Secondary Serial", "it.Dynamic.Expansion LIKE '%\"SecondarySerial\":\"{0}\"%'", typeof(int)));
            }

            SetColumn(x => x.Stock.Product.ItemCode, "Item", true, 100, cellStyle: "rightCellStyle")
            .SetColumn(x => x.Stock.Product.Name, "Product", true, 100)
            .SetColumn(x => x.Stock.Audit.CreatedDate, "Date", true, 100, format: "dd/MM/yyyy")
            .SetColumn(x => x.Stock.Link.ItemIdentifier, "Document", false, 100, columnTemplate: DataGridColumnHelper.GenerateLink("Document", "Stock.Link.ItemIdentifier", "ViewDocumentCommand"), cellStyle: "centerCellStyle")
            .SetColumn(x => x.Stock.Audit.UpdatedDate, "Last Update", true, 0, columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Stock.Audit.UpdatedDate"));
        }

        [Dependency]
        public GrasslandEntityNavigationService EntityNavigationService { get; set; }

        private DelegateCommand<StockSerial> viewDocumentCommand;

        /// <summary>
        /// The command is built on first access and then reused. canViewDocument returns true, so
        /// the link is enabled for every row.
        /// </summary>
        public ICommand ViewDocumentCommand => viewDocumentCommand
            ?? (viewDocumentCommand = new DelegateCommand<StockSerial>(viewDocument, canViewDocument));

        private void viewDocument(StockSerial item)
        {
            EntityNavigationService.Navigate(item.Stock.Link);
        }

        private bool canViewDocument(StockSerial item)
        {
            return true;
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            var query = base.processQuery(model);
            // Replaces any includes set by the base query, so Stock and its Product are loaded for
            // the columns and for viewDocument, which reads item.Stock.Link.
            query.Includes = new[] { nameof(StockSerial.Stock), "Stock.Product" };
            return query;
        }
    }
}
