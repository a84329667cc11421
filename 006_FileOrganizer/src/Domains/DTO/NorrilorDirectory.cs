/*
 * One node of a directory tree: a named folder holding its files and nested folders, serialized as
 * a data contract along with a Loaded flag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Grassland.Declarative;

using FileOrganizer.WebModels;
using Grassland.Foundation;

namespace FileOrganizer.Domains.DTO
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    public class NorrilorDirectory : GrasslandEntity
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<NorrilorFile> Files { get; set; }

        [DataMember]
        public List<NorrilorDirectory> Folders { get; set; }

        [DataMember]
        public bool Loaded { get; set; }

        /// <summary>
        /// Both lists start empty so a new node can be filled at once without null checks.
        /// </summary>
        public NorrilorDirectory()
        {
            Files = new List<NorrilorFile>();
            Folders = new List<NorrilorDirectory>();
        }
    }
}
