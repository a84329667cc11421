namespace Grassland.Enterprise.Domain.DTO
{
    /// <summary>
    /// Row for barcode label printing. Barcode holds the image bytes, and Count tells how many
    /// labels to print. It is not a data contract.
    /// </summary>
    public class ProductBarcodeListItem
    {
        /// <summary>
        /// 物品Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 物品编码
        /// </summary>
        public string ItemCode { get; set; }
        /// <summary>
        /// 物品名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 物品描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 条形码
        /// </summary>
        public byte[] Barcode { get; set; }
        /// <summary>
        /// 照片
        /// </summary>
        public string Photo { get; set; }
        /// <summary>
        /// 物品配置Id
        /// </summary>
        public int Group { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// 照片类型
        /// </summary>
        public string PhotoType { get; set; }
    }
}
