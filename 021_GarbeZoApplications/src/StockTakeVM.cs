/*
 * Builds a stock-take sheet with one row per product, or one per serial for serial-tracked
 * products, with expected quantities summed from stock units. Those quantities are optionally
 * limited to one store and can hide empty rows. The sheet can be exported to Excel, filled in, and
 * imported back on a background worker that merges actual quantities and remarks into the rows.
 * Accept then submits one stock-take process per row that has an actual quantity, and closes the
 * view. Single-location setups load the list in the constructor; multi-location setups wait until
 * a store is chosen.
 */
namespace GarbeZo.Applications
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System;
    using System.Reflection;
    using Microsoft.Practices.Unity;
    using System.ComponentModel.DataAnnotations;
    using Grassland.Infrastructure;
    using Grassland.Infrastructure.Navigation;
    using Grassland.Applications;
    using Grassland.Declarative;
    using Grassland.Domain;
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Foundation;
    using System.Collections.Generic;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.ViewModel;
    using System.Linq;
    using System.Windows.Input;
    using OfficeOpenXml;
    using Grassland.Enterprise.Domain;
    using GarbeZo.Common;
    using System.Linq.Expressions;

    public class StockTakeVM : NotificationObject
    {
        /// <summary>
        /// Runs processRecords off the UI thread; its handlers are attached in the constructor and
        /// its completion handler merges the imported rows into Items.
        /// </summary>
        private BackgroundWorker worker;
        public bool allowHideEmpty;
        /// <summary>
        /// Null means no store filter; Accept passes this value as the StoreId of every submitted
        /// stock unit.
        /// </summary>
        private Nullable<int> storeId;

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public ICollectionService<StockUnit> StockUnits { get; set; }

        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Read from configuration in the constructor; when true the list is not loaded until a
        /// store is picked, and export refuses to run without one.
        /// </summary>
        public bool MultiLocation { get; set; }

        /// <summary>
        /// The setter rebuilds the whole list at once, so toggling refilters immediately.
        /// </summary>
        public bool HideEmpty
        {
            get
            {
                return allowHideEmpty;
            }
            set
            {
                allowHideEmpty = value;
                this.RaisePropertyChanged(() => this.HideEmpty);
                updateStockTakeList();
            }
        }

        /// <summary>
        /// Dependencies are also assigned here because updateStockTakeList may run in the
        /// constructor, before Unity injects [Dependency] properties; NavigationService,
        /// ProductProcessDTOs and InteractionService are only injected afterwards, so none of them
        /// is used here.
        /// </summary>
        public StockTakeVM(IServiceBase<Product> products, ICollectionService<StockUnit> stockUnits, IConfigurationManager configurationManager)
        {
            worker = new BackgroundWorker();
            this.Products = products;
            this.StockUnits = stockUnits;
            this.ConfigurationManager = configurationManager;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            // With a single location the full unfiltered list is built now; with several, loading
            // waits for the StoreId setter.
            MultiLocation = configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.MultipleLocation);
            if (!MultiLocation)
            {
                updateStockTakeList();
            }
        }

        /// <summary>
        /// Picking a store reloads the list filtered to that store.
        /// </summary>
        [Display(Name = "Store")]
        [UIHint("Selection", "Name", "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store")]
        public Nullable<int> StoreId
        {
            get
            {
                return storeId;
            }
            set
            {
                storeId = value;
                this.RaisePropertyChanged(() => this.StoreId);
                updateStockTakeList();
            }
        }

        private void updateStockTakeList()
        {
            // Builds a "storeId=n" query; when no store is set the query string is empty and is
            // turned into null, so GetCollection receives null rather than "".
            UriQuery query = new UriQuery();
            if (StoreId != null)
            {
                query.Add("storeId", StoreId.Value.ToString());
            }

            string queryString = query.ToString();
            if (string.IsNullOrEmpty(queryString))
            {
                queryString = null;
            }

            // Stock units for the chosen store, or for all stores when the query is null.
            var result = StockUnits.GetCollection(queryString);
            // Every product gets a row, ordered by ProductId. Rows are only copied into Items when
            // quantity storing is Stock; otherwise Items is left as it was.
            var products = (from x in Products.GetCollection()
                            select new StockTakeModel { ProductId = x.Id, ItemCode = x.ItemCode, Name = x.Name, ExpectedQuantity = x.Quantity, UnitCost = Math.Round((decimal)(x.UnitCost == null ? 0 : x.UnitCost), 2, MidpointRounding.AwayFromZero)
                            , SerialTracking = x.Type.HasFlag(ProductType.SerialTracking) }).OrderBy(x => x.ProductId).ToList();

            // Items is only rebuilt under Stock quantity storing.
            if(ConfigurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.QuantityStoring) == StockQuantityStoring.Stock)
            {
                List<StockTakeModel> stockList = new List<StockTakeModel>();
                products.ToList().ForEach(x =>
                {
                    // Serial-tracked products get one row per serial found in their stock units,
                    // and no row when none carry serials; other products get a single row.
                    if (x.SerialTracking)
                    {
                        // Each stock unit of the product contributes its serial list, and
                        // SelectMany flattens them, e.g. units with [A,B] and [C] give three rows
                        // A, B, C.
                        var set = from y in result where y.ProductId == x.ProductId select y.Serials;
                        foreach (var item in set.SelectMany(s => s))
                        {
                            // Unit cost is rounded to two places with midpoint away from zero,
                            // e.g. 12.345 becomes 12.35; a null cost becomes 0.
                            var details = new StockTakeModel
                            {
                                ProductId = x.ProductId,
                                ItemCode = x.ItemCode,
                                Name = x.Name,
                                UnitCost = Math.Round((decimal)(x.UnitCost == null ? 0 : x.UnitCost), 2, MidpointRounding.AwayFromZero),
                                ExpectedQuantity = 1,
                                Serial = item
                            };

                            // Serial rows always carry an expected quantity of 1, so they pass the
                            // HideEmpty filter.
                            if (HideEmpty)
                            {
                                if (details.ExpectedQuantity > 0 && details.ExpectedQuantity != null)
                                    stockList.Add(details);
                            }
                            else
                            {
                                stockList.Add(details);
                            }
                        }
                    }
                    else
                    {
                        // Sums quantities across all matching stock units, replacing the product's
                        // own Quantity; LINQ's nullable Sum skips null quantities and gives 0 when
                        // nothing matches.
                        double? qty = result.Where(y => y.ProductId == x.ProductId).Sum(y => y.Quantity);
                        // A total of zero becomes null so the sheet shows a blank expected
                        // quantity, e.g. units of 3 and -3, or no units at all, give null.
                        x.ExpectedQuantity = !(qty == 0 && qty != null) ? qty : null;

                        // With HideEmpty, null and non-positive totals are dropped, e.g. -2 is
                        // hidden while 0.5 is kept.
                        if (HideEmpty)
                        {
                            if (x.ExpectedQuantity > 0 && x.ExpectedQuantity != null)
                                stockList.Add(x);
                        }
                        else
                        {
                            stockList.Add(x);
                        }
                    }
                });
                // The list is replaced by new objects, so actual quantities or remarks imported
                // earlier are dropped whenever the store or HideEmpty changes.
                Items = stockList;
            }
        }

        public string ViewName
        {
            get
            {
                return "Stock Take";
            }
        }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        ICommand exportCommand;
        public ICommand ExportCommand
        {
            get
            {
                return exportCommand ?? (exportCommand = new DelegateCommand(export));
            }
        }

        /// <summary>
        /// In multi-location mode a store must be selected first, so the exported expected
        /// quantities belong to one store.
        /// </summary>
        void export()
        {
            if (MultiLocation)
            {
                if (StoreId == null)
                {
                    InteractionService.Warning(String.Format("Please select a Store before export."), String.Format("Store is Missing"));
                    return;
                }
            }
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Deleting the existing file means the package starts with an empty workbook
                // instead of loading the old file's sheets.
                if (File.Exists(saveFileDialog.FileName))
                {
                    File.Delete(saveFileDialog.FileName);
                }
                FileInfo excelFile = new FileInfo(saveFileDialog.FileName);
                using (ExcelPackage excelPackage = new ExcelPackage(excelFile))
                {
                    var ws = excelPackage.Workbook.Worksheets.Add("Stock Take Form");
                    Type t = typeof(StockTakeModel);
                    // Every StockTakeModel property without StockTakeIgnore becomes a column;
                    // import matches columns by display name, so the order here need not survive
                    // editing.
                    var properties = t.GetProperties().Where(x => x.GetAttribute<StockTakeIgnoreAttribute>() == null).ToList();
                    foreach (PropertyInfo p in properties)
                    {
                        // Excel columns are 1-based and row 1 holds the display-name headers.
                        var i = properties.IndexOf(p) + 1;
                        ws.SetValue(1, i, p.GetDisplayName());
                    }
                    Items.ToList().ForEach(x =>
                    {
                        foreach (PropertyInfo p in properties)
                        {
                            var i = properties.IndexOf(p) + 1;
                            // Data starts on row 2, so an item's row is its position in Items plus
                            // 2, e.g. the third item goes to row 4.
                            ws.SetValue(Items.ToList().IndexOf(x) + 2, i, p.GetValue(x));
                        }
                    });
                    // Fits column widths to the used range, headers and data.
                    ws.Cells[ws.Dimension.Address].AutoFitColumns();
                    excelPackage.Save();
                }
                // Opens the saved workbook with the application registered for the file type.
                Process.Start(saveFileDialog.FileName);
            }
        }

        ICommand browseCommand;
        public ICommand ImportCommand
        {
            get
            {
                return browseCommand ?? (browseCommand = new DelegateCommand(browse));
            }

        }

        void browse()
        {
            // Import needs an existing list to merge into, so nothing happens before one is
            // loaded.
            if (Items == null)
            {
                return;
            }
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The file name goes to worker_DoWork as e.Argument.
                worker.RunWorkerAsync(openFileDialog.FileName);
            }
        }

        IEnumerable<StockTakeModel> items;
        public IEnumerable<StockTakeModel> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                this.RaisePropertyChanged(() => this.Items);
            }
        }

        /// <summary>
        /// Links a StockTakeModel property to its sheet column by display name; ColumnNumber stays
        /// null when no header in the scanned columns matches.
        /// </summary>
        public class ImportProperty
        {
            public String PropertyName { get; set; }
            public int? ColumnNumber { get; set; }
            public PropertyInfo Property { get; set; }
        }

        public bool IsBusy
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Merges imported rows into the current Items by ProductId; imported rows whose product is
        /// absent are ignored, and only ActualQuantity and Remark are copied.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed import, already reported by processRecord's message box, leaves Items
            // untouched.
            if (e.Error != null)
            {
                return;
            }
            List<StockTakeModel> stockList = e.Result as List<StockTakeModel>;

            stockList.ForEach(x =>
            {
                if (Items.Any(y => y.ProductId == x.ProductId))
                {

                    // Several rows for one product means serial rows, so the serial must match
                    // too, e.g. imported (5, "B") updates product 5's row for serial B.
                    if (Items.Count(y => y.ProductId == x.ProductId) > 1)
                    {
                        Items.Single(y=>y.ProductId == x.ProductId && y.Serial == x.Serial).ActualQuantity = x.ActualQuantity;
                        Items.Single(y => y.ProductId == x.ProductId && y.Serial == x.Serial).Remark = x.Remark;
                    }
                    else
                    {
                        Items.Single(y => y.ProductId == x.ProductId).ActualQuantity = x.ActualQuantity;
                        Items.Single(y => y.ProductId == x.ProductId).Remark = x.Remark;
                    }
                }
            });
        }

        /// <summary>
        /// Runs on the worker thread; the returned list becomes e.Result for
        /// worker_RunWorkerCompleted.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var list = processRecords(e.Argument.ToString());
            e.Result = list;
        }

        private List<StockTakeModel> processRecords(string excelFileName)
        {
            FileInfo excelFile = new FileInfo(excelFileName);
            using (ExcelPackage excelPackage = new ExcelPackage(excelFile))
            {
                Type t = typeof(StockTakeModel);
                List<ImportProperty> properties = t.GetProperties().Where(x => x.GetAttribute<StockTakeIgnoreAttribute>() == null)
                    .Select(x => new ImportProperty()
                {
                    PropertyName = x.GetDisplayName(),
                    Property = x
                }).ToList();
                // Reads the first worksheet of the package.
                var worksheet = excelPackage.Workbook.Worksheets[1];
                // Only the first N columns are scanned, N being the number of exported properties,
                // so extra columns to the right are never mapped.
                for (int colNumber = 1; colNumber < properties.Count() + 1; colNumber++)
                {
                    string header = worksheet.Cells[1, colNumber].Value.ToString();
                    // Header text must equal a display name exactly; unmatched headers are skipped
                    // and their properties stay unmapped.
                    var property = properties.SingleOrDefault(x => x.PropertyName == header);
                    if (property != null)
                    {
                        property.ColumnNumber = colNumber;
                    }
                }
                return processRecord(properties, worksheet);
            }
        }

        /// <summary>
        /// Reads data rows from row 2 into new models, setting only properties whose column was
        /// mapped, and stops at the first row where every mapped cell is empty.
        /// </summary>
        private List<StockTakeModel> processRecord(List<ImportProperty> properties, ExcelWorksheet worksheet)
        {
            List<StockTakeModel> products = new List<StockTakeModel>();
            for (int rowNumber = 2; rowNumber < worksheet.Cells.End.Row; rowNumber++)
            {
                var model = new StockTakeModel();
                bool isEof = true;
                try
                {
                    foreach (var property in properties.Where(x => x.ColumnNumber != null))
                    {
                        var celValue = worksheet.Cells[rowNumber, property.ColumnNumber.Value].Value;
                        if (celValue != null)
                        {
                            isEof = false;
                            object value;
                            // Each known property type is read through the typed GetValue so cell
                            // contents are converted; any other type receives the raw cell value.
                            if (property.Property.PropertyType == typeof(string))
                            {
                                value = worksheet.GetValue<string>(rowNumber, property.ColumnNumber.Value);
                            }
                            else if (property.Property.PropertyType == typeof(int))
                            {
                                value = worksheet.GetValue<int>(rowNumber, property.ColumnNumber.Value);
                            }
                            else if (property.Property.PropertyType == typeof(double))
                            {
                                value = worksheet.GetValue<double>(rowNumber, property.ColumnNumber.Value);
                            }
                            else if (property.Property.PropertyType == typeof(decimal))
                            {
                                value = worksheet.GetValue<decimal>(rowNumber, property.ColumnNumber.Value);
                            }
                            else if (property.Property.PropertyType == typeof(decimal?))
                            {
                                value = worksheet.GetValue<decimal?>(rowNumber, property.ColumnNumber.Value);
                            }
                            else
                            {
                                value = worksheet.GetValue(rowNumber, property.ColumnNumber.Value);
                            }

                            property.Property.SetValue(model, value);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any read or conversion failure shows a message and rethrows, so the worker
                    // reports an error and no rows are merged.
                    System.Windows.Forms.MessageBox.Show("Stock Take Form error. Please check the form again.");
                    throw e;
                }
                // A fully blank row ends the import; rows after it are not read.
                if (isEof)
                {
                    break;
                }
                products.Add(model);
            }
            return products;
        }

        ICommand rejectCommand;
        public ICommand RejectCommand
        {
            get
            {
                return rejectCommand ?? (rejectCommand = new DelegateCommand(Reject, CanReject));
            }

        }

        /// <summary>
        /// Closes the view without submitting anything.
        /// </summary>
        private void Reject()
        {
            NavigationService.RemoveActionView(this);
        }

        private bool CanReject()
        {
            return true;
        }

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        ICommand acceptCommand;
        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand ?? (acceptCommand = new DelegateCommand(Accept, CanAccept));
            }

        }

        /// <summary>
        /// Submits one StockTake process per row with an actual quantity entered; rows left blank
        /// are skipped, and the view closes after all submissions.
        /// </summary>
        private void Accept()
        {
            Items.Where(x => x.ActualQuantity != null).ToList().ForEach(x =>
            {
                // The product is fetched by its id as a string and its Id is used in the
                // submission.
                var product = Products.GetItem(x.ProductId.ToString());
                // A null expected quantity is sent as 0; a serial row's stock unit carries just
                // that serial, other rows carry null serials.
                ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    ProductId = product.Id,
                    Type = ProductProcessType.StockTake,
                    ExpectedQuantity = x.ExpectedQuantity == null ? 0 : x.ExpectedQuantity.GetValueOrDefault(),
                    StockUnit = new StockUnit { Quantity = x.ActualQuantity, StoreId = storeId, Serials = !string.IsNullOrWhiteSpace(x.Serial) ? new List<string> { x.Serial } : null },
                    DocLink = new EntityLink(),
                    Remark = x.Remark
                });
            });
            NavigationService.RemoveActionView(this);
        }

        private bool CanAccept()
        {
            return true;
        }
    }
}
