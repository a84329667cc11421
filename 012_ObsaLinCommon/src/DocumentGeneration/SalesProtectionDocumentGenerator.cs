/*
 * Builds the data a sales protection credit note template needs. PrepareDataForTemplate picks the
 * credit note from the view data: a preview model, a stored note loaded by id with its lines, or a
 * placeholder sample. It takes the template from the call or from the SalesProtection document
 * control, and marks unfinished notes in their id. It then passes the note to a helper chosen by
 * template type, which adds named data sets for the note, its lines, the company and the summary.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObsaLin.Common.DocumentGeneration
{
    public class SalesProtectionDocumentGenerator : DocumentGenerator<CreditNote>
    {

        /// <summary>
        /// Every branch below assigns document, so a note passed in directly is replaced.
        /// </summary>
        public override DocumentGenerationData PrepareDataForTemplate(CreditNote document = null, Grassland.Domain.DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var data = new DocumentGenerationData();
            var rackConfig = getDocumentControl("SalesProtection");

            // Keys are checked through the dictionary view of the dynamic data, so an absent
            // member is never read. IsPreview is checked before Id, and only its presence matters.
            if (viewData != null && ((IDictionary<String, Object>)viewData.Data).ContainsKey("IsPreview"))
            {
                document = viewData.Data.Model;
            }
            else if (viewData != null && ((IDictionary<String, Object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
            {

                var creditNoteService = Container.Resolve<IAsyncServiceBase<CreditNote>>();
                // The CreditNoteLines include loads the lines that both data-set helpers read.
                document = creditNoteService.GetItem((String)viewData.Data.Id.ToString(), new[] { "CreditNoteLines" });
            }
            else
            {
                document = prepareSampleCreditNote();
            }

            if (viewData != null) data.DocumentName = viewData.DocumentName;
            if (template == null) template = rackConfig.Template;

            data.TemplateStream = template.FileStream;
            data.Type = template.Type;

            // Only Received and Closed notes keep their plain id. Any other status puts the
            // upper-cased status name before the id, between asterisks, so id CN 7 with a status
            // named X becomes *X CN 7*.
            if (document.Status != CreditNoteStatus.Received && document.Status != CreditNoteStatus.Closed)
            {
                document.DocumentId = String.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);
            }

            // Template types other than these two get no data sets, only the stream, type and
            // name.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    prepareForMSReporting(data, document, viewData);
                    break;
                case TemplateType.Docx:
                    prepareForDocx(data, document, viewData);
                    break;
            }

            return data;
        }

        /// <summary>
        /// The note and company are wrapped in one-item lists so that each data set is a sequence.
        /// The lines keep their stored order here.
        /// </summary>
        private void prepareForMSReporting(DocumentGenerationData data, CreditNote document, DocumentViewData viewData = null)
        {
            var summaryProcessor = Container.Resolve<ReportSummaryProcessor>();

            // Prepare Data Set
            data.Data.Add(new Tuple<String, object>("DataSet1", new List<object> { document }));
            data.Data.Add(new Tuple<String, object>("DataSet2", document.CreditNoteLines));
            data.Data.Add(new Tuple<String, object>("DataSet3", new List<object> { Company }));

            data.Data.Add(new Tuple<string, object>("DataSet4", document.Summary));
        }

        private void prepareForDocx(DocumentGenerationData data, CreditNote document, DocumentViewData viewData = null)
        {
            var summaryProcessor = Container.Resolve<ReportSummaryProcessor>();

            // Prepare Data Set
            data.Data.Add(new Tuple<String, object>("CreditNote", new List<object> { document }));
            // Lines are sorted by Order for Word templates.
            data.Data.Add(new Tuple<String, object>("Lines", document.CreditNoteLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new Tuple<String, object>("Company", new List<object> { Company }));

            data.Data.Add(new Tuple<string, object>("Summary", document.Summary));
        }

        private CreditNote prepareSampleCreditNote()
        {
            var document = new CreditNote();

            document.CustomerName = "[Company Name]";
            document.CustomerContactPerson = "[Contact Person]";
            document.CustomerEmail = "[Customer Email]";
            document.CustomerFax = "[Customer Fax]";
            document.CustomerPhone = "[Customer Phone]";

            document.BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";

            document.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";

            document.InvoiceDocumentId = "INV 18242";
            var debitNoteRack = getDocumentControl("CreditNote");
            // Shows the next number the CreditNote control would issue, Serial plus one formatted
            // with the current time; the serial itself is left unchanged.
            document.Document.DocumentId = String.Format(debitNoteRack.DocumentIdFormat, debitNoteRack.Serial + 1, DateTime.Now);

            var line1 = new CreditNoteLine();
            line1.No = 1;
            line1.Item = "PRODUCT 012";
            line1.Description = "Test Product for Credit Note Template";
            line1.Quantity = 12;
            line1.Unit = "PCS";
            line1.PreviousUnitValue = 15;
            line1.CurrentUnitValue = 12;
            // In the sample figures, the unit value 3 equals the drop from the previous unit value
            // 15 to the current 12.
            line1.UnitValue = 3;


            document.CreditNoteLines.Add(line1);

            var line2 = new CreditNoteLine();
            line2.Description = "Description only";

            document.CreditNoteLines.Add(line2);

            // The summary is computed from both lines in the note's currency.
            var summary = SummaryProcessor.GetSummary(document.Currency.ForeignCurrencyId, document.CreditNoteLines.ToList<ITaxable>());
            document.Summary = summary;

            return document;
        }

    }
}
