/*
 * Computes a payables aging summary for purchase orders, for a service whose only working read is
 * GetItem. GetAgingAccount loads open purchase orders, for one vendor or for all. It then splits
 * their outstanding amounts into five 30-day buckets and a final bucket for anything older.
 * GetItem parses its string id and passes it to GetAgingAccount.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;
using GarbeZo.Common;
using Grassland.Domain;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain.DTO.QueryModels;
using Grassland.Enterprise.Common;

namespace ObsaLin.Services
{
    public class AgingAccountItemForVendorService
        : IServiceBase<Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor>,
          ICollectionService<Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor>,
          IDeleteService<Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor>
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

        /// <summary>
        /// paging is 30 days, give the data of 30, 60, 90, 120, 150, more 150
        /// <para>a specific vendor</para>
        /// <para>outstanding = purchase value - payment value</para>
        /// </summary>
        /// <param name="vendorId"></param>
        /// <returns></returns>
        public Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor GetAgingAccount(int? vendorId)
        {
            // Becomes a working set that each aging step shrinks.
            List<PurchaseOrder> allBalances = new List<PurchaseOrder>();
            List<CreditNote> creditNotes = new List<CreditNote>();

            using (var context = new EnterpriseContext())
            {
                // The Entity SQL filter excludes soft-deleted orders before the LINQ filters run.
                var purchaseOrderfiltered = context.CreateQuery<PurchaseOrder>("[PurchaseOrders]").Where("it.Audit.Deleted = False");

                // Canceled and Closed orders are excluded. Payments are loaded eagerly, because
                // the amounts are summed after the context is disposed.
                var purchaseOrder =
                    purchaseOrderfiltered
                        .Where(x => x.Status != PurchaseOrderStatus.Canceled && x.Status != PurchaseOrderStatus.Closed)
                        .Include("PaymentLines.Payment");

                // With no vendorId, orders from every vendor are aged together.
                if (vendorId.HasValue)
                {
                    purchaseOrder = purchaseOrder.Where(x => x.VendorId.HasValue && x.VendorId.Value == vendorId);
                }

                allBalances = purchaseOrder.ToList();
            }

            #region set aging

            /*
             * will populate data from -30 days to -180d with step size 30 
             * */
            var rtn = new Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor();
            // Ends with exactly six entries, in the order that the assignments to rtn below
            // expect.
            List<decimal> aging = new List<decimal>();

            // The loop runs with start at today minus 30, 60, 90, 120 and 150 days, which gives
            // five buckets. It stops once start reaches minus 180, because 180 days exceeds 150.
            var start = DateTime.Today.AddDays(-30);
            while (DateTime.Today - start <= TimeSpan.FromDays(150))
            {
                var tempPOs = allBalances.Where(x => x.Document.Date > start);

                // Outstanding is the order total minus its paid payments, with a missing payment
                // value counting as 0. For example, a total of 1000 with paid values of 300 and
                // null gives 700.
                var amountInPeriod =
                    tempPOs.Sum(x => x.Currency.Total - x.PaymentLines.Where(y => y.Payment.Status == PaymentStatus.Paid).Sum(y => y.LocalPaymentValue ?? 0));

                // Removing the counted orders keeps each order in one bucket only, because later
                // buckets use an older cutoff that would otherwise include them again.
                allBalances.RemoveAll(x => x.Document.Date > start);

                start = start.AddDays(-30);

                aging.Add(amountInPeriod);
            }

            // What remains is dated on or before today minus 150 days.
            var amountAboveOneFiftyDays =
                allBalances.Sum(x => x.Currency.Total - x.PaymentLines.Where(y => y.Payment.Status == PaymentStatus.Paid).Sum(y => y.LocalPaymentValue ?? 0));

            //above 150d
            aging.Add(amountAboveOneFiftyDays);

            rtn.BelowThirty = aging[0];
            rtn.Sixty = aging[1];
            rtn.Ninety = aging[2];
            rtn.HundredTweenty = aging[3];
            rtn.HundredFifty = aging[4];
            rtn.AboveHundredFifty = aging[5];

            #endregion

            return rtn;
        }

        /// <summary>
        /// get aging account for a specific vendor
        /// </summary>
        /// <param name="id">no vendor ID</param>
        /// <returns></returns>
        public Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor GetItem(string id, string[] includes = null)
        {
            // int.Parse throws FormatException for a non-numeric id, so this path always filters
            // by vendor.
            return GetAgingAccount(int.Parse(id));
        }

        public Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor GetItemById(int? id, string[] includes = null)
        {
          throw new NotImplementedException();
        }

        public IEnumerable<Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();

        }

        public void Delete(Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor item)
        {
            throw new NotImplementedException();
        }

        public Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor Submit(Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor model)
        {
            throw new NotImplementedException();
        }

        public IResultSet<Grassland.Enterprise.Domain.DTO.AgingAccountItemForVendor> Query(QueryModel queryModel)
        {
            throw new NotImplementedException();
        }
    }
}
