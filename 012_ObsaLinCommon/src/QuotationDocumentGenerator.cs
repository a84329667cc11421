/*
 * Builds the data a quotation template is filled with. PrepareDataForTemplate picks the source
 * quotation in one of three ways: it copies an unsaved preview model through JSON, loads a stored
 * quotation by Id with its lines, or builds a sample full of placeholder text. It then uses the
 * given template or the control's default, copies that template's stream and type, and hands off
 * to one of two preparers. Each preparer adds named data sets whose names must match the
 * template's data sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Newtonsoft.Json;

namespace ObsaLin.Common
{
    public class QuotationDocumentGenerator : DocumentGenerator<Quotation>
    {
        public override DocumentGenerationData PrepareDataForTemplate(Quotation document = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData generationData = new DocumentGenerationData();

            // The control is read here but only used below as the fallback template when none is
            // passed in.
            DocumentControl control = getDocumentControl("Quotation");
            // The key is tested through the dictionary view of the dynamic data, so only the
            // presence of "IsPreview" counts, not its value.
            if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview"))
            {
                (viewData.Data.Model as Quotation).Dynamic.Serialize();
                (viewData.Data.Model as Quotation).QuotationLines.ToList().ForEach(x => {
                    // Serializing the dynamic part first lets its values travel in the JSON copy
                    // made below.
                    x.Dynamic.Serialize();
                    // Clearing the back-reference to the parent stops Json.NET from meeting a
                    // line-to-quotation reference loop when the model is serialized.
                    x.Quotation = null;
                });
                // The JSON round trip turns the dynamic model into a separate, strongly typed
                // Quotation.
                document = JsonConvert.DeserializeObject<Quotation>(JsonConvert.SerializeObject(viewData.Data.Model));
            }
            else if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
            {
                IServiceBase<Quotation> service = Container.Resolve<IServiceBase<Quotation>>();
                // QuotationLines is named so the lines come back with the item; both preparers
                // read them.
                document = service.GetItem((string)viewData.Data.Id.ToString(), new[] { "QuotationLines" });
            }
            else
            {
                // Reached with no view data, or with neither a preview flag nor a non-null Id.
                document = prepareSampleQuotation();
            }
            

            if (viewData != null) generationData.DocumentName = viewData.DocumentName;
            if (template == null) template = control.Template;
            generationData.TemplateStream = template.FileStream;

            generationData.Type = template.Type;
            // Template types other than these two leave Data empty, with only the stream and type
            // set.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    prepareForMSReporting(generationData, document, viewData);
                    break;
                case TemplateType.Docx:
                    prepareForDocx(generationData, document, viewData);
                    break;
            }
            return generationData;
        }

        /// <summary>
        /// The single quotation and the company are wrapped in one-item lists because each data set
        /// is bound as a collection.
        /// </summary>
        private void prepareForMSReporting(DocumentGenerationData data, Quotation document, DocumentViewData viewData = null)
        {
            var processor = Container.Resolve<ReportSummaryProcessor>();

            //Quotation Data
            // The datasource name must be the same as in the report.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object>
            {
                document,
            }));

            //Lines Data
            data.Data.Add(new Tuple<string, object>("DataSet2", document.QuotationLines));

            //Company Data
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object>
            {
                Company,
            }));

            //Summary Data
            data.Data.Add(new Tuple<string, object>("DataSet4", document.Summary));
        }

        /// <summary>
        /// Unlike the MSReporting path, lines are sorted by Order here, and the data set names are
        /// descriptive rather than numbered.
        /// </summary>
        private void prepareForDocx(DocumentGenerationData data, Quotation document, DocumentViewData viewData = null)
        {
            var processor = Container.Resolve<ReportSummaryProcessor>();

            //Quotation Data
            // The datasource name must be the same as in the report.
            data.Data.Add(new Tuple<string, object>("Quotation", new List<object>
            {
                document,
            }));

            //Lines Data
            data.Data.Add(new Tuple<string, object>("Lines", document.QuotationLines.OrderBy(x => x.Order).ToList()));
            
            //Company Data
            data.Data.Add(new Tuple<string, object>("Company", new List<object>
            {
                Company,
            }));
            data.Data.Add(new Tuple<string, object>("Summary", document.Summary));
        }

        /// <summary>
        /// Gives a template a filled-in quotation to show, using bracketed placeholders and
        /// multi-line text so layout can be checked.
        /// </summary>
        private Quotation prepareSampleQuotation()
        {
            Quotation sampleQuotation = new Quotation();
            sampleQuotation.CustomerName = "[Company Name]";
            sampleQuotation.CustomerContactPerson = "[Contact Person]";
            sampleQuotation.CustomerEmail = "[Customer Email]";
            sampleQuotation.CustomerFax = "[Customer Fax]";
            sampleQuotation.CustomerPhone = "[Customer Phone]";
            sampleQuotation.OrderNo = "[Order Number]";
            sampleQuotation.BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            sampleQuotation.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";
            sampleQuotation.SalesPersonName = "Alice";
            DocumentControl control = getDocumentControl("Quotation");
            // Serial + 1 is passed as argument 0 and the current time as argument 1; with Serial
            // 41 the sample shows number 42, and the stored serial is not changed here.
            sampleQuotation.Document.DocumentId = string.Format(control.DocumentIdFormat, control.Serial + 1, DateTime.Now);

            QuotationLine line1 = new QuotationLine();
            line1.No = 1;
            line1.Item = "PRODUCT 012";
            line1.Description = "Test Product for Quotation Template";
            line1.Unit = "PCS";
            line1.Quantity = 12;
            line1.UnitValue = 34.56M;
            sampleQuotation.QuotationLines.Add(line1);

            QuotationLine line2 = new QuotationLine();
            // A line with only a description shows how text-only rows render.
            line2.Description = "Description only";
            sampleQuotation.QuotationLines.Add(line2);

            QuotationLine line3 = new QuotationLine();
            line3.Description = "Delivery";
            line3.Quantity = 1;
            line3.UnitValue = 78.90M;
            sampleQuotation.QuotationLines.Add(line3);

            // The summary is computed from the sample lines as ITaxable items in the quotation's
            // currency, so the totals area is filled too.
            List<TaxChargeItem> taxChargeCollection = SummaryProcessor.GetSummary(sampleQuotation.Currency.ForeignCurrencyId, sampleQuotation.QuotationLines.ToList<ITaxable>());
            sampleQuotation.Summary = taxChargeCollection;

            return sampleQuotation;
        }
    }
}
