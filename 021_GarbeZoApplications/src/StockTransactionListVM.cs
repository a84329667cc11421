using Velvolor.Applications;
using Velvolor.Declarative;
using Velvolor.Domain;
using GarbeZo.Common;
using Velvolor.Enterprise.Common;
using Velvolor.Enterprise.Domain;
using Velvolor.Foundation;
using Velvolor.Foundation.DTO;
using Velvolor.Infrastructure;
using Velvolor.Utilities;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input.Custom;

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
            // The column shows TransactionType through DisplayNameConverter instead of its raw
            // value, and the filter uses the same display text.
            var transactionTypeBinding = new Binding("TransactionType");
            transactionTypeBinding.Converter = new DisplayNameConverter();

            // Both flags are read once, when the view model is built. A later configuration change
            // shows up only in a newly created list.
            MultiLocation = configurationManager
                    .Set<ERPConfiguration>()
                    .Get<bool>(x => x.Inventory.MultipleLocation);

            EnableSerialTracking = configurationManager
                    .Set<EnterpriseConfiguration>()
                    .Get<bool>(x => x.Product.SerialTracking);

            // Audit.CreatedDate appears twice: once as a relative time that cannot be filtered,
            // and once as a filterable "Date" column.
            SetColumn<int>(x => x.Id, isFilterable: false)
                .SetColumn(x => x.Product.ItemCode, isFilterable: true)
                .SetColumn(x => x.Audit.CreatedDate, isFilterable: false, contents: DataGridColumnHelper.GenerateRelativeTime("On", "Audit.CreatedDate", 100))
                .SetColumn(x => x.Audit.CreatedDate, header: "Date", isFilterable: true)
                .SetColumn(x => x.Audit.CreatedBy, header: "Done by", isFilterable: true)
                .SetColumn(x => x.Product.Name, isFilterable: true, width: -1)
                .SetColumn(x => x.Quantity, isFilterable: true, contentsFormat: "f0", width: 0)
                .SetColumn(x => x.UnitCost, isFilterable: true, width: 80)
                .SetColumn(x => x.TransactionType, isFilterable: true, valueDisplayBinding: transactionTypeBinding)
                .SetColumn(x => x.Store.Name, header: "Store", isFilterable: true, width: 120, bindingPrefix: "MultiLocation")
                .SetColumn(x => x.Serial, isFilterable: true, bindingPrefix: "EnableSerialTracking");

            // The Secondary Serial column and its filter are added only when this setting is on.
            if (configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Stock.EnableSecondarySerial))
            {
                SetColumn(x => x.SecondarySerial, header: "Secondary Serial", isFilterable: false);
                // The filter searches the stored Expansion text and matches only values written
                // exactly as "SecondarySerial":"value". The entered text takes the place of {0}.
                ListTopBar.Filters.Add(new Tuple<string, string, Type>("Secondary Serial", "it.Dynamic.Expansion LIKE '%\"SecondarySerial\":\"{0}\"%'", typeof(Type)));
            }

            SetColumn(x => x.Link.ItemIdentifier, header: "Document", isFilterable: true, width: 120,
                contents: DataGridColumnHelper.GenerateLink("Document", "Link.ItemIdentifier", "ViewDocumentCommand"));

            this.ItemsActionView = typeof(MultiPrintActionV);
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            model = base.processQuery(model);

            // This replaces whatever Includes the base set. Product and Store must be loaded for
            // the ItemCode, Name and Store columns.
            model.Includes = new string[]
            {
                "Product",
                "Store"
            };

            return model;
        }

        [Dependency]
        public VelvolorEntityNavigationService EntityNavigationService { set; get; }

        [AutoCommand]
        public void ViewDocument(StockTransaction stockTransaction)
        {
            // The command can fire with no row bound, so a null row is ignored.
            if (stockTransaction == null) return;
            EntityNavigationService.Navigate(stockTransaction.Link);
        }

        protected override void SelectItem(StockTransaction item)
        {
            base.SelectItem(item);
            // The base runs first even for null, so clearing the selection still reaches it.
            if (item == null) return;

            // This setting is read on every selection, unlike the constructor flags.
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
            // Without this, the transaction action menu would stay visible after leaving the list.
            NavigationService.RemoveContextualMenu(typeof(StockTransactionActionV));
        }
    }
}
