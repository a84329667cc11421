/*
 * Builds DocumentListItem rows for invoices and credit notes, either for a single lookup by
 * document number or invoice Id, or for lists limited to open, processed or partially paid
 * invoices and approved or received credit notes. Each entry point first writes one entity query
 * string for invoices and one for credit notes. It then fetches both collections through the
 * injected services, maps invoices inline and credit notes through retrieveDocumentListItem, and
 * appends the credit note rows after the invoice rows. Balances come from the shared
 * GrasslandCurrencyProcessor, which gets each document together with its foreign Currency, looked
 * up only when one is set.
 */
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Services
{
    public class OpenDocumentForReceiptService : IServiceBase<DocumentListItem>, ICollectionService<DocumentListItem>, IDeleteService<DocumentListItem>
    {
        /// <summary>
        /// Unity fills this and the other Dependency-marked properties after construction; while
        /// unset, the first query call throws NullReferenceException.
        /// </summary>
        [Dependency]
        public IServiceBase<Invoice> Invoices { get; set; }

        [Dependency]
        public IServiceBase<CreditNote> CreditNotes { get; set; }

        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }

        /// <summary>
        /// Converts the number to text and hands it to GetItem, so the value is matched as a
        /// document number, not as an entity Id.
        /// </summary>
        public DocumentListItem GetItemById(int? id, string[] includes = null)
        {
            return this.GetItem(id.ToString(), includes);
        }

        /// <summary>
        /// Accepts either a document number, matched exactly on invoices and credit notes, or query
        /// text carrying invoiceid, which targets one invoice by Id. Both collections are fetched
        /// with invoice rows first, and only the first row is returned, so an invoice wins over a
        /// credit note with the same DocumentId; no match gives null.
        /// </summary>
        public DocumentListItem GetItem(string id, string[] includes = null)
        {
            var invoiceQueryString = String.Format("it.Document.DocumentId = '{0}'", EscapeQueryValue(id));
            var creditNoteQueryString = String.Format("it.Document.DocumentId = '{0}'", EscapeQueryValue(id));
            var query = QueryStringParser.Parse(id);

            // With invoiceid present, the document-number match gives way to an Id match; ParseId
            // turns an unparsable value into 0, e.g. invoiceid=x yields it.Id = 0.
            if (query["invoiceid"] != null)
            {
                invoiceQueryString = String.Format("it.Id = {0}", ParseId(query["invoiceid"]));

                // make credit note query be false
                creditNoteQueryString = "it.Id = 0";
            }

            // The include paths ask for each invoice's credit notes and both levels of receipt
            // lines to be loaded with it; the Relateds step below walks CreditNotes.
            var invoices = this.Invoices.GetCollection(invoiceQueryString, new string[] { "CreditNotes.ReceiptLines.Receipt", "ReceiptLines.Receipt" });
            var list = invoices.Select(x =>
            {
                // Total and Amount both hold the positive invoice total, whereas
                // retrieveDocumentListItem negates Amount for credit notes.
                var item = new DocumentListItem()
                {
                    Id = x.Id,
                    Date = x.Date,
                    Status = x.Status.ToString(),
                    DocumentId = x.DocumentId,
                    Serial = x.Document.Serial,
                    Total = x.Currency.Total,
                    CustomerName = x.CustomerName,
                    CustomerId = x.CustomerId,
                    UpdatedDate = x.Audit.UpdatedDate,
                    Amount = x.Currency.Total,
                    DocumentType = "Invoice"
                };

                // With ForeignCurrencyId 0 no lookup is made and RetrieveBalance receives a null
                // currency.
                Currency foreignCurrency = null;
                if (x.Currency.ForeignCurrencyId != 0)
                {
                    foreignCurrency = this.Currencies.GetItem(x.Currency.ForeignCurrencyId.ToString());
                }

                var processor = this.CurrencyProcessor.RetrieveBalance(x, foreignCurrency);
                item.ForeignBalance = processor.ForeignBalance;
                // A null LocalBalance is stored as 0.
                item.Balance = processor.LocalBalance.GetValueOrDefault();
                item.ForeignCurrencyId = processor.ForeignCurrencyId;

                // This lookup attaches credit notes in Approved or Received status; GetCollection
                // and Query attach Approved ones only.
                item.Relateds.AddRange(x.CreditNotes.Where(y => y.Status == CreditNoteStatus.Approved || y.Status == CreditNoteStatus.Received).Select(y => this.retrieveDocumentListItem(y)));

                return item;
            }).ToList();

            var creditNotes = this.CreditNotes.GetCollection(creditNoteQueryString, new string[] { "ReceiptLines.Receipt" });
            list.AddRange(creditNotes.Select(x => this.retrieveDocumentListItem(x)));

            return list.FirstOrDefault();
        }

        public DocumentListItem Submit(DocumentListItem model)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists invoices in status Open, Processed or PartialPaid and credit notes in status
        /// Approved or Received, optionally narrowed by query (a substring of the document number)
        /// and by customer. The result is sorted by ascending UpdatedDate; take keeps only that
        /// many rows.
        /// </summary>
        public IEnumerable<DocumentListItem> GetCollection(string query = null, string[] includes = null)
        {
            var invoiceQueryString = "(" + DocumentStatusQuery.Generate(InvoiceStatus.Open, InvoiceStatus.Processed, InvoiceStatus.PartialPaid) + ")";
            var creditNoteQueryString = "(" + DocumentStatusQuery.Generate(CreditNoteStatus.Approved, CreditNoteStatus.Received) + ")";
            var param = QueryStringParser.Parse(query);
            if (param["query"] != null)
            {
                // Each filter is prepended with AND, so the bracketed status group always stays
                // last; with both filters the text reads it.CustomerId = n AND
                // it.Document.DocumentId LIKE '%INV%' AND (status group).
                invoiceQueryString = String.Format("it.Document.DocumentId LIKE '%{0}%' AND ", EscapeQueryValue(param["query"])) + invoiceQueryString;
                creditNoteQueryString = String.Format("it.Document.DocumentId LIKE '%{0}%' AND ", EscapeQueryValue(param["query"])) + creditNoteQueryString;
            }
            if (param["customerId"] != null)
            {
                // A customer value that is not an integer becomes 0 through ParseId.
                invoiceQueryString = String.Format("it.CustomerId = {0} AND ", ParseId(param["CustomerId"])) + invoiceQueryString;
                creditNoteQueryString = String.Format("it.CustomerId = {0} AND ", ParseId(param["CustomerId"])) + creditNoteQueryString;
            }

            var invoices = this.Invoices.GetCollection(invoiceQueryString, new string[] { "CreditNotes.ReceiptLines.Receipt", "ReceiptLines.Receipt" });
            var list = invoices.Select(
                x =>
                {
                    var item = new DocumentListItem()
                    {
                        Id = x.Id,
                        Date = x.Date,
                        Status = x.Status.ToString(),
                        DocumentId = x.DocumentId,
                        Serial = x.Document.Serial,
                        Total = x.Currency.Total,
                        CustomerId = x.CustomerId,
                        CustomerName = x.CustomerName,
                        UpdatedDate = x.Audit.UpdatedDate,
                        Amount = x.Currency.Total,
                        DocumentType = "Invoice"
                    };

                    Currency foreignCurrency = null;
                    if (x.Currency.ForeignCurrencyId != 0)
                    {
                        foreignCurrency = this.Currencies.GetItem(x.Currency.ForeignCurrencyId.ToString());
                    }

                    var processor = this.CurrencyProcessor.RetrieveBalance(x, foreignCurrency as Currency);
                    item.ForeignBalance = processor.ForeignBalance;
                    item.Balance = processor.LocalBalance.GetValueOrDefault();
                    item.ForeignCurrencyId = processor.ForeignCurrencyId;

                    item.Relateds.AddRange(x.CreditNotes.Where(y => y.Status == CreditNoteStatus.Approved).Select(y => this.retrieveDocumentListItem(y)));
                    return item;
                }).ToList();

            var creditNotes = this.CreditNotes.GetCollection(creditNoteQueryString, new string[] { "ReceiptLines.Receipt" });
            list.AddRange(creditNotes.Select(x => this.retrieveDocumentListItem(x)));

            // The whole merged list is sorted before Take, so take=10 returns the ten rows of
            // either kind with the earliest UpdatedDate. A non-numeric take makes int.Parse throw
            // FormatException during this call.
            if (param["take"] != null)
            {
                return list.OrderBy(x => x.UpdatedDate).Take(int.Parse(param["take"]));
            }
            else
            {
                return list.OrderBy(x => x.UpdatedDate);
            }
        }

        /// <summary>
        /// Maps one credit note to a row with its sign reversed: Amount, Balance and ForeignBalance
        /// are negated while Total stays positive. For a total of 150 and a local balance of 40,
        /// the row gets Total 150, Amount -150 and Balance -40; a null LocalBalance gives 0. Serves
        /// both top-level credit note rows and invoice Relateds.
        /// </summary>
        public DocumentListItem retrieveDocumentListItem(CreditNote creditNote)
        {
            var item =  new DocumentListItem()
            {
                Id = creditNote.Id,
                Date = creditNote.Document.Date,
                Status = creditNote.Status.ToString(),
                DocumentId = creditNote.DocumentId,
                Serial = creditNote.Document.Serial,
                Total = creditNote.Currency.Total,
                CustomerName = creditNote.CustomerName,
                CustomerId = creditNote.CustomerId,
                UpdatedDate = creditNote.Audit.UpdatedDate,
                Amount = -creditNote.Currency.Total,
                DocumentType = "CreditNote"
            };

            Currency foreignCurrency = null;
            if (creditNote.Currency.ForeignCurrencyId != 0)
            {
                foreignCurrency = this.Currencies.GetItem(creditNote.Currency.ForeignCurrencyId.ToString());
            }

            var processor = this.CurrencyProcessor.RetrieveBalance(creditNote, foreignCurrency);
            item.ForeignBalance = -processor.ForeignBalance;
            item.Balance = -processor.LocalBalance.GetValueOrDefault();
            item.ForeignCurrencyId = processor.ForeignCurrencyId;

            return item;
        }

        public void Delete(DocumentListItem item)
        {
            throw new NotImplementedException();
        }        

        /// <summary>
        /// Filters, merges and orders exactly as GetCollection does, reading the filter text from
        /// query.Query. The rows are materialised into the ResultSet's List.
        /// </summary>
        public IResultSet<DocumentListItem> Query(Grassland.Foundation.DTO.QueryModel query)
        {
            var invoiceQueryString = "(" + DocumentStatusQuery.Generate(InvoiceStatus.Open, InvoiceStatus.Processed, InvoiceStatus.PartialPaid) + ")";
            var creditNoteQueryString = "(" + DocumentStatusQuery.Generate(CreditNoteStatus.Approved, CreditNoteStatus.Received) + ")";
            var param = QueryStringParser.Parse(query.Query);
            if (param["query"] != null)
            {
                invoiceQueryString = String.Format("it.Document.DocumentId LIKE '%{0}%' AND ", EscapeQueryValue(param["query"])) + invoiceQueryString;
                creditNoteQueryString = String.Format("it.Document.DocumentId LIKE '%{0}%' AND ", EscapeQueryValue(param["query"])) + creditNoteQueryString;
            }
            if (param["customerId"] != null)
            {
                invoiceQueryString = String.Format("it.CustomerId = {0} AND ", ParseId(param["CustomerId"])) + invoiceQueryString;
                creditNoteQueryString = String.Format("it.CustomerId = {0} AND ", ParseId(param["CustomerId"])) + creditNoteQueryString;
            }

            var invoices = this.Invoices.GetCollection(invoiceQueryString, new string[] { "CreditNotes.ReceiptLines.Receipt", "ReceiptLines.Receipt" });
            var list = invoices.Select(
                x =>
                {
                    var item = new DocumentListItem()
                    {
                        Id = x.Id,
                        Date = x.Date,
                        Status = x.Status.ToString(),
                        DocumentId = x.DocumentId,
                        Serial = x.Document.Serial,
                        Total = x.Currency.Total,
                        CustomerId = x.CustomerId,
                        CustomerName = x.CustomerName,
                        UpdatedDate = x.Audit.UpdatedDate,
                        Amount = x.Currency.Total,
                        DocumentType = "Invoice"
                    };

                    Currency foreignCurrency = null;
                    if (x.Currency.ForeignCurrencyId != 0)
                    {
                        foreignCurrency = this.Currencies.GetItem(x.Currency.ForeignCurrencyId.ToString());
                    }

                    var processor = this.CurrencyProcessor.RetrieveBalance(x, foreignCurrency as Currency);
                    item.ForeignBalance = processor.ForeignBalance;
                    item.Balance = processor.LocalBalance.GetValueOrDefault();
                    item.ForeignCurrencyId = processor.ForeignCurrencyId;

                    item.Relateds.AddRange(x.CreditNotes.Where(y => y.Status == CreditNoteStatus.Approved).Select(y => this.retrieveDocumentListItem(y)));
                    return item;
                }).ToList();

            var creditNotes = this.CreditNotes.GetCollection(creditNoteQueryString, new string[] { "ReceiptLines.Receipt" });
            list.AddRange(creditNotes.Select(x => this.retrieveDocumentListItem(x)));
            if (param["take"] != null)
            {
                return new ResultSet<DocumentListItem>
                {
                    List = list.OrderBy(x => x.UpdatedDate).Take(int.Parse(param["take"])).ToList()
                };
            }
            else
            {
                return new ResultSet<DocumentListItem>
                {
                    List = list.OrderBy(x => x.UpdatedDate).ToList()
                };
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal, e.g. AB'1
        /// becomes AB''1; null passes through and String.Format then writes nothing between the
        /// quotes.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns 0 when the text is null or not an integer, e.g. 12a gives 0, so the filter
        /// compares with 0 instead of throwing.
        /// </summary>
        private static int ParseId(string value)
        {
            int result;
            int.TryParse(value, out result);
            return result;
        }
    }
}
