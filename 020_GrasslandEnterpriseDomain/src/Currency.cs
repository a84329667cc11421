#pragma warning disable 0169, 0414, 0649
namespace Grassland.Enterprise.Domain
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;
    
    using Grassland.Declarative;
    
    using Grassland.Domain;
    
    using Newtonsoft.Json;
    
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContract]
    public partial class Currency : GrasslandAuditable
    {
        [Display(Description = "Singapore SGD etc")]
        [Required]
        [DataMember]
        public string Name { get; set; }
        
        [UIHint("StringFormat", null, "Format", "F4")]
        [DataMember]
        public decimal Rate { get; set; }
        
        [DataMember]
        public string CurrencyFormat { get; set; }
        
        [DataMember]
        public List<CurrencyRateHistory> History { get; set; }
        
        [DataMember]
        public string Symbol { get; set; }
        
        [IgnoreDataMember]
        public string SampleFormat
        {
            get
            {
                // Formats a fixed sample amount with the stored number format so the chosen
                // currency layout can be previewed.
                return (123456789.ToString("c", NumberFormat));
            }
        }
        
        [NotMapped]
        public global::System.Globalization.NumberFormatInfo NumberFormat
        {
            get
            {
                // CurrencyFormat is read as an XML-serialised NumberFormatInfo only on first
                // access and cached; later edits to CurrencyFormat are not picked up by the same
                // instance. A malformed CurrencyFormat makes this getter throw. A new currency (no
                // CurrencyFormat yet) is in the current culture's format, as its editor starts it.
                if (CurrencyFormat == null)
                    return global::System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                if (numberFormat == null)
                {
                    var serializer = new global::System.Xml.Serialization.XmlSerializer(typeof(global::System.Globalization.NumberFormatInfo));
                    using (var sr = new global::System.IO.StringReader(CurrencyFormat))
                        numberFormat = serializer.Deserialize(sr) as global::System.Globalization.NumberFormatInfo;
                }
                return numberFormat;
            }
        }
        global::System.Globalization.NumberFormatInfo numberFormat;
    }
}
