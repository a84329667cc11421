/*
 * Produces a receipt listing for a time window. Receipts whose document date falls between the
 * bounds are fetched with their receipt lines, and each one becomes a PaymentReportItem carrying
 * its number, date, payee, status display name and total. Query is the entry point and takes the
 * window from QueryModel.StartDate and EndDate.
 */
using Grassland.Declarative;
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
    public class PaymentReportItemService : IServiceBase<PaymentReportItem>, ICollectionService<PaymentReportItem>, IDeleteService<PaymentReportItem>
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

        /// <summary>
        /// Both bounds are written to the minute and BETWEEN includes them, so seconds are dropped:
        /// an end of 17:45:30 becomes 17:45, and a receipt stamped 17:45:10 falls outside.
        /// </summary>
        public IEnumerable<PaymentReportItem> GetReportItems(DateTime start, DateTime end)
        {
            var list = new List<PaymentReportItem>();
            var queryString = String.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')", start, end);
            var receipts = this.Receipts.GetCollection(queryString, new string[] { "ReceiptLines" });
            // Payee takes the receipt's customer name, and Amount takes its currency total as
            // stored.
            var reportRows = receipts.Select(x => new PaymentReportItem()
            {
                DocumentId = x.DocumentId,
                Date = x.Date,
                Payee = x.CustomerName,
                Status = x.Status.GetDisplayName(),
                Amount = x.Currency.Total
            });
            list.AddRange(reportRows);

            return list;
        }

        public PaymentReportItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public PaymentReportItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }


        public IResultSet<PaymentReportItem> Query(Grassland.Foundation.DTO.QueryModel query)
        {
            // Only the two dates are read; query.Query and the model's other fields play no part.
            var rows = this.GetReportItems(query.StartDate, query.EndDate);
            return new ResultSet<PaymentReportItem>()
            {
                List = rows
            };
        }


        public PaymentReportItem Submit(PaymentReportItem model)
        {
            throw new NotImplementedException();
        }


        public IEnumerable<PaymentReportItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }


        public void Delete(PaymentReportItem item)
        {
            throw new NotImplementedException();
        }
    }
}
