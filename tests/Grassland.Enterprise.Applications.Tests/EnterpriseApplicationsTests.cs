/*
 * Tests the enterprise application layer's spreadsheet import and export and several view models
 * against in-memory stores rather than a database. xUnit builds a new instance of the class for
 * each test, so each test gets its own temp .xlsx path, a configuration manager over an empty
 * settings store, and the two seeded products. Dispose deletes the file afterwards. The
 * spreadsheet tests export through one merger, change the saved sheet with EditSheet, then import
 * and merge with a second merger over the same stores, so those stores carry state from export to
 * import. The remaining tests drive one view model each and check the model it reads or writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GarbeZo.Common;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using ObsaLin.Common;
using OfficeOpenXml;
using Xunit;

namespace Grassland.Enterprise.Applications.Tests
{
    /// <summary>A data service kept in memory: Submit gives new records an Id and replaces stored ones.</summary>
    class Store<T> : List<T>, IServiceBase<T> where T : GrasslandEntity, new()
    {
        /// <summary>
        /// A hook a test can set to make Submit fail: a non-null message is thrown as an
        /// InvalidOperationException before anything is stored. The default accepts every record.
        /// </summary>
        public Func<T, string> Reject = x => null;
        /// <summary>
        /// Compares the int Id with the nullable argument, so a null id matches nothing and the
        /// result is null.
        /// </summary>
        public T GetItemById(int? id, params string[] includes) => this.FirstOrDefault(x => ((IId)x).Id == id);
        /// <summary>
        /// int.Parse throws on text that is not a number.
        /// </summary>
        public T GetItem(string id, params string[] includes) => GetItemById(int.Parse(id));
        public T Submit(T model)
        {
            var error = Reject(model);
            if (error != null) throw new InvalidOperationException(error);
            var item = (IId)model;
            // A nonzero Id removes the stored copy with that Id, so resubmitting a record replaces
            // it instead of duplicating it. Id 0 means a new record and removes nothing.
            RemoveAll(x => ((IId)x).Id == item.Id && item.Id != 0);
            // A new record gets one more than the highest stored Id, or 1 when the store is empty.
            // With Bolt (1) and Nut (2) stored, a new product gets 3.
            if (item.Id == 0) item.Id = Count == 0 ? 1 : this.Max(x => ((IId)x).Id) + 1;
            Add(model);
            return model;
        }
        /// <summary>
        /// Ignores the query model and returns every stored item.
        /// </summary>
        public IResultSet<T> Query(QueryModel query) => new ResultSet<T> { List = this };
        public IEnumerable<T> GetCollection(string query = null, params string[] includes) => this;
        public void Delete(T item) => Remove(item);
    }

    /// <summary>
    /// License manager whose Validate does nothing, whose checks return null and whose Rechecking
    /// is false.
    /// </summary>
    class NoRecheck : ILicenseManager
    {
        public bool Rechecking => false;
        public void Validate() { }
        public LicenseValidationResult CheckLicense(bool reload = false) => null;
        public string GetFeatures(string key) => null;
    }

    public class EnterpriseApplicationsTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID name in the temp folder gives each test its own workbook. The file first
        /// appears when Export or ExcelPackage.Save writes it.
        /// </summary>
        readonly FileInfo file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx"));
        readonly GrasslandConfigurationManager settings =
            new GrasslandConfigurationManager(new Store<ConfigurationSetting>(), new ExceptionManager(), new GrasslandLocalSettingsManager(), new NoRecheck());
        /// <summary>
        /// Seeded products: Bolt (Id 1, B1) and Nut (Id 2, N1). The product tests rename, delete
        /// and collide with these.
        /// </summary>
        readonly Store<Product> products = new Store<Product>
        {
            new Product { Id = 1, ItemCode = "B1", Name = "Bolt", UnitPrice = 1.5m },
            new Product { Id = 2, ItemCode = "N1", Name = "Nut", UnitPrice = 0.25m },
        };

        /// <summary>
        /// FileInfo.Delete does not throw when the file was never written.
        /// </summary>
        public void Dispose() { file.Delete(); }

        /// <summary>Edits the first sheet of the file, finding columns by their header.</summary>
        void EditSheet(Action<ExcelWorksheet, Func<string, int>> edit)
        {
            using (var package = new ExcelPackage(file))
            {
                var ws = package.Workbook.Worksheets.First();
                // The header lookup handed to edit scans row 1 from column 1 to the last used
                // column and returns the 1-based index of the first cell equal to the name. First
                // throws when no header matches.
                edit(ws, header => Enumerable.Range(1, ws.Dimension.End.Column).First(i => Equals(ws.Cells[1, i].Value, header)));
                package.Save();
            }
        }

        [Fact]
        public void Product_sheet_round_trip_renames_deletes_and_adds_products()
        {
            // Exports Bolt and Nut under the header row, in rows 2 and 3. Row 4 is free for a new
            // product.
            var exporter = new ProductRecordMerger(settings) { Products = products };
            exporter.FillTable(products.ToList());
            exporter.Export(file);
            EditSheet((ws, col) =>
            {
                ws.Cells[2, col("Name")].Value = "Big Bolt";
                ws.Cells[3, col("Item Code")].Value = null;   // an empty item code deletes the nut
                // Id 0 in row 4 makes the row a new product, which Store numbers 3.
                ws.Cells[4, col("Id")].Value = 0;
                ws.Cells[4, col("Item Code")].Value = "S1";
                ws.Cells[4, col("Name")].Value = "Spring";
                ws.Cells[4, col("Unit Price")].Value = 3;
            });

            // A second merger over the same store reads the edited file back.
            var importer = new ProductRecordMerger(settings) { Products = products };
            importer.Import(new FileInfo(file.FullName));
            importer.Merge();

            // Statuses follow the sheet rows: Bolt saved under its new name, Nut deleted, Spring
            // saved.
            Assert.Equal(new[] { RecordMergeRowStatus.Saved, RecordMergeRowStatus.Deleted, RecordMergeRowStatus.Saved },
                importer.RecordTable.Rows.Select(x => x.Status).ToArray());
            // In Id order, Bolt keeps Id 1, Spring has 3 and Nut is gone.
            Assert.Equal(new[] { "Big Bolt", "Spring" }, products.OrderBy(x => x.Id).Select(x => x.Name).ToArray());
            Assert.Equal(3m, products.Single(x => x.ItemCode == "S1").UnitPrice);
        }

        [Fact]
        public void Stock_sheet_creates_stock_and_transaction_and_fails_rows_with_unknown_item_codes()
        {
            // The test runs with a single inventory location and serial tracking on. Under these
            // settings, the serial in row 2 is expected on both a StockSerial and the transaction.
            settings.Set<ERPConfiguration>().Configure(x => x.Inventory.MultipleLocation, false);
            settings.Set<EnterpriseConfiguration>().Configure(x => x.Product.SerialTracking, true);
            var stocks = new Store<Stock>();
            var serials = new Store<StockSerial>();
            var transactions = new Store<StockTransaction>();
            // A local factory, so the exporter and the importer share the same settings and
            // stores.
            StockRecordMerger Merger() => new StockRecordMerger(settings)
            {
                configurationManager = settings, Products = products, Stocks = stocks, StockSerial = serials, StockTransactions = transactions
            };

            var exporter = Merger();
            // Exporting an empty list leaves only the header row for the edit to fill.
            exporter.FillTable(new List<StockImportDTO>());
            exporter.Export(file);
            EditSheet((ws, col) =>
            {
                ws.Cells[2, col("Id")].Value = 0;
                ws.Cells[2, col("Item Code")].Value = "B1";
                ws.Cells[2, col("Quantity")].Value = 5;
                ws.Cells[2, col("Serial")].Value = "SN-1";
                ws.Cells[3, col("Id")].Value = 0;
                // X9 matches no stored product, so this row is expected to fail.
                ws.Cells[3, col("Item Code")].Value = "X9";
                ws.Cells[3, col("Quantity")].Value = 1;
            });
            var importer = Merger();
            importer.Import(new FileInfo(file.FullName));
            importer.Merge();

            Assert.Equal(RecordMergeRowStatus.Saved, importer.RecordTable.Rows[0].Status);
            Assert.Equal(RecordMergeRowStatus.Error, importer.RecordTable.Rows[1].Status);
            Assert.Contains("Item code not found", importer.RecordTable.Rows[1].ErrorMessage);
            var stock = stocks.Single();
            // Boxed comparison: ProductId 1 (B1) and quantity 5.0 as a double. Object equality
            // needs matching types, so 5 would not equal 5.0.
            Assert.Equal(new object[] { 1, 5.0 }, new object[] { stock.ProductId, stock.Quantity });
            // The stock store was empty, so the new stock got Id 1, and the serial must point at
            // it.
            Assert.Equal(stock.Id, serials.Single(x => x.Serial == "SN-1").StockId);
            Assert.Equal("SN-1", transactions.Single().Serial);
        }

        [Fact]
        public void Product_import_saves_good_rows_and_marks_parse_and_save_failures()
        {
            settings.Set<CRMConfiguration>().Configure(x => x.Inventory.Enable, true);
            // Submit now rejects any item code already stored. B1 fails at save time, while W1 and
            // W2 are new codes.
            products.Reject = x => products.Any(y => y.ItemCode == x.ItemCode) ? "Item code exists" : null;
            var vm = new ProductRecordImportVM(settings) { Products = products, ConfigurationManager = settings };
            using (var package = new ExcelPackage(file))
            {
                // Builds the import sheet by hand: a header row, then three data rows.
                var ws = package.Workbook.Worksheets.Add("Grassland Import");
                var rows = new[]
                {
                    new object[] { "Item Code", "Name", "Unit Price", "Type" },
                    new object[] { "W1", "Washer", 0.1, "Service" },
                    new object[] { "W2", "Wire", "cheap", null },
                    new object[] { "B1", "Bolt again", 2, null },
                };
                // Array indexes are 0-based and cells are 1-based, so rows[0] lands in sheet row 1
                // as the header.
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        ws.Cells[r + 1, c + 1].Value = rows[r][c];
                package.Save();
            }

            vm.ReadRecords(new FileInfo(file.FullName));
            vm.ImportRecords();

            // One status per data row: W1 imported, W2 a parse error because "cheap" is not a
            // price, B1 an error from Reject.
            Assert.Equal(new[] { ImportModelStatus.Imported, ImportModelStatus.ParseError, ImportModelStatus.Error },
                vm.Items.Rows.Cast<DataRow>().Select(x => vm.Statuses[x]).ToArray());
            // The Reject message becomes the row's RowError.
            Assert.Equal("Item code exists", vm.Items.Rows[2].RowError);
            var washer = products.Single(x => x.ItemCode == "W1");
            Assert.Equal(0.1m, washer.UnitPrice);
            // The "Service" type cell sets the Service flag and leaves Physical clear.
            Assert.True(washer.Type.HasFlag(ProductType.Service) && !washer.Type.HasFlag(ProductType.Physical));
            Assert.DoesNotContain(products, x => x.ItemCode == "W2");
        }

        [Fact]
        public void Product_type_choice_sets_its_flags_and_service_drops_physical_only_ones()
        {
            var vm = new ProductTypeVM(settings);
            var product = new Product { Type = ProductType.Physical | ProductType.SerialTracking };
            // A Physical product with serial tracking reads back as the Physical choice with
            // SerialTracking on.
            vm.SetModel(product);
            Assert.Equal(ProductTypeSelection.Physical, vm.Type);
            Assert.True(vm.SerialTracking);

            // Switching to Service, ticking Unique and saving should drop Physical and
            // SerialTracking but keep Unique.
            vm.Type = ProductTypeSelection.Service;
            vm.Unique = true;
            vm.SavingModel(product);

            Assert.True(product.Type.HasFlag(ProductType.Service));
            Assert.False(product.Type.HasFlag(ProductType.Physical));
            Assert.False(product.Type.HasFlag(ProductType.SerialTracking));
            Assert.True(product.Type.HasFlag(ProductType.Unique));
        }

        [Fact]
        public void Note_of_a_second_record_is_saved_against_that_record()
        {
            var interests = new Store<InterestEntity>();
            var note = new NoteVM { InterestEntities = interests };
            // Each SetInterest/SaveNote pair targets a different product, so the store must hold
            // Ids 1 and 2, not 1 twice.
            note.SetInterest("Product", 1);
            note.SaveNote(1);
            note.SetInterest("Product", 2);
            note.SaveNote(2);

            Assert.Equal(new[] { 1, 2 }, interests.Select(x => x.EntityId).OrderBy(x => x).ToArray());
        }

        [Fact]
        public void Opening_a_product_keeps_its_stored_foreign_currency()
        {
            var currencies = new Store<Currency> { new Currency { Id = 1 }, new Currency { Id = 2 } };
            var vm = new ProductMultiCurrencyVM(new Microsoft.Practices.Prism.Events.EventAggregator()) { Currencies = currencies };
            var product = new Product { Id = 1 };
            // The stored currency lives in a dynamic property, not a typed field.
            product.Dynamic.SetProperty("CurrencyId", 2);

            // Opening the product must select currency 2 and leave the stored value unchanged.
            vm.SetModel(product);

            Assert.Equal(2, vm.SelectedCurrency.Id);
            Assert.Equal(2, product.Dynamic.GetProperty<int>("CurrencyId"));
        }

        [Fact]
        public async Task Choosing_one_of_two_categories_saved_as_each_others_parent_ends_its_path()
        {
            // Each category names the other as its parent, forming a loop.
            var categories = new Store<ProductCategory>
            {
                new ProductCategory { Id = 1, Name = "Food", ParentCategory_Id = 2 },
                new ProductCategory { Id = 2, Name = "Drinks", ParentCategory_Id = 1 },
            };
            var vm = new ParentProductCategorySelectionVM { ProductCategories = categories };

            // The selection runs on its own task. If building the path never ends, Task.Delay wins
            // WhenAny after 10 seconds and the test fails instead of hanging.
            var select = Task.Run(() => vm.SelectedProductCategory = categories[0]);
            Assert.Same(select, await Task.WhenAny(select, Task.Delay(10000)));
            // The path lists the parent Drinks, then Food, and stops before visiting Food again.
            Assert.Equal("Drinks > Food", vm.CategoryTree);
        }
    }
}
