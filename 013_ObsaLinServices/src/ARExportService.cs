/*
 * Builds accounts-receivable export rows from invoices that are neither canceled nor drafts and
 * whose document date falls in a requested range. Each row carries fixed debtor, journal, currency
 * and account values, plus tax fields derived from the invoice total and its tax table id. Two
 * lists of tax table ids are read from configuration once in the constructor and shared by all the
 * tax helpers. Only Query does any work; the other service members throw NotSupportedException.
 */
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO.Accounts;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ObsaLin.Services
{
    public class ARExportService : IServiceBase<ARExport>, ICollectionService<ARExport>, IDeleteService<ARExport>
    {
        /// <summary>
        /// Every helper checks the inclusive list before the exclusive one, so an id in both lists
        /// is treated as inclusive.
        /// </summary>
        private List<int> inclusiveTaxIds;
        private List<int> exclusiveTaxIds;

        public ARExportService(IConfigurationManager configurationManager)
        {
            // RemoveEmptyEntries makes a setting like "3,,5," yield [3, 5]. A non-numeric entry
            // makes int.Parse throw FormatException, so construction fails.
            inclusiveTaxIds = configurationManager.Set<EnterpriseConfiguration>().Get<string>(x => x.TransactionExport.InclusiveTaxIds).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x)).ToList();
            exclusiveTaxIds = configurationManager.Set<EnterpriseConfiguration>().Get<string>(x => x.TransactionExport.ExclusiveTaxIds).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x)).ToList();
        }


        public ARExport GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public ARExport GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only StartDate and EndDate from the query model are used. Each matching invoice yields
        /// exactly one row, and the context is disposed before the result set is returned.
        /// </summary>
        public IResultSet<ARExport> Query(QueryModel query)
        {
            var resultSet = new ResultSet<ARExport>();

            using (var context = new EnterpriseContext())
            {

                var models = new List<ARExport>();

                // Both date bounds are inclusive: invoices dated exactly on StartDate or EndDate
                // are kept. ToList runs the query before the projection, because the tax
                // helper methods below cannot be translated to SQL by Entity Framework.
                var invoices = context.Invoices.Where(x => x.Status != InvoiceStatus.Canceled
                        && x.Status != InvoiceStatus.Draft
                        && x.Document.Date >= query.StartDate
                        && x.Document.Date <= query.EndDate).ToList();

                // Amount is the invoice currency total. The four tax fields each get that same
                // total and tax table id, so they stay consistent with one another.
                var newModels = invoices.Select(x => new ARExport()
                {
                    DocumentNumber = x.Document.DocumentId,
                    DocumentDate = x.Document.Date,
                    DebtorCode = "SYS",
                    JournalType = "Sales",
                    DisplayTerm = "TERM",
                    SalesAgent = "",
                    Description = "SALES",
                    CurrencyCode = "SGD",
                    CurrencyRate = 1,
                    ToAccountRate = 1,
                    AccountNumber = "500-0000",
                    Amount = x.Currency.Total,
                    TaxType = retrieveTaxType(x.Currency.Total, x.TaxTableUsedId),
                    TaxAmount = retrieveTaxAmount(x.Currency.Total, x.TaxTableUsedId),
                    InclusiveTax = isInclusive(x.Currency.Total, x.TaxTableUsedId),
                    BeforeTaxAmount = retrieveBeforeTaxAmount(x.Currency.Total, x.TaxTableUsedId)
                }).ToList();


                models.AddRange(newModels);

                resultSet.List = models;
            }

            return resultSet;
        }

        /// <summary>
        /// A null id, or an id in neither list, gives "NoTax".
        /// </summary>
        private string retrieveTaxType(decimal total, int? taxTableId)
        {
            if (taxTableId != null)
            {
                if (inclusiveTaxIds.Contains(taxTableId.Value))
                    return ("ST(INCL)");
                else if (exclusiveTaxIds.Contains(taxTableId.Value))
                    return ("ST(EXCL)");
            }

            return "NoTax";
        }
        /// <summary>
        /// For either list, the tax is the 7% share contained in the total. For example, 107 / 1.07
        /// = 100 and 100 × 0.07 = 7. A null or unlisted id gives 0.
        /// </summary>
        private decimal retrieveTaxAmount(decimal total, int? taxTableId)
        {
            if (taxTableId != null)
            {

                if (inclusiveTaxIds.Contains(taxTableId.Value))
                    return ((total / 1.07m) * 0.07m);

                if (exclusiveTaxIds.Contains(taxTableId.Value))
                    return (total / 1.07m) * 0.07m;
            }
            return 0;
        }

        /// <summary>
        /// Returns true only for ids in the inclusive list. Null, exclusive and unlisted ids all
        /// give false.
        /// </summary>
        private bool isInclusive(decimal total, int? taxTableId)
        {
            if (taxTableId != null)
            {
                if (inclusiveTaxIds.Contains(taxTableId.Value))
                    return true;

                if (exclusiveTaxIds.Contains(taxTableId.Value))
                    return false;
            }
            return false;
        }
        /// <summary>
        /// For inclusive and exclusive tables, a total of 107 gives 100. For null or unlisted
        /// tables, the total is returned unchanged.
        /// </summary>
        private decimal retrieveBeforeTaxAmount(decimal total, int? taxTableId)
        {
            // This reuses isInclusive for the inclusive case, then checks the exclusive list
            // directly, because isInclusive returns false for both exclusive and unlisted ids.
            var inclusive = isInclusive(total, taxTableId);

            if (inclusive)
                return (total / 1.07m) * 1.00m;

            if (taxTableId != null && exclusiveTaxIds.Contains(taxTableId.Value))
                return (total / 1.07m) * 1.00m;

            return total;
        }

        /// <summary>
        /// The export is read-only: submitting, fetching a collection and deleting all throw
        /// NotSupportedException.
        /// </summary>
        public ARExport Submit(ARExport model)
        {
            throw new NotSupportedException();
        }

        #region ICollectionService<ARExport>

        public IEnumerable<ARExport> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IDeleteService<ARExport>

        public void Delete(ARExport item)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
