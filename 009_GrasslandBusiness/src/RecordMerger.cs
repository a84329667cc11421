/*
 * Runs a round trip between items of T and an Excel sheet through EPPlus: export writes the table
 * built by RecordMergeDataTable, import reads a sheet back into that table and compares each row
 * with an item, and Merge saves the rows that differ. The expected order is column setup on
 * RecordTable, then FillTable and Export, or else Import followed by Merge. Subclasses supply
 * retrieveItem to find or create the item for an imported row and saveItem to persist it; the base
 * versions do nothing. Each row's Result, Status and ErrorMessage carry the outcome from one step
 * to the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using OfficeOpenXml;

namespace Grassland.Business
{
    public class RecordMerger<T>
    {
        protected RecordMergeDataTable<T> recordTable;

        public RecordMergeDataTable<T> RecordTable
        {
            get { return recordTable; }
        }

        public RecordMerger()
        {
            recordTable = new RecordMergeDataTable<T>();
        }

        #region for Export
        /// <summary>
        /// Writes the header into row 1, the row that Import later searches for headers, and
        /// attaches a non-empty hint as a cell comment.
        /// </summary>
        protected virtual void setColumnHeader(int columnIndex, ExcelWorksheet ws, string columnName, string hint)
        {
            ws.SetValue(1, columnIndex, columnName);
            if (!string.IsNullOrEmpty(hint))
            {
                ws.Cells[1, columnIndex].AddComment(hint, "Grassland");
            }
            // Auto-fit column width
            ws.Column(columnIndex).AutoFit(20.0);
        }

        public void FillTable(IEnumerable<T> items)
        {
            recordTable.FillTable(items);
        }

        public void Export(FileInfo excelFile)
        {

            using (var p = new ExcelPackage(excelFile))
            {
                var ws = p.Workbook.Worksheets.Add("Grassland Import");
                int colIndex;
                foreach (var col in recordTable.Columns)
                {
                    colIndex = recordTable.Columns.IndexOf(col) + 1;
                    setColumnHeader(colIndex, ws, col.ColumnHeader, col.Hint);
                }
                foreach (var dtr in recordTable.Rows)
                {
                    // Sheet rows and columns are 1-based and row 1 holds headers, so the first
                    // record goes to row 2 and the first column to column 1.
                    var colintRowIndex = recordTable.Rows.IndexOf(dtr) + 2;
                    foreach (var col in recordTable.Columns)
                    {
                        var colintColIndex = recordTable.Columns.IndexOf(col) + 1;
                        ws.SetValue(colintRowIndex, colintColIndex, dtr.DataRow[col.DataColumn]);
                    }
                }
                p.Save();
            }
        }
        #endregion

        #region for Import
        public void Import(FileInfo importExcel)
        {
            using (ExcelPackage pk = new ExcelPackage(importExcel))
            {
                var ws = pk.Workbook.Worksheets[1];     // Only accept one sheet file.

                foreach (RecordMergeColumn<T> column in recordTable.Columns)
                {
                    // Each declared column is matched to the first cell in row 1 whose text equals
                    // its header exactly; a column with no match keeps whatever index it had and,
                    // if that has no value, is ignored during import.
                    var foundCols = (from cell in ws.Cells["1:1"]
                                     where cell.Value.ToString().Equals(column.ColumnHeader)
                                     select cell);
                    if (foundCols != null && foundCols.Any())
                    {
                        column.ExcelColumnIndex = foundCols.First().Start.Column;
                    }
                }

                // Data is read from row 2 onward, bounded by the last row of the sheet's used
                // range; a row with no values in any matched column is dropped by processRecord.
                var totalRows = ws.Dimension.End.Row;

                for (int i = 2; i < totalRows + 2; i++)
                {
                    processRecord(i, ws);
                }
            }
        }

        /// <summary>
        /// Saves rows whose Result is New, Modified or Delete through saveItem and leaves Unchanged
        /// rows alone; a row that throws gets its error recorded and the loop goes on with the next
        /// row.
        /// </summary>
        public void Merge()
        {
            foreach (var row in recordTable.Rows)
            {
                try
                {
                    if (row.Result == RecordMergeResult.New || row.Result == RecordMergeResult.Modified || row.Result == RecordMergeResult.Delete)
                    {
                        saveItem(row.Item, row);
                    }
                }
                catch (Exception ex)
                {
                    row.ErrorMessage = ex.ToString();
                    row.Status = RecordMergeRowStatus.Error;
                }
            }

        }

        protected virtual void saveItem(T item, RecordMergeRow<T> row)
        {
        }

        /// <summary>
        /// The base version returns default(T) with isNew set, so for a class T compareMerge sees
        /// null and leaves Result and Item of the row unset.
        /// </summary>
        protected virtual T retrieveItem(RecordMergeRow<T> row, out bool isNew, out bool toDelete)
        {
            isNew = true;
            toDelete = false;
            return default(T);
        }

        /// <summary>
        /// Reads one sheet row into a new DataRow for the columns matched by header; unless every
        /// matched cell was blank, it adds the row to Table and Rows and then runs compareMerge on
        /// it.
        /// </summary>
        private RecordMergeRow<T> processRecord(int rowIndex, ExcelWorksheet worksheet)
        {
            var dr = recordTable.Table.NewRow();
            var mRow = new RecordMergeRow<T>() { DataRow = dr };
            bool rowIsEmpty = true;
            object thisValue, thisColValue;
            try
            {
                foreach (RecordMergeColumn<T> col in recordTable.Columns.Where(x => x.ExcelColumnIndex.HasValue))
                {
                    thisValue = worksheet.Cells[rowIndex, col.ExcelColumnIndex.Value].Value;
                    if (thisValue != null && !string.IsNullOrEmpty(thisValue.ToString()))
                    {
                        rowIsEmpty = false;
                    }
                    else
                    {
                        // A blank cell leaves a nullable column as DBNull, while a non-nullable
                        // column gets its type's default, e.g. 0 for int, so a typed non-null
                        // column never receives an empty value.
                        if (col.DataColumn.AllowDBNull)
                        {
                            continue;
                        }
                        thisValue = getDefault(col.DataColumn.DataType);
                    }
                    if (col.DataColumn.DataType == typeof(DateTime))
                    {
                        if (thisValue is DateTime)
                        {
                            thisColValue = (DateTime)thisValue;
                        }
                        else
                        {
                            // A date cell that is not already a DateTime is taken as an OLE
                            // Automation serial number; the cast throws unless the value is a
                            // boxed double, and the catch below then marks the row as an error.
                            thisColValue = DateTime.FromOADate((double)thisValue);
                        }
                    }
                    else if (!col.DataColumn.DataType.IsEnum)
                    {
                        thisColValue = Convert.ChangeType(thisValue, col.DataColumn.DataType);
                    }
                    else
                    {
                        // Enum type: change to integer
                        thisColValue = Convert.ChangeType(thisValue, typeof(int));
                    }
                    dr[col.DataColumn] = thisColValue;
                }
                // Imported is set only when every column converted; otherwise the catch records
                // the exception, and the row is still kept when a non-blank cell was read before
                // the failure.
                mRow.Status = RecordMergeRowStatus.Imported;
            }
            catch (Exception ex)
            {
                mRow.ErrorMessage = ex.ToString();
                mRow.Status = RecordMergeRowStatus.Error;
            }
            if (rowIsEmpty)
            {
                return null;
            }
            else
            {
                // Import validation OK.
                recordTable.Table.Rows.Add(dr);
                recordTable.Rows.Add(mRow);
                compareMerge(mRow);

                return mRow;
            }
        }

        private object getDefault(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        /// <summary>
        /// Asks retrieveItem for the matching item and sets the Result: a new item gets every
        /// mapped column copied in, a delete-marked item is left untouched, and an existing item
        /// becomes Modified only if MergeProperty changed at least one property.
        /// </summary>
        protected virtual void compareMerge(RecordMergeRow<T> row)
        {
            bool valueModified = false;
            bool isNew = false;
            bool markDelete = false;
            T item = retrieveItem(row, out isNew, out markDelete);
            if (item != null)
            {
                // Verify Commit
                if (isNew)
                {
                    row.Result = RecordMergeResult.New;
                    foreach (RecordMergeColumn<T> col in recordTable.Columns.Where(x => x.ExcelColumnIndex.HasValue))
                    {
                        item.MergeProperty<T>(row.DataRow, col.ColumnHeader, col.PropertySelector);
                    }
                }
                else
                {
                    if (markDelete)
                    {
                        row.Result = RecordMergeResult.Delete;
                    }
                    else
                    {
                        row.Result = RecordMergeResult.Unchanged;
                        foreach (RecordMergeColumn<T> col in recordTable.Columns.Where(x => x.ExcelColumnIndex.HasValue))
                        {
                            // The loop does not stop at the first change, so every differing
                            // column is written to the item before Result is set.
                            if (item.MergeProperty<T>(row.DataRow, col.ColumnHeader, col.PropertySelector))
                            {
                                valueModified = true;
                            }
                        }
                        if (valueModified)
                        {
                            row.Result = RecordMergeResult.Modified;
                        }
                    }
                }
                row.Item = item;
            }
        }
        #endregion

    }
}
