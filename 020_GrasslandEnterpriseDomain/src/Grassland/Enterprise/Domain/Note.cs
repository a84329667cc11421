/*
 * A note entity whose only own data is a multi-line text Content.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    [AutoNotifyPropertyChanged,AutoDataContract]
    public class Note
        : GrasslandStandardEntity
    {
        [DataMember, DataType(DataType.MultilineText)]
        public string Content { get; set; }
    }
}
