/*
 * Declares typed DataTable columns from property selectors on T and fills the table with one row
 * per item for export. SetColumn is called first, once per column, and returns the instance for
 * chaining; it adds a DataColumn and a RecordMergeColumn holding the selector, header, hint, style
 * and optional delegates. FillTable then writes each item's values through fillProperties and the
 * FillProperty extension. The order of Columns is the column order used by export and by the
 * collection view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.IO;
using Grassland.Foundation.ViewModels;
using OfficeOpenXml;
using System.Linq.Expressions;

namespace Grassland.Business
{
    public class RecordMergeDataTable<T>
    {
        public RecordMergeDataTable()
        {
            Table = new DataTable();
            Columns = new List<RecordMergeColumn<T>>();
            Rows = new List<RecordMergeRow<T>>();
        }

        #region Common
        public DataTable Table { get; set; }

        public List<RecordMergeColumn<T>> Columns { get; set; }

        public List<RecordMergeRow<T>> Rows { get; set; }

        public RecordMergeDataTable<T> SetColumn<TProperty>(
            Expression<Func<T, TProperty>> propertySelector,
            string columnName = null,
            Action<T, object> propertyFunc = null,
            Func<T, object> exportPropertyFunc = null,
            string hint = null,
            string elementStyle = null,
            Type columnType = null,
            string remark = null,
            string cellWidget = null,
            string disabledReason = null,
            string caption = null
            )
        {
            // Callers of other releases name the header, hint and style by these names.
            columnName = columnName ?? caption;
            hint = hint ?? remark ?? disabledReason;
            elementStyle = elementStyle ?? cellWidget;
            // Only a plain property access such as x => x.Name adds a column; any other selector
            // body, or a member that is a field, adds nothing and the method still returns this.
            MemberExpression mInfo = propertySelector.Body as MemberExpression;
            if (mInfo != null)
            {
                DataColumn col;
                var prop = mInfo.Member as PropertyInfo;
                if (prop != null)
                {
                    if (string.IsNullOrEmpty(columnName))
                    {
                        // A missing header is derived from the property name, e.g. OrderDate
                        // becomes "Order Date".
                        columnName = RecordMergerExtensions.ToSeparatedWords(prop.Name);
                    }
                    Type dataColumnType = typeof(TProperty);
                    bool isNullable = true;
                    // Value types start as non-nullable so their column rejects DBNull, while
                    // reference types allow it.
                    if (dataColumnType.IsValueType) isNullable = false;

                    if (dataColumnType.IsGenericType
                        && dataColumnType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        // For Nullable<T> the column stores the underlying type but still allows
                        // DBNull, e.g. int? gives an int column with AllowDBNull true.
                        Type target = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                        isNullable = true;
                        dataColumnType = target;
                    }
                    if (columnType != null)
                    {
                        // An explicit columnType replaces only the storage type; the nullability
                        // worked out above is kept.
                        dataColumnType = columnType;
                    }
                    // The header text is also the DataColumn name, which FillProperty and
                    // MergeProperty rely on when they index the row by header; DataTable rejects a
                    // second column with the same name by throwing a DuplicateNameException.
                    col = this.Table.Columns.Add(columnName, dataColumnType);
                    col.AllowDBNull = isNullable;

                    var rmc = new RecordMergeColumn<T>
                    {
                        DataColumn = col,
                        ColumnHeader = columnName,
                        Hint = hint,
                        PropertySelector = propertySelector,
                        ImportPropertyAction = propertyFunc,
                        ExportPropertyAction = exportPropertyFunc,
                        ElementStyle = elementStyle
                    };
                    Columns.Add(rmc);
                }
            }
            
            return this;
        }

        public void FillTable(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                fillProperties(item);
            }
        }

        #endregion

        #region for Export
        protected virtual void fillProperties(T item)
        {
            var dr = Table.NewRow();
            var row = new RecordMergeRow<T> { DataRow = dr };
            // The row joins Rows before any value is written, so an item that fails still appears
            // there with its error, while its DataRow is added to Table only after every column
            // succeeded.
            this.Rows.Add(row);

            try
            {
                foreach (RecordMergeColumn<T> col in Columns)
                {
                    item.FillProperty<T>(dr, col);
                }
                Table.Rows.Add(dr);
            }
            catch (Exception ex)
            {
                row.ErrorMessage = ex.ToString();
                row.Status = RecordMergeRowStatus.Error;
            }
        }
        #endregion

        #region General Collection Control
        public List<CollectionColumnViewModel> GetCollectionColumns()
        {
            // Path points into each row's DataRow by column name, e.g. "DataRow[Order Date]".
            return Columns.Select(x => new CollectionColumnViewModel
            {
                ColumnName = x.ColumnHeader,
                Path = string.Format("DataRow[{0}]", x.DataColumn.ColumnName),
                ElementStyle = x.ElementStyle
            }).ToList();
        }
        #endregion
    }
}
