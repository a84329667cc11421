/*
 * Builds an Excel workbook from a user-defined dynamic report, for a service that only implements
 * querying. Query takes namespaces, assembly references and query code from the report definition
 * and hands them to the injected BusinessReportGenerator. The generator compiles and runs that
 * code, and the service turns the returned collection into a worksheet with one row per item and
 * one column per public property. The file bytes and any generator errors come back as a
 * single-item result set, so callers always receive a result even when compilation or execution
 * failed.
 */
using Grassland.Foundation;
using GarbeZo.Common;
using Grassland.Domain;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation.DTO;
using GarbeZo;
using Grassland.Enterprise.Domain;
using System;
using System.Linq.Expressions;
using Grassland.Enterprise.Domain.DTO.QueryModels;
using Grassland.Enterprise.Domain.DTO;
using OfficeOpenXml;
using System.Reflection;
using System.Collections;

namespace GarbeZo.Services
{
    public class BusinessDynamicReportGenerationService :
         IServiceBase<BusinessDynamicReportGeneration>,
         ICollectionService<BusinessDynamicReportGeneration>,
         IDeleteService<BusinessDynamicReportGeneration>
    {

        /// <summary>
        /// Shared generator whose Namespaces, References, Compilation and Errors are overwritten by
        /// every Query call, so each call must set them, compile and query in that order.
        /// </summary>
        [Dependency]
        public BusinessReportGenerator Generator { get; set; }

        public BusinessDynamicReportGeneration GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public BusinessDynamicReportGeneration GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Expects a BusinessDynamicReportQueryModel, and falls back to an empty
        /// BusinessDynamicReport when no DynamicReport is supplied.
        /// </summary>
        public IResultSet<BusinessDynamicReportGeneration> Query(QueryModel query)
        {
            var queryModel = query as BusinessDynamicReportQueryModel;
            var dynamicReport = new BusinessDynamicReport();

            if (queryModel.DynamicReport != null)
                dynamicReport = queryModel.DynamicReport;

            var errors = new List<string>();

            // Both lists are semicolon separated with empty entries dropped, so "System.Xml;;Foo"
            // yields ["System.Xml", "Foo"].
            Generator.Namespaces = dynamicReport.NameSpaces.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x).ToList();
            Generator.References = dynamicReport.References.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x).ToList();
            // Must run before QueryData, which invokes the assembly this call stores in
            // Generator.Compilation.
            Generator.Compile(dynamicReport.Query);

            var o = Generator.QueryData(queryModel.Inputs);

            // Compile resets Generator.Errors, so this copies errors from this run only, both
            // compile and execution messages.
            Generator.Errors.ForEach(x => errors.Add(x));

            var report = new BusinessDynamicReportGeneration();

            // A workbook with a "Report" sheet is always produced; when the query returns null or
            // a non-enumerable value, the sheet stays empty.
            using (var excelPackage = new ExcelPackage())
            {
                var ws = excelPackage.Workbook.Worksheets.Add("Report");

                if (o is IEnumerable)
                {
                    var enumerableType = (o as IEnumerable).GetType();
                    // Columns come from the static element type: List<Invoice> gives Invoice
                    // through its generic argument, and Invoice[] gives Invoice through
                    // GetElementType, because arrays have no generic arguments. Anything else
                    // falls back to object, which has no properties and so no columns.
                    var itemType = enumerableType.GenericTypeArguments.FirstOrDefault() ?? enumerableType.GetElementType() ?? typeof(object);
                    var properties = itemType.GetProperties().ToList();

                    // Row 1 holds the property names, and column numbers are 1-based in property
                    // order.
                    properties.ForEach(x => setColumnHeader(properties.IndexOf(x) + 1, ws, x.Name, null));

                    var entities = (o as IEnumerable).OfType<object>().ToList();

                    entities.ForEach(x =>
                    {
                        // Data starts on row 2, below the header, so the first entity goes to row
                        // 2 and the third to row 4.
                        var r = entities.IndexOf(x) + 2;
                        properties.ForEach(y =>
                        {
                            var c = properties.IndexOf(y) + 1;
                            var value = y.GetValue(x);
                            ws.SetValue(r, c, value);
                            // Dates get a day-only display format, and all other values keep the
                            // cell default.
                            if (value is DateTime || value is DateTime?)
                                ws.Cells[r, c].Style.Numberformat.Format = "yyyy-mm-dd";
                        });
                    });

                    // Fitting runs again after the data is written, so column widths allow for
                    // cell contents and not only headers.
                    properties.ForEach(x =>
                    {
                        var c = properties.IndexOf(x) + 1;
                        ws.Column(c).AutoFit();
                    });

                }

                // Reads the bytes while the package is still open, before the using block disposes
                // it.
                report.Binaries = excelPackage.GetAsByteArray();
                report.Errors = errors;

            }

            var rtn = new ResultSet<BusinessDynamicReportGeneration>()
            {
                List = new List<BusinessDynamicReportGeneration>() { report }
            };

            return rtn;

        }

        /// <summary>
        /// Writes a header into row 1, adds a cell note only when a hint is given (Query always
        /// passes null), and fits the column with 20 as the minimum width.
        /// </summary>
        protected virtual void setColumnHeader(int columnIndex, ExcelWorksheet ws, string columnName, string hint)
        {
            ws.SetValue(1, columnIndex, columnName);
            if (!string.IsNullOrEmpty(hint))
                ws.Cells[1, columnIndex].AddComment(hint, "Velvolor");
            ws.Column(columnIndex).AutoFit(20);
        }

        public BusinessDynamicReportGeneration Submit(BusinessDynamicReportGeneration model)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<BusinessDynamicReportGeneration> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(BusinessDynamicReportGeneration item)
        {
            throw new NotImplementedException();
        }
    }
}
