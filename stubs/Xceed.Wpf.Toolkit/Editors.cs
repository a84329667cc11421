// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit): the editors the project's XAML and
// 016's ContentGenerator create. Each is a TextBox whose Value and text follow each other, shown with
// FormatString and parsed back when focus leaves.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Core")]

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            "Watermark", typeof(object), typeof(WatermarkTextBox));

        /// <summary>
        /// Watermark is stored but never drawn in this stub. The toolkit shows it while the box is
        /// empty.
        /// </summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }
    }

    /// <summary>A text box holding a typed Value; the text shows it with FormatString.</summary>
    public abstract class UpDownBase<T> : TextBox where T : struct
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T?), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).ShowValue()));

        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register(
            "FormatString", typeof(string), typeof(UpDownBase<T>),
            new PropertyMetadata(string.Empty, (d, e) => ((UpDownBase<T>)d).ShowValue()));

        /// <summary>
        /// No spinner buttons, arrow keys or mouse wheel change Value in this stub, unlike the
        /// toolkit's up-down controls. Only typed text does, once focus leaves.
        /// </summary>
        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        protected abstract bool TryParse(string text, out T value);

        private void ShowValue()
        {
            var value = Value;
            Text = value.HasValue ? string.Format(CultureInfo.CurrentCulture, "{0:" + FormatString + "}", value.Value) : string.Empty;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            T parsed;
            if (string.IsNullOrWhiteSpace(Text))
                Value = null;
            else if (TryParse(Text, out parsed))
                Value = parsed;
            ShowValue();
        }
    }

    public class DecimalUpDown : UpDownBase<decimal>
    {
        protected override bool TryParse(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out value);
        }
    }

    /// <summary>
    /// There is no calculator drop-down here, unlike the toolkit's CalculatorUpDown. It is only a
    /// DecimalUpDown.
    /// </summary>
    public class CalculatorUpDown : DecimalUpDown
    {
    }

    public class DoubleUpDown : UpDownBase<double>
    {
        protected override bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out value);
        }
    }

    public class IntegerUpDown : UpDownBase<int>
    {
        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value);
        }
    }

    /// <summary>
    /// There is no calendar drop-down here, unlike the toolkit's DateTimePicker. The value changes
    /// only through typed text.
    /// </summary>
    public class DateTimePicker : UpDownBase<DateTime>
    {
        protected override bool TryParse(string text, out DateTime value)
        {
            return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value);
        }
    }

    public class TimePicker : DateTimePicker
    {
        public TimePicker()
        {
            FormatString = "t";
        }
    }
}
