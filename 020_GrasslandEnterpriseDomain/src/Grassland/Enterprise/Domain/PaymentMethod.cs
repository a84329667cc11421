/*
 * A payment method entity with names, a description and a retail-only flag. SortOrder and
 * AccountNumber are kept in the inherited Dynamic bag rather than as mapped or serialized members,
 * and each has a fallback when its key is absent.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;

namespace Grassland.Enterprise.Domain
{
    [AutoNotifyPropertyChanged,AutoDataContract]
    public class PaymentMethod
        : GrasslandAuditable
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ShortName { get; set; }

        [DataMember, DataType(DataType.MultilineText)]
        public string Description { get; set; }

        [DataMember]
        public bool RetailOnly { get; set; }

        [NotMapped, IgnoreDataMember]
        public int SortOrder
        {
            get 
            { 
                // When no "SortOrder" key has been set the getter returns 0, so unsorted methods
                // all share that value.
                if (GrasslandDynamicHelper.ContainsProperty(this.Dynamic, "SortOrder"))
                    return GrasslandDynamicHelper.GetProperty<int>(this.Dynamic, "SortOrder");

                return 0;
            }

            set
            {
                GrasslandDynamicHelper.SetProperty(this.Dynamic, "SortOrder", value);
                OnPropertyChanged("SortOrder");
            }
        }

        [NotMapped, IgnoreDataMember]
        public string AccountNumber
        {
            get
            {
                // An absent key reads as an empty string, so callers get a non-null value until
                // one is set.
                if (GrasslandDynamicHelper.ContainsProperty(this.Dynamic, "AccountNumber"))
                    return GrasslandDynamicHelper.GetProperty<string>(this.Dynamic, "AccountNumber");

                return string.Empty;
            }

            set
            {
                GrasslandDynamicHelper.SetProperty(this.Dynamic, "AccountNumber", value);
                // The value lives in the Dynamic bag, so the change notification is raised here
                // after storing it.
                OnPropertyChanged("AccountNumber");
            }
        }
    }
}
