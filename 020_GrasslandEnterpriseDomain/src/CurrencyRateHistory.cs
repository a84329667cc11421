/*
 * Audited record of one rate for one currency; Currency.History holds these records.
 */
#pragma warning disable 0169, 0414, 0649
namespace Grassland.Enterprise.Domain
{
    using System.Runtime.Serialization;
    
    using Grassland.Declarative;
    
    using Grassland.Domain;
    
    using Newtonsoft.Json;
    
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContract]
    public partial class CurrencyRateHistory : GrasslandAuditable
    {
        /// <summary>
        /// Non-nullable key, so each record belongs to exactly one currency.
        /// </summary>
        [DataMember]
        public int CurrencyId { get; set; }
        
        [DataMember]
        public Currency Currency { get; set; }
        
        [DataMember]
        public decimal Rate { get; set; }
    }
}
