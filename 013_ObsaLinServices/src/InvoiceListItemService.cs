/*
 * Builds paged invoice summaries for a list view. The query's field names are rewritten to invoice
 * property paths, the injected invoice service is queried, and each invoice is projected into an
 * InvoiceListItem. Each item gets its balances and detail rows for its quotation, credit notes and
 * delivery notes. For each invoice, a foreign currency record is loaded when the invoice names
 * one, and the currency processor turns the invoice and that currency into local and foreign
 * balances. Paging figures come straight from the invoice result set, so each returned page lines
 * up with the underlying page of invoices.
 */
namespace ObsaLin.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AutoMapper;
    using ObsaLin.Common;
    using Grassland.Declarative;
    using Grassland.Enterprise.Common;
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Foundation;
    using Grassland.Foundation.DTO;
    using Microsoft.Practices.Unity;

    using Invoice = Grassland.Enterprise.Domain.Invoice;

    /// <summary>
    /// The invoice list item service.
    /// </summary>
    public class InvoiceListItemService : IServiceBase<InvoiceListItem>, ICollectionService<InvoiceListItem>, IDeleteService<InvoiceListItem>
    {
        /// <summary>
        /// Gets or sets the invoice service.
        /// </summary>
        [Dependency]
        public IServiceBase<Invoice> InvoiceService { get; set; }

        /// <summary>
        /// Used to load the foreign currency record for an invoice whose ForeignCurrencyId is
        /// non-zero.
        /// </summary>
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        /// <summary>
        /// Computes the local and foreign balance for each invoice in Query.
        /// </summary>
        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }

        /// <summary>
        /// Supplies the credit note setting that decides whether credit note detail rows show their
        /// type.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// The get item.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="includes">
        /// The includes.
        /// </param>
        /// <returns>
        /// The <see cref="InvoiceListItem"/>.
        /// </returns>
        /// <exception cref="NotImplementedException">
        /// </exception>
        public InvoiceListItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The get item by id.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="includes">
        /// The includes.
        /// </param>
        /// <returns>
        /// The <see cref="InvoiceListItem"/>.
        /// </returns>
        /// <exception cref="NotImplementedException">
        /// </exception>
        public InvoiceListItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The query.
        /// </summary>
        /// <param name="query">
        /// The query.
        /// </param>
        /// <returns>
        /// The <see cref="IResultSet"/>.
        /// </returns>
        public IResultSet<InvoiceListItem> Query(QueryModel query)
        {
            // Maps flat list-view names to the nested invoice property paths the invoice service
            // works with, for example "Date" becomes "Document.Date". Names not listed here pass
            // through unchanged.
            if (query.Type != null)
            {
                switch (query.Type)
                {
                    case "DocumentId":
                        query.Type = "Document.DocumentId";
                        break;
                    case "UpdatedDate":
                        query.Type = "Audit.UpdatedDate";
                        break;
                    case "Date":
                        query.Type = "Document.Date";
                        break;
                }
            }

            // Applies the same name mapping to every filter's ParameterName. The query and its
            // filters are changed in place, so the caller's QueryModel holds the rewritten names
            // afterwards.
            if (query.MultipleFilters != null)
            {
                query.MultipleFilters.ForEach(
                    x =>
                        {
                            if (x.ParameterName != null)
                            {
                                switch (x.ParameterName)
                                {
                                    case "DocumentId":
                                        x.ParameterName = "Document.DocumentId";
                                        break;
                                    case "UpdatedDate":
                                        x.ParameterName = "Audit.UpdatedDate";
                                        break;
                                    case "Date":
                                        x.ParameterName = "Document.Date";
                                        break;
                                }
                            }
                        });
            }

            // Replaces any includes the caller set. This list loads the related quotation, credit
            // notes, delivery notes and branch that the projection below reads.
            query.Includes = new string[] { "Quotation.QuotationLines", "InvoiceLines", "CreditNotes.CreditNoteLines", "ReceiptLines.Receipt", "DeliveryNotes", "Branch" };

            // The returned set carries the paging figures that are copied into the final result.
            var invoiceResultSet = this.InvoiceService.Query(query);

            var invoices = invoiceResultSet.List.Select(
                x =>
                    {
                        // Total and Amount both take the invoice's Currency.Total. Branch becomes
                        // an empty string when no branch is attached.
                        var invoiceListItem = new InvoiceListItem()
                                                  {
                                                      Id = x.Id,
                                                      Date = x.Date,
                                                      Status = x.Status,
                                                      DocumentId = x.DocumentId,
                                                      Serial = x.Document.Serial,
                                                      Total = x.Currency.Total,
                                                      CustomerId = x.CustomerId,
                                                      CustomerName = x.CustomerName,
                                                      UpdatedDate = x.Audit.UpdatedDate,
                                                      Amount = x.Currency.Total,
                                                      Details = new List<InvoiceListItemDetail>(),
                                                      BranchId = x.BranchId,
                                                      Branch = x.Branch != null ? x.Branch.Name : string.Empty
                                                  };

                        // Stays null when ForeignCurrencyId is 0, and RetrieveBalance is then
                        // called with a null currency.
                        var foreignCurrency = (Currency)null;
                        if (x.Currency.ForeignCurrencyId != 0)
                        {
                            // The currency service looks items up by string id, so the numeric id
                            // is converted. This runs once per invoice that has a foreign
                            // currency, with no caching across invoices.
                            foreignCurrency = this.Currencies.GetItem(x.Currency.ForeignCurrencyId.ToString());
                        }

                        var result = this.CurrencyProcessor.RetrieveBalance(x, foreignCurrency);

                        invoiceListItem.ForeignBalance = result.ForeignBalance;
                        // LocalBalance is nullable; a missing value becomes 0 on the list item.
                        invoiceListItem.Balance = result.LocalBalance.GetValueOrDefault();
                        invoiceListItem.ForeignCurrencyId = result.ForeignCurrencyId;

                        // Detail rows are added in a fixed order: the quotation first, then credit
                        // notes, then delivery notes.
                        if (x.Quotation != null)
                        {
                            invoiceListItem.Details.Add(
                                new InvoiceListItemDetail
                                    {
                                        Date = x.Quotation.Date,
                                        Status = DisplayNameHelper.GetDisplayName(x.Quotation.Status),
                                        DetailDocumentType = "Quotation",
                                        DetailDocumentId = x.Quotation.DocumentId,
                                        Id = x.Quotation.Id,
                                        Total = x.Quotation.Currency.Total
                                    });
                        }

                        if (x.CreditNotes.Count > 0)
                        {
                            // Read inside the projection, so the setting is fetched again for
                            // every invoice that has credit notes.
                            var haveSalesProtection =
                                this.ConfigurationManager.Set<CRMConfiguration>()
                                    .Get<bool>(y => y.CreditNote.EnableNonReturnCreditNote);

                            // With the setting on, each credit note's type display name is
                            // appended to the label, giving "Credit Note (" + type + ")". With it
                            // off, every row is labelled plain "Credit Note".
                            invoiceListItem.Details.AddRange(
                                x.CreditNotes.Select(
                                    y => new InvoiceListItemDetail
                                             {
                                                 Date = y.Date,
                                                 Status = DisplayNameHelper.GetDisplayName(y.Status),
                                                 DetailDocumentType =
                                                     haveSalesProtection ? "Credit Note (" + DisplayNameHelper.GetDisplayName(y.Type) + ")" : "Credit Note",
                                                 DetailDocumentId = y.DocumentId,
                                                 Id = y.Id,
                                                 Total = y.Currency.Total
                                             }));
                        }

                        // Delivery note rows are built by CreateDetail and carry no total.
                        if (x.DeliveryNotes.Count > 0)
                        {
                            invoiceListItem.Details.AddRange(
                                x.DeliveryNotes.Select(CreateDetail));
                        }

                        return invoiceListItem;
                    }).ToList();

            // Paging figures describe the invoice query, and List holds one projected item per
            // invoice returned.
            return new ResultSet<InvoiceListItem>
                       {
                           CurrentPage = invoiceResultSet.CurrentPage,
                           PageSize = invoiceResultSet.PageSize,
                           TotalItems = invoiceResultSet.TotalItems,
                           List = invoices
                       };
        }

        /// <summary>
        /// The submit.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <returns>
        /// The <see cref="InvoiceListItem"/>.
        /// </returns>
        /// <exception cref="NotImplementedException">
        /// </exception>
        public InvoiceListItem Submit(InvoiceListItem model)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The get collection.
        /// </summary>
        /// <param name="query">
        /// The query.
        /// </param>
        /// <param name="includes">
        /// The includes.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        /// <exception cref="NotImplementedException">
        /// </exception>
        public IEnumerable<InvoiceListItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(InvoiceListItem item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds a detail row for a delivery note. Total is not assigned, so it keeps the default
        /// value of InvoiceListItemDetail.
        /// </summary>
        private static InvoiceListItemDetail CreateDetail(DeliveryNote y)
        {
            return new InvoiceListItemDetail
                       {
                           Date = y.Date,
                           Status = DisplayNameHelper.GetDisplayName(y.Status),
                           DetailDocumentType = "Delivery Note",
                           DetailDocumentId = y.DocumentId,
                           Id = y.Id
                       };
        }
    }
}
