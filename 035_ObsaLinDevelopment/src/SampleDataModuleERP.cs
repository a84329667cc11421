/*
 * Builds sample ERP records for development. It makes a vendor numbered by the current vendor
 * count. It makes purchase orders that copy a randomly picked stored vendor and get zero to four
 * lines from randomly picked purchase items. It makes goods received notes from a random stored
 * order, re-read with its lines and their items. Unity fills the service properties, and every
 * random pick reads a collection's count, then fetches one record at an index drawn below it.
 */
using System;
using System.Linq;
using Microsoft.Practices.Unity;
namespace ObsaLin.Development
{
    public class SampleDataModuleERP
    {
        /// <summary>
        /// Seeded from the clock's ticks cast to int. This one instance feeds every random pick and
        /// value in the class.
        /// </summary>
        Random rand = new Random((int)DateTime.Now.Ticks);
        #region - Vendor -
        [Dependency]
        public GarbeZo.Services.VendorService Vendors { get; set; }
        public Grassland.Enterprise.Domain.Vendor PrepareVendor()
        {
            // The stored count numbers every field. With 7 vendors stored, Name is "Vendor 007",
            // Address starts "Address 00007" and PhonePrimary is "7012345678". D3 is only a
            // minimum width, so 1234 gives "Vendor 1234". The vendor is returned without being
            // stored here.
            int count = Vendors.GetAsyncCollectionCount();

            var vendor = new Grassland.Enterprise.Domain.Vendor()
            {
                Name = string.Format("Vendor {0:D3}", count)
                ,
                ContactPerson = string.Format("Contact Person {0:D3}", count)
                ,
                Address = string.Format("Address {0:D5}", count) + Environment.NewLine +
                    "ABC Road, DEF Garden," + Environment.NewLine +
                    "GH State, 0123" + Environment.NewLine +
                    "IJ Country"
                ,
                PhonePrimary = string.Format("{0}012345678", count)
                ,
                PhoneAlternative = string.Format("{0}112345678", count)
                ,
                Fax = string.Format("{0}212345678", count)
                ,
                Email = string.Format("customer{0:D3}@abc.com", count)
                ,
                ShippingAddress = string.Format("Shipping Address {0:D5}", count) + Environment.NewLine +
                    "ABC Road, DEF Garden," + Environment.NewLine +
                    "GH State, 0123" + Environment.NewLine +
                    "IJ Country"
                ,
            };
            return vendor;
        }
        #endregion
        #region - PurchaseItem -
        [Dependency]
        public GarbeZo.Services.PurchaseItemService PurchaseItems { get; set; }
        private Grassland.Enterprise.Domain.PurchaseItem getRandomPurchaseItem()
        {
            int count = PurchaseItems.GetAsyncCollectionCount();
            // Next(count) yields 0 to count-1, which becomes the start index of a one-record
            // fetch.
            var randomIndex = rand.Next(count);

            return PurchaseItems.GetAsyncCollection(randomIndex, 1).First();
        }
        #endregion
        #region - PurchaseOrder -
        [Dependency]
        public GarbeZo.Services.PurchaseOrderService PurchaseOrders { get; set; }
        private Grassland.Enterprise.Domain.Vendor getRandomVendor()
        {
            int count = Vendors.GetAsyncCollectionCount();
            var randomIndex = rand.Next(count);

            return Vendors.GetAsyncCollection(randomIndex, 1).First();
        }
        private Grassland.Enterprise.Domain.PurchaseOrder preparePurchaseOrder()
        {
            var vendor = getRandomVendor();
            var result = new Grassland.Enterprise.Domain.PurchaseOrder();
            // Vendor details are copied onto the order as well as its Id, so the order keeps its
            // own copy of them.
            result.VendorId = vendor.Id;
            result.VendorName = vendor.Name;
            result.VendorContact = vendor.ContactPerson;
            result.VendorEmail = vendor.Email;
            result.VendorFax = vendor.Fax;
            result.VendorPhone = vendor.PhonePrimary;

            result.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";
            result.Status = Grassland.Enterprise.Domain.PurchaseOrderStatus.Open;

            // Next(5) yields 0 to 4, so an order may have no lines. Order is the zero-based
            // position and No the one-based number, so the third line gets Order 2 and No 3.
            var poLineCount = rand.Next(5);
            for (int i = 0; i < poLineCount; i++)
            {
                var poLine = preparePurchaseOrderLine();
                poLine.Order = i;
                poLine.No = i + 1;
                result.PurchaseOrderLines.Add(poLine);
            }
            return result;
        }
        private Grassland.Enterprise.Domain.PurchaseOrderLine preparePurchaseOrderLine()
        {
            var item = getRandomPurchaseItem();
            // Quantity is 0 to 99. UnitValue is a double in [0, 100) cast to decimal without
            // rounding, so it keeps many fractional digits.
            return new Grassland.Enterprise.Domain.PurchaseOrderLine
            {
                PurchaseItemId = item.Id,
                Item = item.OrderCode,
                Description = item.Description,
                Quantity = rand.Next(100),
                UnitValue = (decimal)(rand.NextDouble() * 100D),
                Unit = item.Unit,
            };
        }
        private Grassland.Enterprise.Domain.PurchaseOrder getRandomPurchaseOrder()
        {
            int count = PurchaseOrders.GetAsyncCollectionCount();
            var randomIndex = rand.Next(count);

            return PurchaseOrders.GetAsyncCollection(randomIndex, 1).First();
        }
        #endregion
        #region - GoodsReceivedNote -
        [Dependency]
        public GarbeZo.Services.GoodsReceivedNoteService GoodsReceivedNotes { get; set; }
        private Grassland.Enterprise.Domain.GoodsReceivedNote prepareGoodsReceivedNote()
        {
            // The random order is requested again by its Id string with the path
            // "PurchaseOrderLines.PurchaseItem". prepareGRNLine relies on this when it reads
            // poLine.PurchaseItem.ProductId.
            var po = PurchaseOrders.GetItem(getRandomPurchaseOrder().Id.ToString(), "PurchaseOrderLines.PurchaseItem");
            var result = new Grassland.Enterprise.Domain.GoodsReceivedNote();
            result.PurchaseOrderId = po.Id;
            result.INVID = "INV TEST";
            result.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";
            result.Status = Grassland.Enterprise.Domain.GoodsReceivedNoteStatus.Open;
            // Each order line yields one note line, so an order without lines gives a note without
            // lines.
            foreach (var poLine in po.PurchaseOrderLines)
            {
                var grnLine = prepareGRNLine(poLine);
                result.GoodsReceivedNoteLines.Add(grnLine);
            }
            return result;
        }
        private Grassland.Enterprise.Domain.GoodsReceivedNoteLine prepareGRNLine(Grassland.Enterprise.Domain.PurchaseOrderLine poLine)
        {
            // ReceivedQuantity is drawn below the purchased quantity: 40 gives 0 to 39, and 0
            // gives 0. Quantity.Value needs a non-null quantity, and Next throws
            // ArgumentOutOfRangeException for a negative one.
            return new Grassland.Enterprise.Domain.GoodsReceivedNoteLine
            {
                PurchaseOrderLineId = poLine.Id,
                PurchasedQuantity = poLine.Quantity,
                ReceivedQuantity = rand.Next((int)poLine.Quantity.Value),
                Item = poLine.Item,
                Description = poLine.Description,
                ProductId = poLine.PurchaseItem.ProductId,
            };
        }
        #endregion
    }
}
