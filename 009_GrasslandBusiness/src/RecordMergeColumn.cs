/*
 * Holds, for one column mapping records of type T, the DataColumn, header text, hint, optional
 * Excel column index and style, plus delegates that copy a value into or out of a T.
 */
using System;

namespace Grassland.Business
{
    using System.Data;

    public class RecordMergeColumn<T>
    {
        public DataColumn DataColumn { get; set; }

        public string ColumnHeader { get; set; }

        public string Hint { get; set; }

        public Action<T, dynamic> ImportPropertyAction { get; set; }
        public Func<T, dynamic> ExportPropertyAction { get; set; }

        public System.Linq.Expressions.LambdaExpression PropertySelector { get; set; }
        public int? ExcelColumnIndex { get; set; }

        public string ElementStyle { get; set; }
    }
}
