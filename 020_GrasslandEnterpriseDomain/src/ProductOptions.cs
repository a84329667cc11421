/*
 * Plain serializable option definitions: a list of ProductOptionData, each naming an option with
 * its type, required flag, sort order, stock-counting mode and a list of values. Each value
 * describes a quantity and the price, weight and point changes it brings. The list classes only
 * add List constructors, one copying any given sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Grassland.Enterprise.Domain
{
    [Serializable]
    public class ProductOptions : List<ProductOptionData> 
    {
        public ProductOptions() : base() { }
        public ProductOptions(IEnumerable<ProductOptionData> collection) : base(collection) { }
    }

    [Serializable]
    public class ProductOptionData
    {
        /// <summary>
        /// Starts with an empty value list so values can be added straight away; assigning
        /// OptionValues later, even to null, replaces it.
        /// </summary>
        public ProductOptionData()
        {
            this.OptionValues = new ProductOptionValues();
        }
        public string Name { get; set; }
        public ProductOptionType OptionType { get; set; }
        public bool IsRequired { get; set; }
        public int SortOrder { get; set; }

        public ProductOptionValues OptionValues { get; set; }

        public ProductOptionStockCounting StockCounting { get; set; }
    }

    [Serializable]
    public class ProductOptionValues : List<ProductOptionValue>
    {
        public ProductOptionValues() : base() { }
        public ProductOptionValues(IEnumerable<ProductOptionValue> collection) : base(collection) { }
    }

    [Serializable]
    public class ProductOptionValue
    {
        public string Name { get; set; }
        public double Quantity { get; set; }
        /// <summary>
        /// PriceChange is decimal for money, while weight and point changes are doubles.
        /// </summary>
        [UIHint("Currency")]
        public decimal PriceChange { get; set; }
        public double WeightChange { get; set; }
        public double PointChange { get; set; }
        public int SortOrder { get; set; }
    }
}
