/*
 * Formats a bound value with a format string for WPF multi-bindings, and parses edited text back
 * into the bound type. Convert expects the first binding to be the value and the second to be the
 * format. ConvertBack uses reflection to find a public static Parse method on the target type, and
 * falls back to Convert.ChangeType when no Parse applies or parsing fails.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Grassland.Enterprise.Applications
{
    public class StringFormatter : IMultiValueConverter
    {
        /// <summary>
        /// Example: values {12.5m, "N1"} with the en-US culture reach the IFormattable branch and
        /// give "12.5". The second value must be a string or null, because the cast to String fails
        /// for any other type.
        /// </summary>
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            if (values.Length == 1)
            {
                // 只有一个绑定值时直接转换成目标值
                return System.Convert.ChangeType(values[0], targetType, culture);
            }
            else if (values.Length >= 2 && values[0] != null && values[1] == DependencyProperty.UnsetValue)
            {
                // 第二个绑定值未设置时取第一个绑定值直接转换成字符串
                return values[0].ToString();
            }
            else if (values.Length >= 2 && values[0] is IFormattable)
            {
                // 第一个绑定值实现IFormattable接口，使用字符串格式化
                return (values[0] as IFormattable).ToString((String)values[1], culture);
            }
            else
            {
                // Also reached for an empty values array and for a null first value with a set
                // format.
                return null;
            }
        }

        /// <summary>
        /// Only the first target type is used, and the result always has a single element. Example:
        /// "1,234.5" bound to decimal? with en-US is unwrapped to decimal, then parsed by
        /// decimal.Parse(string, NumberStyles, IFormatProvider) to 1234.5.
        /// </summary>
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            Type type = targetTypes[0];
            Type underlyingType = Nullable.GetUnderlyingType(type);
            if (underlyingType != null)
            {
                // 目标类型是可空类型(Nullable<xxx>)时null值直接返回null
                if (value == null)
                {
                    // This is a one-element array whose element is null, so the source receives
                    // null.
                    return new Object[1];
                }
                type = underlyingType;
            }
            try
            {
                Object obj = TryParse(value, type, culture);
                return new Object[] { obj != DependencyProperty.UnsetValue ?
                        obj : System.Convert.ChangeType(value, type, culture) };
            }
            catch
            {
                // Reached when parsing failed and ChangeType also threw.
                return null;
            }
        }
        /// <summary>
        /// UnsetValue marks "not parsed" because null could be a real result. Overloads are tried
        /// from the most specific to the least specific. Input that is not a string is never parsed
        /// here. An exception thrown inside Parse is swallowed, so the caller moves on to
        /// ChangeType.
        /// </summary>
        private static Object TryParse(Object value, Type targetType, CultureInfo culture)
        {
            Object result = DependencyProperty.UnsetValue;
            String str = value as String;
            if (str != null)
            {
                try
                {
                    MethodInfo method;
                    if (culture != null && (
                        (method = targetType.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, null,
                        new Type[] { typeof(String), typeof(NumberStyles), typeof(IFormatProvider) }, null)) != null))
                    {
                        result = method.Invoke(null, new Object[] { str, NumberStyles.Any, culture });
                    }
                    else if (culture != null && (
                        (method = targetType.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, null,
                        new[] { typeof(String), typeof(IFormatProvider) }, null)) != null))
                    {
                        result = method.Invoke(null, new Object[] { str, culture });
                    }
                    else if ((method = targetType.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public, null,
                        new[] { typeof(String) }, null)) != null)
                    {
                        result = method.Invoke(null, new Object[] { str });
                    }
                }
                catch (TargetInvocationException)
                {
                }
            }
            return result;
        }
    }
}
