/*
 * Lists stock serials asynchronously, loading each serial's stock and product. Users can search by
 * serial number and, when configured, by secondary serial. Its document command hands an
 * EntityLink to the injected navigation service.
 */
using System;
using System.Collections.Generic;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Events;
using Grassland.Foundation;
using Grassland.Domain;
using Microsoft.Practices.Unity;
using System.Windows.Input;
using Grassland.Infrastructure;
using GarbeZo.Common;

namespace GarbeZo.Applications
{
    public class StockSerialsAsyncVM : GrasslandAsyncCollectionVM<StockSerial>
    {
        public bool EnableSecondarySerial { get; set; }

        [Dependency]
        public GrasslandEntityNavigationService EntityNavigationService { get; set; }

        private DelegateCommand<EntityLink> viewDocumentCommand;

        public StockSerialsAsyncVM(IEventAggregator eventService, IConfigurationManager configurationManager)
            : base(eventService)
        {
            includes = new[] { "Stock.Product" };
            QueryActions = new List<Tuple<string, string>>
                               {
                                   new Tuple<string, string>("it.Serial LIKE '%{0}%'", "Serial Order No")
                               };

            // The setting is read once at construction, so changing it later does not add or
            // remove the secondary search.
            EnableSecondarySerial = configurationManager.Set<ERPConfiguration>().Get<Boolean>(x => x.Stock.EnableSecondarySerial);
            if (EnableSecondarySerial)
            {
                // Matches the value stored in the Expansion text as a quoted SecondarySerial
                // entry. Typing AB matches only "SecondarySerial":"AB", not a longer value that
                // merely contains AB.
                QueryActions.Add(new Tuple<string, string>("it.Dynamic.Expansion LIKE '%\"SecondarySerial\":\"{0}\"%'", "Secondary Serial"));
            }
        }

        public override void Refresh()
        {
            // QueryText is cleared only after base.Refresh is called, so the entered text is used
            // for this refresh and is not kept for the next one.
            base.Refresh();
            QueryText = string.Empty;
        }

        public ICommand ViewDocumentCommand
        {
            get
            {
                return viewDocumentCommand ?? (viewDocumentCommand = new DelegateCommand<EntityLink>(ViewDocument, CanViewDocument));
            }
        }

        private void ViewDocument(EntityLink item)
        {
            EntityNavigationService.Navigate(item);
        }

        private bool CanViewDocument(EntityLink item)
        {
            // The command is disabled only for a null link.
            return item != null;
        }
    }
}
