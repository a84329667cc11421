/*
 * Data-contract wrapper that pairs a type's full name with its seed collection;
 * GeneralSeedRetriever builds one when loading and reads both members back when saving.
 */
using Grassland.Declarative;
using System.Activities;

using System.Runtime.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Grassland.Foundation;

namespace Grassland.Seeds
{
     [DataContract]
    public class GenericSeed : IWithSeed
    {
        public GenericSeed()
        {

        }

        public GenericSeed(string fullName, GrasslandSeeds seeds)
        {
            Seeds = seeds;
            FullName = fullName;
        }

        [DataMember]
        public string FullName { get; set; }

        [DataMember]
        public GrasslandSeeds Seeds { get; set; }
    }
}
