using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Grassland.Declarative;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using OfficeOpenXml;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Base of the spreadsheet imports whose rows are kept as a DataTable: a subclass adds the
    /// columns of Items, exports them as a template, reads a filled sheet back into Items and
    /// saves each row through saving, which marks the row Imported or Error.
    /// </summary>
    [QuickPropertyChanged]
    [AutoCommands]
    public abstract class RecordImportVM : NotificationObject
    {
        protected RecordImportVM()
        {
            Items = new DataTable();
            Statuses = new Dictionary<DataRow, ImportModelStatus>();
        }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [RaiseChanged]
        public DataTable Items { get; set; }

        /// <summary>
        /// The state of each row read, by row.
        /// </summary>
        public Dictionary<DataRow, ImportModelStatus> Statuses { get; private set; }

        public abstract string ViewName { get; }

        /// <summary>
        /// Writes one header cell of the template.
        /// </summary>
        protected virtual void setColumnHeader(int columnIndex, ExcelWorksheet ws, DataColumn property)
        {
            ws.SetValue(1, columnIndex, property.ColumnName);
            ws.Column(columnIndex).AutoFit(20);
        }

        /// <summary>
        /// Writes the template: one sheet with a header per column of Items, in column order.
        /// </summary>
        protected virtual void exportData(FileInfo excelFile)
        {
            using (var package = new ExcelPackage(excelFile))
            {
                var ws = package.Workbook.Worksheets.Add("Grassland Import");
                foreach (DataColumn column in Items.Columns)
                {
                    setColumnHeader(column.Ordinal + 1, ws, column);
                }
                package.Save();
            }
        }

        /// <summary>
        /// Saves one row; an exception marks the row Error.
        /// </summary>
        protected abstract void saving(DataRow model);

        /// <summary>
        /// Reads the first sheet into Items: headers are matched to the columns by name, a sheet
        /// column with no match is skipped, and reading stops at the first row whose matched cells
        /// are all empty. A cell that does not convert to its column's type leaves that cell empty
        /// and marks the row ParseError.
        /// </summary>
        public void ReadRecords(FileInfo excelFile)
        {
            Items.Rows.Clear();
            Statuses.Clear();
            using (var package = new ExcelPackage(excelFile))
            {
                var ws = package.Workbook.Worksheets.First();
                var columns = Items.Columns.OfType<DataColumn>()
                    .Select(x => new RecordImportColumnItem { ColumnName = x.ColumnName, ColumnType = x.DataType, Column = x })
                    .ToList();
                var lastColumn = ws.Dimension == null ? 0 : ws.Dimension.End.Column;
                for (int i = 1; i <= lastColumn; i++)
                {
                    var header = ws.Cells[1, i].Value?.ToString();
                    var column = columns.FirstOrDefault(x => x.ColumnName == header);
                    if (column != null)
                        column.ColumnIndex = i;
                }
                var mapped = columns.Where(x => x.ColumnIndex.HasValue).ToList();
                var lastRow = ws.Dimension == null ? 0 : ws.Dimension.End.Row;
                for (int rowIndex = 2; rowIndex <= lastRow; rowIndex++)
                {
                    if (mapped.All(x => ws.Cells[rowIndex, x.ColumnIndex.Value].Value == null))
                        break;
                    var row = Items.NewRow();
                    var status = ImportModelStatus.Processed;
                    foreach (var column in mapped)
                    {
                        var value = ws.Cells[rowIndex, column.ColumnIndex.Value].Value;
                        if (value == null)
                            continue;
                        try
                        {
                            row[column.Column] = column.ColumnType == typeof(DateTime) && value is double
                                ? DateTime.FromOADate((double)value)
                                : Convert.ChangeType(value, column.ColumnType);
                        }
                        catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
                        {
                            status = ImportModelStatus.ParseError;
                            row.SetColumnError(column.Column, ex.Message);
                        }
                    }
                    Items.Rows.Add(row);
                    Statuses[row] = status;
                }
            }
            RaisePropertyChanged(() => Items);
        }

        /// <summary>
        /// Saves every row read without a parse error, each on its own: one failing row is marked
        /// Error with its message and the others go on.
        /// </summary>
        public void ImportRecords()
        {
            foreach (DataRow row in Items.Rows)
            {
                if (Statuses[row] == ImportModelStatus.ParseError)
                    continue;
                try
                {
                    saving(row);
                    Statuses[row] = ImportModelStatus.Imported;
                }
                catch (Exception ex)
                {
                    Statuses[row] = ImportModelStatus.Error;
                    row.RowError = ex.Message;
                }
            }
        }

        [AutoCommand]
        void Export()
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (File.Exists(saveFileDialog.FileName))
                    File.Delete(saveFileDialog.FileName);
                exportData(new FileInfo(saveFileDialog.FileName));
                System.Diagnostics.Process.Start(saveFileDialog.FileName);
            }
        }

        [AutoCommand]
        void Browse()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
                ReadRecords(new FileInfo(openFileDialog.FileName));
        }

        [AutoCommand]
        void Import()
        {
            ImportRecords();
            MessageBox.Show(string.Format("{0} of {1} records imported.", Statuses.Values.Count(x => x == ImportModelStatus.Imported), Items.Rows.Count));
        }
    }
}
