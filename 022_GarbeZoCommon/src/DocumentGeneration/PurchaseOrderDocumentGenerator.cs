/*
 * Builds the data that a purchase order template is filled with. PrepareDataForTemplate picks the
 * order to print: a preview model from the view data, a stored order loaded by Id, or a
 * placeholder sample. It may then append line serial numbers to descriptions and marks non-open
 * orders in their document id. Finally it hands off to the helper for the template's type, and
 * each helper adds four named data sets: order, lines, company and summary.
 */
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeZo.Common.DocumentGeneration
{
    public class PurchaseOrderDocumentGenerator : DocumentGenerator<PurchaseOrder>
    {
        /// <summary>
        /// Unity fills this through property injection. PrepareDataForTemplate reads it
        /// unconditionally, so a generator built outside the container throws there.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public override DocumentGenerationData PrepareDataForTemplate(PurchaseOrder document,
                                                                        DocumentTemplate template = null,
                                                                        DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();
            var control = this.getDocumentControl("PurchaseOrder");
            // Every branch below replaces the document argument, so the order passed in by the
            // caller is never the one printed.
            if (viewData != null)
            {
                // The keys are tested through the dictionary view, so an absent key is checked
                // rather than read as a dynamic member.
                if (((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview"))
                {
                    (viewData.Data.Model as PurchaseOrder).Dynamic.Serialize();
                    (viewData.Data.Model as PurchaseOrder).PurchaseOrderLines.ToList().ForEach(x => x.Dynamic.Serialize());
                    (viewData.Data.Model as PurchaseOrder).PurchaseOrderLines.ToList().ForEach(x => x.PurchaseOrder = null);
                    // Each line's PurchaseOrder back-reference is cleared before this round trip,
                    // because Json.NET by default rejects the reference loop it would form. The
                    // result is a detached PurchaseOrder copy of the preview model.
                    document = JsonConvert.DeserializeObject<PurchaseOrder>(JsonConvert.SerializeObject(viewData.Data.Model));
                }
                else if (((IDictionary<string, object>)viewData.Data).ContainsKey("Id") &&
                         viewData.Data.Id != null)
                {
                    var service = this.Container.Resolve<IServiceBase<PurchaseOrder>>();
                    // The stored order is fetched by the Id converted to text, with the lines
                    // collection named as the second argument.
                    document = service.GetItem((string)viewData.Data.Id.ToString(), "PurchaseOrderLines");
                }
                else
                {
                    // View data with neither key, or with a null Id, falls back to the placeholder
                    // sample.
                    document = this.prepareSamplePurchaseOrder();
                }
            }
            else
            {
                document = this.prepareSamplePurchaseOrder();
            }

            if (this.ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Serial.ShowInPurchaseOrderDescription))
            {
                document.PurchaseOrderLines.ToList().ForEach(x =>
                {
                    var serials = x.Dynamic.GetProperty<List<string>>("Serials");
                    // Serials are appended one per line, so a description "Cable" with serials A1
                    // and B2 becomes "Cable", "A1", "B2" on three lines.
                    if (serials != null && serials.Count > 0)
                        x.Description = x.Description + Environment.NewLine
                                        + String.Join(Environment.NewLine, serials.ToArray());
                });
            }

            if (viewData != null)
            {
                result.DocumentName = viewData.DocumentName;
            }

            // An explicit template wins; otherwise the template configured on the PurchaseOrder
            // document control is used.
            if (template == null)
                template = control.Template;

            result.TemplateStream = template.FileStream;
            result.Type = template.Type;

            // For example, a status S and id PO-7 give "*S PO-7*", so a non-open order is visibly
            // marked on the printout.
            if (document.Status != PurchaseOrderStatus.Open)
                document.DocumentId = String.Format(
                        "*{0} {1}*",
                        document.Status.ToString().ToUpperInvariant(),
                        document.DocumentId);

            // A template type other than these two gets no data sets added.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    this.prepareForMSReporting(result, document, viewData);
                    break;
                case TemplateType.Docx:
                    this.prepareForDocx(result, document, viewData);
                    break;
            }

            return result;
        }

        private void prepareForMSReporting(DocumentGenerationData data, PurchaseOrder document, DocumentViewData viewData = null)
        {
            var processor = this.Container.Resolve<ReportSummaryProcessor>();

            // Data sets use generic names here: the order as a one-item list, then the lines in
            // their stored order.
            data.Data.Add(Tuple.Create("DataSet1", (Object)(new List<Object> { document })));
            data.Data.Add(Tuple.Create("DataSet2", (Object)(document.PurchaseOrderLines)));

            data.Data.Add(Tuple.Create("DataSet3", (Object)(new List<Object> { Company })));

            data.Data.Add(Tuple.Create("DataSet4", (Object)(document.Summary)));

            return;
        }

        private void prepareForDocx(DocumentGenerationData data, PurchaseOrder document, DocumentViewData viewData = null)
        {
            var processor = this.Container.Resolve<ReportSummaryProcessor>();

            data.Data.Add(Tuple.Create("PurchaseOrder", (Object)(new List<Object> { document })));
            // Unlike the MSReporting helper, lines are sorted by their Order value before being
            // bound.
            data.Data.Add(Tuple.Create("Lines", 
                (Object)(document.PurchaseOrderLines.OrderBy(x => x.Order).ToList())));

            data.Data.Add(Tuple.Create("Company", (Object)(new List<Object> { Company })));

            data.Data.Add(Tuple.Create("Summary", (Object)(document.Summary)));

            return;
        }

        private PurchaseOrder prepareSamplePurchaseOrder()
        {
            var document = new PurchaseOrder();
            document.VendorName = "[Vendor Name]";
            document.VendorContact = "[Vendor Contact]";
            document.VendorEmail = "[Vendor Email]";
            document.VendorFax = "[Vendor Fax]";
            document.VendorPhone = "[Vendor Phone]";

            document.AttentionTo = "[Attention To]";

            document.Document.Remark = "Remark Line 1\n"
                                     + "Remark Line 2\n"
                                     + "Remark Line 3";

            var control = this.getDocumentControl("PurchaseOrder");
            // The sample id predicts the next number: with a serial of 41 and a format
            // "PO-{0:00000}", it reads PO-00042.
            document.Document.DocumentId =
                string.Format(control.DocumentIdFormat, control.Serial + 1, DateTime.Now);

            var line1 = new PurchaseOrderLine()
            {
                No = 1,
                Item = "PRODUCT 012",
                Description = "Test Product for Purchase Template",
                Unit = "PCS",
                Quantity = 12,
                UnitValue = 34.56M
            };
            document.PurchaseOrderLines.Add(line1);

            var line2 = new PurchaseOrderLine()
            {
                No = 2,
                Item = "PRODUCT 013",
                Description = "Test Product for Template",
                Unit = "PCS",
                Quantity = 2,
                UnitValue = 12.56M
            };
            document.PurchaseOrderLines.Add(line2);

            // The summary is computed by the summary processor from the sample lines, so the
            // sample shows totals consistent with its two lines.
            var summary = this.SummaryProcessor
                .GetSummary(
                    document.Currency.ForeignCurrencyId,
                    document.PurchaseOrderLines.ToList<ITaxable>());
            document.Summary = summary;

            return document;
        }
    }
}
