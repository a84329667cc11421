/*
 * Builds the data set a credit note template is rendered from, for either an MS Reporting report
 * or a Docx template. PrepareDataForTemplate first chooses the credit note: a copy of a preview
 * model, a stored note loaded by Id, or a built-in sample. It then picks the template, marks the
 * note's DocumentId with its status, and hands off by template type to one of two private fillers.
 * Each filler adds named tuples to the result's Data list.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System.Collections.Generic;
using Grassland.Enterprise.Domain.DTO;
using System.Linq;
using System;

namespace ObsaLin.Common
{
    public class CreditNoteDocumentGenerator : DocumentGenerator<CreditNote>
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager
        {
            get;
            set;
        }

        public override DocumentGenerationData PrepareDataForTemplate(CreditNote document = null, Grassland.Domain.DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData data = new DocumentGenerationData();
            // The document control is read on every call, but it is used only when no template is
            // passed in.
            var dControl = getDocumentControl("CreditNote");
            if (viewData != null && ((IDictionary<string, dynamic>)viewData.Data).ContainsKey("IsPreview"))
            {
                (viewData.Data.Model as CreditNote).Dynamic.Serialize();
                (viewData.Data.Model as CreditNote).CreditNoteLines.ToList().ForEach(x => { x.Dynamic.Serialize(); x.CreditNote = null; });
                // The JSON round trip gives a detached copy, so the later DocumentId marking does
                // not change the preview model itself.
                document = JsonConvert.DeserializeObject<CreditNote>(JsonConvert.SerializeObject(viewData.Data.Model));
            }
            else if (viewData != null && ((IDictionary<string, dynamic>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
            {
                var service = Container.Resolve<IServiceBase<CreditNote>>();
                // The lines are loaded eagerly because both fillers read CreditNoteLines.
                document = service.GetItem((string)viewData.Data.Id.ToString(), new[] { "CreditNoteLines" });
            }
            else
            {
                // With no view data, or with neither a preview flag nor an Id, a placeholder note
                // is rendered, so a template can be viewed without real data.
                document = prepareSampleCreditNote();
            }

            // DocumentName stays unset when there is no view data.
            if (viewData != null)
                data.DocumentName = viewData.DocumentName;

            if (template == null)
            {
                template = dControl.Template;
            }
            data.TemplateStream = template.FileStream;
            data.Type = template.Type;

            if (document.Status != CreditNoteStatus.Approved &&
                document.Status != CreditNoteStatus.Canceled &&
                document.Status != CreditNoteStatus.Canceled)
            {
                // Only notes outside Approved and Canceled are marked. For example,
                // DocumentId "CN 7" with a status named Draft becomes "*DRAFT CN 7*".
                document.DocumentId = string.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);
            }

            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    prepareForMSReporting(data, document, viewData);
                    break;
                case TemplateType.Docx:
                    prepareForDocx(data, document, viewData);
                    break;
                // Any other template type returns stream and type only, with no data sets.
                default:
                    break;
            }
            return data;
        }

        private void prepareForMSReporting(DocumentGenerationData data, CreditNote document, DocumentViewData viewData = null)
        {
            var processor = Container.Resolve<ReportSummaryProcessor>();
            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CreditNote.NegativeValueInSummary))
            {
                // ToList copies only the list, not the line objects, so the negated unit values
                // also show in DataSet2. For example, 34.56 becomes -34.56 there too.
                var Data = document.CreditNoteLines.ToList();
                // Unit values are negated before the summary is rebuilt. DataSet4 then carries
                // this rebuilt summary instead of the stored Summary.
                Data.ForEach(x => { x.UnitValue = -x.UnitValue; });
                var summary = processor.GetSummary(document.Currency.ForeignCurrencyId, Data);
                data.Data.Add(new Tuple<string, object>("DataSet4", summary));
            }
            else
            {
                data.Data.Add(new Tuple<string, object>("DataSet4", document.Summary));
            }
            // The report reads its data by these fixed names. Single objects are wrapped in
            // one-item lists so that every data set is a collection.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object>() { document }));
            data.Data.Add(new Tuple<string, object>("DataSet2", document.CreditNoteLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object>() { Company }));
        }

        private void prepareForDocx(DocumentGenerationData data, CreditNote document, DocumentViewData viewData = null)
        {
            var processor = Container.Resolve<ReportSummaryProcessor>();
            data.Data.Add(new Tuple<string, object>("CreditNote", new List<object>() { document }));
            // Only the Docx path sorts lines by Order; DataSet2 keeps the stored order.
            data.Data.Add(new Tuple<string, object>("Lines", document.CreditNoteLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<object>() { Company }));
            // Docx always uses the stored summary, whatever the NegativeValueInSummary setting is.
            data.Data.Add(new Tuple<string, object>("Summary", document.Summary));
        }

        /// <summary>
        /// Fills every printable field with visible placeholder text, so that a template's layout
        /// can be checked against a full note.
        /// </summary>
        private CreditNote prepareSampleCreditNote()
        {
            var doc = new CreditNote();
            doc.CustomerName = "[Company Name]";
            doc.CustomerContactPerson = "[Contact Person]";
            doc.CustomerEmail = "[Customer Email]";
            doc.CustomerFax = "[Customer Fax]";
            doc.CustomerPhone = "[Customer Phone]";
            doc.BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            doc.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";
            doc.InvoiceDocumentId = "INV 18242";
            var dControl = getDocumentControl("CreditNote");
            // The sample shows the next serial formatted with the current time. This method only
            // reads Serial and does not change it.
            doc.Document.DocumentId = string.Format(dControl.DocumentIdFormat, (dControl.Serial + 1), DateTime.Now);
            var line1 = new CreditNoteLine();
            line1.No = 1;
            line1.Item = "PRODUCT 012";
            line1.Description = "Test Product for Credit Note Template";
            line1.Quantity = 12;
            line1.Unit = "PCS";
            line1.UnitValue = 34.56m;
            doc.CreditNoteLines.Add(line1);

            var line2 = new CreditNoteLine();
            // This line carries only a description, so templates can be checked with a line that
            // has no quantity, unit or value.
            line2.Description = "Description only";
            doc.CreditNoteLines.Add(line2);

            var line3 = new CreditNoteLine();
            line3.Description = "Transport";
            line3.Quantity = 1;
            line3.UnitValue = 8.90m;
            doc.CreditNoteLines.Add(line3);

            // The summary is computed from the sample lines, so the totals shown agree with them.
            var summary = SummaryProcessor.GetSummary(doc.Currency.ForeignCurrencyId,doc.CreditNoteLines.ToList());
            doc.Summary = summary;
            return doc;
        }
    }
}
