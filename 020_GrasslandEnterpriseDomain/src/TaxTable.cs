/*
 * Defines a named tax table whose settings live in the inherited Dynamic property bag and whose
 * summary is built from those settings.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Enterprise.Domain.BusinessDomain;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    public partial class TaxTable : GrasslandAuditable
    {
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Kept out of database mapping and data contract serialization; the getter returns null
        /// when the bag has no Settings key.
        /// </summary>
        [IgnoreDataMember, NotMapped]
        public TaxChargeSettings Settings
        {
            get
            {
                if (base.Dynamic.ContainsProperty("Settings"))
                {
                    return base.Dynamic.GetProperty<TaxChargeSettings>("Settings");
                }
                return null;
            }
            set
            {
                this.Dynamic.SetProperty("Settings", value);
                // The value is stored before the change is announced, so handlers that read
                // Settings see the new value.
                this.OnPropertyChanged("Settings");
            }
        }

        [DataMember]
        public TaxStructure TaxStructure { get; set; }

        /// <summary>
        /// Joins each component's ShortName with a comma and a space, so components A and B give
        /// "A, B"; with no settings the result is an empty string.
        /// </summary>
        public string TaxSummary
        {
            get
            {
                if (this.Settings != null)
                {
                    return string.Join(", ", Settings.TaxComponents.Select(x => x.ShortName).ToArray());
                }
                return string.Empty;
            }
        }
    }
}
