/*
 * Records a payment against one purchase invoice. modelCreated reads purchaseInvoiceId from the
 * navigation query and loads that invoice. It then works out the remaining balance in the
 * invoice's foreign currency, or in local currency when it has none. It pre-fills Amount with that
 * balance and copies the vendor details onto the payment. Amount equal to BalanceAmount marks the
 * invoice for closing. preSave then appends one payment line, and saving submits the invoice as
 * Closed when that mark is set. Rate pushes a new exchange rate into both currencies and
 * recomputes CurrencyInformation.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using System.ComponentModel.DataAnnotations;
using Grassland.Foundation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;

namespace GarbeZo.Applications {
    [QuickPropertyChanged]
    public class PurchaseInvoicePaymentEditVM : GrasslandEditVM<Payment>, INotifyPropertyChangedAmendment {
        [Dependency]
        public IServiceBase<PurchaseInvoice> PurchaseInvoices { get; set; }

        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        private decimal amount;
        private string po;

        [RaiseChanged]
        public string PurchaseInvoice {
            get { return po; }
            set {
                var oldValue = PurchaseInvoice;
                po = value;
                // The old value, the new value and the value read back through the getter are
                // handed to the notifier so bound views are told about the change.
                NotificationAmender<PurchaseInvoicePaymentEditVM>.OnQuickPropertyChanged(this, "PurchaseInvoice", oldValue, value, PurchaseInvoice);
            }
        }

        /// <summary>
        /// Stays 0 until an invoice is loaded; validate rejects 0, and preSave and saving use it to
        /// link the line and find the invoice again.
        /// </summary>
        public int PurchaseInvoiceId { get; set; }

        private string balance;

        [RaiseChanged]
        public string Balance {
            get { return balance; }
            set {
                var oldValue = Balance;
                balance = value;
                NotificationAmender<PurchaseInvoicePaymentEditVM>.OnQuickPropertyChanged(this, "Balance", oldValue, value, Balance);
            }
        }

        private string total;

        [RaiseChanged]
        public string Total {
            get { return total; }
            set {
                var oldValue = Total;
                total = value;
                NotificationAmender<PurchaseInvoicePaymentEditVM>.OnQuickPropertyChanged(this, "Total", oldValue, value, Total);
            }
        }

        /// <summary>
        /// The numeric balance in the invoice's own currency, foreign when it has one; Amount is
        /// compared against it exactly.
        /// </summary>
        public decimal BalanceAmount { get; set; }

        [UIHint("StringFormat", null, "Format", "F2")]
        public decimal Amount {
            get { return amount; }
            set { 
                amount=value;
                // Exact decimal comparison: paying 100.00 against a balance of 100.00 sets the
                // flag, while 99.99 clears it. Any later change of Amount recomputes the flag and
                // overrides a manual setting of ClosePurchaseInvoice.
                ClosePurchaseInvoice = amount == BalanceAmount;
                this.RaisePropertyChanged(() => Amount);
            }
        }

        
        private bool closePo;

        [RaiseChanged]
        public bool ClosePurchaseInvoice {
            get { return closePo; }
            set {
                var oldValue = ClosePurchaseInvoice;
                closePo = value;
                NotificationAmender<PurchaseInvoicePaymentEditVM>.OnQuickPropertyChanged(this, "ClosePurchaseInvoice", oldValue, value, ClosePurchaseInvoice);
            }
        }

        /// <summary>
        /// Left null when the invoice's ForeignCurrencyId is 0, so RetrieveBalance, ProcessCurrency
        /// and Rate then receive null.
        /// </summary>
        public Currency currencyUsed { get; set; }

        private CurrencyProcessResult currencyInformation;

        [RaiseChanged]
        public CurrencyProcessResult CurrencyInformation {
            get { return currencyInformation; }
            set {
                var oldValue = CurrencyInformation;
                currencyInformation = value;
                NotificationAmender<PurchaseInvoicePaymentEditVM>.OnQuickPropertyChanged(this, "CurrencyInformation", oldValue, value, CurrencyInformation);
            }
        }

        protected override void modelCreated(UriQuery query) {
            // Without this key nothing is preloaded, PurchaseInvoiceId stays 0 and validate fails.
            if (query["purchaseInvoiceId"] != null) {
                // The invoice is loaded together with its PaymentLines and each line's Payment.
                var po = PurchaseInvoices.GetItem(query["purchaseInvoiceId"].ToString(), "PaymentLines.Payment");

                if (po != null) {
                    PurchaseInvoiceId = po.Id;
                    PurchaseInvoice = po.DocumentId;

                    if (po.Currency.ForeignCurrencyId != 0) {
                        currencyUsed = Currencies.GetItemById(po.Currency.ForeignCurrencyId);
                    }

                    var processor = new GrasslandCurrencyProcessor();
                    var poPaymentResult = processor.RetrieveBalance(po, currencyUsed);

                    // The foreign branch formats with the currency format returned by the
                    // processor, and GetValueOrDefault turns a missing balance into 0.
                    if (po.Currency.ForeignCurrencyId != 0) {
                        Balance = poPaymentResult.ForeignBalance.GetValueOrDefault().ToString("c", poPaymentResult.ForeignCurrencyFormat);
                        BalanceAmount = poPaymentResult.ForeignBalance.GetValueOrDefault();
                        // BalanceAmount is set before Amount, so the Amount setter finds them
                        // equal and proposes closing the invoice for a full payment.
                        Amount = BalanceAmount;
                        Total = po.Currency.ForeignTotal.ToString("c", poPaymentResult.ForeignCurrencyFormat);
                    }
                    else {
                        Balance = poPaymentResult.LocalBalance.GetValueOrDefault().ToString("c");
                        BalanceAmount = poPaymentResult.LocalBalance.GetValueOrDefault();
                        Amount = BalanceAmount;
                        Total = po.Currency.Total.ToString("c");
                    }

                    Model.VendorId = po.VendorId;
                    Model.VendorName = po.VendorName;
                    Model.VendorContact = po.VendorContact;
                    Model.VendorFax = po.VendorFax;
                    Model.VendorEmail = po.VendorEmail;

                    // Runs after Amount is pre-filled, so the converted figures match the proposed
                    // full payment.
                    CurrencyInformation = processor.ProcessCurrency(Amount, Model.Currency, currencyUsed);
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged for an arbitrary property name, given as a string.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyChanged) {
            this.RaisePropertyChanged(propertyChanged);
        }

        protected override bool preSave(out bool isNew) {
            // Adds a single line numbered 1 with Order 1. It records the payment value and the
            // balance as it stood before this payment.
            Model.PaymentLines.Add(new PaymentLine {
                PurchaseInvoiceId = PurchaseInvoiceId,
                No = 1,
                Order = 1,
                Description = "Payment for "+PurchaseInvoice,
                PaymentValue = Amount,
                Balance = BalanceAmount,
            });

            return base.preSave(out isNew);
        }

        protected override Payment saving(Payment model) {
            // The payment is saved by the base first. The invoice is then reloaded by id and
            // submitted as a separate entity.
            var r = base.saving(model);

            if (ClosePurchaseInvoice) {
                var po = PurchaseInvoices.GetItemById(PurchaseInvoiceId);
                po.Status = PurchaseInvoiceStatus.Closed;

                PurchaseInvoices.Submit(po);
            }

            return r;
        }

        protected override bool validate() {
            // A payment needs both a loaded invoice and a chosen payment method before the base
            // rules are checked.
            if (PurchaseInvoiceId == 0) {
                return false;
            }

            if (!Model.PaymentMethodId.HasValue) {
                return false;
            }

            return base.validate();
        }

        public decimal Rate {
            // Reads 0 when no foreign currency is in use.
            get { return currencyUsed !=null? this.currencyUsed.Rate : 0; }
            set { 
                if(currencyUsed !=null){
                    currencyUsed.Rate = value;
                }
                // The payment's own currency rate is updated even when there is no foreign
                // currency, and then the conversion is recomputed with the current Amount.
                Model.Currency.Rate = value;

                var processor = new GrasslandCurrencyProcessor();
                CurrencyInformation = processor.ProcessCurrency(Amount, Model.Currency, currencyUsed);

                this.RaisePropertyChanged(() => Rate);
            }
        }

        protected override DocumentViewData DocumentData {
            // Returns no document view data.
            get { return null; }
        }

        /// <summary>
        /// Lets NotificationAmender raise PropertyChanged on this instance with prepared event
        /// arguments.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
