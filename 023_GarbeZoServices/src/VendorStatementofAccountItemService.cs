/*
 * Builds a vendor's statement of account. GetPayableAccountItems loads the vendor's non-deleted
 * Open or Received purchase orders together with their payment lines and payments.
 * extractInformation turns each order into a credit row and each payment line into a debit row,
 * and the rows are then sorted by date and given a running balance. Query is the entry point: it
 * takes the vendor id from its query model and wraps the list in a ResultSet.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeZo.Services
{
    public class VendorStatementofAccountItemService :
        IServiceBase<VendorStatementOfAccountItem>, ICollectionService<VendorStatementOfAccountItem>, IDeleteService<VendorStatementOfAccountItem>
    {

        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }

        [Dependency]
        public IServiceBase<Vendor> Vendors { get; set; }

        /// <summary>
        /// Order rows come first and payment rows are appended after them, so the list has no date
        /// order until the caller sorts it. A payment split across several orders gives one row per
        /// line, and each of those rows carries the payment's own DocumentId and Id.
        /// </summary>
        private List<VendorStatementOfAccountItem> extractInformation(IEnumerable<PurchaseOrder> purchaseOrders)
        {
            var resultList = purchaseOrders.Select(po => new Grassland.Enterprise.Domain.DTO.VendorStatementOfAccountItem() {

                Type = "PurchaseOrder",
                DocumentId = po.DocumentId,
                Id = po.Id,
                Date = po.Date,
                Description = po.DocumentId,
                Credit = po.Currency.Total,
                CreatedOn = po.Audit.CreatedDate,
                Document = EntityLinkCreator.GenerateLink(po)

            }).ToList();

            var paymentsList = purchaseOrders.SelectMany(x => x.PaymentLines).Select(x=>new VendorStatementOfAccountItem() { 
                  Type = "Payment",
                  DocumentId = x.Payment.DocumentId,
                  Id = x.PaymentId,
                  Date = x.Payment.Date,
                  Description = x.Payment.DocumentId,
                  Debit = x.LocalPaymentValue,
                  CreatedOn = x.Payment.Audit.CreatedDate,
                  Document = EntityLinkCreator.GenerateLink(x.Payment)

            }).ToList();

            resultList.AddRange(paymentsList);

            return resultList;
        }

        public List<VendorStatementOfAccountItem> GetPayableAccountItems(int vendorId)
        {
            var result = new List<PurchaseOrder>();

            // The context is disposed at the end of this block, so extractInformation reads
            // payment data that must already be loaded here.
            using (var entities = new EnterpriseContext())
            {
                // Orders with no vendor fail the HasValue test. Only the Open and Received
                // statuses count as payable.
                result = entities.PurchaseOrders.Where(purchaseOrder =>
                            purchaseOrder.Audit.Deleted == false &&
                            purchaseOrder.VendorId.HasValue &&
                            purchaseOrder.VendorId.Value == vendorId
                            &&
                            (purchaseOrder.Status == PurchaseOrderStatus.Open || purchaseOrder.Status == PurchaseOrderStatus.Received)
                    ).ToList();

                result.ForEach(x =>
                {
                    // Each order's PaymentLines and each line's Payment are loaded explicitly, so
                    // they are in memory after disposal.
                    entities.Entry(x).Collection(y => y.PaymentLines).Load();

                    x.PaymentLines.ToList().ForEach(y =>
                    {
                        entities.Entry(y).Reference(z => z.Payment).Load();
                    });
                    
                });
            }

            // ThenBy CreatedOn puts rows with the same Date in the order their documents were
            // created.
            var resultList = extractInformation(result).OrderBy(x => x.Date).ThenBy(x => x.CreatedOn).ToList();

            if(resultList.Any())
            {
                var firstItem = resultList.First();
                // A missing Debit or Credit counts as zero. Example: an order credit of 500
                // followed by a payment debit of 200 gives balances of -500 and -300.
                firstItem.Balance = (firstItem.Debit.HasValue ? firstItem.Debit.Value : 0) - (firstItem.Credit.HasValue? firstItem.Credit.Value : 0);

                foreach(var item in resultList.Skip(1))
                {
                    // Each row adds its own Debit minus Credit to the balance of the row just
                    // before it in the sorted list.
                    item.Balance = (item.Debit.HasValue ? item.Debit.Value : 0) - (item.Credit.HasValue? item.Credit.Value : 0) + resultList[resultList.IndexOf(item) - 1].Balance;
                }

            }

            return resultList;
        }



        public VendorStatementOfAccountItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public VendorStatementOfAccountItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<VendorStatementOfAccountItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(VendorStatementOfAccountItem item)
        {
            throw new NotImplementedException();
        }

        public VendorStatementOfAccountItem Submit(VendorStatementOfAccountItem model)
        {
            throw new NotImplementedException();
        }

        public Grassland.Foundation.DTO.IResultSet<VendorStatementOfAccountItem> Query(Grassland.Foundation.DTO.QueryModel queryModel)
        {
            // Callers must pass a VendorStatementofAccountItemQueryModel; for any other QueryModel
            // the as-cast gives null, and reading VendorId then throws.
            var model = queryModel as VendorStatementofAccountItemQueryModel;

            var resultList = GetPayableAccountItems(model.VendorId);

            return new Grassland.Foundation.DTO.ResultSet<VendorStatementOfAccountItem>()
            {
                List = resultList
            };
        }

        public VendorStatementofAccountItemQueryModel queryModel
        {
            get;
            set;
        }
    }
}
