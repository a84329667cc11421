/*
 * Choice of receipt layout: the standard format or one with a separate summary.
 */
namespace ObsaLin.Common
{
    public enum RetailReceiptFormat
    {
        StandardFormat,
        SeparateSummary
    }
}
