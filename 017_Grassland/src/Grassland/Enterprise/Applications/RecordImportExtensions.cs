/*
 * Fluent helpers that copy one cell of a DataRow onto an object, either into a property picked by
 * a lambda or through a setter callback the caller supplies. Each helper returns the same item, so
 * calls chain. A value is copied only when the row's table has a column of exactly that name and
 * the cell is not DBNull; otherwise the item is returned unchanged.
 */
using Grassland.Declarative;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Grassland.Enterprise.Applications
{
    public static class RecordImportExtensions
    {
        public static T ImportProperty<T,TProperty>(this T item,
            System.Data.DataRow row, Expression<Func<T,TProperty>> propertySelector)
        {
            // Only plain member selectors such as x => x.Unit are handled; any other selector body
            // leaves the item untouched.
            if(propertySelector.Body is MemberExpression)
            {
                var propertyInfo = (propertySelector.Body as MemberExpression).Member as System.Reflection.PropertyInfo;
                // The column looked up is the property name passed through ToSeparatedWords, so
                // the DataTable column must carry that exact name.
                if (propertyInfo != null)
                    item.ImportProperty(row, propertyInfo.Name.ToSeparatedWords(), propertySelector);
            }
            
            return item;
        }

        public static T ImportProperty<T, TProperty>(this T item,
           System.Data.DataRow row, string columnName, Expression<Func<T, TProperty>> propertySelector)
        {
            // Column names are compared with ==, so matching is case-sensitive.
            if(row.Table.Columns.OfType<System.Data.DataColumn>().Any(x=>x.ColumnName == columnName) && row[columnName] != DBNull.Value)
            {
                if (propertySelector.Body is MemberExpression)
                {
                    var propertyInfo = (propertySelector.Body as MemberExpression).Member as System.Reflection.PropertyInfo;
                    // SetValue assigns the raw cell object, so the column's type must fit the
                    // property's type or reflection throws.
                    if (propertyInfo != null)
                        propertyInfo.SetValue(item, row[columnName], null);
                }
            }
            return item;
        }

        public static T ImportProperty<T>(
            this T item,
           System.Data.DataRow row, string columnName, Action<T,object> propertyFunc)
        {
            if (row.Table.Columns.OfType<System.Data.DataColumn>().Any(x => x.ColumnName == columnName) && row[columnName] != DBNull.Value)
            {
                // The callback receives the raw cell object and is never called for a missing
                // column or a DBNull cell.
                propertyFunc(item, row[columnName]);
            }
            return item;
        }
    }
}
