/*
 * Builds the stock transaction list. The constructor reads the multi-location and serial-tracking
 * settings into the flags that show or hide the Store and Serial columns. It adds a
 * secondary-serial column and filter only when that setting is on. Queries also load each
 * transaction's Product and Store. Selecting a row can open a contextual action menu, which is
 * removed on navigating away, and the Document column links to the source document.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using GarbeZo.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Utilities;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Linq.Expressions;
using System.Windows.Data;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class StockTransactionListVM : ListVM<StockTransaction>
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public bool MultiLocation { get; set; }

        public bool EnableSerialTracking { get; set; }

        public StockTransactionListVM(IConfigurationManager configurationManager)
        {
            // The converter makes the TransactionType column show a display name instead of the
            // raw value; this binding is passed to that column below.
            var transactionTypeBinding = new Binding("TransactionType");
            transactionTypeBinding.Converter = new DisplayNameConverter();

            // Reads the constructor parameter, not the ConfigurationManager property, because
            // Unity sets [Dependency] properties only after the constructor returns.
            MultiLocation = configurationManager
                    .Set<ERPConfiguration>()
                    .Get<bool>(x => x.Inventory.MultipleLocation);

            EnableSerialTracking = configurationManager
                    .Set<EnterpriseConfiguration>()
                    .Get<bool>(x => x.Product.SerialTracking);

            // Audit.CreatedDate appears twice: once as a non-searchable relative-time column and
            // once as a searchable "Date" column. The visibilityPath strings must match the
            // MultiLocation and EnableSerialTracking property names exactly, or the visibility
            // bindings will not resolve.
            SetColumn<int>(x => x.Id, searchable: false)
                .SetColumn(x => x.Product.ItemCode, searchable: true)
                .SetColumn(x => x.Audit.CreatedDate, searchable: false, columnTemplate: DataGridColumnHelper.GenerateRelativeTime("On", "Audit.CreatedDate", 100))
                .SetColumn(x => x.Audit.CreatedDate, columnName: "Date", searchable: true)
                .SetColumn(x => x.Audit.CreatedBy, columnName: "Done by", searchable: true)
                .SetColumn(x => x.Product.Name, searchable: true, width: -1)
                .SetColumn(x => x.Quantity, searchable: true, format: "f0", width: 0)
                .SetColumn(x => x.UnitCost, searchable: true, width: 80)
                .SetColumn(x => x.TransactionType, searchable: true, bindingBase: transactionTypeBinding)
                .SetColumn(x => x.Store.Name, columnName: "Store", searchable: true, width: 120, visibilityPath: "MultiLocation")
                .SetColumn(x => x.Serial, searchable: true, visibilityPath: "EnableSerialTracking");

            if (configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Stock.EnableSecondarySerial))
            {
                SetColumn(x => x.SecondarySerial, columnName: "Secondary Serial", searchable: false);
                // The secondary serial is matched inside the serialized Dynamic.Expansion text
                // with a LIKE pattern, where {0} holds the entered value, so the quoted key must
                // match the stored text exactly.
                ListTopBar.Filters.Add(new Tuple<string, string, Type>("Secondary Serial", "it.Dynamic.Expansion LIKE '%\"SecondarySerial\":\"{0}\"%'", typeof(Type)));
            }

            // The link runs ViewDocumentCommand, which pairs with the ViewDocument method below;
            // renaming either one breaks the link.
            SetColumn(x => x.Link.ItemIdentifier, columnName: "Document", searchable: true, width: 120,
                columnTemplate: DataGridColumnHelper.GenerateLink("Document", "Link.ItemIdentifier", "ViewDocumentCommand"));

            this.ItemsActionView = typeof(MultiPrintActionV);
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            model = base.processQuery(model);

            // A new array replaces any Includes the base query set. Product and Store are loaded
            // because the columns read their fields.
            model.Includes = new string[]
            {
                "Product",
                "Store"
            };

            return model;
        }

        [Dependency]
        public GrasslandEntityNavigationService EntityNavigationService { set; get; }

        [AutoCommand]
        public void ViewDocument(StockTransaction stockTransaction)
        {
            if (stockTransaction == null) return;
            EntityNavigationService.Navigate(stockTransaction.Link);
        }

        protected override void SelectItem(StockTransaction item)
        {
            base.SelectItem(item);
            // The base always sees the selection, including null; only the menu step is skipped.
            if (item == null) return;

            // By now the injected property is set. The row's Id is passed as "id" so the action
            // view knows which transaction to act on.
            if (ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.PrintBarcodeSerialInTransaction))
            {
                var query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(StockTransactionActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removes the menu that SelectItem may have requested, so it does not stay after
            // leaving this list.
            NavigationService.RemoveContextualMenu(typeof(StockTransactionActionV));
        }
    }
}
