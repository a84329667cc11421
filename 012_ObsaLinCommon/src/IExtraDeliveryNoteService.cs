/*
 * WCF contract for preparing delivery notes and their lines from invoice data, and for marking a
 * note delivered.
 */
using System;

namespace ObsaLin.Common
{
    using Common;
    using Grassland.Domain;
    using Grassland.Foundation;
    using Grassland.Enterprise.Domain;
    using System.ServiceModel;
 
    [ServiceContract]
    public interface IExtraDeliveryNoteService
    {
        /// <summary>
        /// Takes an invoice id and returns a DeliveryNote.
        /// </summary>
        [OperationContract]
        DeliveryNote PrepareDeliveryNote(Int32 invoiceId);

        /// <summary>
        /// Maps one invoice line to one delivery note line.
        /// </summary>
        [OperationContract]
        DeliveryNoteLine PrepareDeliveryNoteLine(InvoiceLine invoiceLine);

        [OperationContract]
        DeliveryNote Delivered(Int32 deliveryNoteId);
    }
}
