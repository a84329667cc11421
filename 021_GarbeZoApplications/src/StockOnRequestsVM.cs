/*
 * Lists stock on request asynchronously with a single item-code search. It also offers a command
 * that opens the document an EntityLink points to, through the injected entity navigation service.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Infrastructure.Event;
using Grassland.Utilities;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace GarbeZo.Applications
{
    public class StockOnRequestsVM : GrasslandAsyncCollectionVM<StockOnRequest>
    {
        /// <summary>
        /// Filled by Unity property injection after the constructor runs, so it cannot be used
        /// inside the constructor.
        /// </summary>
        [Dependency]
        public GrasslandEntityNavigationService EntityNavigationService { get; set; }

        private DelegateCommand<EntityLink> viewDocumentCommand;

        public StockOnRequestsVM(IEventAggregator eventService)
            : base(eventService)
        {
            // The template is only {0}, so the text entered under the Item Code label becomes the
            // whole condition.
            QueryActions = new List<Tuple<string, string>>
                               {
                                   new Tuple<string, string>("{0}", "Item Code")
                               };
        }
        
        public ICommand ViewDocumentCommand
        {
            get
            {
                // The command is built on first read and cached, pairing viewDocument with
                // canViewDocument.
                return viewDocumentCommand ?? (viewDocumentCommand = new DelegateCommand<EntityLink>(viewDocument, canViewDocument));
            }
        }

        private void viewDocument(EntityLink item)
        {
            EntityNavigationService.Navigate(item);
        }

        private bool canViewDocument(EntityLink item)
        {
            // Returns true for any argument, including null, so the command is always enabled.
            return true;
        }
    }
}
