/*
 * Builds the data that a work-order template is filled with. PrepareDataForTemplate picks the
 * order in one of three ways: a preview model, a stored order loaded by id with its lines, or a
 * built sample. It then takes the template and chooses a preparation method by template type. That
 * method registers named data sets for the order, its lines and the company. Any other template
 * type gets only the stream, the type and the name.
 */
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grassland.MRP.Common
{
    public class WorkOrderDocumentGenerator : DocumentGenerator<WorkOrder>
    {
        public override DocumentGenerationData PrepareDataForTemplate(WorkOrder document = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();
            var docCtrl = getDocumentControl("WorkOrder");

            // The preview key is checked before Id, so a preview is used even when an Id is also
            // present. The document argument is replaced in every branch.
            if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview")) document = viewData.Data.Model;
            else if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null) document = Container.Resolve<IServiceBase<WorkOrder>>().GetItem((string)viewData.Data.Id.ToString(), "WorkOrderLines");
            else document = prepareSampleWorkOrder();

            if (viewData != null) result.DocumentName = viewData.DocumentName;
            // A null template falls back to the one configured in the document control, so the
            // template's stream and type come from there.
            if (template == null) template = docCtrl.Template;
            result.TemplateStream = template.FileStream;
            result.Type = template.Type;
            // Non-confirmed orders get their status wrapped around the number, e.g. a Closed order
            // 0042 prints as "*CLOSED 0042*". This changes the order object itself, so a
            // preview model carries the prefix afterwards.
            if (document.Status != WorkOrderStatus.Confirmed)
                document.DocumentId = string.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);

            // Template types other than these two add no data sets.
            switch (template.Type)
            {
                case TemplateType.MSReporting: prepareForMSReporting(result, document, viewData); break;
                case TemplateType.Docx: prepareForDocx(result, document, viewData); break;
            }

            return result;
        }

        private void prepareForMSReporting(DocumentGenerationData data, WorkOrder document, DocumentViewData viewData = null)
        {
            // Single objects are wrapped in one-element lists so that every data set is a
            // collection. Lines keep their stored order here, unlike the Docx path.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object> { document }));
            data.Data.Add(new Tuple<string, object>("DataSet2", document.WorkOrderLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object> { Company }));
        }

        private void prepareForDocx(DocumentGenerationData data, WorkOrder document, DocumentViewData viewData = null)
        {
            data.Data.Add(new Tuple<string, object>("BillOfMaterial", new List<object> { document }));
            // Lines are sorted by their Order value before binding.
            data.Data.Add(new Tuple<string, object>("Lines", document.WorkOrderLines.OrderBy((x) => x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<object> { Company }));
        }

        /// <summary>
        /// The sample shows 300 units needing 600 PCS and 1800 KG, which is 2 and 6 per unit.
        /// </summary>
        private WorkOrder prepareSampleWorkOrder()
        {
            var result = new WorkOrder();

            var docCtrl = getDocumentControl("WorkOrder");
            // The sample id uses the next serial without storing it. For example, Serial 41 is
            // formatted as 42 with the current time.
            result.Document.DocumentId = string.Format(docCtrl.DocumentIdFormat, docCtrl.Serial + 1, DateTime.Now);
            result.ReferenceID = "[Reference ID]";
            result.BOMID = "BOM 05210";
            result.BillOfMaterialReferenceID = "BO-STE-ERE";
            result.ProductName = "[Product Name]";
            result.Quantity = 300;

            var line1 = new WorkOrderLine
            {
                No = 1,
                ItemCode = "PART01",
                Name = "Part 01",
                Unit = "PCS",
                Quantity = 600
            };
            var line2 = new WorkOrderLine
            {
                No = 2,
                ItemCode = "PART02",
                Name = "Part 02",
                Unit = "KG",
                Quantity = 1800
            };

            result.WorkOrderLines.Add(line1);
            result.WorkOrderLines.Add(line2);

            return result;
        }
    }
}
