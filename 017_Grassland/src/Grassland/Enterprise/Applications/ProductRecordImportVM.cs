/*
 * Defines the product spreadsheet import. The constructor builds Items' columns, adding optional
 * ones only when configuration enables them. The overrides annotate header cells, map each
 * imported row onto a new Product, and append a category lookup sheet to the exported template.
 * Products and Categories come from Unity property injection, which runs after the constructor, so
 * the constructor must not use them.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using OfficeOpenXml;
using System;
using System.Data;
using System.Linq;

namespace Grassland.Enterprise.Applications
{
    public class ProductRecordImportVM : RecordImportVM
    {
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IServiceBase<ProductCategory> Categories { get; set; }

        public ProductRecordImportVM(IConfigurationManager configurationManager)
        {
            // Columns are added in template order. Each optional column takes its fixed slot only
            // when its setting is on, so the column set varies with configuration.
            Items.Columns.Add("Item Code", typeof(string));
            Items.Columns.Add("Name", typeof(string));
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.Field.Brand))
            {
                Items.Columns.Add("Brand", typeof(string));
            }
            Items.Columns.Add("Description", typeof(string));
            Items.Columns.Add("Unit", typeof(string));
            Items.Columns.Add("Unit Price", typeof(decimal));
            Items.Columns.Add("Unit Cost", typeof(decimal));
            if (configurationManager.Set<CRMConfiguration>().Get(x => x.ProductCategory.Enable))
            {
                // Imported as a numeric id. Users can look the ids up on the "Product Category"
                // sheet that exportData adds under the same setting.
                Items.Columns.Add("CategoryId", typeof(int));
            }
            if (configurationManager.Set<CRMConfiguration>().Get(x => x.Barcode.Enable))
            {
                Items.Columns.Add("Barcode", typeof(string));
            }
            if (configurationManager.Set<CRMConfiguration>().Get(x => x.Inventory.Enable))
            {
                Items.Columns.Add("Type", typeof(string));
            }
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.SerialTracking))
            {
                Items.Columns.Add("Serial Tracking", typeof(string));
            }
        }

        public override string ViewName => "Product Record Import";

        /// <summary>
        /// After the base writes the header in row 1, the Type and Serial Tracking headers get a
        /// cell note listing the values saving accepts.
        /// </summary>
        protected override void setColumnHeader(int columnIndex, ExcelWorksheet ws, DataColumn property)
        {
            base.setColumnHeader(columnIndex, ws, property);
            if (property.ColumnName == "Type")
            {
                ws.Cells[1, columnIndex].AddComment(("Service\nPhysical"),"Grassland");
            }
            if (property.ColumnName == "Serial Tracking")
            {
                ws.Cells[1, columnIndex].AddComment(("Yes\nNo"), "Grassland");
            }
        }

        protected override void saving(DataRow model)
        {
            // A new Product per row, so every imported row is submitted as a separate product.
            var product = new Product();
            product
                .ImportProperty(model, "Item Code", x => x.ItemCode)
                .ImportProperty(model, "Name", x => x.Name)
                .ImportProperty(model, "Brand", x => x.Brand)
                .ImportProperty(model, "Description", x => x.Description)
                .ImportProperty(model, "Unit", x => x.TypicalUnit)
                .ImportProperty(model, "Unit Price", x => x.UnitPrice)
                .ImportProperty(model, "Unit Cost", x => x.UnitCost);
            product
                .ImportProperty(model, "CategoryId", x => x.ProductCategoryId)
                .ImportProperty(model, "Barcode", x => x.Barcode)
                .ImportProperty(model, "Type", (x, value) =>
                {
                    // Only the exact, case-sensitive texts "Physical" and "Service" change Type;
                    // each sets its own flag and clears the other. Any other text, or an empty
                    // cell, leaves Type as it was.
                    if (value != null)
                    {
                        switch (value.ToString())
                        {
                            case "Physical":
                                product.Type |= ProductType.Physical;
                                product.Type &= ~ProductType.Service;
                                break;
                            case "Service":
                                product.Type &= ~ProductType.Physical;
                                product.Type |= ProductType.Service;
                                break;
                        }
                    }
                })
                .ImportProperty(model, "Serial Tracking", (x, value) =>
                {
                    if (value != null)
                    {
                        // "Yes" or "No" sets or clears only the SerialTracking bit, so it combines
                        // with the Physical or Service choice made above.
                        switch (value.ToString())
                        {
                            case "Yes":
                                product.Type |= ProductType.SerialTracking;
                                break;
                            case "No":
                                product.Type &= ~ProductType.SerialTracking;
                                break;
                        }
                    }
                });

            // Submitted once per row, as soon as that row is mapped.
            Products.Submit(product);
        }

        protected override void exportData(System.IO.FileInfo excelFile)
        {
            // The base writes the template file first; the block below reopens that file and adds
            // a sheet to it, so it must run after the base call.
            base.exportData(excelFile);
            //创建分类数据
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.ProductCategory.Enable))
            {
                using (ExcelPackage package = new ExcelPackage(excelFile))
                {
                    var ws = package.Workbook.Worksheets.Add("Product Category");
                    ws.SetValue(1, 1, "ID");
                    ws.SetValue(1, 2, "Category Name");
                    ws.SetValue(1, 3, "Parent Category ID");
                    var datas = Categories.GetCollection().ToList();
                    // Row 1 holds the headers, so item i goes to row i + 2; the first category
                    // lands in row 2.
                    for (int i = 0; i < datas.Count; i++)
                    {
                        ws.SetValue(i + 2, 1, datas[i].Id);
                        ws.SetValue(i + 2, 2, datas[i].Name);
                        ws.SetValue(i + 2, 3, datas[i].ParentCategory_Id);
                    }
                    // AutoFit sizes each column to its content with a minimum width of 20.
                    ws.Column(1).AutoFit(20);
                    ws.Column(2).AutoFit(20);
                    ws.Column(3).AutoFit(20);
                    package.Save();
                }
            }
        }
    }
}
