/*
 * Fills the data for an indirect material issue note from an MS Reporting or Docx template.
 * PrepareDataForTemplate first picks the note, which is the view model on preview, a stored note
 * loaded by id, or a two-line sample. It then takes the template from the argument or the document
 * control, marks an unprocessed note in its id, and hands off to the builder for the template
 * type. Both builders expose the same note, lines and company under different dataset names.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grassland.MRP.Common
{
    public class IndirectMaterialIssueNoteDocumentGenerator : Enterprise.Common.DocumentGenerator<IndirectMaterialIssueNote>
    {
        public override DocumentGenerationData PrepareDataForTemplate(IndirectMaterialIssueNote document = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var data = new DocumentGenerationData();
            var dc = getDocumentControl("IndirectMaterialIssueNote");

            if (viewData != null)
            {
                // Only the presence of the key is checked, so an IsPreview entry with any value,
                // even false, makes the view model the note and nothing is loaded.
                if (((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview"))
                {
                    document = viewData.Data.Model;
                }
                else if (((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
                {
                    var service = Container.Resolve<IServiceBase<IndirectMaterialIssueNote>>();
                    // Loads the stored note with its IndirectMaterialIssueNoteLines included,
                    // because both builders read those lines.
                    document = service.GetItem((string)viewData.Data.Id.ToString(), "IndirectMaterialIssueNoteLines");
                }
                else
                {
                    document = prepareSample();
                }
            }
            else
            {
                document = prepareSample();
            }

            

            if(viewData!=null)
                data.DocumentName = viewData.DocumentName;
            // When no template is passed, the document control's template is used, and its type
            // then decides which builder runs.
            if (template == null)
                template = dc.Template;

            data.TemplateStream = template.FileStream;
            data.Type = template.Type;

            // A note that is not Processed gets its status in its id, e.g. "*DRAFT IM-0005*". This
            // changes the loaded object itself.
            if (document.Status != IndirectMaterialIssueNoteStatus.Processed)
                document.DocumentId = string.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);

            // For any other template type no datasets are added, and the result carries only the
            // template and the name.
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

        private void prepareForMSReporting(DocumentGenerationData data,   IndirectMaterialIssueNote document, DocumentViewData viewData = null)
        {
           
            // Report datasets are collections, so the note and the company are each wrapped in a
            // one-element list. The lines go in their stored order.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object> { document }));
            data.Data.Add(new Tuple<string, object>("DataSet2", document.IndirectMaterialIssueNoteLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object> { Company }));
        }

        private void prepareForDocx(DocumentGenerationData data,   IndirectMaterialIssueNote document, DocumentViewData viewData = null)
        {
            data.Data.Add(new Tuple<string, object>("IndirectMaterialIssueNote", new List<object> { document }));
            // Unlike the MS Reporting path, this path sorts the lines by Order before handing them
            // over.
            data.Data.Add(new Tuple<string, object>("Lines", document.IndirectMaterialIssueNoteLines.OrderBy(x=>x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<object> { Company }));
        }

        private IndirectMaterialIssueNote prepareSample() {
            var data = new IndirectMaterialIssueNote();
            var dc = getDocumentControl("IndirectMaterialIssueNote");
            // The sample id previews the next number without using it up: with Serial at 4, the
            // format receives 5 and the current time, and the serial itself stays unchanged.
            data.Document.DocumentId = string.Format(dc.DocumentIdFormat, dc.Serial + 1, DateTime.Now);
            var line1 = new IndirectMaterialIssueNoteLine { No = 1, ItemCode = "PART01", Name = "Part 01",  Unit = "PCS", Quantity = 150 };
            var line2 = new IndirectMaterialIssueNoteLine { No = 2, ItemCode = "PART02", Name = "Part 02",  Unit = "KG", Quantity = 100 };
            data.IndirectMaterialIssueNoteLines.Add(line1);
            data.IndirectMaterialIssueNoteLines.Add(line2);

            data.Document.Remark = "[Document Remark]";
            return data;
        }

    }
}
