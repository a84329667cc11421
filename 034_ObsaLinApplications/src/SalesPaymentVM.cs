/*
 * Holds one payment row of the sales register, with its method, amount and reference, and raises
 * change notifications for the bound fields. Cash is treated specially: it always counts as
 * manually entered and shows no reference.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    public class SalesPaymentVM : NotificationObject
    {
        public string PaymentMethodName { 
            get { 
                return paymentMethodName; 
            } set { 
                paymentMethodName = value;
                RaisePropertyChanged(() => this.PaymentMethodName);
            }
        }

        public int PaymentMethodId { get; set; }

        public decimal Amount
        {
            get
            {
                return this.amount;
            }
            set
            {
                this.amount = value;
                RaisePropertyChanged(() => this.Amount);
            }
        }

        public string Reference
        {
            get
            {
                return this.reference;
            }
            set
            {
                this.reference = value;
                RaisePropertyChanged(() => this.Reference);
            }
        }

        public bool ManualEntered
        {
            get
            {
                // For Cash the stored flag is ignored and true is returned. Every other method
                // returns the value last set.
                return this.PaymentMethodName == "Cash" ? true : this.manualEntered;
            }
            set
            {
                this.manualEntered = value;
                RaisePropertyChanged(() => this.ManualEntered);
            }
        }

        public bool ShowReference
        {
            get
            {
                // False only for the exact name "Cash".
                return this.PaymentMethodName != "Cash";
            }
        }

        /// <summary>
        /// The view uses this flag. The first key pressed clears it, and any key other than Enter
        /// or Down also resets the amount text to 0.00.
        /// </summary>
        public bool AutoValue { get; set; }

        private string paymentMethodName;
        private decimal amount;
        private string reference;
        private bool manualEntered;
    }
}
