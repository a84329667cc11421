/*
 * Applies a receipt to the documents it pays and then stores the receipt. Process walks the
 * receipt lines twice, once for invoice links and once for credit-note links, sets each referenced
 * document's status from the paid-document list and submits it. Closed invoices can also produce
 * an integration record. Finally each line's dynamic data is serialized and the receipt is
 * submitted. Submit is the IServiceBase entry point and wraps Process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Business;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain.DTO;
using ObsaLin.Common;


namespace ObsaLin.Services
{
    public class ReceiptProcessDTOService : IServiceBase<ReceiptProcessDTO>
    {
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }
        [Dependency]
        public IServiceBase<Receipt> Receipts { get; set; }
        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }
        [Dependency]
        public ReportSummaryProcessor SummaryProcessor { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }


        /// <summary>
        /// paidDocumentList pairs a document id with a type string, "Invoice" or "CreditNote". A
        /// match needs both the id and the type, so an invoice and a credit note that share an id
        /// are told apart.
        /// </summary>
        public Receipt Process(Receipt model, List<Tuple<int, string>> paidDocumentList)
        {
            // Both document services are resolved from the container on every call.
            var invoices = Container.Resolve<InvoiceService>();
            var creditNotes = Container.Resolve<CreditNoteService>();

            model.ReceiptLines
                .Where(x => x.InvoiceId != null)
                .ToList()
                .ForEach(x => {
                    var invoice = invoices.GetItem(x.InvoiceId.ToString());

                    // An invoice is closed only when it is listed; every other linked invoice
                    // becomes PartialPaid. For example, with the list [(5,"Invoice")], lines for
                    // invoices 5 and 7 give Closed and PartialPaid.
                    if (paidDocumentList.Any(y => x.InvoiceId==y.Item1 && y.Item2=="Invoice"))
                    {
                        invoice.Status = InvoiceStatus.Closed;


                        if (ConfigurationManager.Set<CRMConfiguration>().Get(y => y.SystemIntegration.Enable) == true)
                        {
                            // Runs before the invoice is submitted, so it reads the invoice's
                            // values as loaded, plus the new status.
                            processExternalService(invoice);
                        }
                    }
                    else
                    {
                        invoice.Status = InvoiceStatus.PartialPaid;
                    }

                    invoices.Submit(invoice);
                }
            );

            model.ReceiptLines
                .Where(x => x.CreditNoteId != null)
                .ToList()
                .ForEach(x => {
                    var creditNote = creditNotes.GetItem(x.CreditNoteId.ToString());

                    // Unlisted credit notes keep their current status but are still submitted.
                    if (paidDocumentList.Any(y => x.CreditNoteId == y.Item1 && y.Item2 == "CreditNote"))
                    {
                        creditNote.Status = CreditNoteStatus.Closed;
                    }

                    creditNotes.Submit(creditNote);
                }
            );
            model.ReceiptLines
                .ToList()
                .ForEach(x =>
                {
                    // Called on every line, including lines linked to neither kind of document,
                    // before the receipt itself is submitted.
                    x.Dynamic.Serialize();
                }
            );
            return Receipts.Submit(model);
        }  

        void processExternalService(Invoice invoice)
        {
            // Invoices without a LinkedDocumentId dynamic property produce no integration record.
            if (invoice.Dynamic.ContainsProperty("LinkedDocumentId"))
            {
                    IServiceBase<SystemIntegrationDocument> systemIntegrationDocumentService = Container.Resolve<IServiceBase<SystemIntegrationDocument>>();

                    // The record reuses LinkedDocumentId as its own Id and carries the invoice's
                    // document id, total and last updater.
                    SystemIntegrationDocument seriveItemModel = new SystemIntegrationDocument() 
                    {
                        Id = invoice.Dynamic.GetProperty<int>("LinkedDocumentId"),
                        SystemDocumentName = invoice.Document.DocumentId,
                        Price = invoice.Currency.Total,
                        PaidBy = invoice.Audit.UpdatedBy,
                    };

                    systemIntegrationDocumentService.Submit(seriveItemModel);
            }
        }

        public ReceiptProcessDTO GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public ReceiptProcessDTO GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }


        public IResultSet<ReceiptProcessDTO> Query(QueryModel queryModel)
        {
            throw new NotImplementedException();
        }


        public ReceiptProcessDTO Submit(ReceiptProcessDTO model)
        {
            var result = Process(model.Receipt,model.PaidDocumentList);
            // Only the stored receipt is returned; the paid-document list is not carried into the
            // result.
            return new ReceiptProcessDTO() { Receipt = result };
        }



        public IEnumerable<ReceiptProcessDTO> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(ReceiptProcessDTO item)
        {
            throw new NotImplementedException();
        }
    }
}
