/*
 * Credit note line that is serialised as a data contract and raises change notifications.
 * UnitValue is worked out from the previous and current unit values. Total is UnitValue times
 * Quantity, and the extra notifications keep bound views of both up to date.
 */
#pragma warning disable 0169, 0414, 0649
namespace Grassland.Enterprise.Domain
{
    using System.Runtime.Serialization;
    
    using Grassland.Declarative;
    
    using Grassland.Domain;
    
    using Newtonsoft.Json;
    
    [AutoDataContract]
    [KnownType(typeof(CreditNote))]
    [AutoNotifyPropertyChanged]
    [DataContract]
    public partial class CreditNoteLine : GrasslandStandardEntity, ITaxable
    {
        [DataMember]
        public string Description { get; set; }
        
        [DataMember]
        public string Item { get; set; }
        
        [RaiseChanged("Total")]
        [DataMember]
        public decimal? UnitValue { get; set; }
        
        [DataMember]
        public decimal? CurrentUnitValue { get; set; }
        
        [DataMember]
        public decimal? PreviousUnitValue { get; set; }

        public override void OnPropertyChanged(string propertyName)
        {
            // Example: PreviousUnitValue 10 and CurrentUnitValue 7 give UnitValue 3; with Quantity
            // 2, Total is 6.
            if (propertyName == nameof(CurrentUnitValue) || propertyName == nameof(PreviousUnitValue))
            {
                // While CurrentUnitValue is null, UnitValue keeps whatever it held, and a null
                // PreviousUnitValue counts as zero.
                if (CurrentUnitValue != null)
                    UnitValue = (PreviousUnitValue ?? 0) - (CurrentUnitValue ?? 0);

                // These notifications fire even when UnitValue did not change.
                OnPropertyChanged("ChangeUnitValue");
                OnPropertyChanged(nameof(Total));
            }
            base.OnPropertyChanged(propertyName);
        }
        
        [RaiseChanged("Total")]
        [DataMember]
        public double? Quantity { get; set; }
        
        [DataMember]
        public int? No { get; set; }
        
        [DataMember]
        public int? Order { get; set; }
        
        [DataMember]
        public int? ProductId { get; set; }
        
        [DataMember]
        public Product Product { get; set; }
        
        [DataMember]
        public int CreditNoteId { get; set; }
        
        [DataMember]
        public CreditNote CreditNote { get; set; }
        
        [DataMember]
        public string Unit { get; set; }
        
        public decimal? Total
        {
            get
            {
                // A null UnitValue or Quantity counts as zero, so Total is 0 rather than null.
                return (UnitValue ?? 0) * (decimal)(Quantity ?? 0);
            }
        }

        /// <summary>
        /// TaxChargeCode
        /// </summary>
        [DataMember]
        public string TaxChargeCode { get; set; }
    }
}
