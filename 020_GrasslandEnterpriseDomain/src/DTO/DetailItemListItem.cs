/*
 * Serializable row holding an item's code, name and description, with its on-hand, on-order and
 * back-order quantities as doubles. It has no logic.
 */
using System;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain.DTO
{
   [Serializable]
    public class DetailItemListItem
    {
        public string ItemCode { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double QuantityOnHand { get; set; }
        public double QuantityOnOrder { get; set; }
        public double QuantityBackOrder { get; set; }
    }        
}
