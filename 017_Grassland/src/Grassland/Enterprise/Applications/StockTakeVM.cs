/*
 * Runs a stock take. The constructor snapshots each product's id, item code, name and current
 * quantity into Items, sorted by product id. Export writes Items to an Excel sheet for counting.
 * Import reads a filled sheet on a BackgroundWorker and, when it completes, copies counted
 * quantities and remarks back onto matching Items. Accept posts a stock take for each item that
 * has a counted quantity and then closes the view, while Reject closes it without posting. In both
 * directions, columns are tied to StockTakeModel properties by display name, so the header text
 * export writes is what import looks for.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;

namespace Grassland.Enterprise.Applications
{
    public class StockTakeVM : NotificationObject
    {
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        DelegateCommand exportCommand;
        DelegateCommand browseCommand;
        DelegateCommand rejectCommand;
        DelegateCommand acceptCommand;

        /// <summary>
        /// One worker is reused for every import, and its handlers are attached once in the
        /// constructor.
        /// </summary>
        BackgroundWorker worker = new BackgroundWorker();

        public StockTakeVM(IServiceBase<Product> products)
        {
            // ExpectedQuantity is the product quantity at the moment this view model is built and
            // is not refreshed later.
            Items = products.GetCollection()
                .Select(x => new StockTakeModel
                {
                    ProductId = x.Id,
                    ItemCode = x.ItemCode,
                    Name = x.Name,
                    ExpectedQuantity = x.Quantity
                })
                .OrderBy(x => x.ProductId)
                .ToList();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        public string ViewName => "Stock Take";

        public ICommand ExportCommand => exportCommand ?? (exportCommand = new DelegateCommand(export));

        private void export()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // An existing file is removed so the package starts empty instead of adding a
                    // sheet to an old workbook.
                    if (File.Exists(saveFileDialog.FileName))
                    {
                        File.Delete(saveFileDialog.FileName);
                    }

                    FileInfo fileInfo = new FileInfo(saveFileDialog.FileName);
                    using (ExcelPackage package = new ExcelPackage(fileInfo))
                    {
                        var ws = package.Workbook.Worksheets.Add("Stock Take Form");
                        var type = typeof(StockTakeModel);
                        var properties = type.GetProperties().ToList();
                        // Row 1 holds the headers, and each property gets its index + 1 as its
                        // column, following GetProperties order.
                        foreach (var property in properties)
                        {
                            int colIndex = properties.IndexOf(property) + 1;
                            ws.SetValue(1, colIndex, DisplayNameHelper.GetDisplayName(property));
                        }
                        // Each item goes to its index + 2 as the row, so Items[0] lands on row 2
                        // just under the headers.
                        Items.ToList().ForEach(x =>
                        {
                            foreach (var property in properties)
                            {
                                int colIndex = properties.IndexOf(property) + 1;
                                ws.SetValue(Items.ToList().IndexOf(x) + 2, colIndex, property.GetValue(x));
                            }
                        });
                        // The header row is always written, so the sheet has a used range even
                        // when there are no items.
                        ws.Cells[ws.Dimension.Address].AutoFitColumns();
                        package.Save();
                    }
                    // Opens the saved file with whatever application the system associates with
                    // it.
                    System.Diagnostics.Process.Start(saveFileDialog.FileName);
                }
                catch (IOException)
                {
                    // An IOException, such as the file being held open elsewhere, asks the user to
                    // close the file and try again.
                    InteractionService.Error(string.Format("Please close {0} and try again.", Path.GetFileName(saveFileDialog.FileName)), $"Error");
                }
            }
        }

        public ICommand ImportCommand => browseCommand ?? (browseCommand = new DelegateCommand(browse));

        private void browse()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK && !worker.IsBusy)
            {
                // A file picked while an import is still running is ignored.
                worker.RunWorkerAsync(openFileDialog.FileName);
            }
        }

        public IEnumerable<StockTakeModel> Items { get; set; }

        public bool IsBusy => false;

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed import leaves Items unchanged, and only an IOException gets a message at
            // this point.
            if (e.Error != null)
            {
                if (e.Error is IOException)
                {
                    InteractionService.Error(string.Format($"The file is currently in use. Please close it and try again."), $"Error");
                }
                return;
            }
            var records = e.Result as List<StockTakeModel>;
            // Rows are matched by ProductId, and rows for products not in Items are skipped. Both
            // fields are copied as the record holds them, including values the sheet left unset,
            // so they replace what an earlier import wrote.
            records.ForEach(x =>
            {
                if (Items.Any(y => y.ProductId == x.ProductId))
                {
                    Items.Single(y => y.ProductId == x.ProductId).ActualQuantity = x.ActualQuantity;
                    Items.Single(y => y.ProductId == x.ProductId).Remark = x.Remark;
                }
            });
        }
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; the returned list becomes e.Result, and any exception
            // becomes e.Error for the completed handler.
            var result = processRecords(e.Argument.ToString());
            e.Result = result;
        }

        private List<StockTakeModel> processRecords(string excelFileName)
        {
            //Create Excel object
            FileInfo excelFile = new FileInfo(excelFileName);
            using (ExcelPackage package = new ExcelPackage(excelFile))
            {
                var type = typeof(StockTakeModel);
                // Every model property is paired with its display name, which is then compared to
                // the header text.
                var properties = type.GetProperties().Select(x => new ImportProperty { PropertyName = DisplayNameHelper.GetDisplayName(x), Property = x }).ToList();

                // Data is read from the worksheet at index 1 of the workbook.
                ExcelWorksheet workSheet = package.Workbook.Worksheets[1];
                // Only header cells in columns 1 up to the property count are checked, and a
                // header may sit in any of those columns. A property whose header is not found
                // there keeps a null column and is not imported.
                for (int i = 1; i < properties.Count() + 1; i++)
                {
                    var header = workSheet.Cells[1, i].Value.ToString();
                    var match = properties.SingleOrDefault(x => x.PropertyName == header);
                    if (match != null)
                    {
                        match.ColumnNumber = i;
                    }

                }
                // Called inside the using block because the worksheet belongs to the open package.
                return processRecord(properties, workSheet);
            }
        }

        private List<StockTakeModel> processRecord(List<ImportProperty> properties, ExcelWorksheet worksheet)
        {
            List<StockTakeModel> records = new List<StockTakeModel> { };

            // Reading starts under the header row and stops at the first row in which every
            // matched column is empty. For example, with data in rows 2 to 5, row 6 ends the loop
            // and four records are returned.
            for (var rowNumber = 2; rowNumber < worksheet.Cells.End.Row; rowNumber++)
            {
                StockTakeModel record = new StockTakeModel();
                bool empty = true;
                try
                {
                    foreach (var property in properties.Where(x => x.ColumnNumber != null))
                    {
                        var value = worksheet.Cells[rowNumber, property.ColumnNumber.Value].Value;
                        if (value != null)
                        {
                            empty = false;
                            object setValue;
                            // Values are read through the typed GetValue so that a cell's stored
                            // value, such as a number held as double, is converted to the
                            // property's type before SetValue.
                            if (property.Property.PropertyType == typeof(string))
                            {
                                setValue = worksheet.GetValue<string>(rowNumber, property.ColumnNumber.Value);
                            }
                            else if (property.Property.PropertyType == typeof(int))
                            {
                                setValue = worksheet.GetValue<int>(rowNumber, property.ColumnNumber.Value);
                            }
                            else if (property.Property.PropertyType == typeof(double))
                            {
                                setValue = worksheet.GetValue<double>(rowNumber, property.ColumnNumber.Value);
                            }
                            else if (property.Property.PropertyType == typeof(decimal))
                            {
                                setValue = worksheet.GetValue<decimal>(rowNumber, property.ColumnNumber.Value);
                            }
                            else if (property.Property.PropertyType == typeof(decimal?))
                            {
                                setValue = worksheet.GetValue<decimal?>(rowNumber, property.ColumnNumber.Value);
                            }
                            else
                            {
                                setValue = worksheet.GetValue(rowNumber, property.ColumnNumber.Value);
                            }
                            property.Property.SetValue(record, setValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any read or conversion error shows this message and is rethrown, so the
                    // worker reports it as e.Error.
                    System.Windows.Forms.MessageBox.Show("Stock Take Form error. Please check the form again.");
                    throw ex;
                }

                if (empty)
                {
                    break;
                }

                records.Add(record);
            }
            return records;
        }
        public ICommand RejectCommand => rejectCommand ?? (rejectCommand = new DelegateCommand(Reject, CanReject));

        void Reject()
        {
            NavigationService.RemoveActionView(this);
        }

        bool CanReject()
        {
            // Always true, so Reject is always enabled.
            return true;
        }

        [Dependency]
        public IProductStockService ProductStockService { get; set; }

        [Dependency]
        public IAsyncServiceBase<Product> Products { get; set; }

        public ICommand AcceptCommand => acceptCommand ?? (acceptCommand = new DelegateCommand(Accept, CanAccept));

        void Accept()
        {
            // Only items given a counted quantity are posted, and a missing expected quantity is
            // sent as its default value.
            Items.Where(x => x.ActualQuantity.HasValue).ToList().ForEach(x =>
            {
                // Fetches the product again by its id as a string, then passes its Id with the
                // expected and counted quantities and the remark.
                var product = Products.GetItem(x.ProductId.ToString());
                ProductStockService.StockTake(product.Id, x.ExpectedQuantity.GetValueOrDefault(), new StockUnit { Quantity = x.ActualQuantity.Value } , docLink: null, remark: x.Remark);
            });
            // The view closes only after every post in the loop has been made.
            NavigationService.RemoveActionView(this);
        }

        bool CanAccept()
        {
            return true;
        }

        /// <summary>
        /// Links a model property and its display name to the sheet column where that name was
        /// found as a header; ColumnNumber stays null when no such header was found.
        /// </summary>
        public class ImportProperty
        {
            public string PropertyName { get; set; }
            public int? ColumnNumber { get; set; }
            public PropertyInfo Property { get; set; }
        }
    }
}
