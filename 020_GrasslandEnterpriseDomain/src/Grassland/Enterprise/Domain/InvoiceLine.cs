/*
 * An invoice line entity holding the item, price, quantity and discount, with links to its
 * product, its invoice and its delivery note lines. Total is computed from Quantity and UnitValue
 * rather than stored. CurrentQuantity is kept in the inherited Dynamic bag under its own name
 * instead of being mapped or serialized.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract,AutoNotifyPropertyChanged]
    public class InvoiceLine
        : GrasslandStandardEntity
        , ITaxable
        , IStockQuantityChecking
    {
        public InvoiceLine()
        {
            // Starts the collection empty so a new line never has a null DeliveryNoteLines, though
            // the public setter can still replace it.
            this.DeliveryNoteLines = new TrackableCollection<DeliveryNoteLine>();
        }

        [DataMember]
        public string Item { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Total reads this value, so it is named here as affected by a change.
        /// </summary>
        [RaiseChanged("Total")]
        [DataMember]
        public decimal? UnitValue { get; set; }

        [RaiseChanged("Total")]
        [DataMember]
        public double? Quantity { get; set; }

        [DataMember]
        public double? Discount { get; set; }

        [DataMember]
        public int? No { get; set; }

        [DataMember]
        public int? Order { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        public int? ProductId { get; set; }

        [DataMember]
        public Product Product { get; set; }

        [DataMember]
        public int InvoiceId { get; set; }

        [DataMember]
        public virtual Invoice Invoice { get; set; }

        public decimal? Total
        {
            // Yields null unless both Quantity and UnitValue are set, and Discount is not applied;
            // for example Quantity 2.5 and UnitValue 4.00 give 10.00.
            get { if (Quantity != null && UnitValue != null) return (decimal)Quantity.Value * UnitValue.Value; else return null; }
        }

        [DataMember]
        public TrackableCollection<DeliveryNoteLine> DeliveryNoteLines { get; set; }

        [DataMember]
        public string TaxChargeCode { get; set; }

        [IgnoreDataMember, NotMapped]
        public double? CurrentQuantity
        {
            get
            {
                // A missing key reads as null, so an unset quantity stays distinct from zero.
                if (GrasslandDynamicHelper.ContainsProperty(this.Dynamic, "CurrentQuantity"))
                    return GrasslandDynamicHelper.GetProperty<double?>(this.Dynamic, "CurrentQuantity");

                return null;
            }

            set
            {
                GrasslandDynamicHelper.SetProperty(this.Dynamic, "CurrentQuantity", value);
                // The value is stored in the Dynamic bag, so the change notification for this name
                // is raised here by hand.
                OnPropertyChanged("CurrentQuantity");
            }
        }
    }
}
