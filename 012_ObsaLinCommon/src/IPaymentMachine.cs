/*
 * Contract for a payment device: collect an amount, read what was tendered, restart or cancel, and
 * poll one of four states.
 */
namespace ObsaLin.Common
{
    public interface IPaymentMachine
    {
        void CollectAmount(decimal amount);
        decimal TenderAmount();
        void Restart();
        void Cancel();
        PaymentMachineStatus StatusRequest();
    }

    public enum PaymentMachineStatus
    {
        Ready,
        PendingPayment,
        PaymentDone,
        Error
    }
}
