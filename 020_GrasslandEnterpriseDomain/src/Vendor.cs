/*
 * Describes a supplier with contact details, addresses and remarks, and the purchase orders placed
 * with it.
 */
using Grassland.Domain;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Grassland.Enterprise.Domain
{
    public class Vendor : GrasslandAuditable
    {
        /// <summary>
        /// Gives each new vendor an empty order list, so PurchaseOrders is non-null until it is
        /// replaced.
        /// </summary>
        public Vendor()
        {
            this.PurchaseOrders = new List<PurchaseOrder>();
        }

        /// <summary>
        /// Name is the only member marked Required; every other field here may be left null.
        /// </summary>
        [Required]
        public string Name { get; set; }

        public string PhonePrimary { get; set; }

        public string PhoneAlternative { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        [DataType(DataType.MultilineText), Display(Name = "Shipping Address (if any)")]
        public string ShippingAddress { get; set; }
        public string ContactPerson { get; set; }

        [DataType(DataType.MultilineText)]
        public string Address { get; set; }

        [DataType(DataType.MultilineText)]
        public string Remark { get; set; }

        public ICollection<PurchaseOrder> PurchaseOrders { get; set; }
    }
}
