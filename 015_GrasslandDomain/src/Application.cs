/*
 * Holds an application's name together with the users and roles that belong to it, all exposed as
 * serialized data members.
 */
namespace Grassland.Domain
{
    using Grassland.Declarative;
    using System.Collections.Generic;
    using System.Runtime.Serialization;


    [AutoNotifyPropertyChanged]
    [DataContextName(Name = "Data")]
    [AutoDataContract]
    public class Application : GrasslandAuditable
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ICollection<User> Users { get; set; }

        [DataMember]
        public ICollection<Role> Roles { get; set; }
    }
}
