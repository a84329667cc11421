using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// An item that is sold, bought, stocked or made. Quantity is the single-store stock; with
    /// multi-store stock the quantities sit in Stocks and StockQuantity sums them.
    /// </summary>
    [AutoNotifyPropertyChanged, AutoDataContract]
    public class Product : GrasslandAuditable
    {
        public Product()
        {
            this.Stocks = new List<Stock>();
        }

        [DataMember]
        public string ItemCode { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Brand { get; set; }

        [DataMember]
        public string Model { get; set; }

        [DataMember]
        public string TypicalUnit { get; set; }

        [DataMember]
        public decimal UnitPrice { get; set; }

        [DataMember]
        public decimal? UnitCost { get; set; }

        [DataMember]
        public double Quantity { get; set; }

        [DataMember]
        public ProductType Type { get; set; }

        [DataMember]
        public string TaxCode { get; set; }

        [DataMember]
        public string Barcode { get; set; }

        [DataMember]
        public int? ProductCategoryId { get; set; }

        [DataMember]
        public virtual ProductCategory ProductCategory { get; set; }

        /// <summary>
        /// The product this one is made of: one of this product holds BaseProductMultiple of the
        /// base product.
        /// </summary>
        [DataMember]
        public int? BaseProductId { get; set; }

        [DataMember]
        public virtual Product BaseProduct { get; set; }

        [DataMember]
        public double? BaseProductMultiple { get; set; }

        [DataMember]
        public virtual ICollection<Stock> Stocks { get; set; }

        /// <summary>
        /// The stock movements of this product (the other end of StockTransaction.Product); kept
        /// off the wire.
        /// </summary>
        [IgnoreDataMember]
        public virtual ICollection<StockTransaction> Transactions { get; set; }

        /// <summary>
        /// The quantity held over all stores (the loaded Stocks).
        /// </summary>
        [NotMapped, IgnoreDataMember]
        public double StockQuantity
        {
            get { return this.Stocks == null ? 0 : this.Stocks.Sum(x => x.Quantity); }
        }

        [NotMapped, IgnoreDataMember]
        public bool IsPackage
        {
            get { return this.Type.HasFlag(ProductType.Package); }
        }

        /// <summary>
        /// Kept in Dynamic: the items of a package, Item1 the product id, Item2 the quantity in one
        /// package. Empty when never set.
        /// </summary>
        [NotMapped, IgnoreDataMember]
        public List<Tuple<int, double>> PackageItems
        {
            get
            {
                if (GrasslandDynamicHelper.ContainsProperty(this.Dynamic, "PackageItems"))
                    return GrasslandDynamicHelper.GetProperty<List<Tuple<int, double>>>(this.Dynamic, "PackageItems");

                return new List<Tuple<int, double>>();
            }

            set
            {
                GrasslandDynamicHelper.SetProperty(this.Dynamic, "PackageItems", value);
                OnPropertyChanged("PackageItems");
            }
        }

        /// <summary>
        /// Kept in Dynamic: the options a buyer picks from. Empty when never set.
        /// </summary>
        [NotMapped, IgnoreDataMember]
        public ProductOptions Options
        {
            get
            {
                if (GrasslandDynamicHelper.ContainsProperty(this.Dynamic, "Options"))
                    return GrasslandDynamicHelper.GetProperty<ProductOptions>(this.Dynamic, "Options");

                return new ProductOptions();
            }

            set
            {
                GrasslandDynamicHelper.SetProperty(this.Dynamic, "Options", value);
                OnPropertyChanged("Options");
            }
        }
    }
}
