/*
 * Numeric keypad keys, listed row by row from NumLock down to Zero and Decimal.
 */
namespace ObsaLin.Applications
{
    public enum SmartMovKey
    {
        NumLock,
        Divide,
        Multiply,
        Subtract,
        Seven,
        Eight,
        Nine,
        Add,
        Four,
        Five,
        Six,
        One,
        Two,
        Three,
        Enter,
        Zero,
        Decimal,
    }
}
