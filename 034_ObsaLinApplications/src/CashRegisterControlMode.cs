/*
 * Two values for a cash register control's mode: balance entry or balance display.
 */
namespace ObsaLin.Applications
{
    public enum CashRegisterControlMode
    {
        BalanceEnter,
        ShowBalance
    }
}
