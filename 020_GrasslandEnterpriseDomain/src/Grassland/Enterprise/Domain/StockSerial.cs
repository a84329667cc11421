/*
 * Serial number tied to one Stock record by StockId. It also has a second serial that is not
 * stored in its own mapped column; instead it is kept in the entity's Dynamic property bag.
 */
namespace Grassland.Enterprise.Domain
{
    using Grassland.Domain;
    using Grassland.Foundation;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    public class StockSerial : GrasslandStandardEntity
    {
        public string Serial { get; set; }

        public int StockId { get; set; }

        public virtual Stock Stock { get; set; }

        /// <summary>
        /// NotMapped keeps it out of the database mapping and IgnoreDataMember keeps it out of
        /// data-contract serialization, so it lives only in Dynamic.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public string SecondarySerial
        {
            get
            {
                // If the key is absent, the getter returns null.
                if (this.Dynamic.ContainsProperty("SecondarySerial"))
                {
                    return this.Dynamic.GetProperty<string>("SecondarySerial");
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // The value is stored before the notice is raised, so any handler that reads
                // SecondarySerial sees the new value.
                this.Dynamic.SetProperty("SecondarySerial", value);
                this.OnPropertyChanged("SecondarySerial");
            }
        }
    }
}
