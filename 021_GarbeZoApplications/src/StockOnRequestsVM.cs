using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velvolor.Applications;
using Velvolor.Declarative.Events;
using Velvolor.Domain;
using Velvolor.Enterprise.Domain;
using Velvolor.Enterprise.Domain.DTO;
using Velvolor.Infrastructure.Event;
using Velvolor.Utilities;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace GarbeZo.Applications
{
    public class StockOnRequestsVM : VelvolorAsyncCollectionVM<StockOnRequest>
    {
        [Dependency]
        public VelvolorEntityNavigationService EntityNavigationService { get; set; }

        private DelegateCommand<EntityLink> viewDocumentCommand;

        public StockOnRequestsVM(IEventAggregator eventService)
            : base(eventService)
        {
            QueryActions = new List<Tuple<string, string>>
                               {
                                   new Tuple<string, string>("{0}", "Item Code")
                               };
        }
        
        public ICommand ViewDocumentCommand
        {
            get
            {
                return viewDocumentCommand ?? (viewDocumentCommand = new DelegateCommand<EntityLink>(viewDocument, canViewDocument));
            }
        }

        private void viewDocument(EntityLink item)
        {
            EntityNavigationService.Navigate(item);
        }

        private bool canViewDocument(EntityLink item)
        {
            return true;
        }
    }
}
