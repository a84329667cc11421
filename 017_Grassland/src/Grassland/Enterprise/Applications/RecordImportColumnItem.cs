/*
 * Describes one import column: its name, an optional position, its value type and the matching
 * DataTable column.
 */
using System;

namespace Grassland.Enterprise.Applications
{
    public class RecordImportColumnItem
    {
        public string ColumnName { get; set; }

        public int? ColumnIndex { get; set; }

        public Type ColumnType { get; set; }

        public System.Data.DataColumn Column { get; set; }
    }
}
