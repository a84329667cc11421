/*
 * Three sales register modes: checkout, payment and order point.
 */
namespace ObsaLin.Applications
{
    public enum SalesRegisterMode
    {
        Checkout,
        Payment,
        OrderPoint
    }
}
