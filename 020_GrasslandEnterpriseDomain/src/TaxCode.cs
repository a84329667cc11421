/*
 * Defines a tax code with a name, description and rate; Rate is a non-nullable double, so it reads
 * as zero until it is set.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract, AutoNotifyPropertyChanged]
    public partial class TaxCode : GrasslandAuditable
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public double Rate { get; set; }
    }
}
