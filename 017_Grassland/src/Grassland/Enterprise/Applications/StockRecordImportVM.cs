/*
 * Stock-specific import view model built on RecordImportVM. The constructor defines the columns of
 * the Items table and adds Store and Serial only when configuration enables multiple locations or
 * serial tracking. exportData adds reference sheets of stores and products to the workbook the
 * base class writes, and setColumnHeader adds header notes. saving turns one imported DataRow into
 * a Stock: item code and store name are resolved to ids through the services, the plain columns
 * are copied, and the entity is submitted. A failed lookup throws instead of submitting.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Regions;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using Grassland.Applications;
using OfficeOpenXml;
using OfficeOpenXml.Table;
using Grassland.Declarative;
using GarbeZo.Common;

namespace Grassland.Enterprise.Applications
{
    public class StockRecordImportVM : RecordImportVM
    {
        /// <summary>
        /// Unity sets these properties after the constructor runs, so the constructor cannot use
        /// them; it reads the configuration from its parameter instead.
        /// </summary>
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IServiceBase<Store> Stores { get; set; }

        [Dependency]
        public IServiceBase<Stock> Stocks { get; set; }

        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        public StockRecordImportVM(IConfigurationManager configurationManager)
        {
            // saving reads Item Code, Store, Serial and Date by these names. Unit, Quantity, Unit
            // Cost and Unit Price are matched through ToSeparatedWords of the Stock property
            // names, so any rename must keep both sides equal.
            Items.Columns.Add("Item Code", typeof(string));
            Items.Columns.Add("Unit", typeof(string));
            Items.Columns.Add("Quantity", typeof(double));
            Items.Columns.Add("Unit Cost", typeof(decimal));
            Items.Columns.Add("Unit Price", typeof(decimal));
            Items.Columns.Add("Date", typeof(DateTime));

            // Store is added only with multiple locations, so its lookup in saving never runs
            // otherwise and StoreId keeps its default.
            if (configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation))
            {
                Items.Columns.Add("Store", typeof(string));
            }

            if (configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.SerialTracking))
            {
                Items.Columns.Add("Serial", typeof(string));
            }
        }

        public override string ViewName
        {
            get
            {
                return "Stock Record Import";
            }
        }

        protected override void setColumnHeader(int columnIndex, ExcelWorksheet ws, DataColumn property)
        {
            base.setColumnHeader(columnIndex, ws, property);
            // Header names are matched exactly; each note points the user to a reference sheet
            // written in exportData.
            if (property.ColumnName == "StoreId")
            {
                ws.Cells[1, columnIndex].AddComment("Refer to Store Sheet", "Meadowbrook");
            }

            if (property.ColumnName == "Product Name")
            {
                ws.Cells[1, columnIndex].AddComment("Refer to Product Sheet", "Meadowbrook");
            }
        }

        protected override void exportData(FileInfo excelFile)
        {
            // The file is reopened after the base export, so the sheets added here are appended to
            // whatever the base wrote to excelFile.
            base.exportData(excelFile);

            using (ExcelPackage package = new ExcelPackage(excelFile))
            {
                // The Store sheet follows the same setting as the optional Store column.
                if (ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation))
                {
                    var ws = package.Workbook.Worksheets.Add("Store");
                    ws.SetValue(1, 1, "ID");
                    ws.SetValue(1, 2, "Store Name");

                    var stores = Stores.GetCollection().ToList();
                    // Data starts on row 2, under the header; for example, the third store (i = 2)
                    // lands on row 4.
                    for (int i = 0; i < stores.Count; i++)
                    {
                        ws.SetValue(i + 2, 1, stores[i].Id);
                        ws.SetValue(i + 2, 2, stores[i].Name);
                    }

                    // AutoFit(20) sizes the column to its content but keeps it at least 20 wide.
                    ws.Column(1).AutoFit(20);
                    ws.Column(2).AutoFit(20);
                }

                {
                    // The enclosing block lets this sheet reuse the name ws.
                    var ws = package.Workbook.Worksheets.Add("Product");
                    ws.SetValue(1, 1, "ID");
                    ws.SetValue(1, 2, "Item Code");
                    ws.SetValue(1, 3, "Product Name");

                    var products = Products.GetCollection().ToList();
                    for (int i = 0; i < products.Count; i++)
                    {
                        ws.SetValue(i + 2, 1, products[i].Id);
                        ws.SetValue(i + 2, 2, products[i].ItemCode);
                        ws.SetValue(i + 2, 3, products[i].Name);
                    }

                    ws.Column(1).AutoFit(20);
                    ws.Column(2).AutoFit(20);
                    ws.Column(3).AutoFit(20);
                }

                package.Save();
            }
        }

        protected override void saving(DataRow model)
        {
            var entity = new Stock();
            // The callbacks run in chain order, and any exception leaves saving before Submit, so
            // nothing is stored for that row.
            entity.ImportProperty(model, "Item Code", (item, value) =>
            {
                if (value != null)
                {
                    // Single quotes are doubled before quoting, so O'Neil becomes 'O''Neil'. When
                    // several products share a code, the first one returned is used.
                    var product = Products.GetCollection($"it.ItemCode = '{value.ToString().Replace("'", "''")}'")
                        .FirstOrDefault();
                    if(product != null)
                    {
                        item.ProductId = product.Id;
                    }
                    else
                    {
                        throw new ApplicationException("Product Not Found.");
                    }
                }
            }).ImportProperty(model, "Store", (item, value) =>
            {
                if(value != null)
                {
                    // Stores are matched by name rather than by id, using the same quoting as the
                    // product lookup.
                    var store = Stores.GetCollection($"it.Name = '{value.ToString().Replace("'", "''")}'")
                        .FirstOrDefault();
                    if (store != null)
                    {
                        item.StoreId = store.Id;
                    }
                    else
                    {
                        throw new ApplicationException("Store Not Found.");
                    }

                }
            }).ImportProperty(model, x => x.Unit)
            .ImportProperty(model, x => x.Quantity)
            .ImportProperty(model, x => x.UnitCost)
            .ImportProperty(model, x => x.UnitPrice)
            .ImportProperty(model, "Serial", (item, value) =>
            {
                // Blank serials are skipped; otherwise the entity gets a new list holding one
                // StockSerial.
                if(value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    item.Serials = new List<StockSerial>();
                    item.Serials.Add(new StockSerial()
                    {
                        Serial = value.ToString()
                    });
                }
            }).ImportProperty(model, "Date", (item, value) =>
            {
                // CreatedBy is set only inside this callback, so a row with an empty Date gets
                // neither the creator nor the date. The cast holds because the Date column is
                // typed DateTime.
                item.Audit.CreatedBy = SecurityGuard.CurrentUser;
                item.Audit.CreatedDate = (DateTime)value; ;
            });

            // Submit comes only after every column has been applied to the entity.
            Stocks.Submit(entity);
        }
    }
}
