using Velvolor.Applications;
using Velvolor.Declarative;
using Grassland.Dynamics.Controls;
using Velvolor.Enterprise.Applications;
using Velvolor.Enterprise.Domain;
using Velvolor.Enterprise.Domain.DTO;
using Velvolor.Foundation;
using Velvolor.Infrastructure;
using Microsoft.Practices.Unity;
using System.Windows.Input;

namespace GarbeZo.Applications
{
    public class StockOnRequestListVM : ListVM<Velvolor.Enterprise.Domain.DTO.StockOnRequest>
    {
        /// Constructor
        public StockOnRequestListVM()
            : base()
        {
            // Columns appear in this order. The "f0" format shows the quantity with no decimal
            // places.
            SetColumn(x => x.ItemCode)
            .SetColumn(x => x.Name, width: -1)
            .SetColumn(x => x.RequestedOn)
            .SetColumn(x => x.StockUnit.Quantity, format: "f0")
            .SetColumn(x => x.StockUnit.Unit)
            .SetColumn(x => x.StockUnit.UnitValue)
            .SetColumn(x => x.Reference)
            .SetColumn(x => x.Document.ItemIdentifier, headerObj: DataGridColumnHelper.GenerateLink("Document", "Document.ItemIdentifier", "ViewDocumentCommand"))
            ;
        }

        /// <summary>
        /// Unity sets this property after the constructor runs, so it is not available inside the
        /// constructor.
        /// </summary>
        [Dependency]
        public VelvolorEntityNavigationService EntityNavigationService { get; set; }

        private DelegateCommand<Velvolor.Enterprise.Domain.DTO.StockOnRequest> viewDocumentCommand;
        public ICommand ViewDocumentCommand
        {
            get
            {
                // The command is created once on first read, so every binding gets the same
                // instance.
                return viewDocumentCommand ?? (viewDocumentCommand
                    = new DelegateCommand<Velvolor.Enterprise.Domain.DTO.StockOnRequest>(viewDocument, canViewDocument));
            }
        }
        void viewDocument(Velvolor.Enterprise.Domain.DTO.StockOnRequest item)
        {
            this.EntityNavigationService.Navigate(item.Document);
        }
        bool canViewDocument(Velvolor.Enterprise.Domain.DTO.StockOnRequest item)
        {
            return true;
        }
    }
}
