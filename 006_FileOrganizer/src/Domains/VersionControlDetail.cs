/*
 * Keeps a versioning configuration made of a VersioningMode, an interval in minutes and a version
 * path. EveryMinutes is a double, so a fractional interval such as 0.5 can be stored.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContract]
    [DataContextName(Name = "FileOrganizerData")]
    public class VersionControlDetail : GrasslandStandardEntity
    {
        [DataMember]
        public VersioningMode Mode { get; set; }

        [DataMember]
        public double EveryMinutes { get; set; }

        [DataMember]
        public string VersionPath { get; set; }
    }
}
