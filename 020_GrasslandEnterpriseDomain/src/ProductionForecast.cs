/*
 * An audited forecast of how much of one product is expected, how much is fulfilled so far, and
 * when delivery is due, with a free-text remark.
 */
using System;
using Grassland.Domain;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Grassland.Enterprise.Domain
{
    public class ProductionForecast : GrasslandAuditable
    {
        [Display(Name = "Product")]
        [UIHint(uiHint: "Selection", presentationLayer: "Name", controlParameters: new object[] { "Type", typeof(Product), "Key", "Id", "Value", "Name", "Header", "Select Product" })]
        public int ProductId { get; set; }
        public virtual Product Product { get; set; }

        public double Quantity { get; set; }
        public double QuantityFulfilled { get; set; }

        [DataType(DataType.MultilineText)]
        public string Remark { get; set; }

        public DateTime ExpectedDeliverOn { get; set; }
    }
}
