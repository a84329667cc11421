/*
 * Edits a BusinessDynamicReport and exports its results to Excel. The query text, parameter
 * definitions, namespaces and references are held as bindable properties. Generate compiles the
 * query through Generator, asks for a target file, runs the compiled query with the values from
 * Inputs and writes the returned rows to a worksheet named Report. Both compile and queryData
 * replace Errors with the generator's messages. Inputs stays null until parse builds it from
 * Parameters. preSave and modelRetrieved move the fields to and from Model, storing namespaces and
 * references as semicolon-joined strings.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using GarbeZo.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using OfficeOpenXml;

namespace Grassland.Enterprise.Applications
{
    [Grassland.Declarative.QuickPropertyChanged]
    [Grassland.Declarative.AutoCommands]
    public class DynamicReportGeneratorVM : Grassland.Applications.GrasslandEditVM<BusinessDynamicReport>
    {
        public BusinessReportGenerator Generator { get; set; }

        public DynamicReportGeneratorVM()
        {
            Generator = new BusinessReportGenerator();
            Parameters = new List<BusinessDynamicReportParameter>();
            Namespaces = new List<InputValue>();
            References = new List<InputValue>();
        }


        [RaiseChanged]
        public string Query { get; set; }

        [RaiseChanged]
        public ObservableCollection<string> Errors { get; set; }

        [RaiseChanged]
        public List<InputValue> Namespaces { get; set; }

        [RaiseChanged]
        public List<InputValue> References { get; set; }


        /// <summary>
        /// Result of the last compile, set at the start of every Generate call and checked there
        /// before any file is chosen.
        /// </summary>
        CompilerResults compilation;
        [AutoCommand]
        public void Generate()
        {
            compilation = compile();
            // A null compilation or one with compile errors stops the export before any dialog;
            // the messages are already in Errors.
            if (compilation == null || compilation.Errors.HasErrors)
            {
                return;
            }

            var dlg = new SaveFileDialog();
            dlg.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == DialogResult.OK)
            {


                // ExcelPackage opens an existing file at the given path, so the old file is
                // removed first and the export always starts from an empty workbook holding only
                // the Report sheet.
                if (File.Exists(dlg.FileName))
                {
                    File.Delete(dlg.FileName);
                }

                var newfile = new System.IO.FileInfo(dlg.FileName);
                using (var pck = new OfficeOpenXml.ExcelPackage(newfile))
                {
                    var ws = pck.Workbook.Worksheets.Add("Report");

                    // The compiled query runs only after a file is chosen; if its result is not
                    // enumerable, the workbook is still saved with an empty Report sheet.
                    var mydata = queryData();

                    if (mydata is System.Collections.IEnumerable)
                    {
                        // Columns come from the element type of the result: its IEnumerable<T>
                        // argument, or the first item's type for a non-generic enumerable.
                        var pis = getElementType((System.Collections.IEnumerable)mydata).GetProperties().ToList();

                        foreach (var pi in pis)
                        {
                            // Columns are 1-based in property order: the third property of the
                            // element type lands in column 3.
                            var c = pis.IndexOf(pi) + 1;
                            setColumnHeader(c, ws, pi.Name.ToSeparatedWords(), null);
                        }

                        var lst = (mydata as System.Collections.IEnumerable).OfType<object>().ToList();

                        // Row 1 holds the headers, and r is raised before each write, so the first
                        // item goes to row 2 and the tenth to row 11.
                        var r = 1;
                        foreach (var item in lst)
                        {
                            r++;

                            foreach (var pi in pis)
                            {
                                var c = pis.IndexOf(pi) + 1;
                                var v = pi.GetValue(item);
                                ws.SetValue(r, c, v);
                                // Date values get a date-only display format, so any time of day
                                // is hidden in the sheet while the stored value keeps it.
                                if (v is DateTime || v is DateTime?)
                                {
                                    ws.Cells[r, c].Style.Numberformat.Format = "yyyy-mm-dd";
                                }
                            }
                        }


                        // Headers were auto-fitted with a minimum width of 20 before any data
                        // existed; fitting again here sizes each column to its written values as
                        // well.
                        foreach (var pi in pis)
                        {
                            var c = pis.IndexOf(pi) + 1;
                            ws.Column(c).AutoFit();
                        }

                    }


                    pck.Save();
                }

                if (File.Exists(dlg.FileName))
                {
                    Process.Start(dlg.FileName);
                }
            }
        }


        /// <summary>
        /// Writes a header into row 1 and attaches the hint as a cell comment only when one is
        /// given, then auto-fits the column with a minimum width of 20. Generate always passes a
        /// null hint; subclasses can override this to change headers.
        /// </summary>
        protected virtual void setColumnHeader(int columnIndex, ExcelWorksheet ws, string columnName, string hint)
        {
            ws.SetValue(1, columnIndex, columnName);
            if (!string.IsNullOrEmpty(hint))
            {
                ws.Cells[1, columnIndex].AddComment(hint, "Grassland");
            }

            ws.Column(columnIndex).AutoFit(20);
        }

        /// <summary>
        /// Looks for IEnumerable&lt;T&gt; on the runtime type itself, then on its interfaces, and
        /// returns T, so a List&lt;Order&gt; gives Order. Otherwise the first item's type is used,
        /// and an empty non-generic collection yields object, which has no public properties, so no
        /// columns are written.
        /// </summary>
        private static Type getElementType(System.Collections.IEnumerable data)
        {
            var type = data.GetType();
            var en = new[] { type }.Concat(type.GetInterfaces())
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (en != null)
            {
                return en.GenericTypeArguments[0];
            }
            var first = data.OfType<object>().FirstOrDefault();
            return first != null ? first.GetType() : typeof(object);
        }

        /// <summary>
        /// Starts a fresh Errors collection, copies the current namespace and reference values onto
        /// Generator and compiles Query; the generator's messages are then appended, so Errors
        /// shows only this attempt.
        /// </summary>
        private CompilerResults compile()
        {
            Errors = new ObservableCollection<string>();

            Generator.Namespaces = Namespaces.Select(x => x.Value).ToList();
            Generator.References = References.Select(x => x.Value).ToList();

            var r = Generator.Compile(Query);

            Generator.Errors.ForEach(x => Errors.Add(x));

            return r;
        }

        private object queryData()
        {
            // Parameter values are keyed by input name; with no Inputs the dictionary stays empty,
            // and two inputs with the same name make ToDictionary throw.
            var pa = new Dictionary<string, object>();
            if (Inputs != null)
            {
                pa = Inputs.ToDictionary(x => x.Name, y => y.Value);
            }
            var result = Generator.QueryData(pa);
            Errors = new ObservableCollection<string>(Generator.Errors.ToList());
            return result;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }


        List<Type> parameterTypeList;
        /// <summary>
        /// Lists four types, created on first read and reused afterwards.
        /// </summary>
        public List<Type> ParameterTypeList
        {
            get
            {
                return parameterTypeList ?? (parameterTypeList = new List<Type>()
                {
                    typeof(int),
                    typeof(double),
                    typeof(string),
                    typeof(DateTime),
                });
            }
        }


        [RaiseChanged]
        public List<BusinessDynamicReportParameter> Parameters { get; set; }

        [RaiseChanged]
        public List<ParameterInputVM> Inputs { get; set; }

        /// <summary>
        /// Rebuilds Inputs from the current Parameters, one entry per parameter, each with a
        /// SyntheticPropertyInfo seeded with that type's default value; Value is left null, and
        /// values entered earlier are discarded.
        /// </summary>
        [AutoCommand]
        public void parse()
        {
            Inputs = new List<ParameterInputVM>(Parameters.Select(x => new ParameterInputVM()
            {
                Name = x.Name,
                Type = x.Type,
                PropertyInfo = new SyntheticPropertyInfo(x.Name,GetDefault(x.Type))
            }));
        }

        /// <summary>
        /// Value types get their zero-initialized instance, such as 0 for int or DateTime.MinValue
        /// for DateTime; reference types, string included, get null.
        /// </summary>
        public static object GetDefault(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        protected override bool preSave(out bool isNew)
        {
            Model.Query = Query;
            Model.Parameters = Parameters;
            // Joining on ';' means a namespace or reference that contains a semicolon comes back
            // as two entries when modelRetrieved splits it.
            Model.NameSpaces = string.Join(";", Namespaces.Select(x => x.Value));
            Model.References = string.Join(";", References.Select(x => x.Value));
            return base.preSave(out isNew);
        }

        /// <summary>
        /// Null or empty stored strings yield empty lists; Split keeps empty pieces, so "a;;b"
        /// reloads as three entries, one of them empty.
        /// </summary>
        protected override void modelRetrieved(Microsoft.Practices.Prism.UriQuery query)
        {
            Query = Model.Query;
            Parameters = Model.Parameters;
            References = new List<InputValue>();
            if (!string.IsNullOrEmpty(Model.References))
            {
                var refers = Model.References.Split(';');
                References = new List<InputValue>(refers.Select(x => new InputValue { Value = x }));
            }
            Namespaces = new List<InputValue>();
            if (!string.IsNullOrEmpty(Model.NameSpaces))
            {
                var spaces = Model.NameSpaces.Split(';');
                Namespaces = new List<InputValue>(spaces.Select(x => new InputValue { Value = x }));
            }
        }
    }
}
