/*
 * Carries a cash register's balance, running flag and last reset time.
 */
using System;

namespace ObsaLin.Common
{
    public interface ICashRegisterBalance
    {
        decimal CashRegisterBalance { get; set; }
        bool CashRegisterRunning { get; set; }
        DateTime CashRegisterResetTime { get; set; }
    }
}
