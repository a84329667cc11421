/*
 * Shows stock-on-request records in a list grid whose columns are set up in the constructor. The
 * document column is rendered as a link bound to ViewDocumentCommand, and clicking it passes the
 * row to viewDocument. viewDocument then navigates to that row's document through the navigation
 * service that Unity injects.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    public class StockOnRequestListVM : ListVM<Grassland.Enterprise.Domain.DTO.StockOnRequest>
    {
        /// Constructor
        public StockOnRequestListVM()
            : base()
        {
            // Columns appear in the order they are chained, and the "f0" format shows Quantity
            // with no decimals, so 12.0 displays as 12.
            SetColumn(x => x.ItemCode)
            .SetColumn(x => x.Name, width: -1)
            .SetColumn(x => x.RequestedOn)
            .SetColumn(x => x.StockUnit.Quantity, format: "f0")
            .SetColumn(x => x.StockUnit.Unit)
            .SetColumn(x => x.StockUnit.UnitValue)
            .SetColumn(x => x.Reference)
            .SetColumn(x => x.Document.ItemIdentifier, columnTemplate: DataGridColumnHelper.GenerateLink("Document", "Document.ItemIdentifier", "ViewDocumentCommand"))
            ;
        }

        /// <summary>
        /// Unity fills this by property injection after construction, so it is null until then.
        /// </summary>
        [Dependency]
        public GrasslandEntityNavigationService EntityNavigationService { get; set; }

        private DelegateCommand<Grassland.Enterprise.Domain.DTO.StockOnRequest> viewDocumentCommand;
        public ICommand ViewDocumentCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding gets the
                // same instance.
                return viewDocumentCommand ?? (viewDocumentCommand
                    = new DelegateCommand<Grassland.Enterprise.Domain.DTO.StockOnRequest>(viewDocument, canViewDocument));
            }
        }
        void viewDocument(Grassland.Enterprise.Domain.DTO.StockOnRequest item)
        {
            this.EntityNavigationService.Navigate(item.Document);
        }
        /// <summary>
        /// Returns true for every row, so the document link is always enabled.
        /// </summary>
        bool canViewDocument(Grassland.Enterprise.Domain.DTO.StockOnRequest item)
        {
            return true;
        }
    }
}
