/*
 * Builds the data a template needs to render a material return note. PrepareDataForTemplate gets
 * the note from one of three sources: the preview model in the view data, a stored note loaded by
 * Id, or a built-in sample. It then takes the template stream and type, marks unprocessed notes
 * with their status, and hands off to prepareForMSReporting or prepareForDocx, which add named
 * datasets for the note, its lines and the company.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Grassland.MRP.Common
{
    public class MaterialReturnNoteDocumentGenerator : Grassland.Enterprise.Common.DocumentGenerator<Grassland.Enterprise.Domain.MaterialReturnNote>
    {
        public override DocumentGenerationData PrepareDataForTemplate(MaterialReturnNote document = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData data = new DocumentGenerationData();

            DocumentControl control = getDocumentControl("MaterialReturnNote");

            // IsPreview is checked before Id, and only the key's presence counts, not its value.
            // The cast lets the code test whether a key exists before reading a member that might
            // be absent.
            if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview"))
            {
                document = viewData.Data.Model;
            }
            else if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
            {
                var service = Container.Resolve<Grassland.Foundation.IServiceBase<MaterialReturnNote>>();
                // The include path loads each line's RawMaterial together with the note, and
                // ToString turns any Id value into the string key the service expects.
                document = service.GetItem((string)viewData.Data.Id.ToString(), "MaterialReturnNoteLines.RawMaterial");
            }
            else
            {
                document = prepareSample();
            }

            if (viewData != null)
                data.DocumentName = viewData.DocumentName;

            // A template passed by the caller takes precedence over the one configured on the
            // control.
            if (template == null)
                template = control.Template;

            data.TemplateStream = template.FileStream;
            data.Type = template.Type;

            // The mark exists only for display and changes only the in-memory object. For example,
            // a note in status S with id 42 prints as *S 42*, with the status name in upper case.
            if (document.Status != MaterialReturnNoteStatus.Processed)
                document.DocumentId = string.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);

            // Other template types add no datasets, so the result carries only the name, stream
            // and type.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    prepareForMSReporting(data, document, viewData);
                    break;
                case TemplateType.Docx:
                    prepareForDocx(data, document, viewData);
                    break;
                default:
                    break;
            }

            return data;
        }

        private void prepareForMSReporting(DocumentGenerationData data, MaterialReturnNote document, DocumentViewData viewData = null)
        {
            // Each dataset value is a collection, so the single note and the company are wrapped
            // in one-element lists. Here the lines are passed in their stored order.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object> { document }));
            data.Data.Add(new Tuple<string, object>("DataSet2", document.MaterialReturnNoteLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object> { Company }));
        }

        private void prepareForDocx(DocumentGenerationData data, MaterialReturnNote document, DocumentViewData viewData = null)
        {
            data.Data.Add(new Tuple<string, object>("MaterialReturnNote", new List<object> { document }));
            // Docx output sorts lines by Order, while the reporting path does not.
            data.Data.Add(new Tuple<string, object>("Lines", document.MaterialReturnNoteLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<object> { Company }));
        }

        private MaterialReturnNote prepareSample()
        {
            MaterialReturnNote document = new MaterialReturnNote();

            DocumentControl control = getDocumentControl("MaterialReturnNote");

            // Previews the next id: with Serial 41, the format receives 42 as {0} and the current
            // time as {1}.
            document.Document.DocumentId = string.Format(control.DocumentIdFormat, control.Serial + 1, System.DateTime.Now);
            document.WOID = "[Work Order ID]";

            // Fixed quantities give the template realistic required, issued and returned figures
            // to lay out.
            MaterialReturnNoteLine line1 = new MaterialReturnNoteLine()
            {
                No = 1,
                ItemCode = "PART01",
                Name = "Part 01",
                Unit = "PCS",
                QuantityRequired = 600,
                QuantityIssued = 300,
                Quantity = 150,
                RawMaterial = new Product()
                {
                    Name = "Raw Material 02"
                },
            };

            MaterialReturnNoteLine line2 = new MaterialReturnNoteLine()
            {
                No = 2,
                ItemCode = "PART02",
                Name = "Part 02",
                Unit = "KG",
                QuantityRequired = 1800,
                QuantityIssued = 300,
                Quantity = 100,
                RawMaterial = new Product()
                {
                    Name = "Raw Material 01"
                },
            };


            document.MaterialReturnNoteLines.Add(line1);
            document.MaterialReturnNoteLines.Add(line2);

            document.Document.Remark = "[Document Remark]";
            return document;
        }
    }
}
