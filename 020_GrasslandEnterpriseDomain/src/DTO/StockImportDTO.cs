/*
 * Carries one row of imported stock data: the product and its item code, unit, quantity and
 * optional unit cost and price, plus the store, serial and stock record it belongs to.
 */
namespace Grassland.Enterprise.Domain.DTO
{
    public class StockImportDTO
    {
        public int Id { get; set; }
        public Product Products { get; set; }
        public int ProductId { get; set; }

        public string ItemCode { get; set; }
        public string Unit { get; set; }
        public int Quantity { get; set; }
        public decimal? UnitCost { get; set; }
        public decimal? UnitPrice { get; set; }

        public int StoreId { get; set; }
        public StockSerial StockSerial { get; set; }
        public string Serial { get; set; }
        public int StockId { get; set; }
    }
}
