/*
 * Drives the screen that runs a stored dynamic report and saves its output as an Excel file. When
 * the model arrives, each report parameter becomes an input row seeded with its type's default
 * value. Accept first compiles the report's query with BusinessReportGenerator and shows any
 * errors. Only a successful compilation leads on to the save dialog; the named inputs and the
 * report then go to the generation service, and the returned bytes are written to the chosen file
 * and opened. Reject closes the view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Grassland.Foundation;
using Grassland.Domain;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Commands;
using Grassland.Applications;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Declarative;
using ObsaLin.Common;
using Microsoft.Practices.Prism.Events;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using System.Collections.ObjectModel;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Domain.DTO.QueryModels;
using System.Windows.Forms;
using OfficeOpenXml;
using Microsoft.CSharp;
using System.CodeDom.Compiler;

namespace Grassland.Enterprise.Applications
{
    [AutoCommands]
    public class BusinessDynamicReportVM : GrasslandDetailVM<BusinessDynamicReport>
    {
        /// <summary>
        /// Holds the result of the latest Accept, which replaces it each time. A null result or one
        /// with errors stops the export.
        /// </summary>
        private CompilerResults compilation;

        public BusinessDynamicReportVM()
        {
            this.Generator = new BusinessReportGenerator();
        }

        [DependencyAttribute]
        public IServiceBase<BusinessDynamicReportGeneration> BusinessDynamicReportGenerations { get; set; }
        public BusinessReportGenerator Generator { get; set; }
        [RaiseChanged]
        public ObservableCollection<string> Errors { get; set; }
        [RaiseChanged]
        public List<ParameterInputVM> Inputs { get; set; }

        /// <summary>
        /// Rebuilds Inputs from Model.Parameters, which must not be null. Assigning a new list
        /// raises the change notification for the bound editors.
        /// </summary>
        protected override void modelRetrieved(UriQuery query)
        {
            this.Inputs = Model.Parameters.Select(x => new ParameterInputVM()
                               {
                                   Name = x.Name,
                                   Type = x.Type,
                                   PropertyInfo = new SyntheticPropertyInfo(x.Name, GetDefault(x.Type))
                               }).ToList();
            
        }

        /// <summary>
        /// Gives the value a parameter starts with. A value type yields its zero value through its
        /// parameterless constructor (int gives 0, bool gives false), while a reference type such
        /// as string gives null.
        /// </summary>
        public static object GetDefault(System.Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        /// <summary>
        /// Replaces Errors before compiling, so messages from an earlier attempt disappear, then
        /// copies in what the generator reported. The result is null when compiling threw.
        /// </summary>
        CompilerResults compile()
        {
            this.Errors = new ObservableCollection<string>();
            var compilation = this.Generator.Compile(this.Model.Query);
            this.Generator.Errors.ForEach(x => Errors.Add(x));
            return compilation;
        }

        [AutoCommand]
        public void Accept()
        {
            this.compilation = compile();
            if (compilation == null || compilation.Errors.HasErrors)
                return;

            var saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                if (System.IO.File.Exists(saveFileDialog1.FileName))
                {
                    System.IO.File.Delete(saveFileDialog1.FileName);
                }
                var result = queryData();
                if (System.IO.File.Exists(saveFileDialog1.FileName))
                {
                    Process.Start(saveFileDialog1.FileName);
                }
                System.IO.File.WriteAllBytes(saveFileDialog1.FileName, result.Binaries);
                Process.Start(saveFileDialog1.FileName);
            }
        }

        [AutoCommand]
        public void Reject()
        {
            this.NavigationService.RemoveActionView(this);
        }

        BusinessDynamicReportGeneration queryData()
        {
            // ToDictionary throws if two inputs share a name, so parameter names must be unique.
            var inputs = this.Inputs.ToDictionary(x => x.Name, y => y.Value);
            var result = this.BusinessDynamicReportGenerations.Query(new BusinessDynamicReportQueryModel()
            {
                Inputs = inputs,
                DynamicReport = this.Model
            });
            // First throws when the service returns an empty list.
            return result.List.First();
        }

        /// <summary>
        /// Writes a header into row 1 of the given 1-based column and attaches the hint as a cell
        /// comment only when it is non-empty. It then auto-fits the column with 20 as the minimum
        /// width.
        /// </summary>
        virtual protected void setColumnHeader(int columnIndex, ExcelWorksheet ws, string columnName, string hint)
        {
            ws.SetValue(1, columnIndex, columnName);
            if (!string.IsNullOrEmpty(hint))
            {
                ws.Cells[1, columnIndex].AddComment(hint, "Grassland");
            }
            ws.Column(columnIndex).AutoFit(20);
        }
    }
}
