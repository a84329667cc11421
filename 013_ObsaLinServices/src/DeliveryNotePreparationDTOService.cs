/*
 * Turns a stored invoice into an unsaved, open delivery note. Submit takes the invoice Id from the
 * incoming DTO and passes it to PrepareDeliveryNote. That method loads the invoice with its lines,
 * their earlier delivery note lines and its credit notes, then copies the header and customer
 * fields. It builds one delivery note line per invoice line through PrepareDeliveryNoteLine. Each
 * line's ordered quantity is reduced by credited quantities, and its delivered quantity is summed
 * from delivered notes, so the note shows what is still to ship.
 */
namespace ObsaLin.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Enterprise.Domain;
    using Grassland.Foundation;
    using Microsoft.Practices.Unity;
    using Grassland.Foundation.DTO;

    public class DeliveryNotePreparationDTOService: IServiceBase<DeliveryNotePreparationDTO>,
                                                  ICollectionService<DeliveryNotePreparationDTO>,
        IDeleteService<DeliveryNotePreparationDTO>
    {

        [Dependency]
        public IServiceBase<DeliveryNote> DeliveryNotes { get; set; }

        [Dependency]
        public IServiceBase<Invoice> Invoices { get; set; }

        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public DeliveryNotePreparationDTO GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public DeliveryNotePreparationDTO GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IResultSet<DeliveryNotePreparationDTO> Query(QueryModel query)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a new DTO carrying the same invoice Id and the prepared note; nothing is written
        /// through the injected services here.
        /// </summary>
        public DeliveryNotePreparationDTO Submit(DeliveryNotePreparationDTO model)
        {
            return new DeliveryNotePreparationDTO
            {
                InvoiceId = model.InvoiceId,
                DeliveryNote = this.PrepareDeliveryNote(model.InvoiceId)
            }; 
        }

        public IEnumerable<DeliveryNotePreparationDTO> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(DeliveryNotePreparationDTO item)
        {
            throw new NotImplementedException();
        }

        public DeliveryNote PrepareDeliveryNote(int invoiceId)
        {
            // Both include paths are needed, because PrepareDeliveryNoteLine reads each line's
            // DeliveryNoteLines with their DeliveryNote status, and reads the invoice's
            // CreditNotes through the line's Invoice.
            var invoice = this.Invoices.GetItem(invoiceId.ToString(), new string[]{
                "InvoiceLines.DeliveryNoteLines.DeliveryNote",
                "CreditNotes"
            });

            Customer customer = null;

            // When the invoice has a customer Id, the current customer record supplies the name
            // and Id; otherwise the note keeps the name stored on the invoice and gets a null
            // CustomerId.
            if (invoice.CustomerId != null) customer = this.Customers.GetItem(invoice.CustomerId.Value.ToString());

            DeliveryNote deliveryNote = new DeliveryNote
            {
                OrderNo = invoice.OrderNo,
                CustomerName = customer == null ? invoice.CustomerName : customer.Name,
                BillTo = invoice.BillTo,
                ShipTo = invoice.ShipTo,
                CustomerContact = invoice.CustomerContactPerson,
                CustomerId = customer == null ? null : (int?)customer.Id,
                CustomerFax = invoice.CustomerFax,
                CustomerPhone = invoice.CustomerPhone,
                CustomerEmail = invoice.CustomerEmail,
                InvoiceId = invoice.Id,
                INVID = invoice.DocumentId,
                Status = DeliveryNoteStatus.Open
            };

            foreach (InvoiceLine invoiceLine in invoice.InvoiceLines)
            {
                var deliveryNoteLine = this.PrepareDeliveryNoteLine(invoiceLine);
                deliveryNote.DeliveryNoteLines.Add(deliveryNoteLine);

                // Serial numbers kept in the invoice line's dynamic properties are carried over to
                // the matching note line.
                if (invoiceLine.Dynamic.ContainsProperty("Serials"))
                {
                    deliveryNoteLine.Dynamic.SetProperty("Serials", invoiceLine.Dynamic.GetProperty<List<string>>("Serials"));
                }

            }

            // Numbers the lines by their position in the collection, so three lines get Order 0, 1
            // and 2 in the sequence the invoice lines were added.
            deliveryNote.DeliveryNoteLines.ToList().ForEach(x => x.Order = deliveryNote.DeliveryNoteLines.ToList().IndexOf(x));

            return deliveryNote;
        }


        private DeliveryNoteLine PrepareDeliveryNoteLine(InvoiceLine invoiceLine)
        {
            DeliveryNoteLine deliveryNoteLine = new DeliveryNoteLine
            {
                InvoiceLineId = invoiceLine.Id,
                ProductId = invoiceLine.ProductId,
                QuantityOrdered = invoiceLine.Quantity
            };

            if (invoiceLine.ProductId != null)
            {
                // Sums the quantities on lines of approved or closed credit notes of the same
                // invoice whose product matches this line, and the sum is 0 when none match.
                // Example: 10 invoiced and 3 credited gives QuantityOrdered 7.
                double? creditNoteQuantity = invoiceLine.Invoice.CreditNotes.Where(x => x.Status == CreditNoteStatus.Approved || x.Status== CreditNoteStatus.Closed).SelectMany(x => x.CreditNoteLines.Where(y => y.ProductId != null && y.ProductId.Value == invoiceLine.ProductId.Value)).Sum(x => x.Quantity);
                deliveryNoteLine.QuantityOrdered = deliveryNoteLine.QuantityOrdered - creditNoteQuantity;
            }
            
            // Only lines of notes already in Delivered status count, so open notes for the same
            // invoice line do not reduce what remains; with none the total is 0.
            deliveryNoteLine.QuantityDelivered = invoiceLine.DeliveryNoteLines.Where(x => x.DeliveryNote.Status == DeliveryNoteStatus.Delivered).Sum(x => x.Quantity);
            
            deliveryNoteLine.Item= invoiceLine.Item;
            deliveryNoteLine.Description = invoiceLine.Description;
            deliveryNoteLine.No = invoiceLine.No;
            deliveryNoteLine.Unit = invoiceLine.Unit;

            return deliveryNoteLine;
        }
    }
}
