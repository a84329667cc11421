/*
 * Moves values between items of T and DataRow cells by reflection on the property named in a
 * column's selector. FillProperty copies an item's value into a row for export, MergeProperty
 * copies a row's value into an item and reports whether it changed anything, and the
 * ImportProperty overloads copy without comparing. All of them index the row by header text, which
 * matches the DataColumn name that SetColumn created. ToSeparatedWords turns a property name into
 * header text.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Grassland.Business
{
    public static class RecordMergerExtensions
    {
        public static T FillProperty<T>(this T item, DataRow row, RecordMergeColumn<T> column)
        {
            // An export delegate, when present, supplies the cell value and takes precedence over
            // reading the property.
            if (column.ExportPropertyAction != null)
            {
                row[column.ColumnHeader] = column.ExportPropertyAction.Invoke(item);
                return item;
            }
            MemberExpression mInfo = column.PropertySelector.Body as MemberExpression;
        
                // A selector that is not a plain property access leaves the cell untouched.
                if (mInfo != null)
                {
                    var prop = mInfo.Member as PropertyInfo;
                    if (prop != null)
                    {
                        // Handle Nullable types
                        if (prop.PropertyType.IsGenericType &&
                            prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            if (prop.GetValue(item, null) == null)
                            {
                                row[column.ColumnHeader] = DBNull.Value;
                            }
                            else
                            {
                                // The value is converted to the column's storage type, e.g. an
                                // int? holding 5 goes into an int column as 5.
                                row[column.ColumnHeader] = Convert.ChangeType(prop.GetValue(item, null), column.DataColumn.DataType);
                            }
                        }
                        else
                        {
                            row[column.ColumnHeader] = prop.GetValue(item, null) == null
                                ? DBNull.Value
                                : Convert.ChangeType(prop.GetValue(item, null), column.DataColumn.DataType);
                        }
                    }
                }
            return item;
        }
        /// <summary>
        /// Returns true only when it wrote a new value into the item; a missing column, a DBNull
        /// cell or a selector that is not a property access returns false.
        /// </summary>
        public static bool MergeProperty<T>(
            this T item,
            DataRow row, string columnName,
            LambdaExpression propertySelector)
        {

            if (row.Table.Columns.OfType<DataColumn>().Any(x => x.ColumnName == columnName))
            {
                if (row[columnName] != DBNull.Value)
                {
                    MemberExpression mInfo = propertySelector.Body as MemberExpression;

                    if (mInfo != null)
                    {
                        var prop = mInfo.Member as PropertyInfo;
                        if (prop != null)
                        {
                            // Value comparison
                            object oldValue = null;
                            object newValue = null;
                            if (prop != null)
                            {
                                // Get nullable type
                                Type t = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                                oldValue = prop.GetValue(item, null) == null
                                    ? null : Convert.ChangeType(prop.GetValue(item, null), t);
                                if (!t.IsEnum)
                                {
                                    newValue = row[columnName] == null ? null : Convert.ChangeType(row[columnName], t);
                                }
                                else
                                {
                                    // Enum columns are filled as integers by import, so the number
                                    // is turned back into the enum member with that value, e.g. 2
                                    // into the member whose value is 2.
                                    newValue = Enum.ToObject(t, Convert.ChangeType(row[columnName], typeof(int)));
                                }
                            }
                            // Each \n in a non-empty string becomes \r\n before comparing, e.g.
                            // "a\nb" becomes "a\r\nb", so a stored value with \r\n line breaks
                            // compares equal.
                            if (newValue is string
                                && !string.IsNullOrEmpty(newValue.ToString()))
                            {
                                // Fix line breaks in Excel import
                                newValue = newValue.ToString().Replace("\n", "\r\n");
                            }
                            // A change is a non-null old value that differs from the new one, or a
                            // null old value with a non-null new one; empty text on both sides, or
                            // null against empty text, is not counted.
                            if ((oldValue != null) && !oldValue.Equals(newValue)
                                || (oldValue == null && newValue != null))
                            {
                                if (oldValue is string && string.IsNullOrEmpty(oldValue.ToString())
                                    && newValue is string && string.IsNullOrEmpty(newValue.ToString()))
                                {
                                    // Both are empty => false
                                    return false;
                                }
                                if (oldValue == null && newValue is string && string.IsNullOrEmpty(newValue.ToString()))
                                {
                                    // Both are empty => false
                                    return false;
                                }
                                prop.SetValue(item, newValue, null);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public static T ImportProperty<T>(
            this T item,
            DataRow row, string columnName,
            LambdaExpression propertySelector)
        {

            if (row.Table.Columns.OfType<DataColumn>().Any(x => x.ColumnName == columnName))
            {
                if (row[columnName] != DBNull.Value)
                {
                    MemberExpression mInfo = propertySelector.Body as MemberExpression;

                    if (mInfo != null)
                    {
                        var prop = mInfo.Member as PropertyInfo;
                        if (prop != null)
                        {
                            // The raw cell value is assigned without conversion, so reflection
                            // throws unless its type fits the property.
                            prop.SetValue(item, row[columnName], null);
                        }
                    }
                }
            }
            return item;
        }

        public static T ImportProperty<T>(
            this T item,
            DataRow row, string columnName,
            Action<T, object> propertyFunc)
        {

            if (row.Table.Columns.OfType<DataColumn>().Any(x => x.ColumnName == columnName))
            {
                if (row[columnName] != DBNull.Value)
                {
                    // The callback receives the raw cell value and does any conversion itself;
                    // DBNull cells and missing columns skip it.
                    propertyFunc.Invoke(item, row[columnName]);
                }
            }
            return item;
        }

        /// <summary>
        /// Puts a space before each capital letter and then trims, e.g. "OrderDate" gives "Order
        /// Date" and "ID" gives "I D"; null is returned as is.
        /// </summary>
        public static string ToSeparatedWords(string value)
        {
            if (value != null)
                return Regex.Replace(value, "([A-Z][a-z]?)", " $1").Trim();
            else
                return value;
        }
    }
}
