/*
 * Imports rows from an Excel workbook into instances of T and hands each one to an overridable
 * save step. Browse picks a file and starts a BackgroundWorker whose DoWork maps header cells to
 * T's properties by display name and converts each data row; the completed handler then appends
 * the resulting wrappers to Items on the UI thread. Import calls saving for every item in Items
 * and records a status per item. Export writes a workbook whose first row holds the same display
 * names, giving a template the import can match.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.POSDevice;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Grassland.Enterprise.Common;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The new() constraint lets processRecord create a fresh T for each row.
    /// </summary>
    public class DataImportVM<T> : NotificationObject where T: new()
    {
        public DataImportVM()
        {
            // Items is never cleared, so each file loaded through browse adds its rows after those
            // already there.
            Items = new ObservableCollection<ImportViewModel<T>>();

            // Handlers are attached once; DoWork runs on a pool thread and RunWorkerCompleted is
            // raised back on the thread that started the worker.
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        }

        /// <summary>
        /// Runs on the UI thread, so adding to the bound Items collection here is permitted. If
        /// DoWork threw, its error is shown and nothing is added.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
                return;
            }

            var result = e.Result as List<ImportViewModel<T>>;

            result.ForEach(x => { Items.Add(x); });
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // e.Argument is the path passed by browse; an exception thrown here, such as from an
            // unreadable file, arrives as e.Error in the completed handler.
            var baseitems = processRecords(e.Argument.ToString());
            e.Result = baseitems;
        }

        private List<ImportViewModel<T>> processRecords(string excelFileName)
        {
            var file = new FileInfo(excelFileName);
            using(var excelPackage = new ExcelPackage(file))
            {
                // Resolves to T: the element type of Items is ImportViewModel<T>, whose Model
                // property has type T.
                var itemType = Items.GetType().GetGenericArguments().First();

                // One ImportProperty per public property of T, keyed by its display name, with
                // ColumnNumber still null.
                var importProperties = itemType
                    .GetProperty("Model")
                    .PropertyType
                    .GetProperties()
                    .Select(x => new ImportProperty { PropertyName = DisplayNameHelper.GetDisplayName(x), Property = x })
                    .ToList();

                var excelWorksheet = excelPackage.Workbook.Worksheets[1];
                // Only the first N header cells are scanned, where N is the property count. A
                // header placed beyond column N is never matched. An empty header cell reads as an
                // empty string and matches nothing.
                for (int i = 1; i < importProperties.Count() + 1; i++)
                {
                    var header = Convert.ToString(excelWorksheet.Cells[1, i].Value);
                    // SingleOrDefault throws if two properties share one display name, and that
                    // error ends the load with nothing added. Example for ProductImport: six
                    // properties, so columns 1 to 6 are scanned; Item Code in column 2 gives
                    // ItemCode column 2.
                    var property = importProperties.SingleOrDefault(x => x.PropertyName == header);
                    if (property != null)
                        property.ColumnNumber = i;
                }

                return processRecord(importProperties, excelWorksheet);
            }
        }

        private List<ImportViewModel<T>> processRecord(List<ImportProperty> properties, ExcelWorksheet worksheet)
        {
            var items = new List<ImportViewModel<T>>();
            // Row 1 holds the headers, so data starts at row 2.
            for (int rowIndex = 2; rowIndex < worksheet.Cells.End.Row; rowIndex++)
            {
                // For a value-type T, default(T) is non-null and is used as is; for a reference
                // type it is null, so a new instance comes from the parameterless constructor.
                var newModelItem = default(T) != null ? default(T) : Activator.CreateInstance<T>();
                var model = new ImportViewModel<T>
                {
                    Model = newModelItem
                };
                // Stays true only if every mapped cell in the row is null; such a row stops the
                // loop, so rows after a blank row are never read.
                bool isEmpty = true;
                try
                {
                    // Properties with no matched header are skipped and keep their default values.
                    foreach (var p in properties.Where(x => x.ColumnNumber.HasValue))
                    {
                        dynamic cellValue = worksheet.Cells[rowIndex, p.ColumnNumber.Value].Value;
                        if (cellValue != null)
                        {
                            isEmpty = false;
                            dynamic value;
                            // String, int, double and decimal targets go through the typed
                            // GetValue conversion; any other type receives the raw cell value, and
                            // SetValue throws if that value cannot be assigned.
                            if (p.Property.PropertyType == typeof(string))
                            {
                                value = worksheet.GetValue<string>(rowIndex, p.ColumnNumber.Value);
                            }
                            else if (p.Property.PropertyType == typeof(int))
                            {
                                value = worksheet.GetValue<int>(rowIndex, p.ColumnNumber.Value);
                            }
                            else if (p.Property.PropertyType == typeof(double))
                            {
                                value = worksheet.GetValue<double>(rowIndex, p.ColumnNumber.Value);
                            }
                            else if (p.Property.PropertyType == typeof(decimal))
                            {
                                value = worksheet.GetValue<decimal>(rowIndex, p.ColumnNumber.Value);
                            }
                            else
                            {
                                value = worksheet.GetValue(rowIndex, p.ColumnNumber.Value);
                            }
                            p.Property.SetValue(newModelItem, value, null);
                        }
                    }
                }
                catch
                {
                    // The row is still kept, because isEmpty was already set false for the cell
                    // that failed; properties assigned before the failure keep their values.
                    model.Status = ImportModelStatus.ParseError;
                }

                if (isEmpty)
                    break;

                items.Add(model);
            }

            return items;
        }

        private DelegateCommand browseCommand;
        public string ViewName
        {
            get { return "Data Import"; }
        }

        public ICommand BrowseCommand
        {
            // Created on first access and reused afterwards.
            get { return browseCommand ?? (browseCommand = new DelegateCommand(browse)); }
        }

        void browse()
        {
            var excelFile = new OpenFileDialog();
            excelFile.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            excelFile.RestoreDirectory = true;
            if (excelFile.ShowDialog() == DialogResult.OK)
            {
                // The chosen path becomes e.Argument in worker_DoWork; BackgroundWorker throws
                // InvalidOperationException if RunWorkerAsync is called while an earlier run is
                // still busy.
                worker.RunWorkerAsync(excelFile.FileName);
            }

        }

        private DelegateCommand importCommand;
        public ICommand ImportCommand
        {
            get { return importCommand ?? (importCommand = new DelegateCommand(import, canImport)); }
        }

        /// <summary>
        /// Starts true, so ImportCommand is enabled until the first import.
        /// </summary>
        private bool canImportState = true;
        bool canImport()
        {
            return canImportState;
        }

        /// <summary>
        /// Each item is saved independently, and a failure only marks that item as Error.
        /// canImportState is set to false and never set back, and the command's CanExecuteChanged
        /// is raised so the import button is disabled.
        /// </summary>
        void import()
        {
            canImportState = false;
            importCommand.RaiseCanExecuteChanged();
            foreach (var item in Items)
            {
                try
                {
                    // Runs on the UI thread, once per item in Items order; with the base saving,
                    // every item ends as Imported.
                    saving(item.Model);
                    item.Status = ImportModelStatus.Imported;
                }
                catch 
                {
                    item.Status = ImportModelStatus.Error;
                }
            }
            MessageBox.Show("Import operation is done.");
        }

        /// <summary>
        /// Derived classes persist one model here; the base body does nothing.
        /// </summary>
        protected virtual void saving(T model)
        {

        }

        private DelegateCommand exportCommand;
        public ICommand ExportCommand
        {
            get { return exportCommand ?? (exportCommand = new DelegateCommand(export)); }
        }

        void export()
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Deleting first makes ExcelPackage start a new workbook rather than load the old
                // one, which would already hold this sheet.
                if (File.Exists(saveFileDialog.FileName))
                {
                    File.Delete(saveFileDialog.FileName);
                }

                var file = new FileInfo(saveFileDialog.FileName);
                using (var excelPackage = new ExcelPackage(file))
                {
                    var excelSheet = excelPackage.Workbook.Worksheets.Add("Grassland Import");

                    var modelProperties = Items.GetType().GetGenericArguments().First().GetProperty("Model").PropertyType;
                    var importProperties = modelProperties.GetProperties().ToList();

                    foreach (var p in importProperties)
                    {
                        // The column is the property's position in reflection order plus one, so
                        // the first property lands in column 1; AutoFit(20) sizes the column to
                        // its content with 20 as its minimum width.
                        var colNumber = importProperties.IndexOf(p) + 1;
                        // These are the same display names that processRecords matches, so the
                        // saved file can be filled in and imported back.
                        excelSheet.SetValue(1, colNumber, DisplayNameHelper.GetDisplayName(p));
                        excelSheet.Column(colNumber).AutoFit(20);
                    }

                    excelPackage.Save();
                }

                // Opens the saved file with the application registered for its extension.
                System.Diagnostics.Process.Start(saveFileDialog.FileName);
            }
        }

        public ObservableCollection<ImportViewModel<T>> Items { get; set; }

        /// <summary>
        /// A single worker serves the view model's whole lifetime; browse reuses it for each file.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();

    }
}
