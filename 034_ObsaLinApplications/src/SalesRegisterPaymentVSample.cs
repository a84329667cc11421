/*
 * Supplies sample payment rows, one Cash and three non-cash methods, so the payment panel can be
 * shown without live data. The list is built on first read, and the same instance is returned
 * afterwards.
 */
using System.Collections.Generic;
namespace ObsaLin.Applications
{
    public class SalesRegisterPaymentVSample
    {
        public List<SalesPaymentVM> Payments
        {
            get
            {
                return this.payments ?? (this.payments = new List<SalesPaymentVM> {
                    new SalesPaymentVM { PaymentMethodName = "Cash"},
                    new SalesPaymentVM { PaymentMethodName = "CC Hong Leong"},
                    new SalesPaymentVM { PaymentMethodName = "CC Maybank"},
                    new SalesPaymentVM { PaymentMethodName = "Cheque"}
                });
            }
        }

        private List<SalesPaymentVM> payments;
    }
}
