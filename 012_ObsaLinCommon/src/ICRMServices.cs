using System;
using System.Collections.Generic;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;

namespace ObsaLin.Common
{
    /// <summary>
    /// The delivery note service as the server module registers it: the data service with the
    /// delivery operations of IExtraDeliveryNoteService.
    /// </summary>
    public interface IDeliveryNoteService : IServiceBase<DeliveryNote>, IExtraDeliveryNoteService
    {
    }

    /// <summary>
    /// The interest entity service the attachment and note screens use.
    /// </summary>
    public interface IInterestEntityService : IServiceBase<InterestEntity>, IExtraInterestEntityService
    {
    }

    /// <summary>
    /// The invoice service the invoice screens and the report manager use.
    /// </summary>
    public interface IInvoiceService : IServiceBase<Invoice>
    {
        IEnumerable<Invoice> GetAllRecurringInvoices();
    }

    /// <summary>
    /// The receipt service the report manager uses for the receipt list.
    /// </summary>
    public interface IReceiptService : IServiceBase<Receipt>
    {
        IEnumerable<PaymentReportItem> GetReportItems(DateTime start, DateTime end);
    }
}
