/*
 * Plain data: a named, described order customization with a decimal price adjustment.
 */
using System;

namespace Grassland.Enterprise.Domain.BusinessDomain
{
    public class CustomizedOrder
    {
        public String Name { get; set; }
        public String Description { get; set; }
        public decimal PriceAdjustment { get; set; }
    }
}
