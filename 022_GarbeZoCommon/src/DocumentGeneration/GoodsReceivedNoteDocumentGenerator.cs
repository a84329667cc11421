/*
 * Builds the template data for printing a goods received note. The note comes from a preview model
 * in the view data, is loaded by Id through the note service, or is built as a placeholder sample.
 * When serial tracking in invoices is configured, the serial numbers are appended to the line
 * descriptions. A template is then chosen, either the one passed in or the one from the document
 * control, and the status is prefixed to the document id. Named datasets are filled to suit the
 * template type.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Domain;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeZo.Common.DocumentGeneration
{
    public class GoodsReceivedNoteDocumentGenerator: DocumentGenerator<GoodsReceivedNote>
    {
        /// <summary>
        /// Filled by Unity property injection, so it is only set when the generator is resolved
        /// from the container; it supplies the serial tracking flag below.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        public override DocumentGenerationData PrepareDataForTemplate(GoodsReceivedNote document, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData data = new DocumentGenerationData();

            // Fetched before the branches because its Template is the fallback when no template
            // argument is given.
            DocumentControl dc = getDocumentControl("GoodsReceivedNote");
            // IsPreview is checked before Id, so a preview model wins even when an Id is also
            // present; the cast lets key presence be tested before the dynamic member is read.
            if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview"))
            {
                document = viewData.Data.Model;
            }
            else if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
            {
                var service = Container.Resolve<IServiceBase<GoodsReceivedNote>>();
                // Lines and store are loaded along with the note because the serial and line steps
                // below read GoodsReceivedNoteLines and the templates print the store.
                document = service.GetItem((string)viewData.Data.Id.ToString(), "GoodsReceivedNoteLines", "Store"); 
            }
            else
            {
                // With no preview model and no usable Id, a placeholder note lets the template be
                // rendered for layout checks.
                document = this.prepareSampleGoodsReceivedNote();
            }

            // get config
            var serialInInvoice = ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.SerialTrackingInInvoice);
            // When the flag is false, line descriptions are printed unchanged.
            if (serialInInvoice)
            {
                // list serials
                document.GoodsReceivedNoteLines.ToList().ForEach(x =>
                {
                    // Serials sit in the line's dynamic property bag; a null or empty list leaves
                    // the description alone, otherwise e.g. "Cable" with ["A1","A2"] becomes
                    // "Cable", "A1" and "A2" on separate lines.
                    List<string> serials = x.Dynamic.GetProperty<List<string>>("Serials");
                    if(serials != null && serials.Count>0)
                        x.Description = x.Description + Environment.NewLine + string.Join(Environment.NewLine, serials.ToArray());
                });
            }

            // DocumentName is only set when view data is supplied.
            if (viewData != null)
                    data.DocumentName = viewData.DocumentName;
            if(template == null)
                template = dc.Template;
            data.TemplateStream = template.FileStream;
            data.Type = template.Type;

            // add status field
            document.DocumentId = String.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);

            // By here DocumentId already carries the status marker, e.g. status Received and id
            // "GRN-7" give "*RECEIVED GRN-7*", so both dataset builders see the marked note.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    this.prepareForMSReporting(data, document, viewData);
                    break;
                case TemplateType.Docx:
                    this.prepareForDocx(data, document, viewData);
                    break;
                // Other template types get the template stream and type but no datasets.
                default:
                    break;
            }

            return data;
        }

        /// <summary>
        /// Dataset names DataSet1 to DataSet3 are the names an RDLC report binds to; the note and
        /// company are wrapped in one-element lists, and lines keep their stored order.
        /// </summary>
        private void prepareForMSReporting(DocumentGenerationData data, GoodsReceivedNote document, DocumentViewData viewData = null)
        {
            var processor = Container.Resolve<ReportSummaryProcessor>();

            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object>() { document }));
            data.Data.Add(new Tuple<string, object>("DataSet2", document.GoodsReceivedNoteLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object>() { this.Company }));
        }

        /// <summary>
        /// Keys PurchaseOrder, Lines and Company are the names the Docx template reads; here the
        /// lines are sorted by their Order value.
        /// </summary>
        private void prepareForDocx(DocumentGenerationData data, GoodsReceivedNote document, DocumentViewData viewData = null)
        {
            var processor = Container.Resolve<ReportSummaryProcessor>();

            data.Data.Add(new Tuple<string, object>("PurchaseOrder", new List<object>() { document }));
            data.Data.Add(new Tuple<string, object>("Lines", document.GoodsReceivedNoteLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<object>() { this.Company }));
        }

        /// <summary>
        /// Bracketed text marks fields to be filled in the real note.
        /// </summary>
        private GoodsReceivedNote prepareSampleGoodsReceivedNote()
        {
            var document = new GoodsReceivedNote()
            {
                VendorName = "[Vendor Name]",
                POID = "[Purchase Order ID]",
                INVID = "[Invoice ID]",
                Store = new Store() { Name = "[Store Name]" }
            };

            var control = this.getDocumentControl("GoodsReceivedNote");
            // The id previews the next serial without storing it, e.g. Serial 41 is formatted as
            // 42, along with the current time.
            document.Document.DocumentId = String.Format(control.DocumentIdFormat, (control.Serial + 1), System.DateTime.Now);

            // A single sample line shows how purchased (10), received (4) and quantity (3) are
            // laid out.
            var line = new GoodsReceivedNoteLine();
            line.Item = "Item 1";
            line.Description = "Description";
            line.PurchasedQuantity = 10.0;
            line.ReceivedQuantity = 4.0;
            line.Quantity = 3.0;
            line.Unit = "PCS";
            line.No = 1;
            document.GoodsReceivedNoteLines.Add(line);

            return document;

        }

    }
}
