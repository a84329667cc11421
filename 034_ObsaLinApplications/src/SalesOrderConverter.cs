/*
 * Turns a sales order into a new cash bill. The customer, address, contact, tax table and
 * salesperson fields are copied from the order, and the order's document id becomes the bill's
 * OrderNo. Each order line becomes one CashBillLine carrying the same item, pricing, quantity,
 * discount, numbering, order and tax charge code. The result is returned without being saved.
 */
using System.Collections.Generic;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace ObsaLin.Applications
{
    public class SalesOrderConverter
    {
        public static CashBill Convert(SalesOrder salesOrder)
        {
            var cashBill = new CashBill();
            cashBill.OrderNo = salesOrder.Document.DocumentId;
            cashBill.CustomerId = salesOrder.CustomerId;
            cashBill.CustomerName = salesOrder.CustomerName;
            cashBill.BillTo = salesOrder.BillTo;
            cashBill.ShipTo = salesOrder.ShipTo;
            cashBill.CustomerContactPerson = salesOrder.CustomerContactPerson;
            cashBill.CustomerFax = salesOrder.CustomerFax;
            cashBill.CustomerPhone = salesOrder.CustomerPhone;
            cashBill.CustomerEmail = salesOrder.CustomerEmail;
            cashBill.TaxTableUsedId = salesOrder.TaxTableUsedId;
            cashBill.SalesPersonId = salesOrder.SalesPersonId;
            cashBill.SalesPersonName = salesOrder.SalesPersonName;


            foreach (var line in salesOrder.SalesOrderLines)
            {
                CashBillLine cb;
                cb = new CashBillLine();
                cb.Description = line.Description;
                cb.Item = line.Item;
                cb.UnitValue = line.UnitValue;
                cb.Unit = line.Unit;
                cb.Quantity = line.Quantity;
                cb.Discount = line.Discount;
                cb.No = line.No;
                cb.ProductId = line.ProductId;
                cb.Order = line.Order;
                cb.TaxChargeCode = line.TaxChargeCode;
                cashBill.CashBillLines.Add(cb);
                // A line's Serials list is carried over only when the order line has that dynamic
                // property; other lines get none.
                if (line.Dynamic.ContainsProperty("Serials"))
                {
                    cb.Dynamic.SetProperty("Serials", line.Dynamic.GetProperty<List<string>>("Serials"));
                }
            }
            return cashBill;

        }
    }
}
