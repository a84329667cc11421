/*
 * Four kinds of input: percent, amount, measurement or text.
 */
namespace ObsaLin.Applications
{
    using System.Windows.Controls;

    public enum InputType
    {
        Percent,
        Amount,
        Measurement,
        Text
    }
}
