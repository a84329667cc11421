/*
 * WCF contract for finding open invoices, listing recurring invoices and linking a recurring entry
 * to the invoice it generated.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace ObsaLin.Common
{
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Enterprise.Domain;

    [ServiceContract]
    public interface IExtraInvoiceService
    {
        /// <summary>
        /// Takes search text, an optional customer id, and an array of values to exclude from the
        /// results.
        /// </summary>
        [OperationContract]
        IEnumerable<InvoiceListItem> GetTop5OpenInvoice(string invoice, Int32? customerId, Int32[] excludes);

        [OperationContract]
        InvoiceListItem GetOpenInvoice(string invoice);

        /// <summary>
        /// Unlike the lookup above, this takes a required customer id.
        /// </summary>
        [OperationContract]
        IEnumerable<Invoice> GetAllOpenInvoice(Int32 customerId);

        [OperationContract]
        IEnumerable<Invoice> GetAllRecurringInvoices();

        /// <summary>
        /// Pairs a recurring id with the id of the invoice generated from it.
        /// </summary>
        [OperationContract]
        void UpdateRecurring(Int32 recurringId, Int32 generatedInvoiceId);

    }
}
