/*
 * Edits how an existing cash bill was paid. The constructor reads feature flags from configuration
 * and builds one payment row per payment method, ordered by SortOrder. When a bill arrives,
 * onModelChanged copies its stored receipts into the matching rows, and OnNavigatedTo re-sorts the
 * lines and passes the currency and totals to the shared SummaryVM. MakePaymentCommand fills a row
 * with the part of the final total still unpaid. Before saving, preSave rebuilds the bill's
 * receipts from the rows that hold a non-zero amount.
 */
namespace ObsaLin.Applications {
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using Grassland.Applications;
    using ObsaLin.Common;
    using Grassland.Domain;
    using Grassland.Enterprise.Applications;
    using Grassland.Enterprise.Common;
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Domain.DTO;
    using GarbeZo.Common;
    using Grassland.Foundation;
    using Grassland.Infrastructure;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;

    public class CashBillChangePaymentVM : GrasslandEditVM<CashBill> {
        public bool ProcessInventory { get; set; }

        public bool MultiLocation { get; set; }

        public bool EnableSalesPerson { get; set; }

        public bool SerialInDescription { get; set; }

        public bool EnableTaxCode { get; set; }

        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        /// <param name="navigationContext"> </param>
        public override void OnNavigatedTo( NavigationContext navigationContext ) {
            base.OnNavigatedTo( navigationContext );
            // Without a navigation context or a loaded bill there is nothing to sort or summarise.
            if ( navigationContext == null || this.Model == null ) return;

            // resort cash bill lines
            this.Model.CashBillLines = new TrackableCollection<CashBillLine>( this.Model.CashBillLines.OrderBy( x => x.Order ) );

            this.Summary.Currency = this.Model.Currency;
            // The currency record is fetched by the bill currency's ForeignCurrencyId, passed as a
            // string key.
            this.Summary.SetCurrency( this.Currencies.GetItem( this.Summary.Currency.ForeignCurrencyId.ToString(), null ) );
            this.Summary.ShowSummary( this.Model.Summary );
        }

        /// <param name="model"> </param>
        protected override void onModelChanged( CashBill model ) {
            base.onModelChanged( model );
            if ( model != null ) {
                // Rows are matched by PaymentMethodId, so each stored receipt's detail and amount
                // land on the row for its method, and rows with no stored receipt keep their
                // defaults.
                model.CashBillReceipts.ToList().ForEach( x => {
                    this.CashBillReceipts.SingleOrDefault( y => y.PaymentMethodId == x.PaymentMethodId ).PaymentDetail = x.PaymentDetail;
                    this.CashBillReceipts.SingleOrDefault( y => y.PaymentMethodId == x.PaymentMethodId ).UnitValue = x.UnitValue;
                } );
            }
        }

        public CashBillChangePaymentVM( SummaryVM summary, IConfigurationManager configurationManager, IUnityContainer container ) {
            this.Summary = summary;
            // Asks for the bill's lines and its receipts, with each receipt's payment method, to
            // be loaded together with the bill.
            this.includes = new[] { "CashBillLines", "CashBillReceipts.PaymentMethod" };
            this.ProcessInventory = configurationManager.Set<CRMConfiguration>().Get( x => x.CashBill.ProcessInventory );
            // MultiLocation is read only when inventory processing is on; otherwise it stays
            // false.
            if ( this.ProcessInventory ) {
                this.MultiLocation = configurationManager.Set<ERPConfiguration>().Get( x => x.Inventory.MultipleLocation );
            }
            this.EnableSalesPerson = configurationManager.Set<CRMConfiguration>().Get( x => x.SalesPerson.Enable );
            this.SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get( x => x.Product.RecordSerialInDescription );
            this.EnableTaxCode = configurationManager.Set<EnterpriseConfiguration>().Get( x => x.Product.EnableTaxCode );
            // Gives one row per payment method with only its id and name set, so an unpaid method
            // still shows as an empty row.
            this.CashBillReceipts = container.Resolve<IServiceBase<PaymentMethod>>( ).GetCollection()
                .OrderBy( x => x.SortOrder )
                .Select( x => new CashBillPaymentVM { PaymentMethodId = x.Id, PaymentMethod = x.Name } )
                .ToList();
        }

        public SummaryVM Summary { get; set; }

        public List<CashBillPaymentVM> CashBillReceipts { get; set; }

        /// <summary>
        /// For an already saved bill (Id not 0), the old receipts are removed first. Each row with
        /// a non-zero UnitValue then becomes a new receipt, so a row set back to zero drops out.
        /// For example, Cash 50 and Card 0 give a single receipt of 50. The base preSave runs last
        /// and assigns isNew.
        /// </summary>
        protected override bool preSave( out bool isNew ) {
            // Remove the existing receipts of a saved cash bill before they are added again from the payment list.
            if ( this.Model.Id != 0 ) {
                // The receipts are copied with ToList before removal, because removing items from
                // a collection while enumerating it directly would throw.
                this.Model.CashBillReceipts.ToList().ForEach( x => this.Model.CashBillReceipts.Remove( x ) );
            }
            // Add new items to cash bill receipt.
            this.CashBillReceipts.Where( x => x.UnitValue != 0 ).Select( x => new CashBillReceipt {
                CashBillId = this.Model.Id,
                PaymentMethodId = x.PaymentMethodId,
                UnitValue = x.UnitValue,
                PaymentDetail = x.PaymentDetail
            } ).ToList().ForEach( x => this.Model.CashBillReceipts.Add( x ) );
            return base.preSave( out isNew );
        }

        #region # commands

        #region ## view command

        private DelegateCommand<int?> viewCommand;

        public ICommand ViewCommand {
            // The command is created on first access and reused after that.
            get { return this.viewCommand ?? ( this.viewCommand = new DelegateCommand<int?>( this.View ) ); }
        }

        /// <summary>
        /// A null id does nothing; otherwise the product editor opens with that id in the query.
        /// </summary>
        private void View( int? item ) {
            if ( item.HasValue ) {
                var uq = new UriQuery { { "id", item.Value.ToString() } };
                this.NavigationService.RequestNavigateAction( typeof( ProductEditV ), uq );
            }
        }

        #endregion

        #region ## make payment command

        private DelegateCommand<CashBillPaymentVM> makePaymentCommand;

        public ICommand MakePaymentCommand {
            get { return this.makePaymentCommand ?? ( this.makePaymentCommand = new DelegateCommand<CashBillPaymentVM>( this.makePayment, this.canMakePayment ) ); }
        }

        /// <summary>
        /// Sets the clicked row to the balance: the Total of the last summary item flagged
        /// FinalAmount (a null Total counts as 0), minus the UnitValue of every other row. For
        /// example, a final total of 100 with Cash already at 30 sets Card to 70 when Card is
        /// clicked. Any earlier value on the clicked row is overwritten.
        /// </summary>
        private void makePayment( CashBillPaymentVM item ) {
            // If there are no summary items, or none is flagged as final, the row is left
            // unchanged.
            if ( this.Summary.Items == null ) {
                return;
            }
            if ( this.Summary.Items.Any( x => x.FinalAmount ) == false ) {
                return;
            }

            var amount = this.Summary.Items.Last( x => x.FinalAmount ).Total ?? 0M;
            var banlance = amount - this.CashBillReceipts.Except( new[] { item } ).Sum( x => x.UnitValue );
            item.UnitValue = banlance;
        }

        private bool canMakePayment( CashBillPaymentVM item ) {
            return true;
        }

        #endregion

        #endregion
    }
}
