/*
 * One payment-method row in the change-payment grid, holding the method, the amount, free-text
 * details, and a flag marking manual entry.
 */
using System.ComponentModel.DataAnnotations;
using Grassland.Declarative;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;

namespace ObsaLin.Applications
{
    [QuickPropertyChanged]
    public class SalesOrderPaymentVM : NotificationObject
    {
        public int PaymentMethodId { get; set; }
        public string PaymentMethod { get; set; }
        [UIHint("StringFormat", "", "Format", "F2")]
        public decimal UnitValue { get; set; }

        [Display(Description = "eg. Cheque No, Credit Card No")]
        public string PaymentDetail { get; set; }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // A change to UnitValue that passes through this method sets ManualEntered; nothing
            // here clears it again.
            if (propertyName == nameof(UnitValue))
            {
                ManualEntered = true;
            }
            RaisePropertyChanged(propertyName);
        }

        public bool ManualEntered { get; set; }
    }
}
