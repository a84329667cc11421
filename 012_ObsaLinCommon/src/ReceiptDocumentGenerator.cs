/*
 * Builds the data that a receipt template is filled with. PrepareDataForTemplate takes the receipt
 * from a preview model in viewData, from the receipt service by Id, or from a built sample. It
 * then picks the template, which is the "Receipt" document control's default when none is passed.
 * It marks the DocumentId of any receipt that isn't paid. Finally it hands off by template type to
 * one of two methods that add named data sets to gData.Data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Enterprise.Common;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;


namespace ObsaLin.Common
{
    public class ReceiptDocumentGenerator : DocumentGenerator<Receipt>
    {
        #region PrepareDataForTemplate

        /// <summary>
        /// "IsPreview" takes precedence over "Id". An "Id" key whose value is null, or a null
        /// viewData, falls through to the sample receipt.
        /// </summary>
        public override DocumentGenerationData PrepareDataForTemplate(Receipt document = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData gData = new DocumentGenerationData();
            // Fetched up front because its Template is the fallback when no template is passed.
            DocumentControl documentControl = getDocumentControl("Receipt");

            // Get the Entity Document
            if (viewData != null && ((IDictionary<string, dynamic>)viewData.Data).ContainsKey("IsPreview"))
            {
                Receipt doc = viewData.Data.Model as Receipt;

                // The model and each line have Dynamic.Serialize called before the JSON round trip
                // below.
                doc.Dynamic.Serialize();

                Receipt l = viewData.Data.Model as Receipt;
                List<ReceiptLine> list = (l.ReceiptLines as IEnumerable<ReceiptLine>).ToList();
                list.ForEach(x =>
                {
                    x.Dynamic.Serialize();
                    // Clearing the line's back-reference keeps the serializer from following each
                    // line back into its receipt.
                    x.Receipt = null;
                });
                // The round trip yields a separate Receipt, so the status stamp further down
                // changes this copy and not the model held in viewData.
                document = Newtonsoft.Json.JsonConvert.DeserializeObject<Receipt>(JsonConvert.SerializeObject(viewData.Data.Model));
            }
            else if ((viewData != null && ((IDictionary<string, dynamic>)viewData.Data).ContainsKey("Id")) && viewData.Data.Id != null)
            {
                var bs = Container.Resolve<IServiceBase<Receipt>>();

                // "ReceiptLines" is requested so the lines are loaded, since both prepare methods
                // read document.ReceiptLines.
                document = bs.GetItem((string)viewData.Data.Id.ToString(), new[] { "ReceiptLines" });
            }
            else
            {
                document = prepareSampleReceipt();
            }

            if (viewData != null)
            {
                // DocumentName is set only when viewData is given and is otherwise left as
                // constructed.
                gData.DocumentName = viewData.DocumentName;
            }

            // No template passed in argument, get default template
            if (template == null)
            {
                template = documentControl.Template;
            }

            // Assign template variables
            gData.TemplateStream = template.FileStream;
            gData.Type = template.Type;

            // Every status except Paid is stamped, uppercased, in front of the number, e.g. Canceled
            // and "RC-0012" give "*CANCELED RC-0012*". This changes the DocumentId on the object that
            // is rendered.
            if (document.Status != ReceiptStatus.Paid)
            {
                // Add status header to DocumentId
                document.DocumentId = string.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);
            }

            // Each template has different data entry, this code cannot be stored into base abstract.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    prepareForMSReporting(gData, document, viewData);
                    break;
                case TemplateType.Docx:
                    prepareForDocx(gData, document, viewData);
                    break;
            }


            return gData;
        }

        #endregion

        #region PrepareDataForTemplate
        private void prepareForMSReporting(DocumentGenerationData data, Receipt document, DocumentViewData viewData = null)
        {
            var summaryProcessor = Container.Resolve<ReportSummaryProcessor>();

            // Report data sets are matched by position name. Single objects are wrapped in
            // one-item lists so every set is a collection.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object> { document }));
            data.Data.Add(new Tuple<string, object>("DataSet2", document.ReceiptLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object> { Company }));
            data.Data.Add(new Tuple<string, object>("DataSet4", document.Summary));

        }

        private void prepareForDocx(DocumentGenerationData data, Receipt document, DocumentViewData viewData = null)
        {
            var summaryProcessor = Container.Resolve<ReportSummaryProcessor>();

            data.Data.Add(new Tuple<string, object>("Receipt", new List<object> { document }));
            // Docx lines are sorted by Order, while the report path passes ReceiptLines in their
            // stored order.
            data.Data.Add(new Tuple<string, object>("Lines", document.ReceiptLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<object> { Company }));
            data.Data.Add(new Tuple<string, object>("Summary", document.Summary));
        }

        #endregion

        #region  Prepare Sample Data

        private Receipt prepareSampleReceipt()
        {
            Receipt entity = new Receipt();

            // Bracketed placeholders show where each customer field lands on the template.
            entity.CustomerName = "[Company Name]";
            entity.CustomerContactPerson = "[Contact Person]";
            entity.CustomerEmail = "[Customer Email]";
            entity.CustomerFax = "[Customer Fax]";
            entity.CustomerContact = "[Customer Phone]";
            entity.Address = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";

            entity.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";

            var docControl = getDocumentControl("Receipt");
            // Shows the next number the control would issue: a Serial of 11 formats 12, with the
            // current time as the second format argument.
            entity.Document.DocumentId = string.Format(docControl.DocumentIdFormat, docControl.Serial + 1, DateTime.Now);

            var line1 = new ReceiptLine();
            line1.No = 1;
            line1.Description = "Payment for INV 00001";
            // The figures are consistent: Due 103 minus PaymentValue 100 leaves Balance 3.
            line1.Due = 103;
            line1.PaymentValue = 100;
            line1.Balance = 3;

            entity.ReceiptLines.Add(line1);

            var line2 = new ReceiptLine();
            // A line with only a description shows how a text-only row renders.
            line2.Description = "Description only";
            entity.ReceiptLines.Add(line2);

            // The summary is computed from both sample lines in the entity's currency, so the
            // sample total reflects line1's values.
            var summary = SummaryProcessor.GetReceiptSummary(entity.Currency.ForeignCurrencyId, entity.ReceiptLines);

            entity.Summary = summary;

            return entity;
        }

        #endregion
    }





}
