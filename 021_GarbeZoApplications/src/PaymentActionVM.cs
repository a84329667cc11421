/*
 * Defines the payment action view model, whose Cancel command sets the payment's status to
 * Canceled and then calls SaveOperation.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class PaymentActionVM : ActionVM<Payment>
    {
        [AutoCommand]
        [GrasslandActionTab("Cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        private void Cancel()
        {
            Model.Status = PaymentStatus.Canceled;
            SaveOperation();
        }

        /// <summary>
        /// Returns false once the payment is already Canceled, and true for any other status.
        /// </summary>
        private bool canCancel()
        {
            return Model.Status != PaymentStatus.Canceled;
        }
    }
}
