/*
 * Pages through stock transactions using text or date-range queries and opens the document each
 * transaction links to. Query choices are string templates with a {0} slot. Picking Transaction
 * Date through SelectedQuery shows the date-range inputs and puts a placeholder in QueryText,
 * which Refresh replaces with a BETWEEN clause from DateTimeFilter before the base refresh runs.
 * Two configuration flags are read once at construction.
 */
using Grassland.Applications;
using Grassland.Domain;
using GarbeZo.Common;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Grassland.Services;
using Grassland.Foundation;

namespace GarbeZo.Applications
{
    public class StockTransactionsAsyncVM : GrasslandAsyncCollectionVM<StockTransaction>
    {

        public bool MultiLocation { get; set; }

        public bool EnableSerialTracking { get; set; }
        public StockTransactionsAsyncVM(IEventAggregator eventService,
            IConfigurationManager configurationManager
            )
            : base(eventService)
        {
            DateTimeFilter = new DateTimeFilterVM();
            // Related entities loaded with each transaction. The Product path is also the one used
            // by the Item Code template.
            includes = new string[] { "Product", "Store" };

            // The date template ends with a bare {0}, so unlike the LIKE templates it takes a
            // whole comparison, such as the clause Refresh builds.
            QueryActions = new List<Tuple<string, string>>()
            {
                new Tuple<string, string>("it.Product.ItemCode LIKE '%{0}%'", "Item Code"),
                new Tuple<string, string>("it.Serial LIKE '%{0}%'", "Serial"),
                new Tuple<string, string>("it.Link.ItemIdentifier LIKE '%{0}%'", "Document"),
                new Tuple<string, string>("it.Audit.CreatedDate {0}", "Transaction Date"),
            };

            // Read only here, so configuration changes made after construction aren't reflected in
            // these flags.
            MultiLocation = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation);
            EnableSerialTracking = configurationManager.Set<Grassland.Enterprise.Common.EnterpriseConfiguration>().Get<Boolean>(x => x.Product.SerialTracking);

        }


        public override Type ItemEditView
        {
            get
            {
                // Both views are null, so transactions have no edit or new view.
                return null;
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return null;
            }
        }

        public override string SelectedQuery
        {
            get { return base.SelectedQuery; }
            set
            {
                base.SelectedQuery = value;
                if (value == "Transaction Date")
                {
                    // This is only a placeholder. Refresh overwrites it with the real range, so a
                    // refresh must follow before a date query means anything.
                    this.QueryText = "Date";
                    ShowDateRangeFilter = true;
                }
                else
                {
                    // Clears text left from an earlier query, including the date placeholder.
                    this.QueryText = String.Empty;
                    ShowDateRangeFilter = false;
                }
            }
        }

        public DateTimeFilterVM DateTimeFilter { get; set; }

        private bool showDateRangeFilter;

        public bool ShowDateRangeFilter
        {
            get { return showDateRangeFilter; }
            set
            {
                showDateRangeFilter = value;
                RaisePropertyChanged(() => ShowDateRangeFilter);
            }
        }


        public override void Refresh()
        {
            if (SelectedQuery == "Transaction Date")
            {
                // Rebuilt on every refresh so edits to DateTimeFilter take effect. Both ends are
                // formatted to the minute, which drops seconds, and BETWEEN includes both ends.
                this.QueryText = string.Format(
                "BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'",
                 DateTimeFilter.FromDate, DateTimeFilter.ToDate
                    );
            }

            base.Refresh();
        }

        /// <summary>
        /// Unity sets this by property injection after construction, so it is still null inside the
        /// constructor.
        /// </summary>
        [Dependency]
        public GrasslandEntityNavigationService EntityNavigationService
        {
            get;
            set;
        }

        private DelegateCommand<EntityLink> viewDocumentCommand;

        public ICommand ViewDocumentCommand
        {
            get
            {
                return viewDocumentCommand ?? (viewDocumentCommand = new DelegateCommand<EntityLink>(ViewDocument,
                    CanViewDocument));
            }
        }

        private void ViewDocument(EntityLink item)
        {
            EntityNavigationService.Navigate(item);
        }

        private bool CanViewDocument(EntityLink item)
        {
            // A null link disables the command, so ViewDocument is never reached through it with
            // null.
            return item != null;
        }

    }
}
