// Stand-in for the CurrencyTextBoxControl library: a text box for an amount, which takes only digits,
// the culture's decimal separator and a leading minus sign as typed input.
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace CurrencyTextBoxControl
{
    public class CurrencyTextBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            var format = CultureInfo.CurrentCulture.NumberFormat;
            var text = e.Text ?? string.Empty;
            var accepted = text.All(char.IsDigit)
                || (text == format.NumberDecimalSeparator && !Text.Contains(format.NumberDecimalSeparator))
                || (text == format.NegativeSign && CaretIndex == 0 && !Text.StartsWith(format.NegativeSign));
            if (!accepted) e.Handled = true;
            base.OnPreviewTextInput(e);
        }
    }
}
