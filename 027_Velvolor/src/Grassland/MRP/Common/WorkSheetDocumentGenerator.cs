using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;

namespace Grassland.MRP.Common
{
    /// <summary>
    /// Prints a stored work sheet (026 WorkSheetActionVM's print passes its Id), or a sample one with no
    /// Id, with the template of the "WorkSheet" control, or the one given.
    /// </summary>
    public class WorkSheetDocumentGenerator : DocumentGenerator<WorkSheet>
    {
        public override DocumentGenerationData PrepareDataForTemplate(WorkSheet document = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();
            // With no Id (the template screen's preview) a sample sheet is printed.
            if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null) document = Container.Resolve<IServiceBase<WorkSheet>>().GetItem((string)viewData.Data.Id.ToString());
            else document = prepareSampleWorkSheet();

            result.DocumentName = viewData.DocumentName;
            if (template == null) template = getDocumentControl("WorkSheet").Template;
            result.TemplateStream = template.FileStream;
            result.Type = template.Type;

            // The dataset names must match those defined in the report template.
            result.Data.Add(new Tuple<string, object>("DataSet1", new List<object> { document }));
            result.Data.Add(new Tuple<string, object>("DataSet2", new List<object> { Company }));
            return result;
        }

        private WorkSheet prepareSampleWorkSheet()
        {
            var result = new WorkSheet { WOID = "[Work Order ID]", Quantity = 100, QuantityProduced = 40, QuantityBalance = 60 };
            var docCtrl = getDocumentControl("WorkSheet");
            // The next serial, not taken, as the work order's sample does.
            result.Document.DocumentId = string.Format(docCtrl.DocumentIdFormat, docCtrl.Serial + 1, DateTime.Now);
            return result;
        }
    }
}
