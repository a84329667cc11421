/*
 * Builds the data that a delivery note template needs for rendering. PrepareDataForTemplate picks
 * the source note from the view data's keys. It can be a preview model copied through JSON, a note
 * built from an invoice, a stored note loaded by Id, or a sample note with placeholder text. It
 * then takes the given template or the "DeliveryNote" control's template, marks non-open notes in
 * their DocumentId, and passes the note to a helper for the template type. That helper fills named
 * data sets with the note, its lines and the Company value.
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

namespace ObsaLin.Common
{
    public class DeliveryNoteDocumentGenerator : DocumentGenerator<DeliveryNote>
    {
        /// <summary>
        /// Set by Unity through the Dependency attribute; convert reads the delivery note control
        /// from this service.
        /// </summary>
        [Dependency]
        public IServiceBase<DocumentControl> DocumentControls
        {
            get;
            set;
        }


        /// <summary>
        /// The document argument is replaced in every branch, so a passed note is never used.
        /// IsPreview is checked before SingleDelivery, which is checked before Id. A null viewData,
        /// or one with none of these keys, falls through to the sample note.
        /// </summary>
        public override DocumentGenerationData PrepareDataForTemplate(DeliveryNote document = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData data = new DocumentGenerationData();

            DocumentControl dc = this.getDocumentControl("DeliveryNote");

            if (viewData != null &&
                ((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview"))
            {
                ((viewData.Data as dynamic).Model as DeliveryNote).Dynamic.Serialize();
                ((viewData.Data as dynamic).Model as DeliveryNote).DeliveryNoteLines.ToList().ForEach(x =>
                    {
                        // Changes the preview model itself, not a copy, before the JSON round
                        // trip.
                        x.Dynamic.Serialize();
                        // Clearing each line's back reference removes the note-to-line-to-note
                        // cycle, which Json.NET rejects by default when serializing.
                        x.DeliveryNote = null;
                    });

                // The serialize-then-deserialize step yields a separate DeliveryNote, so the
                // status prefix added later changes this copy and not the view's model.
                document = JsonConvert.DeserializeObject<DeliveryNote>(JsonConvert.SerializeObject((viewData.Data as dynamic).Model));
            }
            else if (viewData != null &&
                ((IDictionary<string, object>)viewData.Data).ContainsKey("SingleDelivery"))
            {
                IServiceBase<Invoice> invoiceService = this.Container.Resolve<IServiceBase<Invoice>>();
                // Calling ToString on Id lets a non-string id still be passed to GetItem.
                var invoice = invoiceService.GetItem((string)(viewData.Data as dynamic).Id.ToString(), new string[] { "InvoiceLines", "SalesOrders"});
                document = this.convert(invoice);
            }
            else if (viewData != null && 
                (((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && 
                (viewData.Data as dynamic).Id != null))
            {
                IServiceBase<DeliveryNote> deliveryNotes = this.Container.Resolve<IServiceBase<DeliveryNote>>();
                document = deliveryNotes.GetItem((string)(viewData.Data as dynamic).Id.ToString(), new string[] { "DeliveryNoteLines"});
            }
            else
            {
                document = this.prepareSampleDeliveryNote();
            }

            // DocumentName is taken before the status prefix is added, so it never carries the
            // marker. It stays unset when viewData is null.
            if (viewData != null)
                data.DocumentName = document.DocumentId;

            if (template == null)
                template = dc.Template;

            data.TemplateStream = template.FileStream;
            data.Type = template.Type;

            //Additional system required attribute
            if (document.Status != DeliveryNoteStatus.Open)
                document.DocumentId = string.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);

            // Template Checking
            switch (template.Type)
            {
                // Template types other than these two get no data sets, only the stream and type.
                case TemplateType.MSReporting:
                    this.prepareForMSReporting(data, document, viewData);
                    break;
                case TemplateType.Docx:
                    this.prepareForDocx(data, document, viewData);
                    break;
                default:
                    break;
            }

            return data;
        }

        private void prepareForMSReporting(DocumentGenerationData data, DeliveryNote document, DocumentViewData viewData = null)
        {
            // These data set names must match the report's data set names. The header and the
            // company are wrapped as one-item lists, and the lines keep collection order.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object>() { document }));
            data.Data.Add(new Tuple<string, object>("DataSet2", document.DeliveryNoteLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object>() { Company }));

            return;
        }

        private void prepareForDocx(DocumentGenerationData data, DeliveryNote document, DocumentViewData viewData = null)
        {
            data.Data.Add(new Tuple<string, object>("DeliveryNote", new List<object>() { document }));
            // Unlike the report path, Docx lines are sorted by Order. OrderBy is stable, so lines
            // with equal Order keep their insertion order.
            data.Data.Add(new Tuple<string, object>("Lines", document.DeliveryNoteLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<object>() { Company }));

            return;
        }

        private DeliveryNote convert(Invoice invoice)
        {
            // Single throws if no document control, or more than one, has this type name.
            DocumentControl dc = this.DocumentControls.GetCollection(null).Single(x => x.DocumentTypeName == "DeliveryNote");

            DeliveryNote document = new DeliveryNote()
            {
                OrderNo = invoice.OrderNo,
                CustomerName = invoice.CustomerName,
                BillTo = invoice.BillTo,
                ShipTo = invoice.ShipTo,
                CustomerContact = invoice.CustomerPhone,
                CustomerPhone = invoice.CustomerPhone,
                CustomerFax = invoice.CustomerFax,
                CustomerEmail = invoice.CustomerEmail,
                INVID = invoice.DocumentId,
            };

            // The control's format gets the invoice serial as {0} and the current time as {1}. For
            // example, the format "DN{0:D5}" with serial 42 gives "DN00042".
            document.DocumentId = string.Format(dc.DocumentIdFormat, invoice.Document.Serial, DateTime.Now);
            // Field 1 takes the invoice terms text, while fields 2 to 4 are copied as they are.
            document.CustomTextField1 = invoice.InvoiceTermString;
            document.CustomTextField2 = invoice.CustomTextField2;
            document.CustomTextField3 = invoice.CustomTextField3;
            document.CustomTextField4 = invoice.CustomTextField4;

            // Each invoice line becomes one delivery line that delivers its whole quantity now.
            // For example, quantity 10 gives 10 ordered, 10 in this delivery, 0 delivered before
            // and 0 balance.
            invoice.InvoiceLines.Select(x =>
            {
                return new DeliveryNoteLine()
                {
                    QuantityOrdered = x.Quantity,
                    QuantityDelivered = 0,
                    Quantity = x.Quantity,
                    Balance = 0,
                    Item = x.Item,
                    Description = x.Description,
                    No = x.No,
                    Order = x.Order,
                    Unit = x.Unit
                };
            }).ToList().ForEach(x => document.DeliveryNoteLines.Add(x));

            return document;

        }

        /// <summary>
        /// The sample is built for display only. Its id uses the control's next serial without
        /// changing the control: Serial 41 is formatted as 42.
        /// </summary>
        private DeliveryNote prepareSampleDeliveryNote()
        {
            DeliveryNote document = new DeliveryNote();

            //Sample data, non stored.
            document.CustomerName = "[Company Name]";
            document.CustomerContact = "[Contact Person]";
            document.CustomerEmail = "[Customer Email]";
            document.CustomerFax = "[Customer Fax]";
            document.CustomerPhone = "[Customer Phone]";
            document.OrderNo = "[Order Number]";
            document.BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            document.ShipTo = "Shipping Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";

            document.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";

            //Extension Data Sample
            document.Extension.Test = "Test Extension";

            DocumentControl dc = this.getDocumentControl("DeliveryNote");

            document.Document.DocumentId = string.Format(dc.DocumentIdFormat, dc.Serial + 1, DateTime.Now);

            // Balance is ordered minus previously delivered minus this delivery: 25 − 15 − 5 = 5.
            document.DeliveryNoteLines.Add(new DeliveryNoteLine()
            {
                No = 1,
                Item = "PRODUCT 012",
                Description = "Product Description 012",
                Unit = "PCS",
                QuantityOrdered = 25,
                QuantityDelivered = 15,
                Quantity = 5,
                Balance = 5,
            });

            // Nothing has been delivered on this line, so the balance equals the 18 ordered.
            document.DeliveryNoteLines.Add(new DeliveryNoteLine()
            {
                No = 1,
                Item = "PRODUCT 02",
                Description = "Product Description 02",
                Unit = "PCS",
                QuantityOrdered = 18,
                Balance = 18,
            });

            return document;
        }
    }
}
