/*
 * Gives a role authorization a Rights dictionary that is kept in the entity's dynamic extension
 * rather than in a field of its own.
 */
namespace Grassland.Domain
{
    using Grassland.Declarative;
    using Grassland.Foundation;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContextName(Name = "Data")]
    public class RoleAuthorization : GrasslandAuditable
    {
        [IgnoreDataMember]
        public Dictionary<string, bool> Rights
        {
            // Reads the dictionary back from the dynamic property named "Rights", so the getter
            // and setter must agree on that name.
            get
            { return Dynamic.GetProperty<Dictionary<string, bool>>("Rights"); }
            set
            {
                Dynamic.Extension.Rights = value;
                // The change is announced only after the new value is stored, so listeners that
                // read Rights see the new dictionary.
                OnPropertyChanged("Rights");
            }
        }
    }
}
